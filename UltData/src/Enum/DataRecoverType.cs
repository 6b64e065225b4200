namespace UltData.Enum
{
    public enum DataRecoverType
    {
        RecoverToPC,
        RecoverToDevice,
        Export
    }
}
