/*
 * Code-behind for the list of other attachments. It sets the bound category's TypeName from the
 * ListView_Document_Others key on load and on each language change, and opens a preview on double
 * click. Loaded subscribes to the language service, and Unloaded removes that subscription and
 * both lifecycle handlers. Unlike the audio and document views, it handles only an
 * AttachmentsModelVM DataContext and passes all of its items to the preview.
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
    /// OtherAttView.xaml 的交互逻辑
    /// </summary>
    public partial class OtherAttView : UserControl
    {
        /// <summary>
        /// Set in Loaded and used by Unloaded to detach the language handler.
        /// </summary>
        private ILanguageService _languageSer;
        private ILanguageService LanService;
        public OtherAttView()
        {
            InitializeComponent();
            Unloaded -= AudioAttView_Unloaded;
            Unloaded += AudioAttView_Unloaded;
            Loaded -= OtherAttView_Loaded;
            Loaded += OtherAttView_Loaded;
        }

        private void OtherAttView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an AttachmentsModelVM DataContext gets a label; any other DataContext is left
            // unchanged.
            var vm = this.DataContext as AttachmentsModelVM;
            if (vm != null)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Others");
            }

            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }

        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            var vm = this.DataContext as AttachmentsModelVM;
            if (vm != null)
            {
                vm.TypeName = Components.LanSer.GetString("ListView_Document_Others");
            }
        }

        private void AudioAttView_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= AudioAttView_Unloaded;
            Loaded -= OtherAttView_Loaded;
            _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
        }

        private void Ic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A click on empty space yields null, which fails the AttachOtherDocModel pattern
            // below, so nothing opens.
            var item = DispacherHelper.GetElementFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender));
            if (this.DataContext is AttachmentsModelVM vm)
            {
                if (item is AttachOtherDocModel photo)
                {
                    var previewlist = new List<CYSAREX.Preview.Interfaces.IPreview>();
                    // Items are not filtered: each one is cast to IPreview, so every entry in
                    // Items has to implement it or the cast throws.
                    foreach (CYSAREX.Preview.Interfaces.IPreview o in vm.Items)
                    {
                        previewlist.Add(o);
                    }

                    // The preview starts at the clicked item and relays each CheckedChanged to
                    // SetDataChecked with a fresh object.
                    Views.Manager.Photo.PreviewWindow.Show(previewlist, photo).CheckedChanged += delegate (object s, RoutedEventArgs arg)
                    {
                        vm.SetDataChecked(new object());
                    };
                }
            }
        }
    }
}
