/*
 * Shows the trial-limit dialog, which offers either registering or buying, and turns each choice
 * into analytics reports, stored buy or register markers, and a jump to the right purchase or
 * account flow. The caller sets LimitValue, dataCount and _isClcikRecover before showing the
 * window. BaseWindow_Loaded then picks the headline text and which panels are visible. The two
 * click handlers read the same shared state: MainViewModel.Instance.DataRecoveryMode, LimitValue
 * and static GAHelper values. The register handlers close the dialog first and open the account
 * center, while the buy handler ends in one of three purchase routes.
 */
using AppService.Component;
using AppService.Core;
using ICloudRecovery.Module.Helper;
using System;
using System.Collections.Generic;
using System.Windows;
using TS.MvvmLight.Common.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.UXThemeControl;
using UltData.ViewModels;
using IMBack = UltData.ViewModels.Manager.IMBackRestore;

namespace UltData.Dialogs
{
    /// <summary>
    /// RegisterLimitDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterLimitDialog : UltData.Themes.UXThemeControl.BaseWindow
    {
        /// <summary>
        /// Key chosen by the caller that picks the headline text on load and the origin recorded on
        /// buy. It is compared by exact, case-sensitive string equality, so any value not matched
        /// falls through every branch.
        /// </summary>
        public string LimitValue { get; set; }

        /// <summary>
        /// Record count placed into the default headline on load; e.g. 25 fills the format
        /// placeholder of the localized text with 25.
        /// </summary>
        public int dataCount { get; set; }

        public bool isiTunesBackup { get; set; }
        /// <summary>
        /// 标识，Home升级
        /// </summary>
        public ShowUpgradeSource GetShowUpgradeSource { get; set; }

        public ShowUpgradePageSource GetShowPageSource { get; set; }

        private ILanguageService lanService;

        //判断是否因恢复导致打开购买页
        public bool _isClcikRecover { get; set; }

        public RegisterLimitDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Register path: closes the dialog, stores a register marker for the current recovery
        /// mode, sends one ClickReg report for that mode, then opens the account center. Close does
        /// not end the handler, so every later step still runs after the window is gone.
        /// </summary>
        private void Btn_Register_Click(object sender, RoutedEventArgs e)
        {
            Close();

            // Only the five listed modes set a value; any other mode leaves registerInfo empty,
            // and it is still passed to the write call below.
            string registerInfo = string.Empty;
            switch (MainViewModel.Instance.DataRecoveryMode)
            {
                case DataRecoveryMode.FromDevice:
                    registerInfo = "RecoveryDeviceRegistration";
                    break;
                case DataRecoveryMode.FromiTunes:
                    registerInfo = "RecoveryiTunesRegistration";
                    break;
                case DataRecoveryMode.FromiCloud:
                    registerInfo = "RecoveryiCloudRegistration";
                    break;
                case DataRecoveryMode.IMBackupRestore:
                    registerInfo = "RestoreAppRegistration";
                    break;
                case DataRecoveryMode.SystemRepair:
                    registerInfo = "RepairRegistration";
                    break;
            }
            WriteReadDataHelper.WriteBuyOrRegisterInfo(registerInfo, "RegiterInfo");

            // Each mode sends at most one report, labelled "TrialBox". IMBackupRestore instead
            // sends the selected app type as its label.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                // SelectedItem may be null; the null-conditional turns that into an empty label
                // rather than an exception.
                IMBack.IMTypeVM item = IMBack.IMBackRestoreVM.Instance.SelectedItem;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.ClickReg, $"{item?.IMType}");
            }

