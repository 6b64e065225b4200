namespace CYSAREX.Preview.Enums
{
    /// <summary>
    ///   预览文件的类型(决定预览模板, 图片和文档还要检查后缀)
    /// </summary>
    public enum FileType
    {
        /// <summary>
        ///   图片(默认值)
        /// </summary>
        Image,

        /// <summary>
        ///   音频
        /// </summary>
        Audio,

        /// <summary>
        ///   视频
        /// </summary>
        Video,

        /// <summary>
        ///   文档
        /// </summary>
        Document,

        /// <summary>
        ///   其它文件
        /// </summary>
        File,

        /// <summary>
        ///   转换出的数据
        /// </summary>
        Data,

        /// <summary>
        ///   未知
        /// </summary>
        Unkown,

        // 程序中其它版本对同一类型的叫法
        IMAGE = Image,
        Photo = Image,
        Picture = Image,
        MEDIA = Image,
        AUDIO = Audio,
        VoiceMiemo = Audio,
        VIDEO = Video,
        NONE = Unkown
    }
}
