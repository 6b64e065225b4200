/*
 * Turns one raw note record into a bindable model for the notes page: it sets a title with a
 * localized fallback, parses the date, sets the deleted flag and sort key, and then builds the
 * NoteItems rows in AnalyzeDataToModel. Each raw item is routed by its numeric type. Types 1, 6
 * and 3 become text rows, types 2 and 4 take the largest backed-up media file that exists, and
 * type 5 becomes an audio row with a duration and a creation time. For video items it extracts the
 * first frame to a temp file and records it in CommonVar.VideoImages, keyed by file path, where
 * NoteItemModel.VideoImage later looks it up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using UltData.Helper;
using UltData.Model;
using DeviceProcessor.Extends;
using DeviceProcessor.Utils;
using UltDataLibs.DataAnalysis;
using static AppService.Component.Components;
using AppService.VVM;

namespace UltData.ViewModels.Manager.Note
{
    public class NoteModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsSelected, so that each assignment raises a change notification.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Leaves NoteItems null and every other property at its default, because
        /// AnalyzeDataToModel never runs on this path.
        /// </summary>
        public NoteModel()
        {
        }

        /// <summary>
        /// Fills Data, Title, DateTime and the deleted flags before it builds the item rows from
        /// the same record.
        /// </summary>
        public NoteModel(StructNoteData data)
        {
            this.Data = data;

            // A null or empty title shows the localized unknown label, but the raw title is still
            // used for the fallback row when the note has no items.
            this.Title = string.IsNullOrEmpty(data.title) ? LanSer.GetString("ListView_CallHistory_Unknown") : data.title;

            // If parsing fails, the exception is swallowed and DateTime stays at its default,
            // DateTime.MinValue, which the search text in NoteVM then formats.
            try
            {
                this.DateTime = DateTime.Parse(data.datetime, DateTimeFormatInfo.InvariantInfo);
            }
            catch (Exception e)
            {
            }

            // Deleted notes get "a" and others get "b", so an ascending string sort on SortStr
            // puts deleted notes first.
            this.SortStr = data.tag == "deleted" ? "a" : "b";
            this.IsDeleted = data.tag == "deleted" ? true : false;

            AnalyzeDataToModel(data);
        }

        /// <summary>
        /// 原始Note数据结构体
        /// </summary>
        public StructNoteData Data { get; set; }

        /// <summary>
        /// Note子项集合
        /// </summary>
        public BindableCollection<NoteItemModel> NoteItems { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 排序字符串
        /// </summary>
        public string SortStr { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// 解析原始数据结构体内容到界面模型
        /// </summary>
        /// <param name="data"></param>
        private void AnalyzeDataToModel(StructNoteData data)
        {

            // The constructor always reaches this with NoteItems null, so a new collection is
            // created for each note.
            if (NoteItems == null)
                NoteItems = new BindableCollection<NoteItemModel>();

            // A locked note shows a single localized placeholder row and returns early, so none of
            // its items are read and the empty-items fallback below does not run.
            if (data.is_lock == 1)
            {
                NoteItemModel item = new NoteItemModel(null);
                item.NoteType = 1;
                item.Content = LanSer.GetString("Text_SuppleMent_Memo_Locked");
                item.AttachName = string.Empty;
                NoteItems.Add(item);
                return;
            }

            // IsFirst follows the order of the raw items, not the rows that are added; if the
            // first raw item is dropped for empty content, no added row has IsFirst set.
            bool IsFirst = true;
            foreach (var structItem in data.items)
            {
                NoteItemModel item = new NoteItemModel(structItem);
                item.IsFirst = IsFirst;
                IsFirst = false;

                // Defaults to 1, so a type string that is null or not a number, such as "x", is
                // treated as plain text.
                int type = 1;
                try
                {
                    type = int.Parse(structItem.type);
                }
                catch (Exception e)
                {
                }

                item.NoteType = type;

                // Types 1 and 6 are both shown as text and are normalized to 1, so the view only
                // sees type 1.
                if (item.NoteType == 1 || item.NoteType == 6)
                {
                    item.NoteType = 1;
                    // Removes one trailing newline only: "Hi\n" becomes "Hi", and "Hi\n\n" becomes
                    // "Hi\n".
                    item.Content = structItem.content_data.EndsWith("\n") ? structItem.content_data.Substring(0, structItem.content_data.Length - 1) : structItem.content_data;
                    item.AttachName = string.Empty;
                    if (!string.IsNullOrEmpty(item.Content))
                        NoteItems.Add(item);
                }
                else if (item.NoteType == 2 || item.NoteType == 4)
                {
                    //附件路径可能找不到对应的文件，改为在存在的媒体文件中选取最大的文件来匹配并显示
                    long lastSize = 0;
                    string path = string.Empty;
                    string filename = string.Empty;
                    // Walks every media entry and its four backup files (jpg, png, drawing,
                    // video), keeping the existing file with the largest GetSortSize; for example,
                    // a jpg of 10 KB and a png of 25 KB yields the png. A strict greater-than
                    // keeps the earlier file on ties and never picks a zero-size file.
                    foreach (var it in structItem.medias)
                    {
                        if (File.Exists(it.backup_add_media_jpg))
                        {
                            long tempSize = FileSizeHelper.GetSortSize(it.backup_add_media_jpg);
                            if (tempSize > lastSize)
                            {
                                lastSize = tempSize;
                                path = it.backup_add_media_jpg;
                                var temp = it.media_add_path_jpg;
                                // The display name is the text after the last '/' of the
                                // device-side path, for example "a/b/c.jpg" gives "c.jpg"; a path
                                // without '/' gives LastIndexOf -1, so the whole string is kept.
                                filename = temp.Substring(temp.LastIndexOf("/") + 1);
                            }
                        }
                        if (File.Exists(it.backup_add_media_png))
                        {
                            long tempSize = FileSizeHelper.GetSortSize(it.backup_add_media_png);
                            if (tempSize > lastSize)
                            {
                                lastSize = tempSize;
                                path = it.backup_add_media_png;
                                var temp = it.media_add_path_png;
                                filename = temp.Substring(temp.LastIndexOf("/") + 1);
                            }
                        }
                        if (File.Exists(it.backup_draw_media))
                        {
                            long tempSize = FileSizeHelper.GetSortSize(it.backup_draw_media);
                            if (tempSize > lastSize)
                            {
                                lastSize = tempSize;
                                path = it.backup_draw_media;
                                var temp = it.media_draw_path;
                                filename = temp.Substring(temp.LastIndexOf("/") + 1);
                            }
                        }
                        if (File.Exists(it.backup_video_media))
                        {
                            long tempSize = FileSizeHelper.GetSortSize(it.backup_video_media);
                            if (tempSize > lastSize)
                            {
                                lastSize = tempSize;
                                path = it.backup_video_media;
                                var temp = it.media_video_path;
                                filename = temp.Substring(temp.LastIndexOf("/") + 1);
                            }
                        }
                    }
                    // When no candidate file exists, the item is dropped without a row.
                    if (path.Length > 0)
                    {
                        // The thumbnail is extracted only once per video path; notes that point at
                        // the same file reuse the entry already in VideoImages.
                        if (4.Equals(item.NoteType) && !CommonVar.VideoImages.ContainsKey(path))
                        {
                            // A GUID file name in the temp folder keeps each thumbnail path
                            // unique.
                            string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".jpg");
                            // The path is registered before extraction, so VideoImage can already
                            // return the temp file name while the frame is being written.
                            CommonVar.VideoImages.TryAdd(path, tempFile);
                            AnalysisUtil.GetVideoFirstFrame(path, tempFile);
                        }
                        item.Content = path;
                        item.AttachName = filename;
                        if (!string.IsNullOrEmpty(item.Content))
                            NoteItems.Add(item);
                    }
                }
                else if (item.NoteType == 3)
                {
                    // A table item keeps its tableStr text and is shown as a plain text row.
                    item.NoteType = 1;
                    item.Content = structItem.tableStr;
                    item.AttachName = string.Empty;
                    if (!string.IsNullOrEmpty(item.Content))
                        NoteItems.Add(item);
                }
                else if (item.NoteType == 5)
                {
                    // For audio, Content holds media_filename rather than a local backup path.
                    item.Content = structItem.media_filename;
                    item.FileSize = structItem.file_size;
                    // The mm:ss format shows only the minutes component, so 75 seconds gives
                    // "01:15" and 3725 seconds gives "02:05".
                    if (structItem.duration > 0)
                    {
                        // The duration value is given in seconds.
                        item.Duration = TimeSpan.FromSeconds(Convert.ToDouble(structItem.duration)).ToString(@"mm\:ss");
                    }
                    else if (File.Exists(structItem.backup_audio_path))
                    {
                        // Without a stored duration, it is read from the backed-up audio file
                        // through FFmpegHelper.
                        item.Duration = FFmpegHelper.GetVideoDuration(structItem.backup_audio_path);
                    }
                    else
                    {
                        item.Duration = "00:00";
                    }
                    if (!string.IsNullOrEmpty(structItem.timestamp))
                    {
                        // Only the integer part before '.' is used: "12345.678" becomes 12345,
                        // which is converted as AppleMilliSeconds and then shifted by 31 years.
                        item.CreateTime = Convert.ToInt64(structItem.timestamp.Split('.').First()).ToDateTime(DeviceProcessor.Enums.Interlayers.TimestampEnum.AppleMilliSeconds).AddYears(31);
                    }
                    if (!string.IsNullOrEmpty(item.Content))
                        NoteItems.Add(item);
                }
            }

            // A note with no raw items shows its raw title as one text row; if the title is empty
            // too, NoteItems stays empty.
            if (data.items.Count == 0)
            {
                NoteItemModel item = new NoteItemModel(null);
                item.NoteType = 1;
                item.Content = data.title;
                item.AttachName = string.Empty;
                if (!string.IsNullOrEmpty(item.Content))
                    NoteItems.Add(item);
            }
        }
    }

    /// <summary>
    /// NoteItem模型类
    /// </summary>
    public class NoteItemModel : ViewModelBase
    {
        /// <summary>
        /// Data is null for the locked placeholder row and for the title-only fallback row.
        /// </summary>
        public NoteItemModel(StructNoteItem data)
        {
            this.Data = data;
        }

        /// <summary>
        /// 是否是第一行
        /// </summary>
        public bool IsFirst { get; set; }

        /// <summary>
        /// 原始NoteItem数据结构体
        /// </summary>
        public StructNoteItem Data { get; set; }

        /// <summary>
        /// 文字内容或者图片路径或者录音路径
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 附件名称
        /// </summary>
        public string AttachName { get; set; }

        /// <summary>
        /// 录音时长
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// 录音大小
        /// </summary>
        public double FileSize { get; set; }

        /// <summary>
        /// Returns the temp thumbnail that AnalyzeDataToModel stored for this Content path, or null
        /// when Content is empty or has no entry.
        /// </summary>
        public string VideoImage
        {
            get
            {
                string image;
                return string.IsNullOrEmpty(Content) || !CommonVar.VideoImages.TryGetValue(Content, out image) ? null : image;
            }
        }

        /// <summary>
        /// 注解类型
        /// </summary>
        public int NoteType { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
