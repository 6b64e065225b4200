namespace CYSAREX.Preview.Interfaces
{
    using CYSAREX.Preview.Enums;

    /// <summary>
    ///   可预览的文件
    /// </summary>
    public interface IPreview
    {
        /// <summary>
        ///   文件类型
        /// </summary>
        FileType Type { get; set; }

        /// <summary>
        ///   本地文件路径
        /// </summary>
        string Path { get; set; }

        /// <summary>
        ///   文件名(路径没有后缀时以它判断格式)
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        ///   文件大小(字节)
        /// </summary>
        long FileSize { get; set; }

        /// <summary>
        ///   是否勾选
        /// </summary>
        bool IsSelected { get; set; }
    }
}
