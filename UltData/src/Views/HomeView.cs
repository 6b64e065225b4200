/*
 * Click handlers for the home screen's entry buttons. Each handler writes shared state on the
 * MainViewModel singleton, such as recovery mode, scan type and title, then switches the visible
 * view or page and sends analytics through SendGAManager and GALabel. Entry handlers usually
 * collapse the title, and the Loaded handler shows it again whenever the home view reappears. A
 * device-information report is sent only when a device is connected and
 * GALabel.SendGANoHistoryDevice returns true for the handler's module number: 1, 2, 4 or 5.
 */
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using UltData.Manager;
using UltData.ViewModels;

namespace UltData.Views
{
    /// <summary>
    /// HomeView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Enters device recovery with a full scan and clears the iCloud-history flag. The view
        /// comes from RecoveryModeVM.AutoShowView(true) instead of a MainView assignment.
        /// </summary>
        void Btn_FromDevice_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.ScanAppType = TS.Foundation.Data.Backup.BackupOptionType.Full;
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ConnectDevice, GAction.BeforeConnect, "Null");

            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_Device, "null");

            MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.FromDevice;
            MainViewModel.Instance.IsFromiCloudHistory = false;
            string _CanUseFeatureStr;
            Helper.ComRegisterHelper.CanUseFeatureAccountCenterV3(out _CanUseFeatureStr);

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.HomeDevice, "Null");
            // The connection state is recorded on GALabel before the recovery view is shown.
            GALabel.GetInstance().HasDevice = UltData.Manager.DeviceManager.GetInstance().HasDevice();
            ViewModels.RecoverFromDevice.RecoveryModeVM.Instance.AutoShowView(true);

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickDevice, "");
            // UserEntryFunctionalModules must be set first because the device-information label
            // starts with it. The label is module_model_version; because of the null-conditional
            // operators, a missing device object leaves the version empty, for example
            // "RecoverFromDevice_" + model + "_".
            GALabel.GetInstance().UserEntryFunctionalModules = "RecoverFromDevice";
            if (UltData.Manager.DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(1))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation,
                    GAction.DeviceModelAndSystemVersion,
                    GALabel.GetInstance().UserEntryFunctionalModules + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceModel(2) + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
            }
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterRecoverFromDevice, "");

            // The header text is set to "Device" but kept hidden while this module is open.
            MainViewModel.Instance.TitleString.Value = "Device";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }
        /// <summary>
        /// Enters iTunes backup recovery. Unlike the device path, it also resets IsOneSwitch,
        /// writes a log line and switches by page token to iTunesBackupListView.
        /// </summary>
        void Btn_FromiTunes_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.IsOneSwitch = false;
            MainViewModel.Instance.ScanAppType = TS.Foundation.Data.Backup.BackupOptionType.Full;
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.HomeiTunes, "Null");

            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_iTunes, "null");
            Helper.LogHelper.WriteLog("Btn_FromiTunes_Click:HomeiTunes");

            MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.FromiTunes;
            MainViewModel.Instance.IsFromiCloudHistory = false;
            MainViewModel.Instance.Switch(UltData.Enum.DevicePageToken.iTunesBackupListView);

            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickiTunes, "");
            GALabel.GetInstance().UserEntryFunctionalModules = "RecoverFromiTunes";
            if (UltData.Manager.DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(2))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation,
                    GAction.DeviceModelAndSystemVersion,
                    GALabel.GetInstance().UserEntryFunctionalModules + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceModel(2) + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
            }
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterRecoverFromiTunes, "");

            MainViewModel.Instance.TitleString.Value = "iTunes";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }
        /// <summary>
        /// Enters iCloud recovery with a new ICloudModuleView on every click. The title and
        /// device-information reports are left untouched here.
        /// </summary>
        void Btn_FromiCloud_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.IsOneSwitch = false;
            MainViewModel.Instance.ScanAppType = TS.Foundation.Data.Backup.BackupOptionType.Full;
            MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.FromiCloud;

            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_iCloud, "null");

            MainViewModel.Instance.MainView = new RecoverFromiCloud.ICloudModuleView();
        }
        /// <summary>
        /// Enters system repair with a new SystemRepairMain bound to the SystemRepairVM singleton.
        /// ScanAppType is not changed on this path.
        /// </summary>
        void Btn_Repairsystem_Click(object sender, RoutedEventArgs e)
        {
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.HomeRepair, "Null");
            MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.SystemRepair;
            MainViewModel.Instance.MainView = new SystemRepair.SystemRepairMain()
            {
                DataContext = ViewModels.SystemRepairVM.Instance
            };
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickRepair, "");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RepairPage, "Null");
            GALabel.GetInstance().UserEntryFunctionalModules = "FixiOSSystem";
            if (UltData.Manager.DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(4))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation,
                    GAction.DeviceModelAndSystemVersion,
                    GALabel.GetInstance().UserEntryFunctionalModules + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceModel(2) + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
            }

            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterRepairSystem, "");
            MainViewModel.Instance.TitleString.Value = "iOSRepair";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs each time the home view loads, restoring the "ultdata" title and making it visible
        /// after an entry handler collapsed it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.TitleString.Value = "ultdata";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Visible;

        }

        /// <summary>
        /// When IsHideDownLoadiTunesWin is set, the flag is cleared, the iTunes setup dialog opens
        /// over the main window and the handler returns. With the flag true, the first click only
        /// shows the dialog and the second click enters the social-app module.
        /// </summary>
        private void Btn_BackupRestoreApp_Click(object sender, RoutedEventArgs e)
        {
            if (MainViewModel.Instance.IsHideDownLoadiTunesWin)
            {
                MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                Helper.ShowWindowHelper.ShowDialogWin(new RecoverFromiTunes.iTunesDownSetUp() { DataContext = ViewModels.RecoverFromiTunes.iTunesSetUpVM.Instance }, MainViewModel.Instance.TitleString.Value, false, null, null, Application.Current.MainWindow);
                return;
            }
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.HomeSocialApp, "Null");
            MainViewModel.Instance.DataRecoveryMode = UltData.Enum.DataRecoveryMode.IMBackupRestore;
            MainViewModel.Instance.MainView = new UltData.Views.Manager.IMBackRestore.SelectIMBackType() { DataContext = UltData.ViewModels.Manager.IMBackRestore.IMBackRestoreVM.Instance };
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialApp, GAction.SelectAppPage, "Null");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Home, GAction.ClickApp, "");
            GALabel.GetInstance().UserEntryFunctionalModules = "Backup&RestoreSocialApp";
            if (UltData.Manager.DeviceManager.GetInstance().HasDevice() && GALabel.GetInstance().SendGANoHistoryDevice(5))
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DeviceInformation,
                    GAction.DeviceModelAndSystemVersion,
                    GALabel.GetInstance().UserEntryFunctionalModules + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceModel(2) + "_" + UltData.Manager.DeviceManager.GetInstance().GetCurDeviceObj()?.Property?.ProductVersion);
            }
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FunctionClickFromHome, GAction.ClickEnterSocialData, "");

            MainViewModel.Instance.TitleString.Value = "SocialApp";
            MainViewModel.Instance.IsTitleVisibilty = Visibility.Collapsed;
        }

        /// <summary>
        /// Sets IsRegistered to the given value, false by default, on every item in six attachment
        /// lists and on six account or call view models.
        /// </summary>
        private void SetRegesterState(bool value = false)
        {
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.LineAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.ViberAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.WeChatAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.WhatsAppAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.InstagramAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.Attachments.AttachmentsVM.Instance.KakaoTalkAttachItems.ForEach(x => { x.IsRegistered = value; });
            ViewModels.Manager.WeChat.WeChatAccountVM.Instance.IsRegistered = value;
            ViewModels.Manager.WeChat.LineAccountVM.Instance.IsRegistered = value;
            ViewModels.Manager.WeChat.ViberAccountVM.Instance.IsRegistered = value;
            ViewModels.Manager.WeChat.WhatsAppAccountVM.Instance.IsRegistered = value;
            ViewModels.Manager.WeChat.KakaoTalkVM.Instance.IsRegistered = value;
            ViewModels.Manager.Call.ViberCallVM.Instance.IsRegistered = value;
        }

        /// <summary>
        /// Opens the 4DDiG product link, then sends a single-label report and a multi-label report
        /// whose three labels are all "CN".
        /// </summary>
        private void Btn_DDig_Click(object sender, RoutedEventArgs e)
        {
            TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.DiskDiG, "4DDigProduct");
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverHome, GAction.Click_4DDiG, "null");
            UltData.Manager.SendGAManager.GetInstance().SendMultiLabelGAReportAsynNew("RecoverHome", "Result_4DDiG",
                new Dictionary<string, string>()
                {
                    { "Label1","CN" },
                    { "Label2","CN" },
                    { "Label3","CN" },
                });
        }

        /// <summary>
        /// Start Now and Retry both call the same sub-product helper with SP_4DDIG.
        /// </summary>
        private void Btn_StartNow_Click(object sender, RoutedEventArgs e)
        {
            Helper.SubProductHelper.DealWithSubProduct(Helper.SubProductType.SP_4DDIG);
        }

        private void Btn_Retry_Click(object sender, RoutedEventArgs e)
        {
            Helper.SubProductHelper.DealWithSubProduct(Helper.SubProductType.SP_4DDIG);
        }
    }
}
