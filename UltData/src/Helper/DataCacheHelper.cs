/*
 * Caches recovered device data in per-folder SQLite files. There is one
 * AttachmentCacheSqliteHelper per DataCacheType value, plus two files that each hold a whole
 * DataModel list. Every item is serialized to JSON in an AttachmentCache row tagged with a
 * TypeName. The Get methods deserialize those rows, and the grouped readers split them back into
 * view models by TypeName. Close releases every store and empties the per-type map, and the
 * finalizer also calls Close.
 */
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.WeChat;
using DeviceProcessor.Utils;
using UltData.ViewModels.Manager.Message;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UltData.Enum;
using UltData.Model;
using log4net;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Helper
{
    public class DataCacheHelper
    {
        private ILog logger = LogManager.GetLogger("DataCacheHelper");

        /// <summary>
        /// Filled once in the constructor. When a type has no entry, Insert silently drops items
        /// and ReadAll returns an empty list.
        /// </summary>
        private ConcurrentDictionary<DataCacheType, AttachmentCacheSqliteHelper> _attachmentCache = new ConcurrentDictionary<DataCacheType, AttachmentCacheSqliteHelper>();

        /// <summary>
        /// Each of these two stores holds a whole List&lt;DataModel&gt; as one JSON row, and its
        /// getter reads only the first row returned.
        /// </summary>
        private AttachmentCacheSqliteHelper _dataTypeItemsCache;
        private AttachmentCacheSqliteHelper _threePartDataTypeItems;

        /// <summary>
        /// The files live in a "DataBases" subfolder. CreateDirectory does nothing if the folder
        /// exists. Each file is named after the enum value; for example, AppPhoto becomes
        /// "AppPhoto.db". Any exception is logged and swallowed, so stores not yet created stay
        /// missing or null.
        /// </summary>
        public DataCacheHelper(string path)
        {
            try
            {
                path = Path.Combine(path, "DataBases");
                Directory.CreateDirectory(path);
                foreach (DataCacheType value in System.Enum.GetValues(typeof(DataCacheType)))
                {
                    _attachmentCache.TryAdd(value, new AttachmentCacheSqliteHelper(Path.Combine(path, $"{value}.db")));
                }

                _dataTypeItemsCache = new AttachmentCacheSqliteHelper(Path.Combine(path, "DataTypeItems.db"));
                _threePartDataTypeItems = new AttachmentCacheSqliteHelper(Path.Combine(path, "ThreePartDataTypeItems.db"));
            }
            catch (Exception e)
            {
                logger.Error("DataCacheHelper c_tor ex: " + e.ToString());
            }
        }

        ~DataCacheHelper()
        {
            logger.Info("释放缓存");
            Close();
        }

        /// <summary>
        /// A type with no helper, such as after Close cleared the map, drops the items without
        /// error.
        /// </summary>
        private void Insert(DataCacheType type, List<AttachmentCache> items)
        {
            if (_attachmentCache.TryGetValue(type, out var helper))
            {
                helper.Insert(items);
            }
        }

        private List<AttachmentCache> ReadAll(DataCacheType type)
        {
            if (_attachmentCache.TryGetValue(type, out var helper))
            {
                return helper.ReadAll();
            }

            // An empty list with zero capacity is returned for an unknown type, so callers can
            // enumerate without a null check.
            return new List<AttachmentCache>(0);
        }

        public void AddDataTypeItems(List<DataModel> data)
        {
            // Each call hands Insert one new row holding the entire list; GetDataTypeItems later
            // reads only the first row ReadAll returns.
            this._dataTypeItemsCache.Insert(new List<AttachmentCache>() { new AttachmentCache() { Json = JsonUtil.ToJson(data) } });
        }

        public void AddThreePartDataTypeItems(List<DataModel> data)
        {
            this._threePartDataTypeItems.Insert(new List<AttachmentCache>() { new AttachmentCache() { Json = JsonUtil.ToJson(data) } });
        }

        /// <summary>
        /// Returns an empty list when there is no row or its Json is empty. Otherwise the
        /// deserialized list is returned as is.
        /// </summary>
        public List<DataModel> GetDataTypeItems()
        {
            var dataTypeItems = new List<DataModel>();
            string json = this._dataTypeItemsCache.ReadAll().FirstOrDefault()?.Json;
            if (!string.IsNullOrEmpty(json))
            {
                dataTypeItems = JsonUtil.ToObject<List<DataModel>>(json);
            }

            return dataTypeItems;
        }

        /// <summary>
        /// Works like GetDataTypeItems, but against the ThreePartDataTypeItems.db store.
        /// </summary>
        public List<DataModel> GetThreePartDataTypeItems()
        {
            var dataTypeItems = new List<DataModel>();
            string json = this._threePartDataTypeItems.ReadAll().FirstOrDefault()?.Json;
            if (!string.IsNullOrEmpty(json))
            {
                dataTypeItems = JsonUtil.ToObject<List<DataModel>>(json);
            }

            return dataTypeItems;
        }

        #region 设备的照片视频音频文稿
        /// <summary>
        /// In this overload and the video and music ones, every item gets the enum name as
        /// TypeName, so GetPhotos can read back all rows of the type without filtering.
        /// </summary>
        public void AddAttachs(DataCacheType type, List<PhotoModel> photos)
        {
            if (photos == null) { return; }
            var typeName = type.ToString();
            List<AttachmentCache> caches = new List<AttachmentCache>();
            foreach (var item in photos)
            {
                caches.Add(new AttachmentCache()
                {
                    TypeName = typeName,
                    Json = JsonUtil.ToJson(item),
                });
            }

            Insert(type, caches);
        }

        public void AddAttachs(DataCacheType type, List<VideoInfo> videos)
        {
            if (videos == null) { return; }
            var typeName = type.ToString();
            List<AttachmentCache> caches = new List<AttachmentCache>();
            foreach (var item in videos)
            {
                caches.Add(new AttachmentCache()
                {
                    TypeName = typeName,
                    Json = JsonUtil.ToJson(item),
                });
            }

            Insert(type, caches);
        }

        public void AddAttachs(DataCacheType type, List<MusicInfo> musics)
        {
            if (musics == null) { return; }
            var typeName = type.ToString();
            List<AttachmentCache> caches = new List<AttachmentCache>();
            foreach (var item in musics)
            {
                caches.Add(new AttachmentCache()
                {
                    TypeName = typeName,
                    Json = JsonUtil.ToJson(item),
                });
            }

            Insert(type, caches);
        }

        /// <summary>
        /// Nested ItemsFilter collections are flattened into rows tagged with each group's AttType
        /// name. GetAttachs regroups by that name and only fills items for "Photos", "Videos",
        /// "Audios", "Documents" and "Others". A group with any other name comes back as a view
        /// model with a TypeName but no items.
        /// </summary>
        public void AddAttachs(DataCacheType type, List<AttachmentsModelVM> attachments)
        {
            if (attachments == null) { return; }
            List<AttachmentCache> caches = new List<AttachmentCache>();
            foreach (var item in attachments)
            {
                var typeName = item.AttType.ToString();
                foreach (object attachItem in item.ItemsFilter)
                {
                    caches.Add(new AttachmentCache()
                    {
                        TypeName = typeName,
                        Json = JsonUtil.ToJson(attachItem),
                    });
                }
            }

            Insert(type, caches);
        }

        /// <summary>
        /// TypeName comes from each app group, not from type. GetAppDatas therefore regroups by app
        /// name but chooses the item model from the DataCacheType.
        /// </summary>
        public void AddAttachs(DataCacheType type, List<AppDataVM> appDatas)
        {
            if (appDatas == null) { return; }

            var caches = new List<AttachmentCache>();
            foreach (var appData in appDatas)
            {
                foreach (object attachItem in appData.ItemsFilter)
                {
                    caches.Add(new AttachmentCache()
                    {
                        TypeName = appData.TypeName,
                        Json = JsonUtil.ToJson(attachItem),
                    });
                }
            }

            Insert(type, caches);
        }

        /// <summary>
        /// Unlike GetChats, there is no catch here, so one malformed row makes the whole call
        /// throw.
        /// </summary>
        public List<PhotoModel> GetPhotos(DataCacheType type)
        {
            return ReadAll(type).Select(x => JsonUtil.ToObject<PhotoModel>(x.Json)).ToList();
        }

        public List<VideoInfo> GetVideos(DataCacheType type)
        {
            return ReadAll(type).Select(x => JsonUtil.ToObject<VideoInfo>(x.Json)).ToList();
        }

        public List<MusicInfo> GetMusics(DataCacheType type)
        {
            return ReadAll(type).Select(x => JsonUtil.ToObject<MusicInfo>(x.Json)).ToList();
        }

        public List<AttachmentsModelVM> GetAttachs(DataCacheType type)
        {
            var attachs = new List<AttachmentsModelVM>();
            var datas = this.ReadAll(type);
            // GroupBy keeps the order of first appearance. For example, rows tagged Photos,
            // Videos, Photos give two view models: first Photos with two items, then Videos with
            // one.
            foreach (var group in datas.GroupBy(x => x.TypeName))
            {
                var attachsVM = new AttachmentsModelVM();
                attachsVM.TypeName = group.Key;

                switch (group.Key)
                {
                    case "Photos":
                        attachsVM.AttType = AttachmentsType.Photos;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachPhotoModel>(item.Json));
                        }
                        break;
                    case "Videos":
                        attachsVM.AttType = AttachmentsType.Videos;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachVideoModel>(item.Json));
                        }
                        break;
                    case "Audios":
                        attachsVM.AttType = AttachmentsType.Audios;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachAudioModel>(item.Json));
                        }
                        break;
                    case "Documents":
                        attachsVM.AttType = AttachmentsType.Documents;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachDocumentModel>(item.Json));
                        }
                        break;
                    case "Others":
                        attachsVM.AttType = AttachmentsType.Others;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachOtherDocModel>(item.Json));
                        }
                        break;
                }

                attachs.Add(attachsVM);
            }

            return attachs;
        }

        public List<AppDataVM> GetAppDatas(DataCacheType type)
        {
            var appDatas = new List<AppDataVM>();
            var datas = this.ReadAll(type);
            foreach (var group in datas.GroupBy(x => x.TypeName))
            {
                var attachsVM = new AppDataVM();
                attachsVM.TypeName = group.Key;
                // The switch is on the cache type, not the group key. Every group in an AppPhoto
                // store is read as photos, and for a type outside the four App values, groups are
                // returned with no items.
                switch (type)
                {
                    case DataCacheType.AppPhoto:
                        attachsVM.AttType = AttachmentsType.Photos;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachPhotoModel>(item.Json));
                        }
                        break;
                    case DataCacheType.AppVideo:
                        attachsVM.AttType = AttachmentsType.Videos;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachVideoModel>(item.Json));
                        }
                        break;
                    case DataCacheType.AppAudio:
                        attachsVM.AttType = AttachmentsType.Audios;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachAudioModel>(item.Json));
                        }
                        break;
                    case DataCacheType.AppDocument:
                        attachsVM.AttType = AttachmentsType.Documents;
                        foreach (var item in group)
                        {
                            attachsVM.ItemsFilter.Add(JsonUtil.ToObject<AttachDocumentModel>(item.Json));
                        }
                        break;
                }

                appDatas.Add(attachsVM);
            }

            return appDatas;
        }
        #endregion

        #region 聊天记录

        /// <summary>
        /// When no typeName is given, the enum name is used. A caller-supplied name lets several
        /// lists share one DataCacheType store, told apart by TypeName.
        /// </summary>
        public void AddChats<T>(DataCacheType type, List<T> chats, string typeName = null)
        {
            if (chats == null) { return; }
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = type.ToString();
            }

            List<AttachmentCache> caches = new List<AttachmentCache>();
            foreach (var item in chats)
            {
                caches.Add(new AttachmentCache()
                {
                    TypeName = typeName,
                    Json = JsonUtil.ToJson(item),
                });
            }

            Insert(type, caches);
        }

        /// <summary>
        /// Rows are filtered by TypeName, so the same typeName used when adding is needed to read
        /// them back. Rows that fail to deserialize are logged and skipped instead of aborting the
        /// read.
        /// </summary>
        public List<T> GetChats<T>(DataCacheType type, string typeName = null)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = type.ToString();
            }

            var items = new List<T>();
            var allChats = ReadAll(type);
            foreach (var item in allChats)
            {
                if (item.TypeName == typeName)
                {
                    try
                    {
                        var chat = JsonUtil.ToObject<T>(item.Json);
                        items.Add(chat);
                    }
                    catch (Exception e)
                    {
                        logger.Error("GetChats Ex: " + type.ToString() + ", " + typeName + ", " + e.ToString());
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// chats must be non-null because it is enumerated directly. Each account's FilterItems are
        /// stored under its UniqueIdentifyCode. Then light copies carrying only four account fields
        /// go under "AccountFileterList", so messages are not serialized a second time. Finally
        /// nums goes under "NumberFiltersItems"; if nums is null, that last call returns early.
        /// </summary>
        public void AddChats(DataCacheType type, List<ChatListVM> chats, List<NumberFilterModel> nums)
        {
            foreach (var item in chats)
            {
                AddChats(type, item.FilterItems, item.UniqueIdentifyCode);
            }

            var accounts = new List<ChatListVM>();
            foreach (var item in chats)
            {
                accounts.Add(new ChatListVM()
                {
                    WeChatName = item.WeChatName,
                    WeChatAccount = item.WeChatAccount,
                    UniqueIdentifyCode = item.UniqueIdentifyCode,
                    IsDeleted = item.IsDeleted,
                });
            }

            AddChats(type, accounts, "AccountFileterList");
            AddChats(type, nums, "NumberFiltersItems");
        }
        #endregion


        /// <summary>
        /// After Clear, later Insert calls drop data and ReadAll returns empty lists. The two
        /// single-list fields are not set to null, so a second Close, for example from the
        /// finalizer, calls Close on them again.
        /// </summary>
        public void Close()
        {
            _dataTypeItemsCache?.Close();
            _threePartDataTypeItems?.Close();
            foreach (var item in _attachmentCache)
            {
                item.Value.Close();
            }

            _attachmentCache.Clear();
        }
    }
}
