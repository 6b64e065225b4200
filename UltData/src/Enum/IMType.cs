namespace UltData.Enum
{
    public enum IMType
    {
        WhatsApp,
        WeChat,
        Line,
        Viber,
        KakaoTalk,
        Kik,
        Instagram
    }
}
