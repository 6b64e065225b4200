namespace UltData.Enum
{
    /// <summary>
    /// Messenger token: the preview's check state of a file changed.
    /// </summary>
    public enum TypeCheckToken
    {
        Checked
    }
}
