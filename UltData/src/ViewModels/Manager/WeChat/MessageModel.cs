/*
 * Defines the message record shared by the chat-app viewers: a view model whose ServiceStack
 * attributes describe its storage, and which also acts as an IPreview item. The parsed message
 * lives in Data, which is not stored, and the preview properties are computed from it on each
 * read. When an InsFileInfo is assigned to Info, the model listens to it and, once a download
 * succeeds, writes the image path or audio duration into Content, notifying bound views.
 */
using System;
using System.ComponentModel;
using System.IO;
using ServiceStack.DataAnnotations;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;
using UltData.Model;
using UltData.ViewModels;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.WeChat
{
    /// <summary>
    /// Only Content, IsSelected and Info raise change notifications; the other auto-properties
    /// change silently, so bound views will not refresh when they are set.
    /// </summary>
    public class MsgModel : ViewModelBaseOld, IPreview
    {
        [PrimaryKey][Required][Index(Unique = true)][AutoIncrement]public long Id { get; set; }
        [Required][Index(Unique = true)] public int UniqId { get; set; }
        /// <summary>
        /// Marked Ignore, so it is not stored; a record read back has Data null until set again,
        /// and then Path yields null and FileName an empty string.
        /// </summary>
        [Ignore]public StructWechatMessage Data { get; set; }
        [Index]
        [StringLength(100)] public string MsgKey { get; set; }
        [StringLength(int.MaxValue)]
        public string DataStruct { get; set; }
        public bool IsMine { get; set; }
        [Index]
        public DateTime SendTime { get; set; }

        public bool ShowSendTime { get; set; }

        
        [Index]
        public MsgType MessageType { get; set; }
        public AttachmentsType AttachType { get; set; }
        private string _content = string.Empty;
        [StringLength(int.MaxValue)]
        public string Content
        {
            set
            {
                _content = value;
                RaisePropertyChanged("Content");
            }
            get { return _content; }
        }

        [StringLength(int.MaxValue)]
        public string TitleContent { get; set; }

        [StringLength(int.MaxValue)]
        public string Tag { get; set; }
        [StringLength(100)]
        public string SenderDisplayName { get; set; }
        public bool IsDelete { get; set; }
        private bool _isSelected = false;
        [Index(Unique = false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool IsSendOrRecSuccess { get; set; }
        [StringLength(100)]
        public string FileSize { get; set; }

        private InsFileInfo _info;

        [Ignore]
        public InsFileInfo Info
        {
            get
            {
                return _info;
            }
            set
            {

                // Skipping an identical assignment avoids attaching the same handler twice, which
                // would run the download logic twice per event.
                if (_info == value)
                {
                    return;
                }

                // Detaching from the previous file info keeps its later status changes from
                // overwriting this message's Content.
                if (_info != null)
                {
                    _info.PropertyChanged -= FileInfo_PropertyChanged;
                }
                _info = value;
                
                if (_info != null)
                {
                    _info.PropertyChanged += FileInfo_PropertyChanged;
                }
                
                this.RaisePropertyChanged("Info");
            }
        }

        private void FileInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (sender is InsFileInfo item)
            {
                // Only Status or VideoImage changes are considered; other property changes on the
                // file info are ignored.
                if (object.Equals("Status", e.PropertyName) 
                    || object.Equals("VideoImage", e.PropertyName))
                {
                    // FileExpired passes this test, but only DownloadSuccess changes Content
                    // below, so an expired file leaves Content as it was.
                    if (object.Equals(DownloadFileStatus.DownloadSuccess, item.Status)
                    || object.Equals(DownloadFileStatus.FileExpired, item.Status)
                    )
                    {
                        
                        if (object.Equals(DownloadFileStatus.DownloadSuccess, item.Status))
                        {
                            if (object.Equals(MsgType.Image, MessageType)
                           || object.Equals(MsgType.Sticker, MessageType)
                           || object.Equals(MsgType.Emoji, MessageType)
                           || object.Equals(MsgType.Video, MessageType)
                           )
                            {
                                Content = item.GetImage;
                            }
                            else if (object.Equals(MsgType.Audio, MessageType))
                            {
                                // Audio shows the duration from Data instead of a path; other
                                // types such as File or Text keep their Content.
                                Content = Data.duration;
                            }
                        }
                    }


                }
            }
        }
        public string Path
        {
            get
            {
                return Data?.media_backup;

            }
            // The setter discards the value; the path is always read from Data.
            set
            { }
        }

        public string FileName
        {
            get
            {
                if (!string.IsNullOrEmpty(Data?.media_path))
                {
                    return System.IO.Path.GetFileName(Data?.media_path);
                }
                else return "";
            }
            set
            { }
        }

        /// <summary>
        /// Explicit IPreview member, separate from the stored string FileSize. A positive length is
        /// cached and returned without touching the disk again, so a 2048-byte file is read once
        /// and 2048 is returned afterwards. A failed read or an empty file leaves 0, which is
        /// retried on the next call.
        /// </summary>
        long IPreview.FileSize
        {
            get
            {
                if (_fileSize > 0)
                {
                    return _fileSize;
                }
                // A null or missing path makes FileInfo or Length throw; the exception is
                // swallowed so the caller sees 0.
                try
                {
                    _fileSize = new FileInfo(Path).Length;
                }
                catch { }
                return _fileSize;
            }
            set { }
        }
        private long _fileSize = 0;

        public string PreviewImage
        {
            get
            {
                return  DeviceProcessor.Utils.AnalysisUtil.GetVideoImage(Data?.media_backup);
            }
            set {  }
        }

        public FileType Type
        {
            get
            {
                switch (MessageType)
                {
                    case MsgType.Image:
                    case MsgType.Sticker:
                    case MsgType.Location:
                    case MsgType.Emoji:
                        return FileType.Image;
                    case MsgType.Audio:
                        return FileType.Audio;
                    case MsgType.Video:
                    case MsgType.Instant_Video:
                        return FileType.Video;

                    // Every other type, including None and text messages, is treated as a generic
                    // file.
                    default:
                        return FileType.File;
                }
            }
            set { }
        }
    }



    /// <summary>
    /// Adds no members; only the type name distinguishes each app's messages.
    /// </summary>
    public class WeChatMessageModel : MsgModel
    {

    }

    public class WhatsAppMessageModel : MsgModel
    {

    }

    public class LineMessageModel : MsgModel
    {

    }

    public class ViberMessageModel : MsgModel
    {

    }

    public class InstagramMessageModel : MsgModel
    {

    }

    public class KakaoTalkMessageModel : MsgModel
    {

    }
    public class KikMessageModel : MsgModel
    {

    }
}
