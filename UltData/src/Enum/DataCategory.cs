namespace UltData.Enum
{
    public enum DataCategory
    {
        VideoPhoto,
        MemOther,
        SmsCallHistory,
        ThirdApp,
        iCloud
    }
}
