using System.Collections.Concurrent;
using System.Collections.Generic;
using UltData.Views;

namespace UltData.Model
{
    /// <summary>
    /// Values shared across the program: the one main view, the iCloud save folder, the file
    /// groups by extension (lower case, without the dot) and the cached video still frames.
    /// </summary>
    public static class CommonVar
    {
        private static MainView _mainView;

        /// <summary>
        /// Created on first use, which must be on the UI thread.
        /// </summary>
        public static MainView MainView => _mainView ?? (_mainView = new MainView());

        public static string iColudSavePath { get; set; }

        /// <summary>
        /// Order of the iCloud Drive file groups; the keys are also their language keys.
        /// </summary>
        public static readonly List<string> iCloudFolderSorts = new List<string>
        {
            "ListView_Document_Photos", "ListView_Document_Videos", "ListView_Document_Audios",
            "ListView_Document_Phone", "Archives", "ListView_Document_Others"
        };

        public static readonly HashSet<string> Docs = new HashSet<string>
        {
            "doc", "docx", "xls", "xlsx", "ppt", "pptx", "pdf", "txt", "rtf", "csv", "pages", "numbers", "key", "epub", "html", "htm", "xml", "json"
        };

        public static readonly HashSet<string> Images = new HashSet<string>
        {
            "jpg", "jpeg", "png", "gif", "bmp", "heic", "heif", "tif", "tiff", "webp"
        };

        public static readonly HashSet<string> Videos = new HashSet<string>
        {
            "mov", "mp4", "m4v", "avi", "3gp", "mkv", "wmv", "flv"
        };

        public static readonly HashSet<string> Audios = new HashSet<string>
        {
            "mp3", "m4a", "aac", "wav", "amr", "caf", "flac", "ogg", "wma", "aiff"
        };

        public static readonly HashSet<string> Files = new HashSet<string>
        {
            "zip", "rar", "7z", "tar", "gz", "bz2"
        };

        /// <summary>
        /// Video path to the temp JPEG of its first frame.
        /// </summary>
        public static readonly ConcurrentDictionary<string, string> VideoImages = new ConcurrentDictionary<string, string>();
    }
}
