namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// The kind of media file a chat attachment is.
    /// </summary>
    public enum MediaType
    {
        None,
        Image,
        Video,
        Audio,
        Document,
        Others,
        Photo = Image,
        Documents = Document,
        Music = Audio
    }
}
