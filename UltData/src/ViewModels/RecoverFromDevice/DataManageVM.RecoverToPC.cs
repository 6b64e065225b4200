/*
 * Starts the recover-to-computer flow for the data-management view and supplies a few helpers for
 * it. RecoverToPC sends analytics, loads the ticked data types into the shared DataRecoverVM
 * selection, then hands off to JudgeRegisterAndRecover. JudgeRegisterAndRecover is also the entry
 * point for single-file recovery from a context menu. It starts a background size calculation,
 * stops at the licence, device-limit, path-length or free-space checks, and otherwise configures
 * DataRecoverVM and opens the modal recovery dialog. RecoverToPC_Size is shared between the
 * background task and the UI thread, with -1 meaning "not yet calculated".
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.RecoverFromiCloud;
using TS.Common.Helper;
using TS.MvvmLight.Command;
using TS.UI.Controls;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        #region Commands

        /// <summary>
        /// Returns a count of selected attachments, not a byte size. Groups whose IsChecked is
        /// false are skipped. Inside each remaining group, only audio, document, photo, video and
        /// other-document items with IsSelected are counted, and any other item type is ignored.
        /// For example, one checked group with two selected photos and one unselected audio file
        /// gives 2.
        /// </summary>
        private int GetAttachmentSize(List<AttachmentsModelVM> item)
        {
            int fileCount = 0;
            foreach (AttachmentsModelVM attachmentItem in item.Where(n => n.IsChecked != false))
            {
                foreach (var att in attachmentItem.Items)
                {
                    if (att is AttachAudioModel)
                    {
                        if ((att as AttachAudioModel).IsSelected)
                        {
                            fileCount += 1;
                        }
                    }
                    else if (att is AttachDocumentModel)
                    {
                        if ((att as AttachDocumentModel).IsSelected)
                        {
                            fileCount += 1;
                        }
                    }
                    else if (att is AttachPhotoModel)
                    {
                        if ((att as AttachPhotoModel).IsSelected)
                        {
                            fileCount += 1;
                        }
                    }
                    else if (att is AttachVideoModel)
                    {
                        if ((att as AttachVideoModel).IsSelected)
                        {
                            fileCount += 1;
                        }
                    }
                    else if (att is AttachOtherDocModel)
                    {
                        if ((att as AttachOtherDocModel).IsSelected)
                        {
                            fileCount += 1;
                        }
                    }
                }
            }
            return fileCount;
        }

        /// <summary>
        /// Handler for the recover action. The para argument is not read.
        /// </summary>
        private void RecoverToPC(object para)
        {
            #region GA
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.DevcieClickRecover, "");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiTunes, GAction.iTunesClickRecover, "");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryPc, "Null");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                // If no data type is ticked, the iCloud click event is sent with the label "Null".
                // Otherwise the label lists the ticked types.
                if (DataTypeItems.Where(x => x.SelectedType != DataSelectedType.UnSelect).Count() == 0)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudClickRecover, "Null");
                }
                else
                {
                    var selectItems = DataTypeItems.Where(x => x.SelectedType != DataSelectedType.UnSelect);
                    StringBuilder stb = new StringBuilder();
                    foreach (var item in selectItems)
                    {
                        DataManageType type = item.SwitchType;
                        // Only Photos, PhotoVideo, Contacts, Notes, Reminders and Calendars add a
                        // segment to the label. Every other case, Videos included, adds nothing.
                        switch (type)
                        {
                            case DataManageType.Photos:
                                stb.Append("Photo/");
                                break;
                            case DataManageType.PhotoVideo:
                                stb.Append("PhotoVideo/");
                                break;
                            case DataManageType.Videos:
                                break;
                            case DataManageType.Contacts:
                                stb.Append("Contact/");
                                break;
                            case DataManageType.Notes:
                                stb.Append("Notes&Attachments/");
                                break;
                            case DataManageType.Reminders:
                                stb.Append("Reminder/");
                                break;
                            case DataManageType.Calendars:
                                stb.Append("Calendar&Attachments/");
                                break;
                            case DataManageType.iCloud:
                                break;
                            case DataManageType.Music:
                                break;
                            case DataManageType.NotesAttachment:
                                break;
                            case DataManageType.RemindersAttachment:
                                break;
                            default:
                                break;
                        }
                    }
                    // Drops the trailing slash and swaps '&' for '#'. For example, Photos plus
                    // Notes builds "Photo/Notes&Attachments/", which becomes
                    // "Photo/Notes#Attachments".
                    var label_value = stb.ToString().TrimEnd(new char[] { '/' }).Replace("&", "#");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudClickRecover, label_value);
                }
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.ShowDataToRestore, "ToPC");
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AppSituation, GAction.AppShowDataToRestore, $"{GALabel.GetInstance().AppFunctionSelect}_ToPC");
                GALabel.GetInstance().UserClickPage = "RestoreToPC";
            }
            #endregion

            // The shared selection is cleared first so types from an earlier recovery do not carry
            // over into this one.
            DataRecoverVM.Instance.ResetTypes();          
            // -1 marks the size as not yet known. JudgeRegisterAndRecover skips the free-space
            // check while the value is still -1.
            RecoverToPC_Size = -1;
            //三方App Data类型特殊协议处理
            List<DataManageType> appDataizedTypes = new List<DataManageType>();
            // Ordinary device types are added immediately. Photos, PhotoVideo and VoiceMemos are
            // held back so that they land after the third-party app types in SelectedTypes.
            foreach (var item in DataTypeItems.Where(x => x.SelectedType != DataSelectedType.UnSelect))
            {
                DataManageType type = item.SwitchType;
                if (type == DataManageType.Photos || type == DataManageType.PhotoVideo ||
                    type == DataManageType.VoiceMemos)
                {
                    appDataizedTypes.Add(type);
                }
                else
                {
                    DataRecoverVM.Instance.AddType(type);
                }
            }

            foreach (var item in ThreePartDataTypeItems.Where(x => x.SelectedType != DataSelectedType.UnSelect))
            {
                DataManageType type = item.SwitchType;
                DataRecoverVM.Instance.AddType(type);
            }

            // The held-back media types are appended last, after all third-party app types.
            foreach (var item in appDataizedTypes)
            {
                DataRecoverVM.Instance.AddType(item);
            }

            // With nothing selected, the user is warned and the flow stops before any size
            // calculation or licence check.
            if (DataRecoverVM.Instance.SelectedTypes.Count < 1)
            {
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToDevice_SelectData"), "",
                    Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }

            #region GA
            // Sends one data-type event per selected type, but only for the iTunes, device and
            // iCloud modes.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                foreach (var item in DataRecoverVM.Instance.SelectedTypes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType,
                        GAction.DataTypeFromiTunesRecover, item.ToString());
                }
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                foreach (var item in DataRecoverVM.Instance.SelectedTypes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType,
                        GAction.DataTypeFromDeviceRecover, item.ToString());
                }
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                foreach (var item in DataRecoverVM.Instance.SelectedTypes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DataType,
                        GAction.DataTypeFromiCloudRecover, item.ToString());
                }
            }
            #endregion
            JudgeRegisterAndRecover();
        }

        /// <summary>
        /// Shared entry point for whole-selection recovery, where all arguments are null, and for
        /// single-item context-menu recovery, where any non-null argument is given.
        /// </summary>
        public void JudgeRegisterAndRecover(string fileFromRightMenu = null, string fileNameFromRightMenu = null,
            iCloudFileModel icloudModel = null)
        {
            // Any one non-null argument switches DataRecoverVM into right-menu mode later in this
            // method.
            bool fromRightMenu = fileFromRightMenu != null || fileNameFromRightMenu != null || icloudModel != null;

            //计算数据大小
            Task.Factory.StartNew(() =>
            {
                Logger.Info("RecoverToPC, before calc");

                try
                {
                    // The total is the selected-data size plus the byte sizes of the ticked iCloud
                    // files.
                    var size = CalcSizeAndCount(fromRightMenu) + GetiCloudFileTotalSize();
                    Logger.Info("RecoverToPC, finish calc");
                    RecoverToPC_Size = size;
                }
                catch (Exception ex)
                {
                    // A failed calculation leaves 0 rather than -1. The free-space check therefore
                    // still runs, but only a right-menu file can raise the value again further
                    // down.
                    RecoverToPC_Size = 0;
                    Logger.Info($"RecoverToPC, calc ex: {ex}");
                }
            });

            // Unlicensed use records a purchase-entry source, shows the registration dialog and
            // returns without recovering anything.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var limitValue))
            {
                // The label choice depends only on fileFromRightMenu. A call that passes only a
                // file name or an iCloud model therefore gets the scan or restore labels, not
                // "Upgrade_Recover_Right".
                if (string.IsNullOrEmpty(fileFromRightMenu))
                {
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore ||
                        MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.Backup ||
                        MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.History)
                    {
                        // Backup-style modes are labelled historical or current depending on
                        // whether a historical backup is open.
                        var isHistory = Common.IsHistoryBackup();
                        GAHelper.Click_Buy_Label1 = "Upgrade";
                        GAHelper.Click_Buy_Label2 = isHistory ? "Upgrade_Restore_Historical" : "Upgrade_Restore_Current";
                        //GA 相关购买入口信息
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                            UltData.Helper.GAHelper.GetAllCoreFuncSource(), null, 0,
                            GACategory.AllPurchase, GAction.Show_Buy
                            , new Dictionary<string, string>()
                            {
                                {"Label1", "Upgrade"},
                                {"Label2", isHistory ? "Upgrade_Restore_Historical" : "Upgrade_Restore_Current"}
                            }, null);
                    }
                    else
                    {
                        GAHelper.Click_Buy_Label1 = "Upgrade";
                        GAHelper.Click_Buy_Label2 = "Upgrade_Recover_Scan";
                        //GA 相关购买入口信息
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                            UltData.Helper.GAHelper.GetAllCoreFuncSource(), null, 0,
                            GACategory.AllPurchase, GAction.Show_Buy
                            , new Dictionary<string, string>()
                            {
                                {"Label1", "Upgrade"},
                                {"Label2", "Upgrade_Recover_Scan"}
                            }, null);
                    }
                }
                else
                {
                    GAHelper.Click_Buy_Label1 = "Upgrade";
                    GAHelper.Click_Buy_Label2 = "Upgrade_Recover_Right";
                    //GA 相关购买入口信息
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(
                        UltData.Helper.GAHelper.GetAllCoreFuncSource(), null, 0,
                        GACategory.AllPurchase, GAction.Show_Buy
                        , new Dictionary<string, string>()
                        {
                            {"Label1", "Upgrade"},
                            {"Label2", "Upgrade_Recover_Right"}
                        }, null);
                }

                //显示统一注册弹框并返回
                RegisterLimitDialog registerDialog = new RegisterLimitDialog();
                registerDialog.Owner = Application.Current.MainWindow;
                registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                registerDialog._isClcikRecover = true;
                // Social-app restore mode opens the dialog with its own limit key. Every other
                // mode uses "RecoverToPC".
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    registerDialog.LimitValue = "SocialAppResBack";
                }
                else
                {
                    registerDialog.LimitValue = "RecoverToPC";
                }

                #region Reg_GA

                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }

                #endregion
                registerDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
                registerDialog.ShowDialog();
                return;
            }
            //旧版的 设备数量限制弹框判断 逻辑
            else if (!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
            {
                // In iCloud mode, Yes opens the purchase flow and No opens the support link. Any
                // other result simply returns.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    var result = YesNoMessageDialogCustom.ShowMessage(
                        $"{string.Format(Components.LanSer.GetString("iCloud_AppleIdOverLimit"), Components.AppConfig.Name)}",
                        "", Components.LanSer.GetString("menu_buy"),
                        Components.LanSer.GetString("btn_contact_us"), MessageBoxImage.Exclamation,
                        Application.Current.MainWindow);
                    if (result == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        Common.BuyProduct(ClickFunctionType.Public);
                    }
                    else if (result == TS.UI.Controls.MessageBoxResult.No)
                    {
                        //打开官网客服界面
                        new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.CustomerSupport);
                    }
                    return;
                }
                else
                {
                    // Other modes tell a network failure apart from a true over-limit case and
                    // show a different dialog for each.
                    if (RegisterLimitHelper.GetIsNetworkError())
                    {
                        OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "",
                            Components.LanSer.GetString("btn_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                        ComRegisterHelper.ShowDeviceLimitDialog();
                    }
                    return;
                }
            }



            // The check measures RecoverPath, "UltData", the device name and this fixed
            // 19-character name against 200 characters. For example, "D:\Recover" and "iPhone"
            // give 10+8+1+6+1+19 = 45 characters, which passes.
            var demoFileName = "0000-00-00 00.00.00";
            var filePath = Path.Combine(DataRecoverVM.Instance.RecoverPath, "UltData",
                DataRecoverVM.Instance.strDeviceName,
                demoFileName);
            if (filePath.Length > 200)
            {
                OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("RecoverToPC_PathTooLong"), "",
                    Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }

            var freeSpace = DiskHelper.GetSpecifyDirectoryFreeSpace(DataRecoverVM.Instance.RecoverPath);
            // When the computed size is 0 and a right-menu file path exists on disk, that file's
            // size is used instead so the free-space check still means something.
            if (RecoverToPC_Size == 0 && !string.IsNullOrWhiteSpace(fileFromRightMenu) && File.Exists(fileFromRightMenu))
            {
                RecoverToPC_Size = FileSizeHelper.GetSortSize(fileFromRightMenu);
            }
            // Stops when the target drive has too little room. The message quotes the first
            // character of RecoverPath, normally the drive letter, and the required size.
            if (RecoverToPC_Size != -1 && freeSpace < RecoverToPC_Size)
            {
                OkMessageDialogCustom.ShowMessage(
                    String.Format(Components.LanSer.GetString("RecoverToPC_ChangePath"),
                        DataRecoverVM.Instance.RecoverPath.Substring(0, 1),
                        FileSizeHelper.GetFileSize(RecoverToPC_Size)), "", Components.LanSer.GetString("btn_ok"),
                    MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }

            #region GA
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudStartRecoveryPC, string.Empty);
            }
            #endregion

            // These three settings must be in place before the dialog opens, because the recovery
            // it runs reads them from DataRecoverVM.
            DataRecoverVM.Instance.SetRecoverType(DataRecoverType.RecoverToPC);
            DataRecoverVM.Instance.isRightMenuMode = fromRightMenu;
            DataRecoverVM.Instance.SetSingleFileOnly(fileFromRightMenu, fileNameFromRightMenu, icloudModel);
            #region GA
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryPcStart, "Null");
            }
            #endregion

            // The start time is recorded, and the chosen path is saved under "SelectedRecoverPath"
            // so it can be restored on a later run.
            _startRecover = DateTime.Now;
            ConfigHelper.AddKey("SelectedRecoverPath", DataRecoverVM.Instance.RecoverPath);

            // Clears any stop request left from an earlier recovery so the new run is not
            // cancelled straight away.
            DataRecoverVM.Instance.StopRecovery = false;

            _recoverDlg = RecoverDataToPCDialog.GetInstance();
            // ShowDialog blocks until the recovery dialog closes. Only then is the single iCloud
            // file target cleared, so a later recovery starts without it.
            _recoverDlg.ShowDialog();
            DataRecoverVM.Instance.iCloudFileModel = null;
        }

        /// <summary>
        /// 获取iCloud文件总大小
        /// </summary>
        /// <returns></returns>
        private long GetiCloudFileTotalSize()
        {
            // Returns 0 when there is no iCloud source among the app data items.
            long totalSize = 0;
            var iCloudSource = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
            if (iCloudSource == null)
            {
                return totalSize;
            }
            foreach (var item in iCloudSource.FilterList)
            {
                foreach (var file in item.ItemsFilter)
                {
                    // Only iCloudFileModel entries marked selected in the filtered lists
                    // contribute. For example, selected files of 100 and 250 bytes with one
                    // unselected file give 350.
                    if (file is iCloudFileModel model && model.IsSelected == true)
                    {
                        totalSize += model.Node.Size;
                    }
                }
            }
            return totalSize;
        }


        #region Helper

        /// <summary>
        /// The command is created on first access and cached in _switchViewCommand. It is built
        /// with no can-execute predicate.
        /// </summary>
        public RelayCommand SwitchViewCommand
        {
            get
            {
                return _switchViewCommand
                    ?? (_switchViewCommand = new RelayCommand(SwitchView, null));
            }
        }

        #endregion

        #endregion

        #region Other Methods

        /// <summary>
        /// Returns true only when the scan was not broken off, no tasks are pending, DLL analysis
        /// has finished and no database writes are in progress.
        /// </summary>
        private bool ShouldHideProgress()
        {
            if (ScanResult != ScanResultType.Break && DataSelectVM.Instance.m_UndoneTasks == 0 &&
                DataSelectVM.Instance.AnalysisFinished_Dll && Common.WritingDBCount == 0)
            {
                // As a side effect, every call that returns true first invokes the iCloud
                // save-download action, if one is set.
                iCloudDataSelectVM.Instance.SaveDownLoadDataAction?.Invoke();
                return true;
            }
            return false;
        }
        #endregion

    }
}
