/*
 * Builds the data-type selection state for recovery: it reads files under an "iCloudDrive" folder
 * in the user profile into categorised groups on the iCloud attachments entry, writes them to
 * paged JSON files, and patches an index file in the background once that file appears. It also
 * drives tri-state "select all" headers: the toggle handlers set every item in a category, and the
 * per-item handlers recount items to set the header to AllSelect, PartSelect or UnSelect.
 * ReadCurTypes applies default selections for the current recovery mode, mostly through the
 * bitmasks that Init sets to all bits. Init also subscribes this view model to the event
 * aggregator for the backup-decrypt messages and to language change events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppService.VVM;
using TS.ControlLibV2.Controls;
using TS.Foundation;
using TS.Foundation.Data.Backup;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service;
using TS.Service.Core;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using TS.Foundation.Data.Device;
using AppService.Core;
using TS.Downloader;
using AppService.Component;
using DeviceProcessor.Utils;
using TS.MvvmLight.Command;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.RecoverFromiCloud;
using System.Threading;
using System.Windows.Input;
using TSQuestionnaireLib;
using DeviceProcessor;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        public void ReadiCloudLocalData(string savePath)
        {
            // NodesTask is started on the thread pool and not awaited, so it runs alongside the
            // rest of this method.
            Task.Run(() =>
            {
                NodesTask();
            });
            // If the folder is missing, the method returns before touching any view model or
            // writing any JSON, so the index file is never patched.
            string localiCloudPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "iCloudDrive");
            if(!Directory.Exists(localiCloudPath))
            {
                return;
            }
            List<iCloudFileModel> allFiles = new List<iCloudFileModel>();
            string parentKey = "iCloudLocal";
            // allFiles is passed by ref for GetDirector to fill, with "iCloudLocal" as the parent
            // key.
            FilePathHelper.GetDirector(localiCloudPath, null, parentKey, ref allFiles);
            // IsStopped on the iCloudDataSelectVM singleton is checked between phases so a stop
            // request aborts early; anything already added to the view models stays.
            if(iCloudDataSelectVM.Instance.IsStopped)
            {
                return;
            }
            // Without an attachments entry of media type iCloud there is nowhere to show the
            // files, so nothing is grouped or saved.
            AppMediaFilesVM fileVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(a => a.AppmediaType == FileMediaType.iCloud);
            if (fileVM == null)
            {
                return;
            }
            // Groups files by extension. The checks run in order and the first list that contains
            // the extension wins, so an extension in both Docs and Images lands in the document
            // group. An extension in none of the lists goes to Others. The keys also serve as
            // language resource keys (see the TypeName lookup) and as TypeKeys matched against
            // iCloudFolderSorts.
            Dictionary<string, List<iCloudFileModel>> groupedItems = new Dictionary<string, List<iCloudFileModel>>();
            foreach (var fileItem in allFiles)
            {
                if (iCloudDataSelectVM.Instance.IsStopped)
                {
                    return;
                }
                if (CommonVar.Docs.Contains(fileItem.Node.Extension))
                {
                    if (!groupedItems.TryGetValue("ListView_Document_Phone", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("ListView_Document_Phone", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
                else if (CommonVar.Images.Contains(fileItem.Node.Extension))
                {
                    if (!groupedItems.TryGetValue("ListView_Document_Photos", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("ListView_Document_Photos", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
                else if (CommonVar.Videos.Contains(fileItem.Node.Extension))
                {
                    if (!groupedItems.TryGetValue("ListView_Document_Videos", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("ListView_Document_Videos", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
                else if (CommonVar.Audios.Contains(fileItem.Node.Extension))
                {
                    if (!groupedItems.TryGetValue("ListView_Document_Audios", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("ListView_Document_Audios", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
                else if (CommonVar.Files.Contains(fileItem.Node.Extension))
                {
                    if (!groupedItems.TryGetValue("Archives", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("Archives", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
                else
                {
                    if (!groupedItems.TryGetValue("ListView_Document_Others", out List<iCloudFileModel> tempValue1))
                    {
                        tempValue1 = new List<iCloudFileModel>();
                        groupedItems.Add("ListView_Document_Others", tempValue1);
                    }
                    tempValue1.Add(fileItem);
                }
            }
            // Merges each group into the attachments entry. An existing AppDataVM with the same
            // TypeKey gets the files appended to both ItemsFilter and Items. Otherwise a new one
            // is built and added to both AppTypes and FilterList.
            foreach (var groupedItem in groupedItems)
            {
                if (iCloudDataSelectVM.Instance.IsStopped)
                {
                    return;
                }
                AppDataVM appData = fileVM.AppTypes.FirstOrDefault(a => a.TypeKey == groupedItem.Key);
                if (appData == null)
                {
                    appData = new AppDataVM();
                    appData.TypeKey = groupedItem.Key;
                    appData.TypeName = Components.LanSer.GetString(groupedItem.Key);
                    // ItemsFilter and Items are two separate collections built from the same group
                    // list, so later changes to one do not touch the other.
                    appData.ItemsFilter = new List<object>(groupedItem.Value);
                    appData.Items = new BindableCollection<object>(groupedItem.Value);
                    fileVM.AppTypes.Add(appData);
                    fileVM.FilterList.Add(appData);
                }
                else
                {
                    appData.ItemsFilter.AddRange(groupedItem.Value);
                    appData.Items.AddRange(groupedItem.Value);
                }
            }

            // Takes a snapshot before the lists are cleared, because the rebuild below pulls
            // entries back out of it.
            List<AppDataVM> sortedItems = fileVM.FilterList.ToList();
            //重新排序一次
            if (sortedItems.Select(a=>a.TypeKey).ToList().ToJson() != CommonVar.iCloudFolderSorts.ToJson())
            {
                fileVM.FilterList.Clear();
                fileVM.AppTypes.Clear();
                foreach (var sortedKey in CommonVar.iCloudFolderSorts)
                {
                    // A stop request here leaves AppTypes and FilterList only partly rebuilt.
                    if (iCloudDataSelectVM.Instance.IsStopped)
                    {
                        return;
                    }
                    var sorted = sortedItems.FirstOrDefault(a => a.TypeKey == sortedKey);
                    if (sorted != null)
                    {
                        fileVM.AppTypes.Add(sorted);
                        fileVM.FilterList.Add(sorted);
                    }
                }
            }
            if(iCloudDataSelectVM.Instance.IsStopped)
            {
                return;
            }
            // Adds the file count to the iCloud entry of DataManageVM's DataTypeItems. The result
            // of FirstOrDefault is dereferenced directly, so that entry must exist.
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(a => a.SwitchType.Equals(DataManageType.iCloud)).TypeDataCount += allFiles?.Count ?? 0;

            //缓存到临时目录，用于后续备份
            List<iCloudFileModel> saveiCloudLocal = new List<iCloudFileModel>();
            // Every file went into exactly one group, so the flattened list holds the same number
            // of files as allFiles.
            foreach (var groupedItem in groupedItems)
            {
                saveiCloudLocal.AddRange(groupedItem.Value);
            }

            var pageSize = 100;
            //分页之前的总页数
            var pages = saveiCloudLocal.Count / pageSize;
            if (saveiCloudLocal.Count % pageSize > 0)
                pages++;//取到总页数

            List<string> jsonPaths = new List<string>();
            //按顺序取出数据
            for (int i = 0; i < pages; i++)
            {
                // Files with the same name in savePath are overwritten; savePath must already
                // exist or WriteAllText throws.
                string jsonPath = Path.Combine(savePath, $"iCloudLocal_{i + 1}.json");
                File.WriteAllText(jsonPath, saveiCloudLocal.Skip(i * pageSize).Take(pageSize).ToJson());
                jsonPaths.Add(jsonPath);
            }

            var indexFilePath = Path.Combine(savePath, "index_file.json");
            // Polls every 3 seconds, with no timeout, until index_file.json exists in savePath. It
            // then deserialises the file, replaces its iCloudLocal list with the page paths and
            // writes it back. The method returns without waiting for this task.
            Task.Run(() =>
            {
                do
                {
                    Thread.Sleep(3000);
                }
                while (!File.Exists(indexFilePath));
                var indexFileModel = File.ReadAllText(indexFilePath).ToObject<IndexFileModel>();
                indexFileModel.iCloudLocal = jsonPaths;
                File.WriteAllText(indexFilePath, indexFileModel.ToJson());
            });
        }
        /// <summary>
        /// Shared by the three system "select all" commands; para must be the DataCategory name as
        /// text. UnSelect or PartSelect becomes AllSelect and every item in that category is
        /// checked; AllSelect becomes UnSelect and every item is cleared. A null or unknown
        /// parameter changes nothing.
        /// </summary>
        private void SelectAllSysDataType(object para)
        {
            string keyTypeStr = para?.ToString();
            // 系统资源根据不同分类进行全选操作     
            if (keyTypeStr == DataCategory.VideoPhoto.ToString())
            {
                if (VideoPhotoSelectType == DataSelectedType.UnSelect || VideoPhotoSelectType == DataSelectedType.PartSelect)
                {
                    VideoPhotoSelectType = DataSelectedType.AllSelect;
                    // Items are read from the Instance singleton, while the header state is set on
                    // this object.
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.VideoPhoto).ToList().ForEach(x => x.IsSelected = true);
                }
                else
                {
                    VideoPhotoSelectType = DataSelectedType.UnSelect;
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.VideoPhoto).ToList().ForEach(x => x.IsSelected = false);
                }
            }
            else if (keyTypeStr == DataCategory.SmsCallHistory.ToString())
            {
                if (SmsCallHistorySelectType == DataSelectedType.UnSelect || SmsCallHistorySelectType == DataSelectedType.PartSelect)
                {
                    SmsCallHistorySelectType = DataSelectedType.AllSelect;
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.SmsCallHistory).ToList().ForEach(x => x.IsSelected = true);
                }
                else
                {
                    SmsCallHistorySelectType = DataSelectedType.UnSelect;
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.SmsCallHistory).ToList().ForEach(x => x.IsSelected = false);
                }
            }
            else if (keyTypeStr == DataCategory.MemOther.ToString())
            {
                if (MemOtherSelectType == DataSelectedType.UnSelect || MemOtherSelectType == DataSelectedType.PartSelect)
                {
                    MemOtherSelectType = DataSelectedType.AllSelect;
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.MemOther).ToList().ForEach(x => x.IsSelected = true);
                }
                else
                {
                    MemOtherSelectType = DataSelectedType.UnSelect;
                    Instance.DataTypeItems.Where(x => x.DataCategoryType == DataCategory.MemOther).ToList().ForEach(x => x.IsSelected = false);
                }
            }
        }


        #region 模式
        /// <summary>
        /// 全选第三方应用数据类型命令
        /// </summary>
        public RelayCommand SelectAllThirdDataTypeCommand
        {
            // Created on first access and cached in the backing field, so bindings always receive
            // the same command object.
            get { return _selectAllThirdDataTypeCommand ?? (_selectAllThirdDataTypeCommand = new RelayCommand(SelectAllThirdDataType, null)); }
        }

        /// <summary>
        /// 全选或取消全选第三方应用数据类型
        /// </summary>
        private void SelectAllThirdDataType(object para)
        {
            // Uses the same toggle rule as the system categories, applied to every third-party
            // item.
            if (ThirdPartAppSelectType == DataSelectedType.UnSelect || ThirdPartAppSelectType == DataSelectedType.PartSelect)
            {
                ThirdPartAppSelectType = DataSelectedType.AllSelect;
                foreach (var item in ThreePartDataTypeItems)
                {
                    item.IsSelected = true;
                }
            }
            else
            {
                ThirdPartAppSelectType = DataSelectedType.UnSelect;
                foreach (var item in ThreePartDataTypeItems)
                {
                    item.IsSelected = false;
                }
            }
        }
        #endregion

        #region 点击具体模式  同步修改全选复选框
        public RelayCommand SelectSysAppCommand
        {
            get { return _selectSysAppCommand ?? (_selectSysAppCommand = new RelayCommand(SelectSysApp, null)); }
        }

        void SelectSysApp(object para)
        {
            // After an individual item is clicked, only the header states are recomputed; the
            // item's own IsSelected is left as the binding set it.
            DataSelectTypeFilt();
        }

        /// <summary>
        /// 更新数据类型 全选复选框状态 (选中，未选中，部分选中) 
        /// </summary>
        void DataSelectTypeFilt()
        {
            // 视频照片
            int VideoPhotoCheckCount = Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.VideoPhoto && x.IsSelected == true);
            // Each category compares its checked count with its total count. For example, 3 of 5
            // checked gives PartSelect, 5 of 5 gives AllSelect and 0 of 5 gives UnSelect. An empty
            // category gives AllSelect, because 0 equals 0 and that test runs first.
            if (VideoPhotoCheckCount == Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.VideoPhoto))
            {
                VideoPhotoSelectType = DataSelectedType.AllSelect;
            }
            else
            {
                if (VideoPhotoCheckCount > 0 && VideoPhotoCheckCount < Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.VideoPhoto))
                {
                    VideoPhotoSelectType = DataSelectedType.PartSelect;
                }
                else if (VideoPhotoCheckCount == 0)
                {
                    VideoPhotoSelectType = DataSelectedType.UnSelect;
                }
            }
            // 短信及电话记录
            int SmsCallHistoryCheckCount = Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.SmsCallHistory && x.IsSelected == true);
            if (SmsCallHistoryCheckCount == Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.SmsCallHistory))
            {
                SmsCallHistorySelectType = DataSelectedType.AllSelect;
            }
            else
            {
                if (SmsCallHistoryCheckCount > 0 && SmsCallHistoryCheckCount < Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.SmsCallHistory))
                {
                    SmsCallHistorySelectType = DataSelectedType.PartSelect;
                }
                else if (SmsCallHistoryCheckCount == 0)
                {
                    SmsCallHistorySelectType = DataSelectedType.UnSelect;
                }
            }
            // 其余内存数据
            int MemOtherCheckCount = Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.MemOther && x.IsSelected == true);
            if (MemOtherCheckCount == Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.MemOther))
            {
                MemOtherSelectType = DataSelectedType.AllSelect;
                // These returns sit at the end of the method, so they do not change the result.
                return;
            }
            else
            {
                if (MemOtherCheckCount > 0 && MemOtherCheckCount < Instance.DataTypeItems.Count(x => x.DataCategoryType == DataCategory.MemOther))
                {
                    MemOtherSelectType = DataSelectedType.PartSelect;
                    return;
                }
                else if (MemOtherCheckCount == 0)
                {
                    MemOtherSelectType = DataSelectedType.UnSelect;
                    return;
                }
            }
        }
        public RelayCommand SelectThirdAppCommand
        {
            get { return _selectThirdAppCommand ?? (_selectThirdAppCommand = new RelayCommand(SelectThirdApp, null)); }
        }

        void SelectThirdApp(object para)
        {
            // Uses the same three-state rule as the system categories. With an empty list, 0
            // equals the count, so the header becomes AllSelect.
            int ThirdAppCheckCount = Instance.ThreePartDataTypeItems.Where(x => x.IsSelected == true).Count();
            if (ThirdAppCheckCount == ThreePartDataTypeItems.Count)
            {
                ThirdPartAppSelectType = DataSelectedType.AllSelect;
            }
            else
            {
                if (ThirdAppCheckCount > 0 && ThirdAppCheckCount < ThreePartDataTypeItems.Count)
                {
                    ThirdPartAppSelectType = DataSelectedType.PartSelect;
                }
                else if (ThirdAppCheckCount == 0)
                {
                    ThirdPartAppSelectType = DataSelectedType.UnSelect;
                }
            }
        }


        #region 全选
        public RelayCommand VideoPhotoSelectAllCommand
        {
            // All three commands call the same handler, so the view must pass the matching
            // category name as CommandParameter.
            get { return _videoPhotoSelectAllCommand ?? (_videoPhotoSelectAllCommand = new RelayCommand(SelectAllSysDataType, null)); }
        }


        public RelayCommand SmsCallHistorySelectAllCommand
        {
            get { return _smsCallHistorySelectAllCommand ?? (_smsCallHistorySelectAllCommand = new RelayCommand(SelectAllSysDataType, null)); }
        }


        public RelayCommand MemOtherSelectAllCommand
        {
            get { return _memOtherSelectAllCommand ?? (_memOtherSelectAllCommand = new RelayCommand(SelectAllSysDataType, null)); }
        }


        #endregion
        #endregion


        /// <summary>
        /// 刷新数据类型列表
        /// </summary>
        void ReadCurTypes()
        {         
            // Resets the selections according to MainViewModel's recovery mode; a mode not listed
            // here only gets the header recount at the end.
            if (object.Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode))
            {
                // InitDataType runs before the mask is applied so that the mask sets selections on
                // the freshly initialised items.
                InitDataType();
                SetTypeCheck(m_uiDeviceTypes);
                // The extra version check runs only when the device mask is still all bits, as
                // Init leaves it.
                if (m_uiDeviceTypes == uint.MaxValue)
                {
                    try
                    {
                        IDeviceContext device = Singleton<DeviceManager>.GetInstance().GetCurDeviceObj();
                        if (device != null)
                        {
                            var device_ver_str = device?.Property?.ProductVersion;
                            // A blank version is treated as 99.0.0, and so as 13 or above.
                            // "12.4.1" is below 13.0, so the three items keep their mask state. A
                            // single-number string such as "14" throws in the Version constructor;
                            // the catch swallows it, leaving the mask state.
                            Version deviceVersion = new Version(string.IsNullOrWhiteSpace(device_ver_str) ? "99.0.0" : device_ver_str);
                            if (deviceVersion >= new Version(13, 0))
                            {
                                //iOS13 以上备忘录 app数据 设置 数据不能备份导出
                                Instance.DataTypeItems.FirstOrDefault(y => y.DataType == BackupOptionType.App).IsSelected = false;
                                Instance.DataTypeItems.FirstOrDefault(y => y.DataType == BackupOptionType.Strokes).IsSelected = false;
                                Instance.DataTypeItems.FirstOrDefault(y => y.DataType == BackupOptionType.Extbackup2).IsSelected = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // In device mode iTunes and Finder items are always cleared, whatever the mask
                // selected.
                foreach (var item in DataTypeItems)
                {
                    switch (item.DataType)
                    {
                        case BackupOptionType.iTunes:
                            item.IsSelected = false;
                            break;
                        case BackupOptionType.Finder:
                            item.IsSelected = false;
                            break;
                        default:
                            break;
                    }
                }

            }
            else if (object.Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
            {
                // In backup mode the masks are ignored: only items whose SwitchType is one of
                // these six values are checked, in both lists.
                InitDataType();
                var defaultCheckDatas = new List<DataManageType>()
                {
                    DataManageType.Photos,
                    DataManageType.PhotoVideo,
                    DataManageType.WhatsApp,
                    DataManageType.Notes,
                    DataManageType.Messages,
                    DataManageType.Contacts
                };
                foreach (var item in DataTypeItems)
                {
                    item.IsSelected = defaultCheckDatas.Contains(item.SwitchType);
                }
                foreach (var item in ThreePartDataTypeItems)
                {
                    item.IsSelected = defaultCheckDatas.Contains(item.SwitchType);
                }
            }
            else if (object.Equals(DataRecoveryMode.FromiTunes, MainViewModel.Instance.DataRecoveryMode) || object.Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode))
            {
                // iTunes and History modes only reapply the iTunes mask; InitDataType is not
                // called, so the existing items are reused.
                SetTypeCheck(m_uiiTunesTypes);
            }
            
            // The third-party header is computed inline. Because the zero test runs first, an
            // empty list gives UnSelect here, whereas SelectThirdApp gives AllSelect for the same
            // list.
            DataSelectTypeFilt();
            var currentSelectedNum = Instance.ThreePartDataTypeItems.Where(z => z.IsSelected == true).Count();
            var thirdPartySelectModelNum = Instance.ThreePartDataTypeItems.Count;
            if (currentSelectedNum == 0)
            {
                ThirdPartAppSelectType = DataSelectedType.UnSelect;
            }
            else if(currentSelectedNum == thirdPartySelectModelNum)
            {
                ThirdPartAppSelectType = DataSelectedType.AllSelect;
            }
            else
            {
                ThirdPartAppSelectType = DataSelectedType.PartSelect;
            }
        }

        /// <summary>
        /// 勾选默认项
        /// </summary>
        void SetTypeCheck(uint uiValue)
        {
            // An item is checked exactly when its DataType bits overlap the mask. With 0xFFFFFFFF
            // every item with a nonzero DataType is checked; with a mask of 0 every item is
            // cleared. An item whose DataType casts to 0 is never checked.
            foreach (var item in DataTypeItems)
            {
                if (((uint)item.DataType & uiValue) != 0)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }

            foreach (var item in ThreePartDataTypeItems)
            {
                if (((uint)item.DataType & uiValue) != 0)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }

        private void SaveCurTypes()
        {
        }

        void Init()
        {
            // All 32 bits set, which equals uint.MaxValue; ReadCurTypes relies on that value to
            // trigger the device version check.
            m_uiDeviceTypes = 0xFFFFFFFF;
            m_uiiTunesTypes = 0xFFFFFFFF;

            //初始化 备份module
            _AppContext = IoC.Get<TS.Service.ApplicationContext>();
            _iTunesBackupDecrypter = _AppContext.GetBackupDecrypter();

            // 监听iTunes消息
            var ea = _AppContext.GetEventAggregator();
            // Subscribing with this lets the aggregator deliver the four decrypt message types
            // this class handles; if no aggregator is returned, no messages arrive.
            ea?.Subscribe(this);

            _languageSer = IoC.Get<AppService.Component.ILanguageService>();
            if (_languageSer != null)
            {
                // Removing the handler before adding it keeps repeated Init calls from registering
                // it twice.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }
    }
}
