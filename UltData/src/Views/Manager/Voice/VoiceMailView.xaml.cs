/*
 * Opens the preview window on a double-clicked voicemail. The item under the pointer is found with
 * DispacherHelper.GetElementFromPoint, and every item of VoiceMailVM.Instance is passed as a
 * preview so the window can move between them. Ticking or unticking in the window calls
 * SetDataChecked on the view model.
 */
using System.Collections.Generic;
using System.Windows.Input;
using AppService.Component;
using DeviceProcessor.Extends;

namespace UltData.Views.Manager.Voice
{
    /// <summary>
    /// VoiceMailView.xaml 的交互逻辑
    /// </summary>
    public partial class VoiceMailView : System.Windows.Controls.UserControl
    {
        private ILanguageService LanService;

        public VoiceMailView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.Voice.VoiceMailVM.Instance;
        }

        private void Dg_BackupBrowser_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = Helper.DispacherHelper.GetElementFromPoint(sender as System.Windows.Controls.ItemsControl, e.GetPosition(sender as System.Windows.Controls.ItemsControl));
            var previews = new List<CYSAREX.Preview.Interfaces.IPreview>();
            // The whole list is collected before the hit test is checked, and the window starts at
            // the clicked item within it.
            foreach (CYSAREX.Preview.Interfaces.IPreview preview in ViewModels.Manager.Voice.VoiceMailVM.Instance.Items)
            {
                previews.Add(preview);
            }

            // A double-click that lands on anything other than an IPreview item opens nothing.
            if (element is CYSAREX.Preview.Interfaces.IPreview selectedPreview)
            {
                var view = Photo.PreviewWindow.Show(previews, selectedPreview, false);
                // Each opened window gets its own handler.
                view.CheckedChanged += (object s, System.Windows.RoutedEventArgs arg) =>
                {
                    ViewModels.Manager.Voice.VoiceMailVM.Instance.SetDataChecked();
                };
            }
        }
    }
}
