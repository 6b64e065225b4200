// Stand-in for the Windows API Code Pack (outside code, not served): the folder picker and the known
// Downloads folder, plainly on top of the WinForms dialogs.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool Multiselect { get; set; }
        /// <summary>The WinForms dialogs show file-system items and the places list anyway.</summary>
        public bool AllowNonFileSystemItems { get; set; }
        public bool ShowPlacesList { get; set; }
        public string DefaultDirectory { get; set; }
        /// <summary>The folder or file chosen.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = DefaultDirectory ?? string.Empty })
                {
                    if (dialog.ShowDialog() != DialogResult.OK) return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }
            using (var dialog = new OpenFileDialog { InitialDirectory = DefaultDirectory, CheckPathExists = EnsurePathExists, Multiselect = Multiselect })
            {
                if (dialog.ShowDialog() != DialogResult.OK) return CommonFileDialogResult.Cancel;
                FileName = dialog.FileName;
                return CommonFileDialogResult.Ok;
            }
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class FileSystemKnownFolder
    {
        internal FileSystemKnownFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public static class KnownFolders
    {
        /// <summary>The Downloads folder in the user's profile.</summary>
        public static FileSystemKnownFolder Downloads => new FileSystemKnownFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
    }
}
