namespace UltData.Enum
{
    public enum RecoverStatus
    {
        Recovering,
        RecoverSucc,
        RecoverFail
    }
}
