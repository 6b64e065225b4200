/*
 * Keeps the list of files queued for HEIC-to-JPG or EPUB-to-PDF conversion and moves the page
 * through its states: adding files, converting, converted, saving, and saved or failed. AddToList
 * checks each file and appends an entry whose output path sits in a working folder, and AddFinish
 * then re-enables the buttons. ConvertAll starts a background task that runs several
 * ExecuteInOrder workers plus one CheckProgressAndKill monitor, and all of them read and change
 * the shared AllFiles entries. SaveAll copies the results through a dialog into a folder the user
 * picks. Every PageStatus change calls UpdateCtrls, which sets which buttons are enabled and
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using TS.ControlLibV2.Interfaces;
using TS.MvvmLight.Command;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;

namespace UltData.ViewModels.FormatConvert
{
    public class ConvertListVM : ViewModelBase, IDragDropFiles
    {
        #region 实例声明

        /// <summary> 最后一次预览时间 </summary>
        private DateTime _datetimeLastPreview;
        /// <summary>
        /// Set by BackToHome and cleared by ConvertAll; each ExecuteInOrder worker reads it before
        /// taking its next item and stops when it is set.
        /// </summary>
        private bool _stopConvert;
        /// <summary>
        /// Running total of the source sizes from FileSizeHelper.GetSortSize, added in AddToList
        /// and reported by ConvertAll; it is reset to 0 only when the list becomes empty.
        /// </summary>
        private long _allFilesSize;
        /// <summary>
        /// Start time of the current conversion run; ExecuteInOrder uses it to report elapsed
        /// seconds when the run finishes.
        /// </summary>
        private DateTime _datetimeStartConvert;
        private DateTime _datetimeStartSave;

        /// <summary>
        /// 语言服务
        /// </summary>
        private ILanguageService _languageSer;

        /// <summary>
        /// Created on first access to Instance, because the constructor is private.
        /// </summary>
        private static ConvertListVM _instance;
        //金粽子方式实现单例, 也不支持lazy和延迟初始化
        private static readonly object _lockObj = new object();
        public static ConvertListVM Instance
        {
            get
            {
                // The check is repeated inside the lock so that two threads racing past the first
                // check still create only one instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ConvertListVM();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Working folder that holds converted outputs and thumbnails until SaveAll copies them;
        /// set in the constructor.
        /// </summary>
        private string _savePath = string.Empty;
        /// <summary>
        /// Folder the user picked in SaveAll; ViewAll opens it, and it stays empty until a save has
        /// started.
        /// </summary>
        private string _userSavePath = string.Empty;
        private ObservableCollection<ConvertListDataStruct> allFiles = new ObservableCollection<ConvertListDataStruct>();
        private string _titleShow = string.Empty;
        private string _statusShow = string.Empty;
        private bool enableAddFile = true;
        private bool enableDeleteAll = true;
        private bool enableConvertAll = true;
        private bool enableSaveAll = false;
        private System.Windows.Visibility visibleConvertAll = Visibility.Visible;
        private System.Windows.Visibility visibleViewFile = Visibility.Collapsed;
        private System.Windows.Visibility visibleSaveAll = Visibility.Collapsed;
        private ConvertPageStatus _pageStatus;

        #endregion

        #region 构造函数 + 析构函数

        /// <summary>
        /// Runs once, through Instance. Any failure is only logged; if it happens before _savePath
        /// is assigned, _savePath stays empty and later target paths become bare file names.
        /// </summary>
        private ConvertListVM()
        {
            try
            {
                _languageSer = AppService.Core.IoC.Get<ILanguageService>();
                if (_languageSer != null)
                {
                    // Removing the handler before adding it ensures it is subscribed exactly once.
                    _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                    _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
                }
                // Only the drive root of the save location is kept, so the working folder is built
                // on that drive's root, not under the full path.
                string ultDir = Path.GetPathRoot(DiskSpaceHelper.GetUltdataSavePath());
                _savePath = Path.Combine(ultDir, "Peldabex UltData", "Convert");
                if (!Directory.Exists(_savePath))
                {
                    Directory.CreateDirectory(_savePath);
                }
                // The attribute value comes from FilePathHelper.GetAttibuteByInt and is applied
                // whether or not the folder was just created.
                File.SetAttributes(_savePath, FilePathHelper.GetAttibuteByInt(2));
            }
            catch (Exception ex)
            {
                Logger.Info("ConvertListVM ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Recomputes the title in the new language, choosing the string key from the current
        /// ConvertAddVM function type, as LoadPage does.
        /// </summary>
        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            this.TitleShow = Components.LanSer.GetString(ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg ? "text1030_heic2jpg" : "text1030_epub2pdf");
        }

        #endregion

        #region 属性

        /// <summary>
        /// 待传属性
        /// </summary>
        public ObservableCollection<ConvertListDataStruct> AllFiles
        {
            get { return allFiles; }
            // Swapping the whole collection raises AllFiles so bindings move to the new instance;
            // changes to items inside it raise nothing here.
            set
            {
                allFiles = value;
                RaisePropertyChanged("AllFiles");
            }
        }

        public string TitleShow
        {
            get { return _titleShow; }
            set { _titleShow = value; RaisePropertyChanged("TitleShow"); }
        }

        public string StatusShow
        {
            get { return _statusShow; }
            set { _statusShow = value; RaisePropertyChanged("StatusShow"); }
        }

        public bool EnableAddFile
        {
            get { return enableAddFile; }
            set
            {
                enableAddFile = value;
                RaisePropertyChanged("EnableAddFile");
            }
        }

        public bool EnableDeleteAll
        {
            get { return enableDeleteAll; }
            set
            {
                enableDeleteAll = value;
                RaisePropertyChanged("EnableDeleteAll");
            }
        }

        public bool EnableConvertAll
        {
            get { return enableConvertAll; }
            set
            {
                enableConvertAll = value;
                RaisePropertyChanged("EnableConvertAll");
            }
        }

        public bool EnableSaveAll
        {
            get { return enableSaveAll; }
            set
            {
                enableSaveAll = value;
                RaisePropertyChanged("EnableSaveAll");
            }
        }

        public System.Windows.Visibility VisibleConvertAll
        {
            get { return visibleConvertAll; }
            set
            {
                visibleConvertAll = value;
                RaisePropertyChanged("VisibleConvertAll");
            }
        }

        public System.Windows.Visibility VisibleViewFile
        {
            get { return visibleViewFile; }
            set
            {
                visibleViewFile = value;
                RaisePropertyChanged("VisibleViewFile");
            }
        }

        public System.Windows.Visibility VisibleSaveAll
        {
            get { return visibleSaveAll; }
            set
            {
                visibleSaveAll = value;
                RaisePropertyChanged("VisibleSaveAll");
            }
        }

        /// <summary> 界面状态 </summary>
        public ConvertPageStatus PageStatus
        {
            get { return _pageStatus; }
            // The setter raises no change notification of its own; it only calls UpdateCtrls, so
            // the button flags follow every status change.
            set
            {
                _pageStatus = value;
                UpdateCtrls();
            }
        }

        #endregion

        #region 界面交互代理

        #region 加载界面事件(LoadPageCommand)
        private RelayCommand _loadPageCommand;
        public RelayCommand LoadPageCommand
        {
            get
            {
                // The command is created on first read and cached, so every binding gets the same
                // instance; the other commands below follow the same pattern.
                return _loadPageCommand ?? (_loadPageCommand = new RelayCommand((object para) =>
                {
                    LoadPage(para);
                }));
            }
        }

        /// <summary>
        /// 界面初始化设置
        /// </summary>
        /// <param name="para"></param>
        private void LoadPage(object para)
        {
            this.TitleShow = Components.LanSer.GetString(ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg ? "text1030_heic2jpg" : "text1030_epub2pdf");
            // Starts the preview throttle clock, so a preview click within two seconds of the page
            // loading is ignored by PreviewSingle.
            _datetimeLastPreview = DateTime.Now;
        }
        #endregion

        #region 回到首页事件(BackToHomeCommand)
        private RelayCommand _backToHomeCommand;
        public RelayCommand BackToHomeCommand
        {
            get
            {
                return _backToHomeCommand ?? (_backToHomeCommand = new RelayCommand((object para) =>
                {
                    BackToHome(para);
                }));
            }
        }
        /// <summary>
        /// Chooses the confirmation text key and report label from the page status. Saving matches
        /// no branch, so both stay empty. Only a Yes answer clears the list and returns to the
        /// conversion home view.
        /// </summary>
        private void BackToHome(object para)
        {
            string text0 = Components.LanSer.GetString("text1030_confirmback");
            string text1 = "";
            string text2 = "";
            if (this.PageStatus == ConvertPageStatus.ConvertBefore)
            {
                text1 = "text1030_clearaddfiles";
                text2 = "AddedNotConverted";
            }
            else if (this.PageStatus == ConvertPageStatus.Converting)
            {
                text1 = "text1030_stopconvert";
                text2 = "Converting";
            }
            else if (this.PageStatus == ConvertPageStatus.ConvertAfter)
            {
                text1 = "text1030_clearrecords";
                text2 = "ConvertedNotSaved";
            }
            else if (this.PageStatus == ConvertPageStatus.SaveSuccess || this.PageStatus == ConvertPageStatus.SaveFail)
            {
                text1 = "text1030_clearrecords";
                text2 = "Saved";
            }
            TS.UI.Controls.MessageBoxResult dr = YesNoMessageDialogCustom.ShowMessage(
                Components.LanSer.GetString(text1),
                text0,
                Components.LanSer.GetString("text1030_ok"),
                Components.LanSer.GetString("text1030_cancel"),
                MessageBoxImage.Question,
                System.Windows.Application.Current.MainWindow
                );
            if (dr == TS.UI.Controls.MessageBoxResult.Yes)
            {
                // When leaving mid-conversion, the flag stops the workers from taking more items,
                // and killing the converter process ends the conversion already in progress; that
                // item then takes DoConvert's failure path.
                if (this.PageStatus == ConvertPageStatus.Converting)
                {
                    _stopConvert = true;
                    TS.Common.Helper.MultProcessHelper.KillProcess(ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg ? "magick" : "epub2pdf");
                }
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.Popup_FCBack, GAction.Click_Home, new Dictionary<string, string> { ["Label1"] = text2 });
                AllFiles.Clear();
                // The size total is reset together with the list, because it is only ever added
                // to.
                _allFilesSize = 0;
                MainViewModel.Instance.EnableModuleSwitch(true, true, true, true, true);
                MainViewModel.Instance.Switch(DevicePageToken.ConvertHomeView);
                GC.Collect();
            }
        }
        #endregion

        #region 添加文件事件(AddFileCommand)
        private RelayCommand _addFileCommand;
        public RelayCommand AddFileCommand
        {
            get
            {
                return _addFileCommand ?? (_addFileCommand = new RelayCommand((object para) =>
                {
                    AddFile(para);
                }));
            }
        }
        private void AddFile(object para)
        {
            // Adding from this page goes through ConvertAddVM's add command; the string tells it
            // which button started the add.
            ConvertAddVM.Instance.AddFileCommand.Execute("ListAddFileButton");
        }
        #endregion

        #region 清空待转文件列表事件(DeleteAllCommand)
        private RelayCommand _deleteAllCommand;
        public RelayCommand DeleteAllCommand
        {
            get
            {
                return _deleteAllCommand ?? (_deleteAllCommand = new RelayCommand((object para) =>
                {
                    DeleteAll(para);
                }));
            }
        }

        /// <summary>
        /// 待转文件界面清空待转文件
        /// </summary>
        /// <param name="para"></param>
        private void DeleteAll(object para)
        {
            string text0 = Components.LanSer.GetString("text1030_msg_confirmdeleteall");
            TS.UI.Controls.MessageBoxResult dr = YesNoMessageDialogCustom.ShowMessage("", text0,
                Components.LanSer.GetString("text1030_ok"),
                Components.LanSer.GetString("text1030_cancel"),
                MessageBoxImage.Question,
                System.Windows.Application.Current.MainWindow);
            if (dr == TS.UI.Controls.MessageBoxResult.Yes)
            {
                // The status is not changed here, so UpdateCtrls runs with an empty list and
                // disables Delete All and Convert All in the ConvertBefore state.
                AllFiles.Clear();
                _allFilesSize = 0;
                UpdateCtrls();
                MainViewModel.Instance.Switch(DevicePageToken.ConvertAddView);
                GC.Collect();
            }
        }
        #endregion

        #region 转换所有文件事件(ConvertAllCommand)
        private RelayCommand _convertAllCommand;
        public RelayCommand ConvertAllCommand
        {
            get
            {
                return _convertAllCommand ?? (_convertAllCommand = new RelayCommand((object para) =>
                {
                    ConvertAll(para);
                }));
            }
        }

        /// <summary>
        /// 转换所有文件
        /// </summary>
        /// <param name="para"></param>
        private void ConvertAll(object para)
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Click_Conversion, new Dictionary<string, string> { ["Label1"] = AllFiles.Count.ToString(), ["Label2"] = FileSizeHelper.GetFileSize(_allFilesSize) });
            _datetimeStartConvert = DateTime.Now;
            _stopConvert = false;
            // Setting the status here, on the calling thread, disables the add, delete, convert
            // and save buttons before any background work starts.
            this.PageStatus = ConvertPageStatus.Converting;
            foreach (var clds in AllFiles)
            {
                // Only entries that are Ready or failed earlier are queued again; entries that
                // already succeeded keep their state and output, and workers skip them.
                if (clds.procedureType == ConvertProcedureType.Ready || clds.procedureType == ConvertProcedureType.ConvertFail)
                {
                    clds.procedureType = ConvertProcedureType.QueueWaiting;
                    clds.showProgressValue = 0;
                    clds.showProgressText = "0%";
                }
            }

            //启用的线程数 0-Processors
            int parallelNum = 0;
            try
            {
                // The result is 2 on machines with two or more processors and 1 otherwise; the
                // second line cannot change it.
                parallelNum = Environment.ProcessorCount >= 2 ? 2 : 1;
                parallelNum = parallelNum > 1 ? parallelNum : 1;
            }
            catch
            {
                parallelNum = 1;
            }
            // One extra slot is added for the monitor thread. Example: with 8 processors,
            // parallelNum goes from 2 to 3, giving two conversion workers (indices 0 and 1) and
            // one monitor (index 2).
            parallelNum++;
            Logger.Info("Convert All Start: " + AllFiles.Count + "Tasks, " + Environment.ProcessorCount + "Processors, " + parallelNum + "threads");
            //待转屏蔽切换视图
            MainViewModel.Instance.EnableModuleSwitch(false, false, false, false, true);

            // The work runs on a long-running task so the command returns at once;
            // Parallel.ForEach inside it blocks that task until every worker and the monitor have
            // returned.
            Task.Factory.StartNew(() =>
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Trigger_Conversion, new Dictionary<string, string> { ["Label1"] = AllFiles.Count.ToString(), ["Label2"] = FileSizeHelper.GetFileSize(_allFilesSize) });
                var indexs = Enumerable.Range(0, parallelNum);
                Parallel.ForEach(indexs, new ParallelOptions()
                {
                    CancellationToken = CancellationToken.None,
                    MaxDegreeOfParallelism = parallelNum,
                    TaskScheduler = TaskScheduler.Default
                }, delegate (int threadIndex)
                {
                    // The last index is given to the monitor. Each other index becomes a worker
                    // that starts at its own index and steps by the number of workers.
                    if (threadIndex == parallelNum - 1)
                    {
                        CheckProgressAndKill();
                    }
                    else
                    {
                        ExecuteInOrder(threadIndex, parallelNum - 1);
                    }
                });
            }, TaskCreationOptions.LongRunning);
        }
        #endregion

        #region 查看全部事件(ViewAllCommand)
        private RelayCommand _viewAllCommand;
        public RelayCommand ViewAllCommand
        {
            get
            {
                return _viewAllCommand ?? (_viewAllCommand = new RelayCommand((object para) =>
                {
                    ViewAll(para);
                }));
            }
        }

        /// <summary>
        /// 查看全部--文件夹
        /// </summary>
        /// <param name="para"></param>
        private void ViewAll(object para)
        {
            // _userSavePath is only set by SaveAll, so before any save this check fails and the
            // call is only logged.
            if (Directory.Exists(_userSavePath))
            {
                Process.Start(new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + _userSavePath + "\"",
                    UseShellExecute = true
                });
            }
            else
                Logger.Info("ViewAll dir not exist: " + _userSavePath);
        }
        #endregion

        #region 保存所有事件(SaveAllCommand)
        private RelayCommand _saveAllCommand;
        public RelayCommand SaveAllCommand
        {
            get
            {
                return _saveAllCommand ?? (_saveAllCommand = new RelayCommand((object para) =>
                {
                    SaveAll(para);
                }));
            }
        }

        /// <summary>
        /// 保存所有文件
        /// </summary>
        /// <param name="para"></param>
        private void SaveAll(object para)
        {
            // This sums the FileSize of each entry, which DoConvert sets to the output size only
            // on success, so unconverted entries count as 0; null items and a null list both give
            // 0.
            long tmpTotalSize = AllFiles?.Sum(item => item?.FileSize) ?? 0;
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Click_Store, new Dictionary<string, string> { ["Label1"] = AllFiles.Count.ToString(), ["Label2"] = FileSizeHelper.GetFileSize(tmpTotalSize), ["Label3"] = "BottomButton" });

            #region 付费检测
            // If the feature check fails, the upgrade dialog is shown and the method returns
            // before any folder is chosen or any status changes.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out string purchaseType_))
            {
                UltData.Helper.GAHelper.Click_Buy_Label1 = "Upgrade";
                UltData.Helper.GAHelper.Click_Buy_Label2 = "Upgrade_Convert_Restore";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string> { ["Label1"] = "Upgrade", ["Label2"] = "Upgrade_Convert_Restore" });
                RegisterLimitDialog registerLimitDialog = new RegisterLimitDialog();
                registerLimitDialog.Owner = System.Windows.Application.Current.MainWindow;
                registerLimitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                registerLimitDialog.LimitValue = "FormatConvert";
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }
                registerLimitDialog.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
                registerLimitDialog.ShowDialog();
                return;
            }
            #endregion

            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = true;
            // Cancelling the folder picker leaves the page status as it was.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Trigger_Store, new Dictionary<string, string> { ["Label1"] = AllFiles.Count.ToString(), ["Label2"] = FileSizeHelper.GetFileSize(tmpTotalSize), ["Label3"] = "BottomButton" });
            _datetimeStartSave = DateTime.Now;
            _userSavePath = dlg.SelectedPath;
            // The Saving status disables every button while the modal save dialog below is open;
            // the copying itself happens inside that dialog.
            this.PageStatus = ConvertPageStatus.Saving;
            FormatConvertSaveDialog dialog = new FormatConvertSaveDialog();
            dialog.SetTargetPath(_userSavePath);
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            dialog.ShowDialog();
            bool isAllFail = dialog.IsAllFail();
            string failReason = dialog.GetFailReason();
            // SaveFail is chosen only when the dialog reports that every file failed; a partial
            // failure still counts as SaveSuccess.
            this.PageStatus = isAllFail ? ConvertPageStatus.SaveFail : ConvertPageStatus.SaveSuccess;
            double spend = (DateTime.Now - _datetimeStartSave).TotalSeconds;
            string state = isAllFail ? "Fail" : "Success";
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Result_Store, new Dictionary<string, string> { ["Label1"] = spend.ToString("0"), ["Label2"] = state, ["Label3"] = failReason, ["Label4"] = "BottomButton" });
        }
        #endregion

        #region 单条数据删除事件(DeleteSingleCommand)
        private RelayCommand _deleteSingleCommand;
        public RelayCommand DeleteSingleCommand
        {
            get
            {
                return _deleteSingleCommand ?? (_deleteSingleCommand = new RelayCommand((object para) =>
                {
                    DeleteSingle(para);
                }));
            }
        }

        /// <summary>
        /// 单条数据删除
        /// </summary>
        /// <param name="para"></param>
        private void DeleteSingle(object para)
        {
            if (para is ConvertListDataStruct clds)
            {
                // The entry is matched by source path, ignoring case, not by reference; AddToList
                // rejects duplicate source paths, so at most one entry can match.
                var fitDataStruct = AllFiles.FirstOrDefault(x => x.sourcePath.Equals(clds.sourcePath, StringComparison.CurrentCultureIgnoreCase));
                if (fitDataStruct != null) AllFiles.Remove(fitDataStruct);
            }
            // This runs even when para is not an entry, so an empty list always sends the user
            // back to the add view with the size total reset.
            if (AllFiles.Count < 1)
            {
                _allFilesSize = 0;
                UpdateCtrls();
                MainViewModel.Instance.Switch(DevicePageToken.ConvertAddView);
                GC.Collect();
            }
        }
        #endregion

        #region 单条数据预览事件(PreviewSingleCommand)
        private RelayCommand _previewSingleCommand;
        public RelayCommand PreviewSingleCommand
        {
            get
            {
                return _previewSingleCommand ?? (_previewSingleCommand = new RelayCommand((object para) =>
                {
                    PreviewSingle(para);
                }));
            }
        }

        /// <summary>
        /// 预览单条数据
        /// </summary>
        /// <param name="para"></param>
        private void PreviewSingle(object para)
        {
            double lastPreviewSpace = (DateTime.Now - this._datetimeLastPreview).TotalSeconds;
            Logger.Info(string.Format("============last time preview: {0}", lastPreviewSpace));
            // Clicks less than two seconds after the last accepted preview, or after LoadPage, are
            // dropped without moving the timestamp. Example: with the clock set at 0 s, a click at
            // 1.5 s is ignored and one at 2.5 s opens the preview and resets the clock.
            if (lastPreviewSpace < 2)
            {
                return;
            }
            else
            {
                _datetimeLastPreview = DateTime.Now;
            }
            if (para is ConvertListDataStruct clds)
            {
                // Only entries whose output file exists can be previewed, so entries not yet
                // converted are only logged.
                if (File.Exists(clds.targetPath))
                {
                    List<CYSAREX.Preview.Interfaces.IPreview> files = new List<CYSAREX.Preview.Interfaces.IPreview>();
                    // The whole list is passed as the preview set with the clicked entry as the
                    // starting item, so the viewer can move between entries.
                    AllFiles.ToList().ForEach(x => files.Add(x));
                    UltData.Views.Manager.Photo.PreviewWindow.Show(files, clds, false);
                }
                else
                {
                    Logger.Info("PreviewSingle file not exist: " + clds.targetPath);
                }
            }
            else
            {
                Logger.Info("PreviewSingle struct error: " + para.ToString());
            }
        }
        #endregion

        #endregion

        #region 函数功能

        /// <summary>
        /// Returns a single code: 0 added, 1 file missing, 2 wrong extension, 4 size not above
        /// zero, 8 source already listed, 16 access denied, 32 any other exception. Checks run in
        /// that order and the first failure returns. Because the returns are inside try, the
        /// finally block reports the result for every call.
        /// </summary>
        public int AddToList(string file, AddFileMethod afm)
        {
            int nResult = 0;
            string str_afm = afm == AddFileMethod.AddFromAddView ? "HomeButton" : afm == AddFileMethod.AddFromDragDrop ? "Drag" : "BottomButton";
            try
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Trigger_Add, new Dictionary<string, string> { ["Label1"] = str_afm });
                if (!System.IO.File.Exists(file))
                {
                    nResult = 1;
                    return nResult;
                }
                string realExt = ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg ? ".heic" : ".epub";
                if (!Path.GetExtension(file).Equals(realExt, StringComparison.CurrentCultureIgnoreCase))
                {
                    nResult = 2;
                    return nResult;
                }
                long tmpSize = FileSizeHelper.GetSortSize(file);
                if (tmpSize <= 0)
                {
                    nResult = 4;
                    return nResult;
                }
                // A duplicate source, matched ignoring case, is rejected, which keeps sourcePath
                // unique for DeleteSingle's lookup.
                if (AllFiles.Any(x => x.sourcePath.Equals(file, StringComparison.CurrentCultureIgnoreCase)))
                {
                    nResult = 8;
                    return nResult;
                }
                // Opening the file for reading makes an unreadable or locked file raise here, so
                // it is mapped to code 16 or 32 before anything is added.
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    _ = fs.Length;
                }

                //禁止添加
                EnableAddFile = false;
                EnableDeleteAll = false;
                EnableConvertAll = false;
                //提示
                StatusShow = string.Format(Components.LanSer.GetString("text1030_addingfile"), Path.GetFileName(file));
                ToastHelper.ShowToast(ToastIcon.TI_Execute, StatusShow, 3);

                bool isHeicToJpg = ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg;
                string targetExt = isHeicToJpg ? ".jpg" : ".pdf";
                string uniqueTargetPath = Path.Combine(_savePath, Path.GetFileNameWithoutExtension(file) + targetExt);
                int dupIndex = 1;
                // Output names are made unique only against targets already in the list, not
                // against files on disk. Example: adding a.heic three times from different folders
                // gives a.jpg, a (1).jpg, and a (2).jpg.
                while (AllFiles.Any(x => string.Equals(x.targetPath, uniqueTargetPath, StringComparison.CurrentCultureIgnoreCase)))
                {
                    uniqueTargetPath = Path.Combine(_savePath, Path.GetFileNameWithoutExtension(file) + " (" + dupIndex++ + ")" + targetExt);
                }
                AllFiles.Add(new ConvertListDataStruct
                {
                    convertType = ConvertAddVM.Instance.functionType,
                    procedureType = ConvertProcedureType.Ready,
                    thumbImage = isHeicToJpg ? "/UltData;component/Themes/Images/FormatConvert/heic.png" : "/UltData;component/Themes/Images/FormatConvert/epub.png",
                    fileName = Path.GetFileName(file),
                    fileSize = FileSizeHelper.GetFileSize(file),
                    showProgressText = "0%",
                    showProgressValue = 0,
                    errorMsg = "",
                    sourcePath = file,
                    targetPath = uniqueTargetPath,
                    IsSelected = false,

                    FileName = "",
                    FileSize = 0,
                    Path = "",
                    PreviewImage = "",
                    Type = isHeicToJpg ? CYSAREX.Preview.Enums.FileType.Image : CYSAREX.Preview.Enums.FileType.Document
                });
                _allFilesSize += tmpSize;
            }
            catch (System.IO.FileNotFoundException ex)
            {
                Logger.Info("AddToList exception1: " + file + ", " + ex.ToString());
                nResult = 1;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Info("AddToList exception2: " + file + ", " + ex.ToString());
                nResult = 16;
            }
            catch (Exception ex)
            {
                Logger.Info("AddToList exception3: " + file + ", " + ex.ToString());
                nResult = 32;
            }
            finally
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Result_Add, new Dictionary<string, string> { ["Label1"] = str_afm, ["Label2"] = nResult == 0 ? "Success" : "Failed", ["Label3"] = nResult.ToString() });
            }
            return nResult;
        }

        /// <summary>
        /// Ends an add batch: it re-enables the three buttons that AddToList disabled and sets
        /// ConvertBefore, whose UpdateCtrls then sets them again based on the list count.
        /// </summary>
        public int AddFinish()
        {
            //恢复
            EnableAddFile = true;
            EnableDeleteAll = true;
            EnableConvertAll = true;
            this.PageStatus = ConvertPageStatus.ConvertBefore;
            StatusShow = Components.LanSer.GetString("text1030_addfilefinish");
            ToastHelper.ShowToast(ToastIcon.TI_Success, StatusShow, 3);
            return 0;
        }

        /// <summary>
        /// Converts one entry on a worker thread and records the outcome in the entry's
        /// procedureType, thumbnail, size and error text. If an exception is thrown before nResult
        /// is assigned, it still returns 0 with the entry marked failed, so callers should check
        /// procedureType rather than the return value.
        /// </summary>
        public int DoConvert(ConvertListDataStruct clds)
        {
            int nResult = 0;
            try
            {
                // Marking the entry Converting first lets the monitor thread start advancing its
                // progress bar.
                clds.procedureType = ConvertProcedureType.Converting;
                if (clds.convertType == ConvertFunctionType.HeicToJpg)
                {
                    nResult = Singleton<UltData.Manager.DeviceManager>.GetInstance().ConverterHeicPhoto(clds.sourcePath, clds.targetPath, 100);
                    if (nResult == 0)
                    {
                        clds.procedureType = ConvertProcedureType.ConvertSuccess;
                        // The thumbnail is written next to the output as targetPath plus ".thumb"
                        // and replaces the HEIC icon.
                        UltData.Helper.ImageHelper.SaveThubmFile(clds.targetPath, clds.targetPath + ".thumb", 40, false);
                        clds.thumbImage = clds.targetPath + ".thumb";
                        clds.FileName = Path.GetFileName(clds.targetPath);
                        clds.fileName = clds.FileName;
                        clds.FileSize = FileSizeHelper.GetSortSize(clds.targetPath);
                        clds.Path = clds.targetPath;
                    }
                    else
                    {
                        Logger.Info(string.Format("ConverterHeicPhoto fail: {0}, {1}", Path.GetFileName(clds.sourcePath), nResult));
                        clds.procedureType = ConvertProcedureType.ConvertFail;
                        clds.errorMsg = Components.LanSer.GetString("text1030_convertfailretry");
                    }
                }
                else
                {
                    string outputTxt;
                    string resultTxt;
                    nResult = CallCmdHelper.CallEpub2Pdf(clds.sourcePath, clds.targetPath, out outputTxt, out resultTxt);
                    if (nResult == 0)
                    {
                        clds.procedureType = ConvertProcedureType.ConvertSuccess;
                        clds.thumbImage = "/UltData;component/Themes/Images/FormatConvert/pdf.png";
                        clds.FileName = Path.GetFileName(clds.targetPath);
                        clds.fileName = clds.FileName;
                        clds.FileSize = FileSizeHelper.GetSortSize(clds.targetPath);
                        clds.Path = clds.targetPath;
                    }
                    else
                    {
                        Logger.Info(string.Format("CallEpub2Pdf fail: {0}, {1}, {2}, {3}", Path.GetFileName(clds.sourcePath), nResult, outputTxt, resultTxt));
                        clds.procedureType = ConvertProcedureType.ConvertFail;
                        // Return code 2 maps to the open-input message and 1 to the read-file
                        // message; any other non-zero code gets the generic retry message.
                        string resKey = nResult == 2 ? "text1030_openinputfail" : nResult == 1 ? "text1030_readfilefail" : "text1030_convertfailretry";
                        clds.errorMsg = Components.LanSer.GetString(resKey);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info("DoConvertAsync ex: file is " + clds.sourcePath + ", msg is " + ex.ToString());
                clds.procedureType = ConvertProcedureType.ConvertFail;
                clds.errorMsg = Components.LanSer.GetString("text1030_convertfailretry");
            }
            return nResult;
        }

        /// <summary>
        /// Maps the page status and the list count to the button flags; statuses with no case leave
        /// the flags unchanged. SaveSuccess is the only state that shows the View File button.
        /// </summary>
        public int UpdateCtrls()
        {
            int num = AllFiles.Count;
            switch (PageStatus)
            {
                case ConvertPageStatus.ConvertBefore:
                    this.EnableAddFile = true;
                    this.EnableDeleteAll = num > 0;
                    this.EnableConvertAll = num > 0;
                    this.EnableSaveAll = false;
                    this.VisibleConvertAll = System.Windows.Visibility.Visible;
                    this.VisibleViewFile = System.Windows.Visibility.Collapsed;
                    this.VisibleSaveAll = System.Windows.Visibility.Collapsed;
                    break;
                case ConvertPageStatus.Converting:
                    this.EnableAddFile = false;
                    this.EnableDeleteAll = false;
                    this.EnableConvertAll = false;
                    this.EnableSaveAll = false;
                    this.VisibleConvertAll = System.Windows.Visibility.Visible;
                    this.VisibleViewFile = System.Windows.Visibility.Collapsed;
                    this.VisibleSaveAll = System.Windows.Visibility.Collapsed;
                    break;
                case ConvertPageStatus.ConvertAfter:
                    this.EnableAddFile = false;
                    this.EnableDeleteAll = num > 0;
                    this.EnableConvertAll = false;
                    this.EnableSaveAll = num > 0;
                    this.VisibleConvertAll = System.Windows.Visibility.Collapsed;
                    this.VisibleViewFile = System.Windows.Visibility.Collapsed;
                    this.VisibleSaveAll = System.Windows.Visibility.Visible;
                    break;
                case ConvertPageStatus.Saving:
                    this.EnableAddFile = false;
                    this.EnableDeleteAll = false;
                    this.EnableConvertAll = false;
                    this.EnableSaveAll = false;
                    this.VisibleConvertAll = System.Windows.Visibility.Collapsed;
                    this.VisibleViewFile = System.Windows.Visibility.Collapsed;
                    this.VisibleSaveAll = System.Windows.Visibility.Visible;
                    break;
                case ConvertPageStatus.SaveFail:
                    this.EnableAddFile = false;
                    this.EnableDeleteAll = false;
                    this.EnableConvertAll = false;
                    this.EnableSaveAll = num > 0;
                    this.VisibleConvertAll = System.Windows.Visibility.Collapsed;
                    this.VisibleViewFile = System.Windows.Visibility.Collapsed;
                    this.VisibleSaveAll = System.Windows.Visibility.Visible;
                    break;
                case ConvertPageStatus.SaveSuccess:
                    this.EnableAddFile = false;
                    this.EnableDeleteAll = false;
                    this.EnableConvertAll = false;
                    this.EnableSaveAll = num > 0;
                    this.VisibleConvertAll = System.Windows.Visibility.Collapsed;
                    this.VisibleViewFile = System.Windows.Visibility.Visible;
                    this.VisibleSaveAll = System.Windows.Visibility.Visible;
                    break;
            }
            return 0;
        }

        #endregion

        #region 拖拽事件接口

        public void DropFiles(string name, string[] files)
        {
            // Dropped files are handled by ConvertAddVM's drop logic, the same path its own drop
            // target uses.
            ConvertAddVM.Instance.DropFiles(name, files);
        }

        #endregion

        #region 资源检测

        /// <summary>
        /// Kills every process with this name whose working set is larger than largeMemoryUse
        /// megabytes. Example: a 1,610,612,736-byte working set divides by 1048576 to 1536 MB,
        /// which is above 1024, so it is killed. Always returns 0.
        /// </summary>
        public int FindAndKillProcess(string processName, long largeMemoryUse)
        {
            Process[] myProcesses = Process.GetProcessesByName(processName);
            foreach (Process myProcess in myProcesses)
            {
                long tmpUserMemory = myProcess.WorkingSet64 / 1048576L;
                if (tmpUserMemory > largeMemoryUse)
                {
                    Logger.Info(string.Format("FindAndKillProcess: {0}, {1} MB", myProcess.Id, tmpUserMemory));
                    myProcess.Kill();
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns whether committed memory is at or above threshold percent. If the first counter
        /// throws, it falls back to (total minus available) divided by total. Example: with a total
        /// of 16000 MB and 4000 MB available, the result is 75, which meets 70. It returns false
        /// when the total is not positive.
        /// </summary>
        public bool IsMemoryUsageOverPercent(float threshold)
        {
            try
            {
                PerformanceCounter pc = new PerformanceCounter("Memory", "% Committed Bytes In Use");
                return pc.NextValue() >= threshold;
            }
            catch (Exception ex)
            {
                Logger.Info("Memory usage exception: " + ex.ToString());
                PerformanceCounter pcAva = new PerformanceCounter("Memory", "Available MBytes");
                float availableMem = pcAva.NextValue();

                PerformanceCounter pcTotal = new PerformanceCounter("Memory", "Total MBytes");
                float totalMem = pcTotal.NextValue();
                if (totalMem > 0)
                {
                    float usedMem = totalMem - availableMem;
                    float usePers = usedMem / totalMem * 100;
                    return usePers >= threshold;
                }
            }
            return false;
        }

        #endregion

        #region 多线程转换算法

        /// <summary>
        /// Worker loop. Starting at startPos, it visits every skipCount-th entry and converts those
        /// still QueueWaiting. Example: with two workers, worker 0 handles indices 0, 2, 4 and
        /// worker 1 handles 1, 3, 5. After each visited index it recounts all states to see whether
        /// the run has finished.
        /// </summary>
        public int ExecuteInOrder(int startPos, int skipCount)
        {
            for (int i = startPos; i < AllFiles.Count; i += skipCount)
            {
                // The count is read again here because AllFiles can change while workers run.
                if (i >= AllFiles.Count) break;
                if (_stopConvert)
                {
                    Logger.Info(string.Format("ExecuteInOrder stopped: {0}", _stopConvert));
                    break;
                }
                var clds = AllFiles.ElementAt(i);
                if (clds.procedureType == ConvertProcedureType.QueueWaiting)
                {
                    DoConvert(clds);
                    GC.Collect();
                }
                int readyCount = AllFiles.Count(x => x.procedureType == ConvertProcedureType.Ready);
                int waitCount = AllFiles.Count(x => x.procedureType == ConvertProcedureType.QueueWaiting);
                int convertingCount = AllFiles.Count(x => x.procedureType == ConvertProcedureType.Converting);
                int succountCount = AllFiles.Count(x => x.procedureType == ConvertProcedureType.ConvertSuccess);
                int failCount = AllFiles.Count(x => x.procedureType == ConvertProcedureType.ConvertFail);
                // The run counts as finished once no entry is Ready, waiting or converting. The
                // worker that sees this first reports the result, sets ConvertAfter and re-enables
                // module switching, then stops.
                if (readyCount == 0 && waitCount == 0 && convertingCount == 0)
                {
                    double dSpend = (DateTime.Now - _datetimeStartConvert).TotalSeconds;
                    // Example: with 3 successes and 1 failure the state is SucAndFail; with no
                    // failures it is Success; with no successes it is Fail.
                    string state = failCount == 0 ? "Success" : succountCount == 0 ? "Fail" : "SucAndFail";
                    // Failure messages are deduplicated, so many files failing with the same text
                    // give one reason in the report.
                    string failReason = string.Join("; ", AllFiles.Where(x => x.procedureType == ConvertProcedureType.ConvertFail).Select(y => y.errorMsg).Distinct());
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.FormatConversion, GAction.Result_Conversion, new Dictionary<string, string> { ["Label1"] = dSpend.ToString("0"), ["Label2"] = state, ["Label3"] = failReason });
                    this.PageStatus = ConvertPageStatus.ConvertAfter;
                    MainViewModel.Instance.EnableModuleSwitch(true, true, true, true, true);
                    GC.Collect();
                    break;
                }
            }
            return 0;
        }

        /// <summary>
        /// 检测进度条并杀死进程
        /// </summary>
        /// <returns></returns>
        public int CheckProgressAndKill()
        {
            // The process name follows the current function type, matching the one BackToHome
            // kills.
            string pName = ConvertAddVM.Instance.functionType == ConvertFunctionType.HeicToJpg ? "magick" : "epub2pdf";
            while (true)
            {
                bool isAllFinish = true;
                foreach (var clds in AllFiles)
                {
                    // The loop keeps running while any entry is Ready, waiting or converting.
                    if (clds.procedureType == ConvertProcedureType.Ready || clds.procedureType == ConvertProcedureType.QueueWaiting || clds.procedureType == ConvertProcedureType.Converting)
                    {
                        isAllFinish = false;
                    }
                    if (clds.procedureType == ConvertProcedureType.Converting)
                    {
                        // Progress is estimated, not measured: each converting entry gains 1
                        // percent per pass of about one second and is held at 99. Example: a
                        // conversion taking 150 seconds shows 99% from about the 99th second until
                        // it finishes.
                        clds.showProgressValue = clds.showProgressValue < 99 ? clds.showProgressValue + 1 : 99;
                        clds.showProgressText = clds.showProgressValue.ToString("0") + "%";
                    }
                }
                if (isAllFinish == true)
                {
                    break;
                }
                // When committed memory reaches 70 percent, converter processes using more than
                // 1024 MB are killed; the conversion they were running then fails in DoConvert.
                if (IsMemoryUsageOverPercent(70))
                {
                    //杀进程
                    FindAndKillProcess(pName, 1024);
                }
                // Checks run about once per second, which sets both how fast progress advances and
                // how often memory is checked.
                Thread.Sleep(1000);
            }
            return 0;
        }
        #endregion
    }
}
