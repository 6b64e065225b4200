/*
 * Shows the call-recording list from its singleton view model, selects the first item once loaded,
 * and handles double clicks on entries. A double click must pass two checks before anything opens.
 * Lacking feature access brings a purchase report and the upgrade dialog. A failed
 * device-registration check ends in an iCloud limit prompt, a network error notice or the
 * device-limit dialog. Past both checks, an image entry opens a preview of all image entries in
 * the list at the clicked one, and a type-4 entry shows a filter tip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UltData.Views.Manager.CallRecording
{
    using System.Windows.Controls;

    using AppService.Component;

    using UltData.Base;
    using UltData.Controls;
    using UltData.Helper;
    using UltData.ViewModels.Manager.CallRecording;
    using UltData.ViewModels.Manager.Note;
    using UltData.ViewModels.RecoverFromDevice;
    using UltData.Views.Manager.Photo;

    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;
    using TS.UI.Controls;

    using UltData.Dialogs;
    using UltData.Enum;
    using UltData.Manager;
    using UltData.Themes.Controls;
    using UltData.ViewModels;

    using TSCommon;

    /// <summary>
    /// Interaction logic for CallRecording
    /// </summary>
    public partial class CallRecordingView : UserControl
    { 
        private ILanguageService LanService;
        public CallRecordingView()
        {
            this.InitializeComponent();

            // Every instance binds the same singleton, so the list and its selection are shared.
            DataContext = CallRecordingVM.Instance;
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the Grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each press raises this event, so single presses stop here and only a press with
            // ClickCount of 2 or more goes on.
            if (e.ClickCount < 2)
            {
                return;
            }

            // Receives the reason text from the access check, which this handler does not read.
            string errStr;

            // 检查是否还可以试用功能
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out errStr))
            {
                GAHelper.Click_Buy_Label1 = "Upgrade";
                GAHelper.Click_Buy_Label2 = "Upgrade_Click_Content";
                // The label pair is both stored on GAHelper and passed in the report's dictionary.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>()
                                                                                  {
                                                                                      {"Label1", "Upgrade"}, 
                                                                                      {"Label2", "Upgrade_Click_Content"}
                                                                                  }, null);

                // The dialog is modal, owned by and centered on the main window, and tagged as
                // opened by a double click.
                var dialog = new RegisterLimitDialog { LimitValue = "PreviewData" };
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.GetShowUpgradeSource = ShowUpgradeSource.DoubleClick;
                dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                // This extra report fires only in FromDevice mode and precedes ShowDialog, which
                // blocks until the dialog closes.
                if (ViewModels.MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }

                dialog.ShowDialog();
            }
            else
            {
                // 设备数量限制判断
                if (!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
                {
                    // In the device-limit case each path returns without a preview: iCloud mode
                    // first, then a network error, else the device-limit dialog.
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiCloud)
                    {
                        // ICLOUD  ACCOUNT  LIMIT!
                        MessageBoxResult result1 = YesNoMessageDialogCustom.ShowMessage(
                            string.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"), Components.AppConfig.Name),
                            System.String.Empty,
                            Components.LanSer.GetString("menu_buy"),
                            Components.LanSer.GetString("btn_contact_us"),
                            System.Windows.MessageBoxImage.Exclamation,
                            System.Windows.Application.Current.MainWindow);

                        // Yes starts a purchase, No opens the support link, and any other answer
                        // just returns.
                        if (result1 == MessageBoxResult.Yes)
                        {
                            ViewModels.Common.BuyProduct(ClickFunctionType.Public, CoreFunc.None, BuyJumpType.None, BuyIndirectJumpType.None);
                        }
                        else if (result1 == MessageBoxResult.No)
                        {
                            AgentSupportImpl x = new AgentSupportImpl();
                            x.JumpLink(ProductLinkType.support_win_ultdata, "");
                        }

                        return;
                    }

                    if (RegisterLimitHelper.GetIsNetworkError())
                    {
                        // 网络错误
                        OkMessageDialogCustom.ShowMessage(
                            Components.LanSer.GetString("iCloud_NetWorkError"),
                            System.String.Empty,
                            Components.LanSer.GetString("btn_ok"),
                            System.Windows.MessageBoxImage.Exclamation,
                            System.Windows.Application.Current.MainWindow);
                        return;
                    }

                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                    ComRegisterHelper.ShowDeviceLimitDialog();
                    return;
                }

                // 数据预览
                System.Windows.FrameworkElement element = sender as System.Windows.FrameworkElement;
                // The clicked element's DataContext is expected to be a NoteItemModel, since
                // NoteType is read from it directly.
                NoteItemModel itemModel = element.DataContext as NoteItemModel;

                if (itemModel.NoteType == 2)
                {
                    // Cast throws unless every item in ic_Messages is a NoteItemModel; only type-2
                    // entries are kept, in list order.
                    var aa = ic_Messages.Items.Cast<NoteItemModel>().Where(x => Equals(2, x.NoteType)).ToList();

                    List<IPreview> previewModel = new List<IPreview>();

                    foreach (var item in aa)
                    {
                        // Content is used as path and preview image; a name lacking an extension
                        // gets .jpg appended, so rec01 becomes rec01.jpg and a.png stays a.png.
                        PreviewBase model = new PreviewBase
                        {
                            Path = item.Content,
                            FileName = string.IsNullOrEmpty(System.IO.Path.GetExtension(item.Content))
                                           ? System.IO.Path.GetFileName(item.Content) + ".jpg"
                                           : System.IO.Path.GetFileName(item.Content),
                            PreviewImage = item.Content,
                            FileSize = Convert.ToInt64(item.FileSize),
                            Type = FileType.Photo
                        };

                        previewModel.Add(model);
                    }

                    // The window opens at the first preview whose Path matches the clicked
                    // Content, so duplicate paths open at the earliest match.
                    PreviewWindow.Show(previewModel, previewModel.FirstOrDefault(x => x.Path == itemModel.Content), false);
                }
                else if (itemModel.NoteType == 4)
                {
                    // Type-4 entries show only this tip; other note types fall through and do
                    // nothing.
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("ListView_filter_Tips"), System.String.Empty, Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
                    return;
                }
            }
        }

        /// <summary>
        /// With an empty Items list, FirstOrDefault gives null, so the command is executed with
        /// null.
        /// </summary>
        private void Uc_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 加载后 默认选择第一个数据类型
            CallRecordingVM.Instance.SelectItemCommand.Execute(CallRecordingVM.Instance.Items.FirstOrDefault());
        }
    }
}
