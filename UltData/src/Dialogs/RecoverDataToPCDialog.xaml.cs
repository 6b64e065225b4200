/*
 * Shows the progress and result of a recovery or export run that is driven by the shared
 * DataRecoverVM singleton. On load the window resets the stop flag, sets the in-progress title,
 * subscribes to the model's finish event and to FileHelper error events, sends an analytics report
 * and then runs LoadedCommand. FileHelper errors fill the failure tips, and a network error is
 * only remembered so it can be shown once the run succeeds. The finish handler runs on the UI
 * thread, switches the visible panels by result, stores the result for later OpenRecoverPath calls
 * and sends result analytics. The static dialogWin points at the newest window and is the
 * reference every close path goes through; cancelling a running job asks the user first and then
 * stops FileHelper and, when messages are being restored to a device, the device restore.
 */
namespace UltData.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using UltData.Enum;
    using UltData.Helper;
    using UltData.Manager;
    using UltData.ViewModels;
    using UltData.ViewModels.RecoverFromDevice;
    using UltData.ViewModels.RecoverFromiCloud;
    using AppService;
    using AppService.Component;
    using AppService.Core;
    using UltData.Themes.Controls;
    using TS.UI.Controls;

    /// <summary>
    /// RecoverDataToPCDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RecoverDataToPCDialog : BaseWindow
    {
        /// <summary>
        /// Set true on load and on a cancel click, and set false before the window closes itself
        /// after a failure or stays open after an incomplete result.
        /// </summary>
        public bool isUserClickCloseBtn;
        private bool _hasNetworkError;
        /// <summary>
        /// Holds the result passed to the finish handler; until that event arrives it keeps the
        /// enum's default value and is still passed to OpenRecoverPath on unload or close.
        /// </summary>
        private DataRecoverVM.RecoverResult tempResult;
        /// <summary>
        /// The most recently created window; CloseWin and CloseButton_Click close through this
        /// reference, not through this.
        /// </summary>
        static RecoverDataToPCDialog dialogWin;

        public RecoverDataToPCDialog()
        {
            InitializeComponent();
            DataContext = DataRecoverVM.Instance;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            isUserClickCloseBtn = false;

            // Removing before adding leaves exactly one WindowOnClosed subscription on this
            // instance.
            Closed -= WindowOnClosed;
            Closed += WindowOnClosed;
        }

        /// <summary>
        /// Both branches build a fresh window and replace the static reference, so each call
        /// returns a new instance; an earlier window is neither closed nor reused.
        /// </summary>
        public static RecoverDataToPCDialog GetInstance()
        {
            if (dialogWin == null)
            {
                dialogWin = new RecoverDataToPCDialog();
            }
            else
            {
                dialogWin = null;
                dialogWin = new RecoverDataToPCDialog();
            }

            return dialogWin;
        }

        /// <summary>
        /// Clears the static reference so CloseWin does nothing after this window has closed;
        /// WindowOnClosed clears it a second time through the Closed event.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            dialogWin = null;
        }

        private void WindowOnClosed(object sender, EventArgs e)
        {
            dialogWin = null;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears a StopRecovery left set by a cancelled earlier run, so this run is not
            // stopped right away.
            DataRecoverVM.Instance.StopRecovery = false;
            isUserClickCloseBtn = true;
            SetTipText(0);

            DataRecoverVM.Instance.eventRecoverFinish += Instance_eventRecoverFinish;
            FileHelper.ErrorEvent += FileHelper_ErrorEvent;
             
            var curCore = GAHelper.GetAllCoreFuncSource();
            // The trigger report is skipped when the current core function is a backup/restore
            // module; its labels carry the trigger label, the target "PC" and the local-file scan
            // flag.
            if (!GAHelper.IsBackRestoreModule(curCore))
            {
                var labelDic = new Dictionary<string, string>
                {
                    { "label1", DataManageVM.Instance.GetTriggerRecoverLabel1() },
                    { "label2", "PC" },
                    { "Label3", iCloudListVM.Instance.IsScanLocalFileGA }
                };
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(curCore, null, 0, GACategory.DataRecover, GAction.TriggerRecover, labelDic
);
            }

            if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
            {
                // For an export the expot_txt element is hidden, not collapsed, so it still takes
                // up layout space.
                expot_txt.Visibility = Visibility.Hidden;
            }

            // The recovery starts once the finish handler above is attached.
            DataRecoverVM.Instance.LoadedCommand.Execute(null);
        }

        /// <summary>
        /// DataRecoverVM and FileHelper outlive the window, so both handlers are removed here to
        /// stop events reaching an unloaded dialog; the last stored result is then passed to
        /// OpenRecoverPath.
        /// </summary>
        private void BaseWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            DataRecoverVM.Instance.eventRecoverFinish -= Instance_eventRecoverFinish;
            FileHelper.ErrorEvent -= FileHelper_ErrorEvent;
            DataRecoverVM.Instance.OpenRecoverPath(tempResult);
        }

        /// <summary>
        /// The title is set to the lack-of-space text for each error type; space and permission
        /// errors also set FailTip, formatted with the first character of the sender's string form,
        /// while a network error only sets a flag that the success branch reads.
        /// </summary>
        private void FileHelper_ErrorEvent(object sender, DownloadErrorType e)
        {
                       DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("InsFileDownLackOfSpaceTip"); ;
                        switch (e)
                        {
                            case DownloadErrorType.LackOfSpace:
                                DataRecoverVM.Instance.FailTip = string.Format(Components.LanSer.GetString("InsFileDownLackOfSpaceTip1"),
                                    (sender).ToString().Substring(0, 1));
                                break;
                            case DownloadErrorType.NoPermissions:
                                DataRecoverVM.Instance.FailTip = string.Format(Components.LanSer.GetString("NoPermissionsTip"),
                                    (sender).ToString().Substring(0, 1));
                                break;
                            case DownloadErrorType.NetworkError:
                                _hasNetworkError = true;
                                break;
                        }
        }


        void Instance_eventRecoverFinish(object sender, DataRecoverVM.RecoverResult result)
        {
            // Setting Current to Total shows the progress as complete before the UI-thread work
            // below runs.
            DataRecoverVM.Instance.Current = DataRecoverVM.Instance.Total;

            // The finish event can arrive on another thread, so all control and property updates
            // are marshalled to the UI thread.
            Execute.OnUIThread(() =>
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudRecoveryDeviceSuccess, string.Empty);
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudRecoveryPCSuccess, string.Empty);
                    }
                }

                // Closes a yes/no dialog that is still open, such as a cancel confirmation shown
                // from isCancelDialog, once the run has finished.
                var view = WindowsHelper.GetWindowByTypeName("YesNoMessageDialogCustom");
                if (view != null)
                {
                    view.Close();
                }

                // Stored so that Unloaded and isCancelDialog can pass the real outcome to
                // OpenRecoverPath.
                tempResult = result;
                var gaLabel = string.Empty;
                // Three outcomes: Success keeps the window open with the finish panel, Fail closes
                // it and shows a message box, and any other value keeps it open with the
                // fail-finish panel.
                if (result == DataRecoverVM.RecoverResult.Success)
                {
                    gaLabel = "successfully";
                    SetTipText(1);
                    DataRecoverVM.Instance.RecoverPercent = 100;
                    // The cancel button turns into a confirm button; clicking it then goes through
                    // isCancelDialog, which returns true at once because the run has finished.
                    btn_Cancel.Content = Components.LanSer.GetString("SocialApp_Confirm");

                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                    {
                         if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
                         {
                             SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryDeviceStart, "Null");
                         }
                        else if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RecoveryPcSucc, "Null");
                         } 

                    }

                    // A network error raised during the run adds a failure tip even though the
                    // overall result is Success.
                    if (_hasNetworkError)
                    {
                        DataRecoverVM.Instance.FailTip = Components.LanSer.GetString("InsFileDownFailedTip");
                    }
                    DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("DataRecoveryComplete");
                    DataRecoverVM.Instance.SuccessTip = string.Format(Components.LanSer.GetString("Save_tips"), DataRecoverVM.Instance.SuccessNum);
                    scan_Finish.Visibility = Visibility.Visible;
                    saving_stc.Visibility = Visibility.Hidden;
                    if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
                    {
                        // For a restore to the device the success count element is hidden.
                        Succ_Num.Visibility = Visibility.Hidden;
                    }
                }
                else if (result == DataRecoverVM.RecoverResult.Fail)
                {
                    gaLabel = "failed";

                    // The window is closed first, and then the failure message opens with the main
                    // window as its owner.
                    isUserClickCloseBtn = false;
                    CloseWin();
                    ShowFailMessage();
                }
                else
                {
                    // Any result other than Success or Fail ends here and keeps the window open
                    // with the fail-finish panel.
                    gaLabel = "completely";
                    isUserClickCloseBtn = false;
                    DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("DataRecoveryComplete");
                    btn_Cancel.Content = Components.LanSer.GetString("SocialApp_Confirm");
                    scan_Fail_Finish.Visibility = Visibility.Visible;
                    saving_stc.Visibility = Visibility.Hidden;
                }

                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.iCloudRecoverFinsh, gaLabel);
                }

                // Whole seconds since DataManageVM._startRecover, floored: for example 125.7 s
                // gives "125".
                string label3 = ((int)Math.Floor(DateTime.Now.Subtract(DataManageVM.Instance._startRecover).TotalSeconds)).ToString();
                var curCore = GAHelper.GetAllCoreFuncSource();
                if (!GAHelper.IsBackRestoreModule(curCore))
                {
                    // Label2 is "Success" only for Success and "Fail" for every other result;
                    // Label3 carries the exact enum name, so the two can be told apart.
                    var labelDic = new Dictionary<string, string>
                        {
                            { "Label1", label3 },
                            { "Label2", result == DataRecoverVM.RecoverResult.Success ? "Success" : "Fail" },
                            { "Label3", result.ToString() },
                            {"Label4", iCloudListVM.Instance.IsScanLocalFileGA }
                        };
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(curCore, null, 0, GACategory.DataRecover, GAction.ResultRecover, labelDic
                        );

                }

                // This iPhone backup report is sent whether or not the core-function report above
                // was skipped.
                if (Equals(CoreFunc.Backup_iPhone, curCore))
                {
                    if (Equals(DataRecoverVM.RecoverResult.Success, result))
                    {
                        // TotalSize is divided by 1024 twice and shown with two decimals: for
                        // example 5242880 gives "5.00MB".
                        var dic = new Dictionary<string, string>
                        {
                            {"label1", DataRecoverVM.Instance.Total.ToString() },
                            {"label2", (DataRecoverVM.Instance.TotalSize/1024.0/1024.0).ToString("f2") + "MB" },
                            {"Label3", label3}
                        };
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.iPhoneBackup, GAction.ExportSuccessful, dic);
                    }
                    else
                    {
                        var dic = new Dictionary<string, string>
                        {
                            {"label1", DataRecoverVM.Instance.Total.ToString() },
                            {"label2", (DataRecoverVM.Instance.TotalSize/1024.0/1024.0).ToString("f2") + "MB" },
                            {"Label3", label3}
                        };
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Backup_iPhone, null, 0, GACategory.iPhoneBackup, GAction.ExportFailed, dic);
                    }
                }
            });
        }

        /// <summary>
        /// Closes through the static reference, so it does nothing when dialogWin has already been
        /// cleared.
        /// </summary>
        private void CloseWin()
        {
            if (dialogWin != null)
            {
                dialogWin.Close();
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            isUserClickCloseBtn = true;
            // The flag was just set to true, so the result depends only on isCancelDialog.
            if (isUserClickCloseBtn && isCancelDialog())
            {
                CloseWin();
            }
        }

        /// <summary>
        /// 导出和恢复设备提示信息
        /// </summary>
        /// <param name="iStage">0、正在保存 1、保存完成</param>
        private void SetTipText(int iStage)
        {
            Execute.OnUIThread(() =>
            {
                if (iStage == 0)
                {
                    
                    if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
                    {
                        DataManageType curDataType = DataRecoverVM.Instance.SelectedTypes.FirstOrDefault();
                        if (curDataType == DataManageType.Messages)
                        {
                            DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("RecoverToDevice_Messages_Restoring");
                        }
                        else if (curDataType == DataManageType.Contacts)
                        {
                            DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("RecoverToDevice_Contacts_Restoring");
                        }
                    }
                    else if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
                    {
                        DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("RecoverToPC_Exporting");
                    }
                }
                else if (iStage == 1)
                {
                    if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
                    {
                        DataManageType curDataType = DataRecoverVM.Instance.SelectedTypes.FirstOrDefault();
                        if (curDataType == DataManageType.Messages)
                        {
                            DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("RecoverToDevice_Messages_RestoreSuccess");
                        }
                        else if (curDataType == DataManageType.Contacts)
                        {
                            DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("RecoverToDevice_Contacts_RestoreSuccess");
                        }
                    }
                    else if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
                    {
                        DataRecoverVM.Instance.ExportTitle = Components.LanSer.GetString("DataRecoveryComplete");
                    }
                }
            });
        }

        private void ShowSuccessMessage()
        {
            var message = string.Empty;
            string btnContent = Components.LanSer.GetString("btn_ok");
            if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice && DataRecoverVM.Instance.SelectedTypes.FirstOrDefault() == DataManageType.Messages)
            {
                var txt = Components.LanSer.GetString("RecoverToDevice_Messages_TipsDeviceRestart");
                message = txt;
                isUserClickCloseBtn = false;
                CloseWin();
                OkMessageDialogCustom.ShowMessage(txt, "",
               btnContent, MessageBoxImage.Warning, Application.Current.MainWindow);
            }

            
        }

        /// <summary>
        /// Chooses the text by recovery type and first selected type; when no branch matches, the
        /// message box opens with an empty message.
        /// </summary>
        private void ShowFailMessage()
        {
            var message = string.Empty;
            string btnContent = Components.LanSer.GetString("btn_ok");
            if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
            {
                var curDataType = DataRecoverVM.Instance.SelectedTypes.FirstOrDefault();
                if (curDataType == DataManageType.Messages)
                {
                    message = Components.LanSer.GetString("RecoverToDevice_Messages_RestoreFailed");
                }
                else if (curDataType == DataManageType.Contacts)
                {
                    message = Components.LanSer.GetString("RecoverToDevice_Contacts_RestoreComplete");
                }
            }
            else if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
            {
                message = Components.LanSer.GetString("RecoverToPC_RecoverFailed");
            }

            OkMessageDialogCustom.ShowMessage(message, "",
               btnContent, MessageBoxImage.Warning, Application.Current.MainWindow);
        }

        private void ShowCompleteMessage()
        {
            var message = string.Empty;
            string btnContent = Components.LanSer.GetString("btn_ok");
            if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice)
            {
                var curDataType = DataRecoverVM.Instance.SelectedTypes.FirstOrDefault();
                if (curDataType == DataManageType.Messages)
                {
                    message = Components.LanSer.GetString("RecoverToDevice_Messages_RestoreFailed");
                }
                else if (curDataType == DataManageType.Contacts)
                {
                    message = Components.LanSer.GetString("RecoverToDevice_Contacts_RestoreComplete");
                }
            }
            else if (DataRecoverVM.Instance.RecoverType == DataRecoverType.Export)
            {
                message = Components.LanSer.GetString("RecoverToPC_RecoverCompletely");
            }

            OkMessageDialogCustom.ShowMessage(message, "",
               btnContent, MessageBoxImage.Warning, Application.Current.MainWindow);
        }

        /// <summary>
        /// Same close decision as the cancel button, but isUserClickCloseBtn is left as it is.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (isCancelDialog())
            {
                if (dialogWin != null)
                {
                    dialogWin.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the window should close. A finished run opens the recovery path and
        /// reports the click. A running job asks for confirmation: Yes stops it and returns true,
        /// and No returns false so the job keeps running.
        /// </summary>
        private bool isCancelDialog()
        {
            if (DataRecoverVM.Instance.FinishFlag)
            {
                DataRecoverVM.Instance.OpenRecoverPath(tempResult);
                var curCore = GAHelper.GetAllCoreFuncSource();
                if (!GAHelper.IsBackRestoreModule(curCore))
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(curCore, null, 0, GACategory.Popup_Recover, GAction.Click_View, new Dictionary<string, string>());
                }
                return true;
            }
            else
            {
                if (YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("Canel_StopSaveTips"), Components.LanSer.GetString("Canel_StopSaveTitles"),
                        Components.LanSer.GetString("btn_yes"), Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.Yes)
                {
                    // FinishFlag is checked again because the run can finish while the modal
                    // confirmation is open.
                    if (DataRecoverVM.Instance.FinishFlag == true)
                    {

                        DataRecoverVM.Instance.OpenRecoverPath(tempResult);

                    }

                    //停止恢复
                    DataRecoverVM.Instance.StopRecovery = true;
                    // Besides setting the model's stop flag, FileHelper is stopped directly, and a
                    // message restore to the device gets its own stop call on the device manager.
                    FileHelper.Stop();
                    if (DataRecoverVM.Instance.RecoverType == DataRecoverType.RecoverToDevice && DataRecoverVM.Instance.SelectedTypes.FirstOrDefault() == DataManageType.Messages)
                    {
                        DeviceManager.GetInstance().StopRestoreMessageToDevice();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
