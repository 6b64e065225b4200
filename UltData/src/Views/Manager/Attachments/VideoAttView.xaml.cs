/*
 * Shows a list of video attachments and turns presses on them into either check toggling or a
 * preview. On load it writes a localized type name into an AttachmentsModelVM DataContext and
 * keeps it current through the language service until unload. Left-button presses are counted
 * against a 200 ms timer. A lone press toggles the item's check state when the timer ticks. A
 * second press inside that window instead hands the item to ScanImageCommand or opens a
 * PreviewWindow built from an AppDataVM's items. Each item's thumbnail is read from disk when the
 * item loads, with an application resource as the fallback.
 */
namespace UltData.Views.Manager.Attachments
{
    using System;
    using System.Collections.Generic;
    using AppService.Component;
    using AppService.Core;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using CYSAREX.Preview.Interfaces;
    using UltData.Controls;
    using UltData.ViewModels.Manager.Attachments;
    using UltData.Views.Manager.Photo;
    using System.IO;

    /// <summary>
    /// VideoAttView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoAttView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Resolved on load; the unload handler unsubscribes through it without a null check, so it
        /// must be set by then.
        /// </summary>
        private ILanguageService _languageSer;
        /// <summary>
        /// Count of presses in the current 200 ms window; an even count means a double press.
        /// </summary>
        private int i;
        /// <summary>
        /// Set by a detected double press and cleared by the next timer tick; while it is set, the
        /// tick's SelectFileDirectory call does not toggle anything.
        /// </summary>
        private bool hasDoubleClick;
        /// <summary>
        /// Item under the most recent press, used by the preview and by the delayed toggle.
        /// </summary>
        private AttachVideoModel currentModel;

        public VideoAttView()
        {
            InitializeComponent();
            Unloaded -= AudioAttView_Unloaded;
            Unloaded += AudioAttView_Unloaded;
            Loaded -= VideoAttView_Loaded;
            Loaded += VideoAttView_Loaded;
        }

        /// <summary>
        /// 该方法在标签在控件开始呈现时进行通知。
        /// </summary>
        /// <param name="sender">对象本身</param>
        /// <param name="e">事件参数</param>
        private void VideoAttView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an AttachmentsModelVM gets a type name; other DataContext types are left
            // unchanged here.
            if (this.DataContext is AttachmentsModelVM vm)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Videos");
            }

            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                // Unsubscribing first keeps a single subscription if Loaded fires again on the
                // same instance.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }

        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            if (this.DataContext is AttachmentsModelVM vm)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Videos");
            }
        }


        /// <summary>
        /// Audios the att view_ unloaded.
        /// </summary>
        /// <param name="sender">对象本身</param>
        /// <param name="e">事件参数</param>
        private void AudioAttView_Unloaded(object sender, RoutedEventArgs e)
        {
            // The Loaded handler is detached as well, so if this instance is loaded again, the
            // type name and the language subscription are not set up again.
            Unloaded -= AudioAttView_Unloaded;
            Loaded -= VideoAttView_Loaded;
            _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
        }

        /// <summary>
        /// Grid_PreviewMouseLeftButtonDowns the specified sender.
        /// </summary>
        /// <param name="sender">对象本身</param>
        /// <param name="e">事件参数</param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Throws if sender is not a FileImage; model is null when the item's DataContext is
            // not an AttachVideoModel.
            AttachVideoModel model = (sender as FileImage).DataContext as AttachVideoModel;
            currentModel = model;

            i++;

            // A new timer is made for each press. Single press: at 0 ms i=1 and timer A starts; at
            // 200 ms its tick resets i and SelectFileDirectory toggles the item. Double press: a
            // press at 120 ms makes i=2, starts and stops timer B, and opens the preview. Timer A
            // still ticks at 200 ms, but hasDoubleClick is true, so nothing is toggled before the
            // flag is cleared.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += (s, e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
                // Must run before the flag is cleared, since the flag is what suppresses the
                // toggle after a double press.
                SelectFileDirectory();
                hasDoubleClick = false;
            };
            timer.IsEnabled = true;

            // Reached on the second press within a window; stopping only this press's timer leaves
            // the first press's timer to tick later.
            if (i % 2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = true;


                if (this.DataContext is AttachmentsModelVM vm)
                {
                    // The command receives the view model and the pressed item under the keys
                    // context1 and context2.
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("context1", vm);
                    dic.Add("context2", model);
                    vm.ScanImageCommand.Execute(dic);
                    return;
                }

                if (this.DataContext is AppDataVM appVM)
                {
                    if (currentModel is AttachVideoModel selectModel)
                    {
                        List<IPreview> previews = new List<IPreview>();
                        // The cast in the foreach requires every entry in Items to be an
                        // AttachVideoModel; any other entry throws InvalidCastException.
                        foreach (AttachVideoModel item in appVM.Items)
                        {
                            previews.Add(item);
                        }
                        var preview = PreviewWindow.Show(previews, selectModel, false);
                        // Any check change inside the preview makes the view model run
                        // SetDataChecked with a new plain object rather than a specific item.
                        preview.CheckedChanged += (s, arg) =>
                        {
                            appVM?.SetDataChecked(new object());
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the checked state of the current item after a single click.
        /// </summary>
        private void SelectFileDirectory()
        {
            // Skipped after a double press; AttachmentsModelVM is tried before AppDataVM, so at
            // most one command runs.
            if (!hasDoubleClick)
            {

                if(this.DataContext is AttachmentsModelVM vm)
                {
                    vm.SetDataCheckedCommand.Execute(currentModel);
                    return;
                }
                
                if(this.DataContext is AppDataVM appVM)
                {
                    appVM.SetDataCheckedCommand.Execute(currentModel);
                }
            }
        }

        /// <summary>
        /// Gets the thumb image.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>BitmapImage.</returns>
        private BitmapImage GetThumbImage(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    // FileShare.Read lets other readers open the file while the image is being
                    // read.
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        try
                        {
                            var source = new BitmapImage();
                            source.BeginInit();
                            source.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                            // OnLoad decodes the whole image during EndInit, so the stream can be
                            // closed when the using block ends. Freeze then makes the bitmap
                            // immutable and usable from other threads.
                            source.CacheOption = BitmapCacheOption.OnLoad;
                            source.StreamSource = fileStream;
                            source.EndInit();
                            source.Freeze();
                            return source;
                        }
                        catch (Exception)
                        {
                            // On a decode failure it falls back to the ImagePreview application
                            // resource, which is null if the resource is missing or is not a
                            // BitmapImage.
                            return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
                        }
                    }
                }
                catch (Exception)
                {
                    // A failure to open the file, such as access being denied, takes the same
                    // fallback.
                    return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
                }
            }
            else
            {
                // A missing file, or a null or empty path for which File.Exists returns false,
                // also gets the fallback.
                return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
            }
        }

        private void PhotoItem_Loaded(object sender, RoutedEventArgs e)
        {
            PhotoItem item = sender as PhotoItem;
            var model = item.DataContext as AttachVideoModel;
            // The thumbnail is loaded only when none is set, so an item loaded again keeps its
            // image; the file is read synchronously on the UI thread.
            if (model != null && item.imgPre.Source == null)
            {
                item.imgPre.Source = this.GetThumbImage(model.ImgSource);
            }
        }
    }
}
