namespace UltData.Enum
{
    /// <summary>
    /// Cancel (0) is also what a dialog closed without a button gives.
    /// </summary>
    public enum WindowDialogResult
    {
        Cancel,
        True,
        False
    }
}
