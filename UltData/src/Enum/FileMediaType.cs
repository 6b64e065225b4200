namespace UltData.Enum
{
    public enum FileMediaType
    {
        AppPhoto,
        AppVideo,
        AppAudio,
        AppDocument,
        Videos,
        Music,
        iCloud
    }
}
