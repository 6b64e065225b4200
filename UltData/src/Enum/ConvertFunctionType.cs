namespace UltData.Enum
{
    public enum ConvertFunctionType
    {
        HeicToJpg,
        EpubToPdf
    }
}
