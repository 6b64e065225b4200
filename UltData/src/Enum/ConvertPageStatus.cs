namespace UltData.Enum
{
    public enum ConvertPageStatus
    {
        ConvertBefore,
        Converting,
        ConvertAfter,
        Saving,
        SaveSuccess,
        SaveFail
    }
}
