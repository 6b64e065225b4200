namespace UltData.ViewModels.Manager.Attachments
{
    /// <summary>
    /// Values run 0 to 17 in declared order; inserting a member renumbers those after it.
    /// </summary>
    public enum SelectedAttachType
    {
        AppPhoto,
        AppVideo,
        AppAudio,
        AppDocument,
        Message,
        Note,
        Calendar,
        Reminder,
        CallRecording,
        Calculator,
        Whatsapp,
        Wechat,
        Line,
        Viber,
        KakaoTalk,
        Kik,
        Instagram,
        iCloud
    }
}
