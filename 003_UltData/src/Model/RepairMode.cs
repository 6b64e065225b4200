namespace UltData.Model
{
    public enum RepairMode
    {
        Normal,
        Advance
    }
}
