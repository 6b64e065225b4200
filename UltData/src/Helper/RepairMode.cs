namespace UltData.Helper
{
    public enum RepairMode
    {
        Normal,
        /// <summary>
        /// Advance adds -e to the irestore arguments; Normal leaves it out.
        /// </summary>
        Advance
    }
}
