namespace UltData.Enum
{
    /// <summary>
    /// Result codes the views hand back to their callers as int.
    /// </summary>
    public enum BakCodeResult
    {
        BaK_OK = 0,
    }
}
