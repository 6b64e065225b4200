namespace UltData.Helper
{
    public enum RepairSystemStatus
    {
        /// <summary>
        /// RepairSystemHelper never raises Start; a run begins at Preparing.
        /// </summary>
        Start,
        Preparing,
        Repairing,
        Succeed,
        Failed
    }
}
