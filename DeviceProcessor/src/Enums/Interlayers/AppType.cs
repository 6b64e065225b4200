namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// The app a chat, member or record comes from.
    /// </summary>
    public enum AppType
    {
        None,
        SMS,
        WhatsApp,
        WeChat,
        Line,
        Kik,
        Viber,
        KakaoTalk,
        Instagram,
        Photo,
        Notes,
        Calendar,
        Reminder,
        Contact
    }
}
