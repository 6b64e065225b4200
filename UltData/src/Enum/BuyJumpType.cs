namespace UltData.Enum
{
    public enum BuyJumpType
    {
        None,
        Direct,
        Indirect
    }
}
