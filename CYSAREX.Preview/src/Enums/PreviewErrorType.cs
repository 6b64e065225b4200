namespace CYSAREX.Preview.Enums
{
    /// <summary>
    ///   预览错误
    /// </summary>
    public enum PreviewErrorType
    {
        None,

        /// <summary>
        ///   加载超时
        /// </summary>
        Timeout,

        /// <summary>
        ///   文件超过大小限制
        /// </summary>
        MaxSize,

        /// <summary>
        ///   不支持的格式
        /// </summary>
        UnsupportedFormats,

        /// <summary>
        ///   其它错误(如从设备取文件失败)
        /// </summary>
        Unknown,

        // 预览窗口对同一错误的叫法
        OverSize = MaxSize,
        Unsupported = UnsupportedFormats
    }
}
