using AppService.Component;
using DeviceProcessor.Extends;
using DeviceProcessor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using UltData.Base;
using UltData.Controls;
using UltData.ViewModels.Manager.Reminders;

namespace UltData.Views.Manager.Reminders
{
    /// <summary>
    /// RemindersView.xaml 的交互逻辑
    /// </summary>
    public partial class RemindersView : System.Windows.Controls.UserControl
    {
        private ILanguageService LanService;
        public RemindersView()
        {
            InitializeComponent();
            DataContext = RemindersVM.Instance;
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the preview; a single click passes through.
            if (e.ClickCount < 2)
            {
                return;
            }
            PhotoItem item = sender as PhotoItem;
            AttachSourceModel attachmodel = item.DataContext as AttachSourceModel;
            // Attachments come from the reminder bound to ct, so the preview lists every image of
            // that reminder.
            RemindersModel remindersModel = ct.DataContext as RemindersModel;
            List<CYSAREX.Preview.Interfaces.IPreview> previews = new List<CYSAREX.Preview.Interfaces.IPreview>();
            CYSAREX.Preview.Interfaces.IPreview preview;
            foreach (AttachSourceModel filemode in remindersModel.ImageSources)
            {
                PreviewBase previewBase = new PreviewBase
                {
                    Path = filemode.FilePath,
                    FileName = string.IsNullOrEmpty(filemode.ThumbPath) ? Path.GetFileName(filemode.FilePath) : Path.GetFileName(filemode.ThumbPath),
                    PreviewImage = filemode.ThumbPath
                };
                // A size that cannot be read is left unset rather than stopping the preview.
                try
                {
                    if (File.Exists(filemode.FilePath))
                    {
                        previewBase.FileSize = new FileInfo(filemode.FilePath).Length;
                    }
                }
                catch { }
                // The file type comes from the file path, not the thumbnail. A backup file has no
                // extension (Others); the attachments are the reminder's images, so it is typed as
                // an image and the preview judges it by its file name, showing the unsupported or
                // failed state for a file it cannot show.
                var mediaType = DeviceProcessor.Utils.FileUtil.GteFileType(filemode.FilePath);
                previewBase.Type = mediaType == DeviceProcessor.Enums.Interlayers.MediaType.Others ? CYSAREX.Preview.Enums.FileType.Image : mediaType.ToEnum<CYSAREX.Preview.Enums.FileType>();
                previews.Add(previewBase);
            }
            // The clicked attachment is matched by FilePath; with no match the preview gets null
            // as its start item.
            var preItems = previews.FirstOrDefault(x => x.Path == attachmodel.FilePath);
            preview = preItems;
            Photo.PreviewWindow.Show(previews, preview, false);
        }
    }
}
