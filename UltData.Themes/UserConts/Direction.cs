namespace UltData.Themes.UserConts
{
    /// <summary>
    /// The way a new page slides in.
    /// </summary>
    public enum Direction
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }
}
