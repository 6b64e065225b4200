namespace UltData.Enum
{
    public enum MessageContentType
    {
        None,
        Text,
        Image,
        Video,
        Audio,
        File,
        Location,
        PersonCard,
        Notify,
        Subject
    }
}
