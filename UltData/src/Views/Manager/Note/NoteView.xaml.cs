/*
 * Shows notes and handles double-clicks on a note item. Before any preview, the handler runs two
 * licence checks: a failed feature check shows the upgrade dialog and sends analytics reports, and
 * a failed device-limit check shows an iCloud, network-error or device-limit dialog depending on
 * state. Only when both pass does an image note (type 2) open a gallery of every image note in the
 * list, and a type 4 note show a tip. On load, the first note filter is selected through the view
 * model's command.
 */
using AppService.Component;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CYSAREX.Preview.Interfaces;
using UltData.Base;
using UltData.Dialogs;
using UltData.ViewModels.Manager.Note;
using UltData.Views.Manager.Photo;
using UltDataLibs.DataAnalysis;

namespace UltData.Views.Manager.Note
{
    /// <summary>
    /// NoteView.xaml 的交互逻辑
    /// </summary>
    public partial class NoteView : UserControl
    {
        private ILanguageService LanService = Components.LanSer;

        public NoteView()
        {
            InitializeComponent();
            DataContext = NoteVM.Instance;
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A single click does nothing; the checks and preview run only on the second and later
            // clicks.
            if (e.ClickCount < 2)
            {
                return;
            }
            // When the feature check fails, the buy labels are set, a purchase-show report is sent
            // and the upgrade dialog opens; the note is never previewed.
            if (false == Helper.ComRegisterHelper.CanUseFeatureAccountCenterV3(out var extraInfo))
            {
                Helper.GAHelper.Click_Buy_Label1 = "Upgrade";
                Helper.GAHelper.Click_Buy_Label2 = "Upgrade_Click_Content";
                UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(Helper.GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.AllPurchase, UltData.Manager.GAction.Show_Buy, new Dictionary<string, string> { { "Label1", "Upgrade" }, { "Label2", "Upgrade_Click_Content" } });
                var window = new RegisterLimitDialog()
                { LimitValue = "PreviewData" };
                // Owning the dialog by the main window lets CenterOwner place it over that window.
                window.Owner = App.Current.MainWindow;
                window.GetShowUpgradeSource = Enum.ShowUpgradeSource.DoubleClick;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                // In from-device recovery mode an extra trial-box report is sent before the dialog
                // appears.
                if (ViewModels.MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                {
                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.TrialBox, "Null");
                }
                // ShowDialog blocks until the upgrade dialog is closed.
                window.ShowDialog();
            }
            else
            {
                // The device-limit check is made against the backup UUID of the DataSelectVM
                // singleton.
                if (false == Helper.RegisterLimitHelper.isRegDeviceLimit(ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID))
                {
                    // In iCloud mode the user chooses to buy (Yes) or open the device-limit
                    // contact link (No); closing the dialog another way does neither.
                    if (Enum.DataRecoveryMode.FromiCloud == ViewModels.MainViewModel.Instance.DataRecoveryMode)
                    {
                        var result = Themes.Controls.YesNoMessageDialogCustom.ShowMessage(String.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"),
                                                         Components.AppConfig.Name), "",
                                             Components.LanSer.GetString("menu_buy"),
                                             Components.LanSer.GetString("btn_contact_us"),
                                             System.Windows.MessageBoxImage.Warning, App.Current.MainWindow);
                        if (TS.UI.Controls.MessageBoxResult.Yes == result)
                        {
                            ViewModels.Common.BuyProduct(Enum.ClickFunctionType.Public);
                        }
                        else if (TS.UI.Controls.MessageBoxResult.No == result)
                        {
                            new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.DeviceLimit, "");
                        }
                    }
                    else
                    {
                        // A network error only shows a warning and returns, without the report or
                        // the device-limit dialog.
                        if (Helper.RegisterLimitHelper.GetIsNetworkError())
                        {
                            Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "",
                                Components.LanSer.GetString("btn_ok"),
                                System.Windows.MessageBoxImage.Warning, App.Current.MainWindow);

                            return;
                        }
                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RegisteredCode, UltData.Manager.GAction.OverlimitiDevice, "");
                        Helper.ComRegisterHelper.ShowDeviceLimitDialog();
                    }
                    return;
                }
                // Reached only when both the feature and device-limit checks pass.
                var content = sender as System.Windows.FrameworkElement;
                var note = content.DataContext as NoteItemModel;
                if (note.NoteType == 2)
                {
                    // The gallery holds every type 2 note currently in the list, in list order.
                    var resources = ic_Messages.Items.Cast<NoteItemModel>().Where(x => 2.Equals(x.NoteType)).ToList();
                    List<IPreview> photos = new List<IPreview>();
                    foreach (var item in resources)
                    {
                        // A content path with no extension gets ".jpg" added to its file name:
                        // "dir/IMG_1" gives "IMG_1.jpg", while "dir/a.png" stays "a.png".
                        UltData.Base.PreviewBase photo = new PreviewBase
                        {
                            Path = item.Content,
                            FileName = string.IsNullOrEmpty(Path.GetExtension(item.Content)) ? System.IO.Path.GetFileName(item.Content) + ".jpg" : Path.GetFileName(item.Content),
                            PreviewImage = item.Content,
                            FileSize = Convert.ToInt64(item.FileSize),
                            Type = CYSAREX.Preview.Enums.FileType.IMAGE
                        };
                        photos.Add(photo);

                    }
                    // The start photo is the first whose Path equals the clicked note's content,
                    // so notes sharing a path open at the earliest of them.
                    PreviewWindow.Show(photos, photos.FirstOrDefault(x => x.Path == note.Content), false);
                }
                else if (note.NoteType == 4)
                {
                    // Type 4 notes show a warning tip instead of a preview; other note types do
                    // nothing.
                    Themes.Controls.OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("ListView_filter_Tips"), "",
                         Components.LanSer.GetString("btn_ok"),
                         System.Windows.MessageBoxImage.Warning, App.Current.MainWindow);
                }
                return;
            }
        }

        private void Uc_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no filters the command is not run and nothing is selected.
            var model = NoteVM.Instance.NoteFilterList.FirstOrDefault();
            if (model == null)
            {
                return;
            }
            NoteVM.Instance.SelectItemCommand.Execute(model);
        }
    }
}
