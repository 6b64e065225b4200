namespace CommonRegister.Enums
{
    /// <summary>
    /// How a register operation ended.
    /// </summary>
    public enum EnumResultType
    {
        None
    }
}
