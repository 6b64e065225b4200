/*
 * Runs the Recover button for the data-management page. The button sends the user to device
 * restore or PC restore depending on the current recover type. Device restore is a long chain of
 * guards, each of which can show a message and return early. It logs analytics per recovery mode,
 * may redirect to iTunes setup or to the IM backup-restore view, and checks that data is selected,
 * the license allows it, and the device is connected, trusted, unlocked and supported. It then
 * checks that Find My iPhone is off, that device and PC have enough space, and that no backup
 * password is set. Only after all of these does it record the file count and open the shared
 * recovery dialog. A settings dialog command shares the same main-window shading flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using log4net.Core;
using TS.UI;
using TS.UI.Controls;
using TS.MvvmLight.Command;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.ViewModels.RecoverFromiTunes;
using UltData.Views;
using UltData.Views.Manager.IMBackRestore;
using UltData.Views.RecoverFromiTunes;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.iCloud;

namespace UltData.ViewModels.RecoverFromDevice
{
    /// <summary>
    /// 恢复页右侧列表项管理
    /// </summary>
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// 将数据恢复到PC
        /// </summary>
        public RelayCommand RecoverToPCCommand
        {
            // Created on first read and then cached in the backing field, so every binding shares
            // one command instance.
            get { return _recoverToPCCommand ?? (_recoverToPCCommand = new RelayCommand(RecoverToPC)); }
        }

        // 恢复按钮事件
        public RelayCommand RecoverCommand
        {
            // Starts the account-centre poll on every click before routing. A null
            // CurrentRecoverType, or any value other than Device or SaveDevice, falls through to
            // PC recovery.
            get { return _recoverCommand ?? (_recoverCommand = new RelayCommand(p =>
            {
                //启动账户中心轮询
                ComRegisterHelper.StartAccountCenterPoll();

                if (CurrentRecoverType != null &&
                    (CurrentRecoverType.Value == RecoverType.Device || CurrentRecoverType.Value == RecoverType.SaveDevice))
                {
                    // The return keeps the click from also running the PC path below.
                    RecoverToDevice(null);
                    return;
                }

                RecoverToPC(null);
            })); }
        }

        /// <summary>
        /// 恢复到设备
        /// </summary>
        /// <param name="para"></param>
        private void RecoverToDevice(object para)
        {
            int count;
            // The analytics block only reports the click. It never stops the flow, and
            // IMBackupRestore and other modes send nothing here.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                //GA统计 恢复到iOS设备
                SendGAReportAsyn(GACategory.RecoverFormDevice,
                    GAction.DevcieClickRecover, ""); // 从设备恢复页面 用户点击恢复按钮(主界面)[单击]
                SendGAReportAsyn(GACategory.RecoverFormDevice,
                    GAction.DevcieClickRecoverToDevice, "Null"); // 最新 从设备恢复页面 恢复到iOS设备按钮点击数(对照组)[单击]
                LogHelper.WriteLog("DevcieClickRecoverToDevice");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.iTunesClickRecover, ""); // 从iTunes备份文件恢复 用户点击恢复按钮[单击]
                SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryDevice, "Null"); //   从iTunes备份文件恢复页面恢复到iOS设备按钮点击数(对照组)[单击]
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                //GA统计 恢复方式-恢复到设备
                var recoverType = SelectedModel?.SwitchType == DataManageType.Messages ? "Message" : "Contact";

                // For iCloud the label is "Message" when the selected model is Messages and
                // "Contact" for every other type. If nothing is selected, "Null" is sent instead.
                if (DataManageVM.Instance.SelectedModel?.SelectedType == DataSelectedType.UnSelect)
                {
                    SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudClickRecover,
                        "Null"); // 从iCloud恢复 恢复方式-没有选择-数量 [单击]
                }
                else
                {
                    SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudClickRecover,
                        recoverType); // 从iCloud恢复 恢复方式-恢复到设备-数量 [单击]
                }
            }

            // When this flag is set, it is cleared first and the iTunes setup dialog is shown
            // instead of restoring. A second click then passes this check and goes on to the
            // restore steps.
            if (MainViewModel.Instance.IsHideDownLoadiTunesWin)
            {
                MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp
                {
                    DataContext = iTunesSetUpVM.Instance
                },
                    MainViewModel.Instance.TitleString.Value, false, null, null,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            // Reports the restore-button click for IM backup restore in both test groups and
            // records the clicked page on the shared GALabel instance.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                SendGAReportAsyn(GACategory.AppSituation, GAction.ShowDataToRestore, "ToDevice"); //点击恢复按钮(对照组) | 恢复到设备
                SendGAReportAsyn(GACategory.AppSituation, GAction.AppShowDataToRestore, GALabel.GetInstance().AppFunctionSelect + "_ToDevice"); //点击恢复按钮(实验组) | 恢复到设备
                
                // 应用按钮点击（实验组专用）
                GALabel.GetInstance().UserClickPage = "RestoreToDevice";
            }


            //直接恢复到设备
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                // IM backup restore bypasses every selection, license and device check below. It
                // only fills the selected IM item with restore texts and swaps the main view.
                SendGAReportAsyn(GACategory.AppSituation, GAction.FromPrevioustoRestorePage, "ShowData"); //点击开始还原 (对照组) | 恢复到设备
                SendGAReportAsyn(GACategory.AppSituation, GAction.AppFromPrevioustoRestorePage, GALabel.GetInstance().AppFunctionSelect + "_ShowData"); //点击开始还原 (实验组) | 恢复到设备

                //恢复到设备
                IMBackRestoreVM.Instance.ReadyToRestoreFrom = 2;
                // The state and the three texts are set on the selected item before the view is
                // created, so the new view binds to ready values.
                IMBackRestoreVM.Instance.SelectedItem.State = BackUpOrRestoreState.ReadyToRestore;

                IMTypeVM selectedItem = IMBackRestoreVM.Instance.SelectedItem;
                // Each string comes from a localized format template; the device info and IM name
                // fill its placeholders.
                IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreDeviceInfo =
                    string.Format(Components.LanSer.GetString("SocialApp_RestoreAppDataInfo"),
                        selectedItem.ConnectDeviceInfo, selectedItem.IMName);
                IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreDataTip =
                    string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskTip"),
                        selectedItem.IMName);
                IMBackRestoreVM.Instance.SelectedItem.ReadyRestoreRiskTip =
                    string.Format(Components.LanSer.GetString("SocialApp_RestoreRiskClear"),
                        selectedItem.IMName);

                // Replacing MainView navigates to the restore page with the selected IM item as
                // its data context.
                MainViewModel.Instance.MainView = new IMBackupRestoreView
                {
                    DataContext = IMBackRestoreVM.Instance.SelectedItem
                };

                // Ends here so the PC-recovery dialog at the bottom is never opened for IM
                // restore.
                return;
            }

            // Clears the previously chosen types before adding the current one. Only Contacts or
            // Messages are added; any other selected type leaves the list empty and count at 0.
            DataRecoverVM.Instance.ResetTypes();
            // count is passed to AddFileCount only after every later check has passed.
            count = 0;

            if (DataManageVM.Instance.SelectedModel?.SwitchType == DataManageType.Contacts)
            {
                //GA 联系人
                SendGAReportAsyn(GACategory.RecoverProportion, GAction.Contact, "RecoverToDevice002"); // 数据恢复占比-开始恢复 联系人数据数量选择 对照组

                // Looks up the Contacts entry in DataTypeItems rather than using SelectedModel. If
                // that entry is unselected, the user is warned and nothing else runs.
                if (DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Contacts)?.SelectedType ==
                    DataSelectedType.UnSelect)
                {
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_SelectData"), "",
                        Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);
                    return;
                }

                // Counts only contacts in the filtered list whose IsSelected is true.
                count = ContactsVM.Instance.ContactsFileterList.Where(y => y.IsSelected).Count();
                DataRecoverVM.Instance.AddType(DataManageType.Contacts);
            }
            else if (DataManageVM.Instance.SelectedModel?.SwitchType == DataManageType.Messages)
            {
                //GA 信息
                SendGAReportAsyn(GACategory.RecoverProportion, GAction.Message, "RecoverToDevice");
                if (DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messages)?.SelectedType ==
                    DataSelectedType.UnSelect)
                {
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_SelectData"), "",
                        Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);
                    return;
                }

                // For messages, a chat counts when its SelectedType is anything but UnSelect, so
                // partly selected chats are included.
                count = MessageVM.Instance.ChatsFileterList
                    .Where(y => y.SelectedType != DataSelectedType.UnSelect).Count();
                DataRecoverVM.Instance.AddType(DataManageType.Messages);
            }

            //GA统计	恢复设备-总共恢复数据量
            GA_SizeAndCount();

            string x2;
            // When the feature is not available on this account, an upgrade dialog is shown and
            // the method returns whatever the user does in it.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out x2))
            {
                // The same Upgrade labels are stored on GAHelper and also sent in the Show_Buy
                // report that follows.
                GAHelper.Click_Buy_Label1 = "Upgrade";
                GAHelper.Click_Buy_Label2 = "Upgrade_Recover_Scan";

                //GA统计 Show诱导弹窗
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                    GACategory.AllPurchase, GAction.Show_Buy,
                    new Dictionary<string, string>() { { "Label1", "Upgrade" }, { "Label2", "Upgrade_Recover_Scan" } },
                    null);
                // The dialog is owned by the main window so it opens modally over it. Its limit
                // value marks the recover-to-device entry point.
                var registerLimitDialog = new RegisterLimitDialog
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    LimitValue = "RecoverToDevice",
                    _isClcikRecover = true
                };

                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null"); // 试用版弹框 购买弹框[弹框]
                }

                // The upgrade source is set before ShowDialog so the dialog has it when it opens.
                registerLimitDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
                registerLimitDialog.ShowDialog();
                return;
            }
            else
            {
                // Reached only when the feature is allowed. A false result here means the
                // registration limit for this device or backup identifier is reached.
                if (!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
                {
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                    {
                        // For iCloud mode, Yes opens the buy flow and Commit opens the support
                        // link. Any other result just closes. Every branch returns.
                        var result = YesNoMessageDialogCustom.ShowMessage( string.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"), Components.AppConfig.Name),
                            "", Components.LanSer.GetString("menu_buy"),
                            Components.LanSer.GetString("btn_contact_us"), System.Windows.MessageBoxImage.Warning,
                            System.Windows.Application.Current.MainWindow);
                        if (result == MessageBoxResult.Yes)
                        {
                            Common.BuyProduct(ClickFunctionType.Public, CoreFunc.None,
                                BuyJumpType.None, BuyIndirectJumpType.None);
                        }
                        else if (result == MessageBoxResult.Commit)
                        {
                            new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.Support, "");
                        }

                        return;
                    }
                    else
                    {
                        // A network error is reported separately so that a failed check is not
                        // shown to the user as a license limit.
                        if (RegisterLimitHelper.GetIsNetworkError())
                        {
                            OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"),
                                "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                                System.Windows.Application.Current.MainWindow);
                            return;
                        }

                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode,
                            GAction.OverlimitiDevice, ""); //已达注册码使用上限-无论是否能连接设备 [加载]
                        // Outside iCloud mode, reaching the limit logs OverlimitiDevice and shows
                        // the device-limit dialog, then stops.
                        ComRegisterHelper.ShowDeviceLimitDialog();
                        return;
                    }
                }
            }

            //成员设备的情况
            var mode = DeviceManager.GetInstance().GetCurDeviceMode();

            // Inactive, DFU and recovery modes each end the flow with their own message. DFU and
            // recovery also append the system-repair hint after a blank line.
            if (mode == DeviceMode.InActive)
            {
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_PleaseConnect"), "",
                    Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            if (mode == DeviceMode.Dfu)
            {
                OkMessageDialogCustom.ShowMessage(
                    Components.LanSer.GetString("RecoverToDevice_PleaseExitDFU") + "\n\n" +
                    Components.LanSer.GetString("RecoverToDevice_PleaseFixSystem"), "",
                    Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            if (mode == DeviceMode.Recovery)
            {
                OkMessageDialogCustom.ShowMessage(
                    Components.LanSer.GetString("RecoverToDevice_PleaseExitRecovery") + "\n\n" +
                    Components.LanSer.GetString("RecoverToDevice_PleaseFixSystem"), "",
                    Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            // A device that is untrusted, or not unlocked since restart, gets the trust-and-unlock
            // tip and the flow stops.
            var curDevice = DeviceManager.GetInstance().GetCurDeviceObj();
            var isRestartUnlock = DeviceManager.GetInstance().IsDeviceRestartUnlock();
            if (!curDevice.IsTrust || !isRestartUnlock)
            {
                ShowWindowHelper.ShowDialogWin(new BackupTip(Components.LanSer.GetString("btn_ok"), "dt_TrustAndUnlockTip")
                {
                    DataContext = MainViewModel.Instance
                }, "", true, null,
                    Tuple.Create(Components.LanSer.GetString("btn_ok"), true),
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            //20250617 增加iOS27 系统不支持
            if (DataManageVM.Instance.SelectedModel?.SwitchType == DataManageType.Messages)
            {
                // Only message restores are version-gated. A null or blank ProductVersion skips
                // the check entirely.
                string pdtVer = curDevice?.Property?.ProductVersion;
                if (!string.IsNullOrWhiteSpace(pdtVer))
                {
                    // Compares parsed versions: "27.0" equals 27.0 and "27.1" is greater, so both
                    // are blocked, while "26.4" passes.
                    if (new Version(pdtVer) >= new Version(27, 0))
                    {
                        Logger.Info("Recover msg to device, iOS version equal or greater than 27.0: " + pdtVer);

                        OkMessageDialogCustom.ShowMessage(
                            Components.LanSer.GetString("text1051_ios27_not_support_msg_to_device"), "",
                            Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                            System.Windows.Application.Current.MainWindow);
                        return;
                    }
                }
            }

            //查找iPhone已开启
            if (Singleton<DeviceManager>.GetInstance().iCloudOpenStatus(iCloudType.FindmyiPhone))
            {
                // The dialog asks the user to turn Find My iPhone off.
                var closeFindiPhone = new CloseFindiPhone(Components.LanSer.GetString("RecoverToDevice_Close_FindmyiPhone"), CloseFmiType.Default)
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };

                closeFindiPhone.ShowDialog();

                // The status is queried again after the dialog closes. If Find My iPhone is still
                // on, the restore is abandoned without a further message.
                if (Singleton<DeviceManager>.GetInstance().iCloudOpenStatus(iCloudType.FindmyiPhone))
                {
                    //FMI没关闭 直接返回
                    return;
                }
            }

            //20220325 获取设备大小检查
            var diskInfo = Singleton<DeviceManager>.GetInstance().GetCurDeviceDiskInfo(false);
            // If no disk info is returned, the free-space check on the device is skipped.
            if (diskInfo != null)
            {
                Logger.Info("Recover msg to device, diskinfo: " + diskInfo.TotalDataAvailable);
                // The threshold is 1024 × 1024 × 100 = 104,857,600 bytes (100 MB) of available
                // device data space.
                if (diskInfo.TotalDataAvailable < 1024 * 1024 * 100L)
                {
                    Logger.Info("Recover msg to device, device space too small: " + diskInfo.TotalDataAvailable);

                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_NoDeviceSpace_Two"),
                        "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                        System.Windows.Application.Current.MainWindow);
                    return;
                }
            }

            //20220325 增加检查备份软件PC空间
            var pcDskSpace = TS.Common.Helper.DiskHelper.GetSpecifyDirectoryFreeSpace(DiskSpaceHelper.GetUltdataSavePath());
            // 1024 × 1024 × 1024 is 1,073,741,824, which fits in an int; multiplying by 2L then
            // widens to long, giving 2,147,483,648 bytes (2 GB) required at the save path.
            if (pcDskSpace < 1024 * 1024 * 1024 * 2L)
            {
                Logger.Info("Recover msg to device, pc space too small: " + pcDskSpace);

                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_NoDiskSpace"), "",
                    Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning,
                    System.Windows.Application.Current.MainWindow);
                return;
            }

            //WhatsApp检查是否有备份密码
            if (Singleton<DeviceManager>.GetInstance().DeviceHaveBackupPassword())
            {
                Logger.Info("Have backup pwd, need to remove device backup pwd first!");
                // The user must remove the device backup password in this dialog. Unless it
                // reports IsOperateSuccess, the restore stops here.
                var removeDeviceBackupPwd = new RemoveDeviceBackupPwd
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };
                removeDeviceBackupPwd.ShowDialog();
                if (!removeDeviceBackupPwd.IsOperateSuccess)
                {
                    return;
                }
            }


            //从iCloud恢复 恢复方式-恢复到设备-数量 [已执行恢复按钮]
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudStartRecoveryDevice, String.Empty);
            }


            // From here on every guard has passed. The count, the restore type and the start time
            // are recorded before the shared dialog is shown.
            DataRecoverVM.Instance.AddFileCount(count);
            DataRecoverVM.Instance.SetRecoverType(DataRecoverType.RecoverToDevice);
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryDeviceStart, "Null");
            }
            // The start time is taken just before the modal dialog opens and is kept in a field
            // shared with the rest of the class.
            _startRecover = DateTime.Now;
            // RecoverDataToPCDialog is used for device restores too, with RecoverToDevice set as
            // its type just above. ShowDialog blocks until it closes.
            _recoverDlg = RecoverDataToPCDialog.GetInstance();
            _recoverDlg.ShowDialog();
        }

        public RelayCommand ShowSettingsCommand
        {
            // Created once and cached, like the other commands in this class.
            get { return _showSettingsCommand ?? (_showSettingsCommand = new RelayCommand(ShowSettingsDialog)); }
        }

        /// <summary>
        /// 显示设置对话框
        /// </summary>
        /// <param name="para"></param>
        private void ShowSettingsDialog(object para)
        {
            // 失败弹窗	设置按钮
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(),null,0,GACategory.AllClick, GAction.Click_Setting,
                new Dictionary<string, string>()
                {
                    {"Label1",DataManageVM.Instance?.SelectedModel?.SwitchType.ToString()}
                },null);
            
            // Refreshes which data types the settings dialog lists before the dialog is built.
            RecoverSettingVM.Instance.SetShowedDataTypes();

            // IsOcclusion is set only for the duration of the modal dialog. It is cleared once
            // ShowDialog returns, so the main window's shaded state matches the dialog's lifetime.
            MainViewModel.Instance.IsOcclusion = true;
            System.Windows.Window setting = new RecoverSettingDialog()
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Owner = System.Windows.Application.Current.MainWindow
            };
            // ShowDialog blocks here, so the reset on the next line runs only after the settings
            // window closes.
            setting.ShowDialog();
            MainViewModel.Instance.IsOcclusion = false;
        }
    }
}
