/*
 * Starts data analysis for the recover-from-device and recover-from-iTunes flows of DataSelectVM.
 * ScanDataFromDevice gathers the selected data types and runs a fixed chain of checks: a device is
 * present, it has been unlocked since restart and is activated, its disk info can be read and has
 * at least 100 MiB free, the PC has enough space, and a product version is known. Each failed
 * check is reported with its own Label3 code and stops the scan. When every check passes, the
 * method parses the iOS version and picks a numbered backup solution from that version, the
 * backup-password state and which kinds of source types were chosen. It then hands the work to
 * DoBackup, in some solutions only after a confirmation or password dialog. ScanDataFromiTunes
 * puts DataManageView into a scanning state and queues a DataAnalysisHelper run over
 * FolderToAnalysis; both methods share the selection state, InitDataManageVMDataTypes and
 * GetDataTypeDetail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;
using UltData.Dialogs;
using AppService.Component;
using UltData.Manager;
using UltData.Enum;
using TS.Service.Core;
using TS.Foundation;
using UltData.Helper;
using System.ComponentModel;
using TS.Foundation.Data.Backup;
using System.Windows.Controls;
using System.Xml.XPath;
using UltData.Views.Manager;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using TS.Document;
using TS.Common.Helper;
using AppService.Core;
using TS.Common;
using TS.Foundation.Data.Device;
using TS.Foundation.Message;
using TS.Foundation.Message.iTunesDecrypt;
using UltData.ViewModels.UserControls;
using UltData.Views;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : AppService.VVM.ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Shows modal dialogs owned by the main window, so it needs the UI thread and returns only
        /// after the user has answered any prompt. The analyze-begin report is sent once the
        /// selection test passes. Every path after that sends exactly one Trigger_AnalyzeEnd
        /// report: Label2 "Fail" with a code from 101 to 108 for the first failed check, or
        /// "Success" once the product version is known. After UpdateCtrl, every failure exit calls
        /// RestoreCtrl.
        /// </summary>
        private void ScanDataFromDevice()
        {
            // Tests the four category selection states rather than the item lists. If every
            // category is UnSelect, the user is warned and the method ends without sending even
            // the analyze-begin report.
            if (VideoPhotoSelectType == UltData.Enum.DataSelectedType.UnSelect && SmsCallHistorySelectType == UltData.Enum.DataSelectedType.UnSelect && MemOtherSelectType == UltData.Enum.DataSelectedType.UnSelect && ThirdPartAppSelectType == UltData.Enum.DataSelectedType.UnSelect)
            {
                UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "SelectFileType");
                UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_PleaseSelect"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
            }
            else
            {
                // The list is cleared before it is refilled, so a second scan on the same view
                // model neither keeps types from an earlier selection nor lists any of them twice.
                _selectTypes.Clear();
                // Basic data types are added before third-party app types, and that order is kept
                // in the Label1 string of every report below.
                _selectTypes.AddRange(
                    DataTypeItems.Where(x => x.IsSelected)
                                .Select(x => x.DataType)
                );
                _selectTypes.AddRange(
                    ThreePartDataTypeItems.Where(x => x.IsSelected)
                                .Select(x => x.DataType)
                );
                // Label1 is the selected types joined with semicolons; for example, two types A
                // and B give "A;B". Every Trigger_AnalyzeEnd below repeats the same Label1, so a
                // begin report and its end report carry identical type lists.
                UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeBegin, new System.Collections.Generic.Dictionary<string, string>
                {
                    ["Label1"] = string.Join(";", _selectTypes)
                }, null);
                Logger.Info("ScanDataFromDevice: 834");
                // Read once here and reused for the Property and ProductVersion checks much
                // further down. The unlock, activation and disk checks ask DeviceManager again
                // instead.
                IDeviceContext deviceContext = AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceObj();
                // No connected device gives code 101. UpdateCtrl has not run yet, so this path and
                // the next two have no controls to give back and do not call RestoreCtrl.
                if (deviceContext == null)
                {
                    Logger.Info("ScanDataFromDevice: deviceObj is null");
                    // The InputFailed "error-1" report is sent only in FromDevice mode. The
                    // reconnect tip and the end report are sent in every mode.
                    if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
                    {
                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputFailed, "error-1");
                    }
                    // The reconnect tip binds MainViewModel.Instance as its data context. This
                    // same dialog is used for codes 101, 102, 104, 107 and 108.
                    ShowWindowHelper.ShowDialogWin(new BackupTip(AppService.Component.Components.LanSer.GetString("btn_ok"), "dt_Reconnect_Feedback_Template")
                    {
                        DataContext = MainViewModel.Instance
                    }, "", true, null, new System.Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("btn_ok"), true), System.Windows.Application.Current.MainWindow);
                    UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                    {
                        ["Label1"] = string.Join(";", _selectTypes),
                        ["Label2"] = "Fail",
                        ["Label3"] = "101"
                    }, null);
                }
                else
                {
                    Logger.Info("ScanDataFromDevice: 843");
                    // Fails with code 102 when DeviceManager says the device has not been unlocked
                    // since its restart. The user sees the same reconnect tip as for a missing
                    // device.
                    if (!AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().IsDeviceRestartUnlock())
                    {
                        Logger.Info("ScanDataFromDevice: bUnlock is false");
                        ShowWindowHelper.ShowDialogWin(new BackupTip(AppService.Component.Components.LanSer.GetString("btn_ok"), "dt_Reconnect_Feedback_Template")
                        {
                            DataContext = MainViewModel.Instance
                        }, "", true, null, new System.Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("btn_ok"), true), System.Windows.Application.Current.MainWindow);
                        UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                        {
                            ["Label1"] = string.Join(";", _selectTypes),
                            ["Label2"] = "Fail",
                            ["Label3"] = "102"
                        }, null);
                    }
                    else
                    {
                        Logger.Info("ScanDataFromDevice: 852");
                        // A device that is not activated gets its own message instead of the
                        // reconnect tip, plus a separate AnalyzingDevice report, and code 103.
                        if (!AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().IsDeviceActived())
                        {
                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "ActivateTip");
                            UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoverDevice_DeviceNotActive"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
                            UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                            {
                                ["Label1"] = string.Join(";", _selectTypes),
                                ["Label2"] = "Fail",
                                ["Label3"] = "103"
                            }, null);
                        }
                        else
                        {
                            Logger.Info("ScanDataFromDevice: 860");
                            // The start time is stamped before UpdateCtrl, so it is already set on
                            // every later path that calls SendAnalyzetimeGA.
                            m_dtDeviceStartScan = System.DateTime.Now;
                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.StartAnalysisDevice, "");
                            // From here on, each failure path calls SendAnalyzetimeGA and
                            // RestoreCtrl before it shows its dialog. The controls are therefore
                            // back in their normal state while the user reads why the scan
                            // stopped.
                            UpdateCtrl();
                            Logger.Info("ScanDataFromDevice: 864");
                            DeviceDiskInfo deviceDiskInfo = AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceDiskInfo(false);
                            // Disk info that cannot be read is handled like a lost connection: the
                            // InputFailed report in FromDevice mode, the reconnect tip and code
                            // 104.
                            if (deviceDiskInfo == null)
                            {
                                Logger.Info("ScanDataFromDevice: ddi is null");
                                SendAnalyzetimeGA();
                                RestoreCtrl();
                                if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
                                {
                                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputFailed, "error-1");
                                }
                                ShowWindowHelper.ShowDialogWin(new BackupTip(AppService.Component.Components.LanSer.GetString("btn_ok"), "dt_Reconnect_Feedback_Template")
                                {
                                    DataContext = MainViewModel.Instance
                                }, "", true, null, new System.Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("btn_ok"), true), System.Windows.Application.Current.MainWindow);
                                UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                {
                                    ["Label1"] = string.Join(";", _selectTypes),
                                    ["Label2"] = "Fail",
                                    ["Label3"] = "104"
                                }, null);
                            }
                            else
                            {
                                Logger.Info("ScanDataFromDevice: 875");
                                // 104857600 bytes is 100 × 1024 × 1024, matching the 100 MB tip
                                // text. The test is strict: 104857599 available bytes fail with
                                // code 105, while exactly 104857600 pass.
                                if (deviceDiskInfo.TotalDataAvailable < 104857600L)
                                {
                                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "NoEnoughDeviceSpace");
                                    Logger.Info("Device space too small: " + deviceDiskInfo.TotalDataAvailable);
                                    SendAnalyzetimeGA();
                                    RestoreCtrl();
                                    UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_Need_100MB"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
                                    UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                    {
                                        ["Label1"] = string.Join(";", _selectTypes),
                                        ["Label2"] = "Fail",
                                        ["Label3"] = "105"
                                    }, null);
                                }
                                else
                                {
                                    Logger.Info("ScanDataFromDevice: 884");
                                    uint addSourceType = 0u;
                                    uint backupSourceType = 0u;
                                    uint scanSourceType = 0u;
                                    uint scan3thSourceType = 0u;
                                    // Splits the selection into four bit masks; the out values
                                    // land in addSourceType, scanSourceType, backupSourceType and
                                    // scan3thSourceType, in that order. A zero mask means nothing
                                    // of that kind was selected, and the solution choice below
                                    // depends on exactly that.
                                    this.GetDataTypeDetail(out addSourceType, out scanSourceType, out backupSourceType, out scan3thSourceType);
                                    // Runs before the PC space check, so it happens even when that
                                    // check then stops the scan.
                                    this.InitDataManageVMDataTypes();
                                    Logger.Info("ScanDataFromDevice: 888");
                                    // Only the add and scan masks count toward the space needed on
                                    // the PC. The comparison is strict, so free space equal to the
                                    // estimate passes. For example, 3 GB free against a 5 GB
                                    // estimate fails with code 106.
                                    long backupSize = this.GetBackupItemsSize(addSourceType | scanSourceType);
                                    long freeSpace = TS.Common.Helper.DiskHelper.GetSpecifyDirectoryFreeSpace(UltData.Helper.DiskSpaceHelper.GetUltdataSavePath());
                                    if (freeSpace < backupSize)
                                    {
                                        Logger.Info("pc space too small: " + freeSpace + " < " + backupSize);
                                        SendAnalyzetimeGA();
                                        RestoreCtrl();
                                        UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoverToDevice_NoDiskSpace"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
                                        UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                        {
                                            ["Label1"] = string.Join(";", _selectTypes),
                                            ["Label2"] = "Fail",
                                            ["Label3"] = "106"
                                        }, null);
                                    }
                                    else
                                    {
                                        if (deviceContext == null)
                                        {
                                            Logger.Info("ScanDataFromDevice: deviceObj is null again");
                                        }
                                        // Without Property there is no product version to read, so
                                        // this is reported as a connection failure: reconnect tip
                                        // and code 107.
                                        if (deviceContext.Property == null)
                                        {
                                            Logger.Info("ScanDataFromDevice: deviceObj.Property is null");
                                            SendAnalyzetimeGA();
                                            RestoreCtrl();
                                            if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
                                            {
                                                UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputFailed, "error-1");
                                            }
                                            ShowWindowHelper.ShowDialogWin(new BackupTip(AppService.Component.Components.LanSer.GetString("btn_ok"), "dt_Reconnect_Feedback_Template")
                                            {
                                                DataContext = MainViewModel.Instance
                                            }, "", true, null, new System.Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("btn_ok"), true), System.Windows.Application.Current.MainWindow);
                                            UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                            {
                                                ["Label1"] = string.Join(";", _selectTypes),
                                                ["Label2"] = "Fail",
                                                ["Label3"] = "107"
                                            }, null);
                                        }
                                        else
                                        {
                                            Logger.Info("ScanDataFromDevice: 911");
                                            string strVersion = deviceContext.Property.ProductVersion;
                                            // A null, empty or whitespace-only ProductVersion
                                            // fails with code 108. Any other text is handed to
                                            // System.Version below.
                                            if (string.IsNullOrWhiteSpace(strVersion))
                                            {
                                                Logger.Info("ScanDataFromDevice: strVersion is NullOrWhiteSpace");
                                                SendAnalyzetimeGA();
                                                RestoreCtrl();
                                                if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
                                                {
                                                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputFailed, "error-1");
                                                }
                                                ShowWindowHelper.ShowDialogWin(new BackupTip(AppService.Component.Components.LanSer.GetString("btn_ok"), "dt_Reconnect_Feedback_Template")
                                                {
                                                    DataContext = MainViewModel.Instance
                                                }, "", true, null, new System.Tuple<string, bool>(AppService.Component.Components.LanSer.GetString("btn_ok"), true), System.Windows.Application.Current.MainWindow);
                                                UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                                {
                                                    ["Label1"] = string.Join(";", _selectTypes),
                                                    ["Label2"] = "Fail",
                                                    ["Label3"] = "108"
                                                }, null);
                                            }
                                            else
                                            {
                                                // The success end report is sent here, before the
                                                // version is parsed and before any backup or
                                                // password dialog. It records that the checks
                                                // passed, not that the backup worked.
                                                UltData.Manager.SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, UltData.Manager.GACategory.DataRecover, UltData.Manager.GAction.Trigger_AnalyzeEnd, new System.Collections.Generic.Dictionary<string, string>
                                                {
                                                    ["Label1"] = string.Join(";", _selectTypes),
                                                    ["Label2"] = "Success",
                                                    ["Label3"] = "null"
                                                }, null);
                                                // ProductVersion needs at least a major and a minor
                                                // part, such as "16.4.1" or "12.5", for the
                                                // System.Version constructor to accept it.
                                                System.Version version18 = new System.Version(strVersion);
                                                // Strictly below 15.0: "14.8" gives true, while
                                                // "15.0" and "15.1" give false. The result widens
                                                // the mask used for solution 666 and gates
                                                // bBeginPhotoBackup.
                                                CanExportVoiceMemo = version18 < new System.Version(15, 0);
                                                // The backup-password state splits both the iOS 13
                                                // and later branch and the older branch.
                                                bool bBackupPassword = AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().DeviceHaveBackupPassword();
                                                Logger.Info("ScanDataFromDevice: 924");
                                                // -1 survives only on iOS 13 or later when
                                                // backupSourceType and scan3thSourceType are both
                                                // zero. No DoBackup branch below matches -1.
                                                int n18BackupSolution = -1;
                                                analysisHelperSolution2 = null;
                                                // Compares every component: "13.0" and "13.0.1"
                                                // count as 13.0 or later, "12.5.7" does not. On this
                                                // branch the solution comes from a table. With a
                                                // password it is 0, 1 or 2, and without one it is 3,
                                                // 4 or 5, for backup types only, third-party types
                                                // only, or both.
                                                if (version18 >= new System.Version(13, 0))
                                                {
                                                    m_bOverIOS13 = true;
                                                    if (bBackupPassword)
                                                    {
                                                        if (backupSourceType != 0u && scan3thSourceType == 0u)
                                                        {
                                                            n18BackupSolution = 0;
                                                            // Solutions 0 and 2 send the same scenario label, as
                                                            // do 3 and 5, so the scenario report alone does not
                                                            // tell these pairs apart.
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13SelectPassword");
                                                        }
                                                        else if (backupSourceType == 0u && scan3thSourceType != 0u)
                                                        {
                                                            n18BackupSolution = 1;
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13NoSelectPassword");
                                                        }
                                                        else if (backupSourceType != 0u && scan3thSourceType != 0u)
                                                        {
                                                            n18BackupSolution = 2;
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13SelectPassword");
                                                        }
                                                    }
                                                    else if (backupSourceType != 0u && scan3thSourceType == 0u)
                                                    {
                                                        n18BackupSolution = 3;
                                                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13SelectNoPassword");
                                                    }
                                                    else if (backupSourceType == 0u && scan3thSourceType != 0u)
                                                    {
                                                        n18BackupSolution = 4;
                                                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13NoSelectNoPassword");
                                                    }
                                                    else if (backupSourceType != 0u && scan3thSourceType != 0u)
                                                    {
                                                        n18BackupSolution = 5;
                                                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "iOS13SelectNoPassword");
                                                    }
                                                    Logger.Info("ScanDataFromDevice: 966");
                                                }
                                                else
                                                {
                                                    // Below iOS 13 the masks play no part in the choice.
                                                    // Only the password decides between 50 and 51, and
                                                    // both send the "UnderiOS13Backup" label.
                                                    m_bOverIOS13 = false;
                                                    if (bBackupPassword)
                                                    {
                                                        n18BackupSolution = 50;
                                                    }
                                                    else
                                                    {
                                                        n18BackupSolution = 51;
                                                    }
                                                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.BackupScenario, "UnderiOS13Backup");
                                                    Logger.Info("ScanDataFromDevice: 976");
                                                }
                                                // This runs after both version branches, so it can
                                                // replace 1, 4, 50 or 51 with 666. It needs no
                                                // backup types, some third-party types, and a
                                                // scanSourceType with no bits outside uMask35. A
                                                // scanSourceType of zero also passes.
                                                if (backupSourceType == 0u && scan3thSourceType != 0u)
                                                {
                                                    // 1048832 is 1048576 | 256, the same two bits that
                                                    // set bBeginVoiceBackup below. 2048 joins the mask
                                                    // only while CanExportVoiceMemo is true. For
                                                    // example, scanSourceType 256 passes, 256 | 512 does
                                                    // not, and 2048 alone passes only below iOS 15.
                                                    uint uMask35 = 1048832u;
                                                    if (CanExportVoiceMemo)
                                                    {
                                                        uMask35 |= 2048u;
                                                    }
                                                    // ~uMask35 keeps only the bits of scanSourceType
                                                    // outside the mask, so the result is zero when
                                                    // nothing beyond the masked bits is selected.
                                                    if ((scanSourceType & (~uMask35)) == 0u)
                                                    {
                                                        // 666 shares the DoBackup call of 51. On this path,
                                                        // a device below iOS 13 with a backup password
                                                        // therefore skips the NeedBackup test and the
                                                        // password-removal dialog of solution 50.
                                                        n18BackupSolution = 666;
                                                    }
                                                }
                                                Logger.Info("ScanDataFromDevice: 987");
                                                // Set before any DoBackup call. It is also set when
                                                // no backup starts, in which case it holds -1.
                                                this.BackupSolution = n18BackupSolution;
                                                Logger.Info("BackupSolution is " + this.BackupSolution);
                                                // Each flag comes from single bits of
                                                // scanSourceType. 256 or 1048576 set
                                                // bBeginVoiceBackup, 2048 sets bBeginPhotoBackup
                                                // only while CanExportVoiceMemo is true, 1024 sets
                                                // bBeginAudioBackup, and 512 sets bBeginVideoBackup.
                                                // For example, 1048576 | 512 sets the first and the
                                                // last.
                                                bool bBeginVoiceBackup = (scanSourceType & 256u) > 0u || (scanSourceType & 1048576u) > 0u;
                                                bool bBeginPhotoBackup = CanExportVoiceMemo && (scanSourceType & 2048u) > 0u;
                                                bool bBeginAudioBackup = (scanSourceType & 1024u) > 0u;
                                                bool bBeginVideoBackup = (scanSourceType & 512u) > 0u;
                                                // Field by field: bBeginPhotoBackup goes to
                                                // m_bHaveExportVoiceMemo, bBeginVoiceBackup to
                                                // m_bHaveExportPhoto, bBeginAudioBackup to
                                                // m_bHaveExportTvVideos, and bBeginVideoBackup to
                                                // m_bHaveExportMusic.
                                                this.m_bHaveExportVoiceMemo = bBeginPhotoBackup;
                                                this.m_bHaveExportPhoto = bBeginVoiceBackup;
                                                this.m_bHaveExportTvVideos = bBeginAudioBackup;
                                                this.m_bHaveExportMusic = bBeginVideoBackup;
                                                // Cleared on every run that reaches the dispatch,
                                                // whichever solution was chosen, before any DoBackup
                                                // call.
                                                this.m_bStopExport = false;
                                                // Every branch passes bBeginPhotoBackup and then
                                                // bBeginVoiceBackup to DoBackup. Branches differ in
                                                // the first mask, in the integer (1 for solutions 0,
                                                // 2 and 3; 2 for 1, 4 and 5; 0 for 50, 51 and 666),
                                                // in the bool after it, and in the last mask.
                                                if (n18BackupSolution == 0)
                                                {
                                                    // Solution 0 (iOS 13 or later, password, backup
                                                    // types only) passes addSourceType rather than
                                                    // backupSourceType, and 0 as the last mask.
                                                    DoBackup(addSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 1, true, 0u);
                                                    Logger.Info("ScanDataFromDevice: 999");
                                                }
                                                else if (n18BackupSolution == 1)
                                                {
                                                    // NeedBackup looks at scanSourceType alone. When it
                                                    // returns false, the backup starts at once and no
                                                    // dialog is shown.
                                                    if (NeedBackup(scanSourceType))
                                                    {
                                                        // The timer is paused for as long as the modal
                                                        // dialog blocks, and it is resumed only on success,
                                                        // just before DoBackup.
                                                        EnableTimer(false);
                                                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "DeviceBackupEncrypt");
                                                        // The dialog sits in a field while it is open and is
                                                        // set back to null after ShowDialog returns,
                                                        // whatever the outcome.
                                                        this.removeDeviceBackupPwdDialog = new UltData.Dialogs.RemoveDeviceBackupPwd();
                                                        this.removeDeviceBackupPwdDialog.Owner = System.Windows.Application.Current.MainWindow;
                                                        this.removeDeviceBackupPwdDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                                        this.removeDeviceBackupPwdDialog.ShowDialog();
                                                        if (this.removeDeviceBackupPwdDialog != null && this.removeDeviceBackupPwdDialog.IsOperateSuccess)
                                                        {
                                                            EnableTimer(true);
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "DeviceBackupEncryptSucces");
                                                            DoBackup(scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 2, false, 0u);
                                                        }
                                                        else
                                                        {
                                                            // On close or failure, only the close report and
                                                            // RestoreCtrl run, and no backup starts.
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "CloseBackupEncrypt");
                                                            RestoreCtrl();
                                                        }
                                                        Logger.Info("ScanDataFromDevice: 999");
                                                        this.removeDeviceBackupPwdDialog = null;
                                                    }
                                                    else
                                                    {
                                                        DoBackup(scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 2, false, 0u);
                                                        Logger.Info("ScanDataFromDevice: 1029");
                                                    }
                                                }
                                                else if (n18BackupSolution == 2)
                                                {
                                                    // Solution 2 (password, both kinds) passes
                                                    // addSourceType first and scanSourceType as the last
                                                    // argument, where solutions 0 and 3 pass 0.
                                                    DoBackup(addSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 1, true, scanSourceType);
                                                    Logger.Info("ScanDataFromDevice: 1037");
                                                }
                                                else if (n18BackupSolution == 3)
                                                {
                                                    // Solution 3 (no password, backup types only) first
                                                    // asks the user to continue. Any answer other than
                                                    // Yes skips the password dialog and falls through to
                                                    // RestoreCtrl.
                                                    EnableTimer(false);
                                                    if ((UltData.Themes.Controls.YesNoMessageDialogCustom.ShowMessage_BBCode(AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_RequiresEncrypted") + "\n" + AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_RememberPassword"), "", AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_Continue"), AppService.Component.Components.LanSer.GetString("btn_cancel"), System.Windows.MessageBoxImage.Question, System.Windows.Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes))
                                                    {
                                                        // The input dialog is given 1 and DeviceManager's
                                                        // preset password. Its InputPass report is sent only
                                                        // in FromDevice mode.
                                                        this.inputPwdDialog = UltData.Dialogs.ShowInputPwdDialog.GetInstance(1, AppService.Core.Singleton<UltData.Manager.DeviceManager>.GetInstance().GetPresetPassword());
                                                        if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
                                                        {
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.InputPass, "Null");
                                                        }
                                                        this.inputPwdDialog.ShowDialog();
                                                        // On success it reports Encrypt1Success, resumes the
                                                        // timer, starts the backup and returns early. The
                                                        // RestoreCtrl below therefore runs only when the
                                                        // user declines or the dialog does not succeed.
                                                        if (this.inputPwdDialog != null && this.inputPwdDialog.IsOperateSucces)
                                                        {
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.Encrypt1Success, "");
                                                            EnableTimer(true);
                                                            DoBackup(addSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 1, true, 0u);
                                                            this.inputPwdDialog = null;
                                                            return;
                                                        }
                                                        this.inputPwdDialog = null;
                                                    }
                                                    Logger.Info("ScanDataFromDevice: 1064");
                                                    RestoreCtrl();
                                                }
                                                else if (n18BackupSolution == 4)
                                                {
                                                    // Solution 4 (no password, third-party types only,
                                                    // and not turned into 666) starts at once and passes
                                                    // scanSourceType, as solution 1 does.
                                                    DoBackup(scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 2, false, 0u);
                                                    Logger.Info("ScanDataFromDevice: 1071");
                                                }
                                                else if (n18BackupSolution == 5)
                                                {
                                                    // Solution 5 asks the same question as solution 3
                                                    // but opens no password dialog. On Yes it passes
                                                    // scanSourceType first and addSourceType last, the
                                                    // reverse of solution 2.
                                                    EnableTimer(false);
                                                    if ((UltData.Themes.Controls.YesNoMessageDialogCustom.ShowMessage_BBCode(AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_RequiresEncrypted") + "\n" + AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_RememberPassword"), "", AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_Continue"), AppService.Component.Components.LanSer.GetString("btn_cancel"), System.Windows.MessageBoxImage.Question, System.Windows.Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes))
                                                    {
                                                        EnableTimer(true);
                                                        DoBackup(scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 2, false, addSourceType);
                                                        return;
                                                    }
                                                    Logger.Info("ScanDataFromDevice: 1086");
                                                    RestoreCtrl();
                                                }
                                                else if (n18BackupSolution == 50)
                                                {
                                                    // Solution 50 (below iOS 13, with a backup password)
                                                    // tests both masks together with NeedBackup, whereas
                                                    // solution 1 tests scanSourceType alone.
                                                    if (NeedBackup(addSourceType | scanSourceType))
                                                    {
                                                        EnableTimer(false);
                                                        UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "DeviceBackupEncrypt");
                                                        this.removeDeviceBackupPwdDialog = new UltData.Dialogs.RemoveDeviceBackupPwd();
                                                        this.removeDeviceBackupPwdDialog.Owner = System.Windows.Application.Current.MainWindow;
                                                        this.removeDeviceBackupPwdDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                                                        this.removeDeviceBackupPwdDialog.ShowDialog();
                                                        // On success, the combined mask is backed up with
                                                        // the integer 0. On close, the dialog is dropped,
                                                        // the close report is sent, and RestoreCtrl gives
                                                        // the controls back.
                                                        if (this.removeDeviceBackupPwdDialog.IsOperateSuccess)
                                                        {
                                                            EnableTimer(true);
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "DeviceBackupEncryptSucces");
                                                            DoBackup(addSourceType | scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 0, false, 0u);
                                                            this.removeDeviceBackupPwdDialog = null;
                                                        }
                                                        else
                                                        {
                                                            this.removeDeviceBackupPwdDialog = null;
                                                            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFormDevice, UltData.Manager.GAction.AnalyzingDevice, "CloseBackupEncrypt");
                                                            RestoreCtrl();
                                                            Logger.Info("ScanDataFromDevice: 1112");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // When NeedBackup returns false, the same DoBackup
                                                        // call runs without any dialog.
                                                        DoBackup(addSourceType | scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 0, false, 0u);
                                                    }
                                                }
                                                else if (n18BackupSolution == 51 || n18BackupSolution == 666)
                                                {
                                                    // 51 and 666 share one call: both masks OR-ed
                                                    // together, with nothing more asked of the user.
                                                    DoBackup(addSourceType | scanSourceType, bBeginPhotoBackup, bBeginVoiceBackup, true, 0, false, 0u);
                                                    Logger.Info("ScanDataFromDevice: 1121");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares DataManageVM on the calling thread, then queues the analysis with
        /// Task.Factory.StartNew and returns. Results and AnalysisFinished are not ready when this
        /// method returns.
        /// </summary>
        private void ScanDataFromiTunes()
        {
            // Same empty-selection test as the device path, but the warning is reported under the
            // RecoverFromiTunes category.
            if (VideoPhotoSelectType == UltData.Enum.DataSelectedType.UnSelect && SmsCallHistorySelectType == UltData.Enum.DataSelectedType.UnSelect && MemOtherSelectType == UltData.Enum.DataSelectedType.UnSelect && ThirdPartAppSelectType == UltData.Enum.DataSelectedType.UnSelect)
            {
                UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiTunes, UltData.Manager.GAction.SelectDataTypeTip, "");
                UltData.Themes.Controls.OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("RecoverDevice_Tips_PleaseSelect"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Exclamation, System.Windows.Application.Current.MainWindow);
            }
            else
            {
                this.InitDataManageVMDataTypes();
                uint addSourceType = 0u;
                uint backupSourceType = 0u;
                uint scanSourceType = 0u;
                uint scan3thSourceType = 0u;
                // The four masks are filled here but not read again in this method. The analysis
                // below is driven by ScanDataTypeIOS13 and ScanDataTypeOthers.
                this.GetDataTypeDetail(out addSourceType, out backupSourceType, out scanSourceType, out scan3thSourceType);
                this.GA_StartScan(UltData.Manager.CoreFunc.Device_iTunes);
                // The main view switches to DataManageView before the task is queued, so the
                // scanning screen is already up when the background work begins.
                MainViewModel.Instance.MainView = new UltData.Views.DataManageView
                {
                    DataContext = DataManageVM.Instance
                };
                // An empty placeholder view, no filter view, cleared RecoverTypes and disabled
                // buttons mean the screen starts with no earlier results on it.
                DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Manager.ScanEmptyView();
                DataManageVM.Instance.DataFileterView = null;
                DataManageVM.Instance.ScanResult = UltData.Enum.ScanResultType.Scanning;
                // In History mode the title is the history record's device name, which is null
                // when there is no Record. In other modes it is the name of the backup selected in
                // the iTunes backup browser.
                DataManageVM.Instance.Title = object.Equals(UltData.Enum.DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode) ? UltData.ViewModels.UserControls.BackupHistoryVM.Instance.Record?.DeviceName : UltData.ViewModels.RecoverFromiTunes.BackupBrowserViewModel.Instance.ViewData.SelectedInfo.Info.Name;
                DataManageVM.Instance.RecoverTypes.Clear();
                DataManageVM.Instance.ButtonsEnable = false;
                DataManageVM.Instance.ScanResult = UltData.Enum.ScanResultType.Scanning;
                // The title key follows iCloudListVM.IsScanLocalFile: true gives "LoadingRecord"
                // and false gives "Scanning".
                DataManageVM.Instance.SetSacnTitleKey(UltData.ViewModels.RecoverFromiCloud.iCloudListVM.Instance.IsScanLocalFile ? "LoadingRecord" : "Scanning");
                DataManageVM.Instance.ShowRecoverToDeviceBtn = System.Windows.Visibility.Hidden;
                DataManageVM.Instance.IncreaseTimer(100, 5.0, 0.1);
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    // Inside the task, InitLocalDB runs first, before the helper is built or any
                    // analysis type is added.
                    this.InitLocalDB();
                    // BackupFolder mode, with this view model as the progressor; DataSelectVM can
                    // take that role because it implements IProgressor.
                    UltData.Helper.DataAnalysisHelper dataAnalysisHelper = new UltData.Helper.DataAnalysisHelper(UltData.Helper.DataAnalysisHelper.AnalysisMode.BackupFolder, this, 0.95, false);
                    // Both lists feed the same helper, ScanDataTypeIOS13 first and then
                    // ScanDataTypeOthers, and TV video is added after them.
                    foreach (EnumScanType type in ScanDataTypeIOS13)
                    {
                        dataAnalysisHelper.AddAnalysisType(type);
                    }
                    foreach (EnumScanType type in ScanDataTypeOthers)
                    {
                        dataAnalysisHelper.AddAnalysisType(type);
                    }
                    dataAnalysisHelper.AddTvVideo();
                    // KakaoDecrypt runs after the analysis types are set up and before
                    // StartAnalysis.
                    this.KakaoDecrypt();
                    Logger.Info("Begin analysis iTunes Backup: " + this.FolderToAnalysis);
                    // Both finished flags are reset right before StartAnalysis, so a true left by
                    // an earlier run is not still set when this analysis starts.
                    this.AnalysisFinished = false;
                    this.AnalysisFinished_Dll = false;
                    UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.RecoverFromiTunes, UltData.Manager.GAction.BeginScaniTunesBackup, "");
                    dataAnalysisHelper.StartAnalysis(this.FolderToAnalysis);
                });
            }
        }
    }
}
