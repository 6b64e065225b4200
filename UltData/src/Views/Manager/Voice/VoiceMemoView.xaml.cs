/*
 * Opens the preview window on a double-clicked voice memo. The item under the pointer is found
 * with DispacherHelper.GetElementFromPoint, and all items of VoiceMemoVM.Instance are passed as
 * previews so the window can move between them. A change of check state in the window is passed
 * back through SetDataChecked.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AppService.Component;

namespace UltData.Views.Manager.Voice
{
    /// <summary>
    /// VoiceMemoView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceMemoView : System.Windows.Controls.UserControl
    {
        private ILanguageService LanService;

        public VoiceMemoView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.Voice.VoiceMemoVM.Instance;
        }

        private void Dg_BackupBrowser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = Helper.DispacherHelper.GetElementFromPoint(sender as System.Windows.Controls.ItemsControl, e.GetPosition(sender as System.Windows.Controls.ItemsControl));

            var previews = new List<CYSAREX.Preview.Interfaces.IPreview>();
            // All items go into the list, so the window can step through memos other than the one
            // clicked.
            foreach (CYSAREX.Preview.Interfaces.IPreview preview in ViewModels.Manager.Voice.VoiceMemoVM.Instance.Items)
            {
                previews.Add(preview);
            }

            // Clicks on headers, empty space or any element that is not an IPreview open nothing.
            if (element is CYSAREX.Preview.Interfaces.IPreview selectedPreview)
            {
                var view = Photo.PreviewWindow.Show(previews, selectedPreview, false);
                view.CheckedChanged += (object s, System.Windows.RoutedEventArgs arg) =>
                {
                    ViewModels.Manager.Voice.VoiceMemoVM.Instance.SetDataChecked();
                };
            }
        }
    }
}
