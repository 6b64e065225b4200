namespace UltData.Enum
{
    /// <summary>
    /// One cache database per member, named after it (e.g. "Photo.db").
    /// </summary>
    public enum DataCacheType
    {
        Photo,
        VideoInPhoto,
        TvVideo,
        Music,
        AppPhoto,
        AppVideo,
        AppAudio,
        AppDocument,
        Contacts,
        Message,
        MessageAttach,
        CallHistory,
        FaceTime,
        Notes,
        NotesAttach,
        Calendar,
        CalendarAttach,
        Reminder,
        ReminderAttach,
        Safari,
        SafariHistory,
        VoiceMemos,
        CallRecording,
        CallRecordingAttach,
        CalculatorHistory,
        CalculatorMathNotes,
        CalculatorAttach,
        WhatsApp,
        WhatsAppAttach,
        WeChat,
        WeChatAttach,
        LINE,
        LINEAttach,
        Viber,
        ViberAttach,
        ViberCallRecording,
        KakaoTalk,
        KakaoTalkAttach
    }
}
