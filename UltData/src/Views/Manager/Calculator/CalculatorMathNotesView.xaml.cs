/*
 * Shows the calculator math-notes list from its shared view model and reacts to a double click on
 * an entry. The handler first checks feature access: without it, an upgrade dialog is shown. When
 * the device-registration check fails, one of three limit or error messages is shown instead. Only
 * after both checks pass does the clicked entry decide the outcome: an image entry opens a preview
 * of every image entry in the list, positioned on the clicked one, and a type-4 entry shows a tip.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace UltData.Views.Manager.Calculator
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;

    using AppService.Component;

    using UltData.Base;
    using UltData.Controls;
    using UltData.Helper;
    using UltData.ViewModels.Manager.Calculator;
    using UltData.ViewModels.Manager.Note;
    using UltData.ViewModels.RecoverFromDevice;
    using UltData.Views.Manager.Photo;

    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;

    using UltData.Dialogs;
    using UltData.ViewModels;

    using UltData.Enum;
    using UltData.Manager;
    using UltData.Themes.Controls;

    using TSCommon;
    using TS.UI.Controls;

    /// <summary>
    /// Interaction logic for CalculatorMathNotesView.xaml
    /// </summary>
    public partial class CalculatorMathNotesView : UserControl
    {
        private ILanguageService LanService;
        public CalculatorMathNotesView()
        {
            this.InitializeComponent();

            // The view shares the singleton view model, so each instance shows the same list.
            DataContext = CalculatorMathNotesVM.Instance;
        }

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the Grid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseLeftButtonDown fires on every press, so single presses return here and
            // only a press whose ClickCount is 2 or more runs the checks below.
            if (e.ClickCount < 2)
            {
                return;
            }

            string errStr;

            // 检查是否还可以试用功能
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out errStr))
            {
                // The same label pair is stored on GAHelper and sent in the report's dictionary.
                GAHelper.Click_Buy_Label1 = "Upgrade";
                GAHelper.Click_Buy_Label2 = "Upgrade_Click_Content";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>()
                                                                                  {
                                                                                      {"Label1", "Upgrade"}, 
                                                                                      {"Label2", "Upgrade_Click_Content"}
                                                                                  }, null);

                // The dialog is owned by and centered on the main window and is marked as opened
                // from a double click.
                var dialog = new RegisterLimitDialog { LimitValue = "PreviewData" };
                dialog.Owner = System.Windows.Application.Current.MainWindow;
                dialog.GetShowUpgradeSource = ShowUpgradeSource.DoubleClick;
                dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                // The trial-box report is sent only in FromDevice mode and goes out before the
                // dialog opens, because ShowDialog blocks until the dialog closes.
                if (ViewModels.MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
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
                    // Every branch of this device-limit case returns, so no preview opens: iCloud
                    // mode is tested first, then a network error, and otherwise the device-limit
                    // dialog is shown.
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                    {
                        // ICLOUD  ACCOUNT  LIMIT!
                        MessageBoxResult result1 = YesNoMessageDialogCustom.ShowMessage(
                            string.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"), Components.AppConfig.Name),
                            System.String.Empty,
                            Components.LanSer.GetString("menu_buy"),
                            Components.LanSer.GetString("btn_contact_us"),
                            System.Windows.MessageBoxImage.Exclamation,
                            System.Windows.Application.Current.MainWindow);

                        // Yes leads to purchase and No opens the support link; any other result,
                        // such as closing the dialog, just returns.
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
                FrameworkElement element = sender as FrameworkElement;
                // The sender's DataContext must be a NoteItemModel, since its NoteType is read
                // directly.
                NoteItemModel itemModel = element.DataContext as NoteItemModel;

                if (itemModel.NoteType == 2)
                {
                    // Cast needs every item in ic_Messages to be a NoteItemModel and throws
                    // otherwise; the preview set keeps list order and holds only type-2 entries.
                    var aa = ic_Messages.Items.Cast<NoteItemModel>().Where(x => Equals(2, x.NoteType)).ToList();

                    List<IPreview> previewModel = new List<IPreview>();

                    foreach (var item in aa)
                    {
                        // Content serves as both path and preview image; a name without an
                        // extension gets .jpg, so Content ending in IMG01 gives IMG01.jpg, while
                        // one ending in x.png keeps x.png.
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

                    // The start item is the first preview whose Path equals the clicked Content,
                    // so duplicate paths open at the earliest one.
                    PreviewWindow.Show(previewModel, previewModel.FirstOrDefault(x => x.Path == itemModel.Content), false);
                }
                else if (itemModel.NoteType == 4)
                {
                    // Type-4 entries only show this tip, and any other note type does nothing.
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("ListView_filter_Tips"), System.String.Empty, Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
                    return;
                }
            }
        }
    }
}
