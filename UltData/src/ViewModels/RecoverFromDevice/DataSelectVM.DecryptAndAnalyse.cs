/*
 * Runs the decrypt-then-analyse step for an encrypted backup. A modal BackupDecryptDialog asks for
 * the password and decrypts the backup. On success, a DataAnalysisHelper is given the owner's
 * ScanDataTypeIOS13 types and started on the decrypted folder. AnalysisContext carries the owning
 * view model and the ratio passed to the helper, and both it and bfi must be set before Run is
 * called. If decryption is not completed, control returns to the owner's data view and no analysis
 * starts.
 */
using AppService.VVM;
using System.Windows;
using TS.Foundation;
using AppService.Core;
using TS.Foundation.Data.Backup;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.Dialogs;
using UltData.Helper;
using UltData.Manager;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
    /// <summary>
    /// 选择数据类型VM
    /// </summary>
    public partial class DataSelectVM : ViewModelBase, IProgressor,
                                    IHandle<iTunesBackupDecryptBeginMessage>,
                                    IHandle<iTunesBackupDecryptEndMessage>,
                                    IHandle<iTunesBackupDecryptProgressMessage>,
                                    IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Shared state for DecryptAndAnalyse: the view model whose flags and fields Run updates,
        /// and the ratio handed unchanged to DataAnalysisHelper.
        /// </summary>
        private sealed class AnalysisContext
        {
            internal DataSelectVM owner;
            internal double dbAnalysisRatio;
        }

        private sealed partial class DecryptAndAnalyse
        {
            internal BackupFileInfo bfi;
            internal AnalysisContext context;

            internal void Run()
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BackupEncrypt, "");

                BackupDecryptDialog dialog = new BackupDecryptDialog(bfi, true);
                dialog.Owner = Application.Current.MainWindow;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the dialog closes, so IsDecrypted, DecryptedFolder and
                // CorrectPassword are read only after the user has finished or cancelled.
                dialog.ShowDialog();

                if (!dialog.IsDecrypted)
                {
                    context.owner.BeginShowDataView();
                    return;
                }

                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BackupEncryptSuccess, "");

                DataAnalysisHelper analysisHelper = new DataAnalysisHelper(DataAnalysisHelper.AnalysisMode.BackupFolder, context.owner, context.dbAnalysisRatio, false);
                foreach (EnumScanType scanType in context.owner.ScanDataTypeIOS13)
                {
                    analysisHelper.AddAnalysisType(scanType);
                }

                // Both finished flags are cleared before StartAnalysis, so no value left from an
                // earlier run is present when the helper begins.
                context.owner.AnalysisFinished = false;
                context.owner.AnalysisFinished_Dll = false;
                analysisHelper.StartAnalysis(dialog.DecryptedFolder);
                context.owner.FolderToAnalysis = dialog.DecryptedFolder;

                // The password that decrypted the backup is stored on the owner only when
                // BackupSolution is 2; for any other value m_strPwd keeps its old content.
                if (context.owner.BackupSolution == 2)
                {
                    context.owner.m_strPwd = dialog.CorrectPassword;
                }
            }
        }
    }
}
