using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;

namespace UltData.Base
{
    /// <summary>
    /// A plain file handed to the preview window.
    /// </summary>
    public class PreviewBase : IPreview
    {
        public bool IsSelected { get; set; }

        public string Path { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string PreviewImage { get; set; }

        public FileType Type { get; set; }
    }
}
