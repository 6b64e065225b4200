namespace UltData.Model
{
    public enum RepairSystemStatus
    {
        Start,
        Preparing,
        Repairing,
        Succeed,
        Failed
    }
}