            // Runs last, after the marker is written and the report is queued, whatever the mode.
            ComRegisterHelper.ShowAccountCenterV3();
        }

        /// <summary>
        /// Buy path, in four stages: start the account-center poll, report the click per mode,
        /// record and report the purchase origin from LimitValue, then send the proportion report
        /// and jump to a purchase route. Only the site branch near the end closes this dialog.
        /// </summary>
        private void Btn_Buy_Click(object sender, RoutedEventArgs e)
        {
            // Called before any report or jump, so polling is already running when a purchase
            // route opens.
            ComRegisterHelper.StartAccountCenterPoll();

            // Same mode chain as the register handler, but with the BuyClick action.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BuyClick, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.BuyClick, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BuyClick, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BuyClick, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                IMBack.IMTypeVM item = IMBack.IMBackRestoreVM.Instance.SelectedItem;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.BuyClick, $"{item?.IMType}");
            }

            // LimitValue chooses which purchase origin is written and reported. Any value not
            // listed, null included, writes nothing here and goes straight on to the shared
            // reports below.
            if ("ScanDataFromDevice" == LimitValue)
            {
                WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryDevice", "BuyInfo");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_Device, "");
            }
            else if ("ScanDataFromiTunes" == LimitValue)
            {
                WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiTunes", "BuyInfo");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryiTunesLimit, "");
            }
            else if ("PreviewData" == LimitValue)
            {
                // Sends a report only; no BuyInfo marker is written for preview.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromPreviewMedia, "");
            }
            else if ("DownloadFirmware" == LimitValue)
            {
                WriteReadDataHelper.WriteBuyOrRegisterInfo("Repair", "BuyInfo");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRepair, "");
            }
            else if ("ScanDataFromiCloud" == LimitValue)
            {
                // Writes the marker only; no BuyFrom report is sent for this origin.
                WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiCloud", "BuyInfo");
            }
            else if ("RecoverToPC" == LimitValue)
            {
                // The action depends on the recovery mode as well: iTunes, Device and iCloud each
                // write their own marker and source report. Any other mode writes and reports
                // nothing here.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiTunes", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_iTunes, "");

                    // Sends one DataType report per selected type; with Photos, Contacts and
                    // Messages selected, three reports follow the single BuyFrom report.
                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiTunesToBuy, dmt.ToString());
                    }
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryDevice", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_Device, "");

                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceToBuy, dmt.ToString());
                    }
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiCloud", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_iCloud, "");

                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiCloudToBuy, dmt.ToString());
                    }
                }
            }
            else if ("RecoverToDevice" == LimitValue)
            {
                // Same three mode branches and per-type reports as RecoverToPC.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiTunes", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_iTunes, "");

                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiTunesToBuy, dmt.ToString());
                    }
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryDevice", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_Device, "");

                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromDeviceToBuy, dmt.ToString());
                    }
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("RecoveryiCloud", "BuyInfo");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryData_iCloud, "");

                    foreach (DataManageType dmt in ViewModels.RecoverFromDevice.DataRecoverVM.Instance.SelectedTypes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType, GAction.DataTypeFromiCloudToBuy, dmt.ToString());
                    }
                }
            }
            else if ("ExitRecovery" == LimitValue)
            {
                // Report only, with no marker.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromExitRecoveryMode, "");
            }
            else if ("SocialAppResBack" == LimitValue)
            {
                WriteReadDataHelper.WriteBuyOrRegisterInfo("RestoreApp", "BuyInfo");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRestoreApptoBuy, "");
            }

            //Home升级点击购买
            string site = Components.AppConfig.Site.ToLower();
            // Read once here and reused for the later branches. It is changed in place further
            // down, so the order of steps matters.
            CoreFunc funcType = GAHelper.GetAllCoreFuncSource();
            //比例统计
            if (funcType == CoreFunc.Device_iCloud)
            {
                // Device_iCloud takes its two labels from ICR_GAHelper; every other source uses
                // the labels stored on GAHelper, which the keyword register handler can overwrite.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0,
                        GACategory.AllPurchase, GAction.Click_Buy, new Dictionary<string, string>
                        {
                            { "Label1", ICloudRecovery.Module.Helper.ICR_GAHelper.Click_Buy_Label1 },
                            { "Label2", ICloudRecovery.Module.Helper.ICR_GAHelper.Click_Buy_Label2 }
                        });
            }
            else
            {
                // Calls GetAllCoreFuncSource again instead of using funcType; at this point both
                // hold the unfolded source.
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                        GACategory.AllPurchase, GAction.Click_Buy, new Dictionary<string, string>
                        {
                            { "Label1", GAHelper.Click_Buy_Label1 },
                            { "Label2", GAHelper.Click_Buy_Label2 }
                        });
            }

            // This folding happens after the proportion report, so the report keeps the specific
            // source while the purchase call below receives Device_iPhone. For example,
            // Device_APP_Line is reported as Device_APP_Line and bought as Device_iPhone.
            if (funcType == CoreFunc.Device_iCloud || funcType == CoreFunc.Device_iTunes || funcType == CoreFunc.Device_APP_WhatsApp ||
                funcType == CoreFunc.Device_APP_Line || funcType == CoreFunc.Device_APP_Instagram || funcType == CoreFunc.Device_APP_KakaoTalk ||
                funcType == CoreFunc.Device_APP_WeChat)
            {
                funcType = CoreFunc.Device_iPhone;  //这些需求点统一归到Device_iPhone
            }

            #region Home升级 购买激励启动独立APP Start
            // A buy reached through recovery is tagged Recover_UltData; any other buy is tagged
            // Button_Register.
            ClickBuyType clickBuyType = _isClcikRecover ? ClickBuyType.Recover_UltData : ClickBuyType.Button_Register;

            // Site match is exact after lowercasing, so "TSCN" also matches. Only this route
            // closes the dialog and passes the folded funcType on.
            if (site.Equals("tscn") || site.Equals("nxzsw"))
            {
                Close();
                ViewModels.Common.BuyProduct(ClickFunctionType.Public, funcType, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Upgrade);
                return;
            }

            // When an activity exists, the activity link is opened and the fallback jump below is
            // skipped.
            if (ActivityViewModel.Instance.HasActivity())  //是否拥有活动
            {
                ShowWindowHelper.JumpBuyLink(clickBuyType, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Upgrade);
                return;
            }
            #endregion Home升级 购买激励启动独立APP End


            // Fallback route, reached when neither branch above returned. It passes CoreFunc.None,
            // so funcType is not used here.
            MenuCommands.JumpLinkBuy(clickBuyType, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Upgrade, CoreFunc.None);
        }

        /// <summary>
        /// Sets up the window on load. It fills the headline, sends a limit report for some
        /// LimitValue keys, shows the right register or login panel, and hides the iCloud columns
        /// when needed.
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            lanService = IoC.Get<ILanguageService>();
            // Default headline with dataCount. The branches below overwrite it for every key
            // except the three Scan keys and unmatched values.
            this.count_tips.Text = String.Format(Components.LanSer.GetString("records_were_found_by_ultdata_unlock_pro"), this.dataCount);

            // Only the Scan keys and the preview/recover group send a limit report on load; the
            // text-only keys send none.
            if ("ScanDataFromDevice" == LimitValue)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryDeviceLimit, "");
            }
            else if ("ScanDataFromiTunes" == LimitValue)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryiTunesLimit, "");
            }
            else if ("ScanDataFromiCloud" == LimitValue)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryiCloudLimit, "");
            }
            else if ("PreviewData" == LimitValue || "RecoverToDevice" == LimitValue || "RecoverToPC" == LimitValue)
            {
                // Any mode other than iTunes, iCloud included, is reported as a device limit.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryiTunesLimit, "");
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromRecoveryDeviceLimit, "");
                }
                // Replaces the count text with a message formatted with the application name, so
                // dataCount is not shown for these keys.
                this.count_tips.Text = String.Format(Components.LanSer.GetString("UnRegister_titles"), Components.AppConfig.Name);
            }
            else if ("DownloadFirmware" == LimitValue)
            {
                this.count_tips.Text = Components.LanSer.GetString("register_limit_title_DownloadComplete");
            }
            else if ("ExitRecovery" == LimitValue)
            {
                this.count_tips.Text = Components.LanSer.GetString("register_limit_title_ExitRecovery");
            }
            else if (LimitValue == "SocialAppResBack")
            {
                count_tips.Text = Components.LanSer.GetString("SocialApp_NotRegesterCurrentVersion");
            }
            else if (LimitValue == "FormatConvert")
            {
                this.count_tips.Text = Components.LanSer.GetString("text1030_limit_formatconvert1");
            }
            else if (LimitValue == "OCR")
            {
                this.count_tips.Text = Components.LanSer.GetString("text1030_limit_ocrfunction");
            }
            else if (LimitValue == "DataPrint")
            {
                this.count_tips.Text = Components.LanSer.GetString("text1030_limit_printfunction1");
            }

            // Logged-in users see neither panel. Hidden keeps the panels' layout space, where
            // Collapsed would remove it.
            if (ComRegisterHelper.IsLogin())
            {
                this.sp_registerorlogin.Visibility = Visibility.Hidden;
                this.sp_registerorlogin_new.Visibility = Visibility.Hidden;
            }
            else
            {
                // For users who are not logged in, exactly one of the two panels is visible: the
                // new one under account center V3 and the old one otherwise.
                bool isUseAccountCenterV3 = ComRegisterHelper.IsUseAccountCenterV3();
                this.sp_registerorlogin.Visibility = isUseAccountCenterV3 ? Visibility.Collapsed : Visibility.Visible;
                this.sp_registerorlogin_new.Visibility = isUseAccountCenterV3 ? Visibility.Visible : Visibility.Collapsed;
            }

            #region Icloud独立控制
            // The three iCloud columns are shown only when SiteConfigHelper does not report a
            // sub-product.
            bool canShowIcloud = !SiteConfigHelper.Is4DDiGSubProduct();
            //Icloud独立标题
            this.icloud_column1.Visibility = canShowIcloud ? Visibility.Visible : Visibility.Collapsed;
            this.icloud_column2.Visibility = canShowIcloud ? Visibility.Visible : Visibility.Collapsed;
            this.icloud_column3.Visibility = canShowIcloud ? Visibility.Visible : Visibility.Collapsed;
            //Icloud版本标题隐藏时的行调整
            if (!canShowIcloud)
            {
                // Needs at least five rows in grid_list and two in grid_all. Row 4 is given zero
                // height, and the outer row is set to a fixed 396 units to make up for the missing
                // columns.
                this.grid_list.RowDefinitions[4].Height = new GridLength(0);
                this.grid_all.RowDefinitions[1].Height = new GridLength(396);
            }
            #endregion

        }

        #region 破冰-7 得到的需求
        /// <summary>
        /// Overload of the register handler for KeywordRoutedEventArgs. It repeats the register
        /// path, and before opening the account center it also records "Register" labels on
        /// GAHelper and sends a Show_Buy report.
        /// </summary>
        private void Btn_Register_Click(object sender, KeywordRoutedEventArgs e)
        {
            Close();

            string registerInfo = string.Empty;
            switch (MainViewModel.Instance.DataRecoveryMode)
            {
                case DataRecoveryMode.FromDevice:
                    registerInfo = "RecoveryDeviceRegistration";
                    break;
                case DataRecoveryMode.FromiTunes:
                    registerInfo = "RecoveryiTunesRegistration";
                    break;
                case DataRecoveryMode.FromiCloud:
                    registerInfo = "RecoveryiCloudRegistration";
                    break;
                case DataRecoveryMode.IMBackupRestore:
                    registerInfo = "RestoreAppRegistration";
                    break;
                case DataRecoveryMode.SystemRepair:
                    registerInfo = "RepairRegistration";
                    break;
            }
            WriteReadDataHelper.WriteBuyOrRegisterInfo(registerInfo, "RegiterInfo");

            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickReg, "TrialBox");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                IMBack.IMTypeVM item = IMBack.IMBackRestoreVM.Instance.SelectedItem;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.ClickReg, $"{item?.IMType}");
            }

            #region Home升级 GA-购买页面[注册按钮]
            // These are static assignments, so later GA reports that read
            // GAHelper.Click_Buy_Label1/2, such as the non-iCloud branch of the buy handler, carry
            // the Register labels from then on.
            GAHelper.CoreFuncType = GAHelper.GetAllCoreFuncSource();
            GAHelper.Click_Buy_Label1 = "Register";
            GAHelper.Click_Buy_Label2 = "Register_Upgrade";

            // The labels are passed as literals that match the values just stored.
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                    GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>
                    {
                        { "Label1", "Register" },
                        { "Label2", "Register_Upgrade" }
                    });
            #endregion

            // Called last, after both reports are queued, just as in the other overload.
            ComRegisterHelper.ShowAccountCenterV3();
        }
        #endregion


    }
}
