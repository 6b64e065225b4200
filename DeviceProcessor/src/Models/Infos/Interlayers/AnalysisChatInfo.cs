using System;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Utils;
using System.Collections.Generic;

namespace DeviceProcessor.Models.Infos.Interlayers
{
    /// <summary>
    /// 聊天分析
    /// </summary>
    public class AnalysisChatInfo
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 手机号码
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 会话信息
        /// </summary>
        public List<AnalysisChatSessionInfo> Sessions { get; set; } = new List<AnalysisChatSessionInfo>();
    }
    /// <summary>
    /// 聊天会话信息
    /// </summary>
    public class AnalysisChatSessionInfo
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 会话类型
        /// </summary>
        public SessionType SessionType { get; set; }
        /// <summary>
        /// 会话Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImg { get; set; }
        /// <summary>
        /// 群主
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 最近发言时间
        /// </summary>
        public DateTime LastTime { get; set; }
        /// <summary>
        /// 最近发言
        /// </summary>
        public string LastMessage { get; set; }
        /// <summary>
        /// 标记删除
        /// </summary>
        public bool IsDelete { get; set; }
        /// <summary>
        /// Whether the note is locked (iCloud notes come in as sessions).
        /// </summary>
        public bool IsLock { get; set; }
        /// <summary>
        /// 成员信息
        /// </summary>
        public List<AnalysisChatMemberInfo> Members { get; set; } = new List<AnalysisChatMemberInfo>();
        /// <summary>
        /// 消息信息
        /// </summary>
        public List<AnalysisChatMessageInfo> Messages { get; set; } = new List<AnalysisChatMessageInfo>();
    }
    /// <summary>
    /// 聊天成员信息
    /// </summary>
    public class AnalysisChatMemberInfo
    {
        /// <summary>
        /// AppType and Id are read-only because HeadImg and Name are looked up from them on every
        /// read rather than stored; changing either after construction would detach the cached-free
        /// lookups.
        /// </summary>
        public AnalysisChatMemberInfo(AppType appType, string id)
        {
            AppType = appType;
            Id = id;
        }
        /// <summary>
        /// 应用类型
        /// </summary>
        AppType AppType { get; }
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImg => AnalysisUtil.GetMemberInfo(AppType, Id)?.HeadImg;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name => AnalysisUtil.GetMemberInfo(AppType, Id)?.Name;
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; }
        /// <summary>
        /// 是否是自己
        /// </summary>
        public bool IsMe { get; set; }
    }
    /// <summary>
    /// 聊天消息信息
    /// </summary>
    public class AnalysisChatMessageInfo
    {
        /// <summary>
        /// Holds only the name supplied at construction; SendName decides between this and the
        /// lookup.
        /// </summary>
        private string _sendName;
        /// <summary>
        /// The sender name is fixed at construction and has no setter; leave it null when the name
        /// should come from the member lookup.
        /// </summary>
        public AnalysisChatMessageInfo(AppType appType, string sendName = null)
        {
            AppType = appType;
            _sendName = sendName;
        }
        /// <summary>
        /// 发言时间
        /// </summary>
        public DateTime SendTime { get; set; }
        /// <summary>
        /// 消息Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 消息
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 网络路径
        /// </summary>
        public List<string> Urls { get; set; }
        /// <summary>
        /// 备份路径
        /// </summary>
        public string MediaBackup { get; set; }
        /// <summary>
        /// 相对路径
        /// </summary>
        public string RelativePath { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string MediaName { get; set; }
        /// <summary>
        /// 聊天内容类型
        /// </summary>
        public ChatContentType ContentType { get; set; }
        /// <summary>
        /// 是否是自己
        /// </summary>
        public bool IsMe { get; set; }
        /// <summary>
        /// 系统信息
        /// </summary>
        public List<string> SystemInfo { get; set; }
        /// <summary>
        /// 发送状态
        /// </summary>
        public SendState SendState { get; set; }
        /// <summary>
        /// 发送者Id
        /// </summary>
        public string SendId { get; set; }
        /// <summary>
        /// 通话类型
        /// </summary>
        public CallType CallType { get; set; }
        /// <summary>
        /// 应用类型
        /// </summary>
        AppType AppType { get; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize => AnalysisUtil.GetFileSize(MediaBackup);
        /// <summary>
        /// 视频关键帧图片
        /// </summary>
        public string VideoImage => AnalysisUtil.GetVideoImage(MediaBackup);
        /// <summary>
        /// 播放总时间
        /// </summary>
        public long PlayTotalMilliseconds => AnalysisUtil.GetPlayTotalMilliseconds(MediaBackup);
        /// <summary>
        /// The play length in seconds.
        /// </summary>
        public double Duration => PlayTotalMilliseconds / 1000d;
        /// <summary>
        /// 头像
        /// </summary>
        public string HeadImg => AnalysisUtil.GetMemberInfo(AppType, SendId)?.HeadImg;
        /// <summary>
        /// 发送者名称
        /// </summary>
        public string SendName
        {
            get
            {
                // A sender name given at construction takes priority; an empty string counts as
                // absent, so the member lookup by AppType and SendId is used instead, which may
                // yield null.
                if (!string.IsNullOrEmpty(_sendName))
                {
                    return _sendName;
                }
                else
                {
                    return AnalysisUtil.GetMemberInfo(AppType, SendId)?.Name;
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether 是否是删除的消息
        /// </summary>
        public bool IsDelete { get; set; }
    }
    /// <summary>
    /// 聊天多媒体信息
    /// </summary>
    public class AnalysisMediaInfo
    {
        /// <summary>
        /// MediaName can only be overridden here; later it is derived from BackupPath on each read.
        /// </summary>
        public AnalysisMediaInfo(string mediaName = null)
        {
            _mediaName = mediaName;
        }
        private string _mediaName;
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize => AnalysisUtil.GetFileSize(BackupPath);
        /// <summary>
        /// 媒体类型
        /// </summary>
        public MediaType MediaType { get; set; }
        /// <summary>
        /// The app the media belongs to: a photo, or a note's, calendar's or reminder's attachment.
        /// </summary>
        public AppType AppType { get; set; }
        /// <summary>
        /// When the media was made, when known.
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// Whether the media was deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// 媒体Id
        /// </summary>
        public string MediaId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string MediaName
        {
            get
            {
                // An explicit name passed to the constructor wins; otherwise the name falls back
                // to the file name of BackupPath, and to an empty string (never null) when no
                // backup path is set.
                if (string.IsNullOrEmpty(_mediaName))
                {
                    if (!string.IsNullOrEmpty(BackupPath))
                    {
                        return System.IO.Path.GetFileName(BackupPath);
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                else
                {
                    return _mediaName;
                }
            }
        }
        /// <summary>
        /// 下载网址
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 相对路径
        /// </summary>
        public string RelativePath { get; set; }
        /// <summary>
        /// 备份路径
        /// </summary>
        public string BackupPath { get; set; }
        /// <summary>
        /// 视频关键帧图片
        /// </summary>
        public string VideoImage
        {
            get
            {
                // Only video media gets a keyframe image; every other media type returns null
                // without touching the backup file.
                if (!MediaType.Video.Equals(MediaType)) return null;
                return AnalysisUtil.GetVideoImage(BackupPath);
            }
        }
        /// <summary>
        /// 播放总时间
        /// </summary>
        public long PlayTotalMilliseconds
        {
            get
            {
                // Play length is looked up only for video and audio; any other media type reports
                // 0 without reading the backup file.
                if (!MediaType.Video.Equals(MediaType) && !MediaType.Audio.Equals(MediaType)) return 0;
                return AnalysisUtil.GetPlayTotalMilliseconds(BackupPath);
            }
        }
        /// <summary>
        /// The play length in seconds.
        /// </summary>
        public double Duration => PlayTotalMilliseconds / 1000d;
    }
}
