/*
 * Binds the view to one entry of the shared attachments view model's app-data list, picked by the
 * currently selected attachment type, and tells single clicks from double clicks on the item
 * grids. Each click raises a shared counter and starts a 200 ms dispatcher timer that clears the
 * counter and the double-click flag. An even count inside that window is a double click, and it
 * opens the clicked item through the context's display command. The clicked item is kept in a
 * field for the select-or-unselect path, which acts only while no double click is flagged.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UltData.Views.Manager.Attachments
{
    using UltData.Dialogs;
    using UltData.Helper;
    using UltData.ViewModels.Manager.Attachments;
    using UltData.ViewModels.Manager;
   

    /// <summary>
    /// Interaction logic for AppDataTypeView.xaml
    /// </summary>
    public partial class AppDataTypeView : UserControl
    {
        /// <summary>
        /// Clicks counted since the last timer reset; an even value marks the second click of a
        /// pair.
        /// </summary>
        private int i; // 捕获双击 单击
        /// <summary>
        /// Set by a detected double click and cleared by the timer, so a select that runs inside
        /// the window is skipped.
        /// </summary>
        private bool hasDoubleClick;//是否双击
        /// <summary>
        /// Written by each click and read by SelectFileDirectory as the item to select or unselect.
        /// </summary>
        private AppDataVM currentVM;
        public AppDataTypeView()
        {
            this.InitializeComponent();

            // 配置DataContext
            var selectType = AttachmentsVM.Instance.SelectedAttType;

            // KakaoTalk and any unlisted type set no DataContext here, while a listed type with no
            // item of that media type sets it to null, since FirstOrDefault returns null.
            switch (selectType)
            {
                case SelectedAttachType.AppPhoto:
                    var vm = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppPhoto);
                    DataContext = vm;
                    break;
                case SelectedAttachType.AppVideo:
                    var vm2 = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppVideo);
                    DataContext = vm2;
                    break;
                case SelectedAttachType.AppAudio:
                    var vm3 = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppAudio);
                    DataContext = vm3;
                    break;
                case SelectedAttachType.AppDocument:
                    var vm4 = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.AppDocument);
                    DataContext = vm4;
                    break;
                case SelectedAttachType.KakaoTalk:
                    break;
                case SelectedAttachType.iCloud:
                    var vm5 = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == Enum.FileMediaType.iCloud);
                    DataContext = vm5;
                    break;
            }
        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid element = sender as Grid;
            AppMediaFilesVM vm = DataContext as AppMediaFilesVM;

            AppDataVM appDataModel = element.DataContext as AppDataVM;
            currentVM = appDataModel;
            
            // Example: clicks at 0 and 150 ms give i = 1 then 2, so the second is a double click;
            // a second click at 250 ms comes after the first timer reset i to 0 at 200 ms, so it
            // counts as a new first click.
            i++;
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = new System.TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += (s, e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
                this.hasDoubleClick = false;
            };

            timer.IsEnabled = true;
            if (i % 2 == 0)
            {
                // Only this click's timer stops; the first click's timer still fires 200 ms after
                // that first click and clears hasDoubleClick.
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = true;

                // 查看数据
                vm.SwitchToDataDisplayCommand.Execute(appDataModel);
            }
        }

        private void SelectFileDirectory()
        {
            if (!hasDoubleClick)
            {
                (DataContext as AppMediaFilesVM).SelectOrUnSelectCommand.Execute(currentVM);
            }
        }
    }
}
