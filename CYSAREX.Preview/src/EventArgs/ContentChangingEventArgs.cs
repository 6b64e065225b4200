namespace CYSAREX.Preview.EventArgs
{
    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;

    /// <summary>
    ///   预览内容切换前(处理者可准备文件, 或置 IsError 和 Error 拦下预览)
    /// </summary>
    public class ContentChangingEventArgs : System.EventArgs
    {
        public ContentChangingEventArgs(IPreview item) => Item = item;

        public IPreview Item { get; }

        public PreviewErrorType Error { get; set; }

        /// <summary>
        /// Verify reads IsError first. Error is used only when IsError is true.
        /// </summary>
        public bool IsError { get; set; }
    }
}
