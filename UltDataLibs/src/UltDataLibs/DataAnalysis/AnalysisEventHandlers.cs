using System;
using System.Collections.Generic;

namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// The events of DataAnalysisWrapper. The sender is always the wrapper that raised the event.
    /// </summary>
    public delegate void AnalysisProgressEventHandler(object sender, double percent);
    /// <summary>
    /// code reaches the handler exactly as it was passed to SendAnalysisError, with no mapping.
    /// </summary>
    public delegate void AnalysisErrorEventHandler(object sender, int code);
    public delegate void AnalysisUninitEventHandler(object sender);
    public delegate void AnalysisFinishEventHandler(object sender);
    /// <summary>
    /// flag 1 opens one pending task of the given type and flag 0 closes one.
    /// </summary>
    public delegate void AnalysisUndoneEventHandler(object sender, int flag, int type);
    /// <summary>
    /// dataType is the EnumScanType value whose analysis has finished.
    /// </summary>
    public delegate void AnalysisOneTypeFinishEventHandler(object sender, Enum dataType);
    /// <summary>
    /// The photo, video and music handlers share this shape: a batch list plus IsLast, which the
    /// wrapper passes through unchanged.
    /// </summary>
    public delegate void AnalysisPhotoEventHandler(object sender, List<StructPhotoData> data, bool IsLast);
    public delegate void AnalysisVideosEventHandler(object sender, List<StructPhotoData> data, bool IsLast);
    public delegate void AnalysisMusicEventHandler(object sender, List<StructPhotoData> data, bool IsLast);
    /// <summary>
    /// dataType is typed as Enum, so a subscriber has to cast it or compare it against the enum
    /// type it expects. A boxed value of a different enum type never equals it.
    /// </summary>
    public delegate void AnalysisMediaEventHandler(object sender, StructMediaData data, Enum dataType);
    public delegate void AnalysisCallEventHandler(object sender, StructCallData data);
    public delegate void AnalysisSafariBookmarkEventHandler(object sender, StructSafariBookmarkData data);
    public delegate void AnalysisContactEventHandler(object sender, StructContactData data);
    public delegate void AnalysisCalculatorEventHandler(object sender, StructCalculatorData data);
    public delegate void AnalysisSMSEventHandler(object sender, StructSMSData data);
    public delegate void AnalysisNoteEventHandler(object sender, StructNoteData data);
    public delegate void AnalysisCalendarEventHandler(object sender, StructCalendarData data);
    public delegate void AnalysisReminderEventHandler(object sender, StructReminderData data);
    public delegate void AnalysisSafariHistoryEventHandler(object sender, StructSafariHistoryData data);
    public delegate void AnalysisWechatEventHandler(object sender, StructWechatData data);
    public delegate void AnalysisVoiceMemoEventHandler(object sender, StructVoiceMemoData data);
    /// <summary>
    /// Messenger results reuse StructContactData rather than a message type.
    /// </summary>
    public delegate void AnalysisMessengerEventHandler(object sender, StructContactData data);
    public delegate void AnalysisViberCallEventHandler(object sender, StructViberCallData data);
    public delegate void AnalysisViberMsgEventHandler(object sender, StructWechatSession data);
    public delegate void AnalysisVoiceMailEventHandler(object sender, StructVoiceMailData data);
    public delegate void AnalysisWhatsappEventHandler(object sender, StructWechatSession data);
    public delegate void AnalysisLineEventHandler(object sender, StructWechatData data);
    public delegate void AnalysisInstagramEventHandler(object sender, StructWechatData data);
    public delegate void AnalysisKakaoTalkEventHandler(object sender, StructWechatSession data);
    public delegate void AnalysisKikEventHandler(object sender, StructWechatData data);
    /// <summary>
    /// The host downloads the media and returns where it can now be read.
    /// </summary>
    public delegate string DownloadMediaEventHandler(object sender, DownloadMedia data);
    /// <summary>
    /// Both paths arrive as plain strings, and the wrapper does not check either one before
    /// sending.
    /// </summary>
    public delegate void VideoImageEventHandler(object sender, string video, string image);
}
