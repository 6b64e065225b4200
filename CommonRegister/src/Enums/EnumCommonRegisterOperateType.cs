namespace CommonRegister.Enums
{
    /// <summary>
    /// The register operation that a view-model callback reports on.
    /// </summary>
    public enum EnumCommonRegisterOperateType
    {
        None
    }
}
