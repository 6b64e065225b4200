namespace UltData.Enum
{
    public enum RepairSystemStep
    {
        STEP_DECOMPRESSION,
        STEP_VERIFY,
        STEP_REPAIR
    }
}
