namespace UltData.Enum
{
    /// <summary>
    /// Process status codes: STATUS_PENDING is what GetExitCodeProcess gives while a process runs.
    /// </summary>
    public enum ImageFileMachine
    {
        STATUS_PENDING = 0x103
    }
}
