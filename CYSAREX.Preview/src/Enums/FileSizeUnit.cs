namespace CYSAREX.Preview.Enums
{
    /// <summary>
    ///   文件大小单位(1024进制)
    /// </summary>
    public enum FileSizeUnit
    {
        /// <summary>
        /// Each unit is 1024 times the previous one, and GetFileSize relies on this.
        /// </summary>
        KB,
        MB,
        GB,
        TB
    }
}
