/*
 * Code-behind for the audio attachment list. It labels the bound category with the localized audio
 * name on load and on each language change. It shows the status element when the Instagram
 * attachment type is selected, and opens a preview on double click. The Unloaded handler removes
 * the language subscription made in Loaded, along with both lifecycle handlers. The preview gets
 * its audio items from whichever view model is the DataContext, starts at the clicked item, and
 * relays the window's CheckedChanged events back to that view model's SetDataChecked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AppService.Component;
using AppService.Core;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.Attachments;
using Microsoft.Win32;

namespace UltData.Views.Manager.Attachments
{
    /// <summary>
    /// AudioAttView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioAttView : UserControl
    {
        /// <summary>
        /// Assigned in Loaded and read in Unloaded to unsubscribe the language handler.
        /// </summary>
        private ILanguageService _languageSer;
        private ILanguageService LanService;
        public AudioAttView()
        {
            InitializeComponent();
            Unloaded -= AudioAttView_Unloaded;
            Unloaded += AudioAttView_Unloaded;
            Loaded -= AudioAttView_Loaded;
            Loaded += AudioAttView_Loaded;
        }

        

        private void AudioAttView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an AttachmentsModelVM DataContext gets a label; any other DataContext is left
            // unchanged.
            var vm = this.DataContext as AttachmentsModelVM;
            if (vm != null)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Audios");
            }

            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }

            // Reads the shared AttachmentsVM.Instance, so the check reflects the attachment type
            // selected there when the view loads. This code only ever makes the status element
            // visible.
            if (AttachmentsVM.Instance.SelectedAttType == SelectedAttachType.Instagram)
            {
                status.Visibility = Visibility.Visible;
            }
        }

        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            var vm = this.DataContext as AttachmentsModelVM;
            if (vm != null)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Audios");
            }
        }

        private void AudioAttView_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= AudioAttView_Unloaded;
            Loaded -= AudioAttView_Loaded;
            _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
        }

        private void Ic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Finds the data item under the mouse; a click on empty space returns null and is
            // ignored.
            var item = DispacherHelper.GetElementFromPoint((ItemsControl) sender, e.GetPosition((ItemsControl) sender));
            if (item == null)
            {
                return;
            }

            if (this.DataContext is AttachmentsModelVM vm)
            {
                var previewlist = new List<CYSAREX.Preview.Interfaces.IPreview>();
                // Keeps only AttachAudioModel entries, so other item types in the category are
                // left out of the preview.
                foreach (var o in vm.Items)
                {
                    if (o is AttachAudioModel v)
                    {
                        previewlist.Add(v);
                    }
                }

                if (item is AttachAudioModel audio)
                {
                    // Opens the preview at the clicked audio. Every check toggle in the preview
                    // window then calls SetDataChecked with a fresh object.
                    Views.Manager.Photo.PreviewWindow.Show(previewlist, audio).CheckedChanged += delegate (object s, RoutedEventArgs arg)
                    {
                        vm.SetDataChecked(new object());
                    };
                }
            }
            else if (this.DataContext is AppDataVM dataVm)
            {
                if (item is AttachAudioModel data)
                {
                    var previewlist = new List<CYSAREX.Preview.Interfaces.IPreview>();
                    // This foreach casts each item to AttachAudioModel, so this path expects Items
                    // to hold only audio models; any other type throws InvalidCastException.
                    foreach (AttachAudioModel o in dataVm.Items)
                    {
                        previewlist.Add(o);
                    }

                    Views.Manager.Photo.PreviewWindow.Show(previewlist, data).CheckedChanged += delegate (object s, RoutedEventArgs arg)
                    {
                        dataVm?.SetDataChecked(new object());
                    };
                }
            }
        }
    }
}
