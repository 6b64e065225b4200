namespace UltData.Enum
{
    public enum AttachmentsType
    {
        Photos,
        Videos,
        Audios,
        Documents,
        Others
    }
}
