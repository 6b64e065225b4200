namespace UltData.ViewModels.Manager.Note
{
    /// <summary>
    /// The NoteItemModel.NoteType codes: text, picture (or drawing), video and audio.
    /// </summary>
    public static class NoteContentType
    {
        public const int String = 1;
        public const int Picture = 2;
        public const int Video = 4;
        public const int Audio = 5;
    }
}
