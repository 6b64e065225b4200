namespace UltData.Enum
{
    public enum ClickFunctionType
    {
        Public,
        Menu
    }
}
