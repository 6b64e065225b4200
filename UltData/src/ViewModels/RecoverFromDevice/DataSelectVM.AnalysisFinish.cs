/*
 * Decides when a scan's analysis may finish, and feeds iCloud Drive file listings into the
 * attachment views. Finishing depends on three shared values: AnalysisFinished_Dll,
 * Instance.m_UndoneTasks and Common.WritingDBCount. Wrap_eventAnalysisUndone, DBFinish and
 * Wrap_eventAnalysisFinish each recheck all three and call DoFinish once they all hold; DoFinish
 * restarts the progress timer toward the ceiling from GetStageMaxProgress. ActualFinishOneAnalysis
 * then shows the data view or starts the second backup pass, depending on recovery mode, backup
 * solution and analysis mode. Wrapper_eventQueryiCloudDisk queues iCloud nodes, and NodesTask
 * drains that queue in one-second batches, sorting files by extension into categories.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DeviceProcessor.Utils;
using UltDataLibs.DataAnalysis;
using UltDataLibs.iCloudWrapper;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.ViewModels.Manager.Attachments;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using TS.Foundation;
using TS.Foundation.Message;
using TS.Foundation.Message.iTunesDecrypt;
using TS.Service.Core;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, 
        IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>,
        IHandle<iTunesBackupDecryptErrorMessage>
    {
        #region Out Events

        /// <summary>
        /// Restarts the progress timer on the UI thread with a ceiling just below the stage
        /// maximum. The full maximum is only used by DoFinish, so progress stops short of complete
        /// until the finish gate passes.
        /// </summary>
        public void Wrap_eventAnalysisUninit(object sender)
        {
            Logger.Info("Wrap_eventAnalysisUninit");
            Execute.OnUIThread(() =>
            {
                // With FromiTunes the ceiling is 100 - 0.02 = 99.98. With a mode that
                // GetStageMaxProgress maps to 0 it is -0.02.
                DataManageVM.Instance.InitTimer(8000, GetStageMaxProgress()-0.02, 0.01, 0);
            });
        }

        /// <summary>
        /// flag 1 means a task has started and flag 0 means one has ended; any other flag value is
        /// ignored, and type is only logged.
        /// </summary>
        public void Wrap_eventAnalysisUndone(object sender, int flag, int type)
        {
            if (flag == 1)
            {
                Instance.m_UndoneTasks++;
                Logger.Info("Wrap_eventAnalysisUndone: " + flag + ", " + type + ", cur value: " + m_UndoneTasks);
            }
            else if (flag == 0)
            {                
                // Only a decrement can bring the counter to zero, so only this branch checks
                // whether the scan can finish.
                Instance.m_UndoneTasks--;
                Logger.Info("Wrap_eventAnalysisUndone: " + flag + ", " + type + ", cur value: " + m_UndoneTasks);
                // This is the same three-part gate as in DBFinish and Wrap_eventAnalysisFinish;
                // all three conditions must hold before DoFinish runs.
                if (AnalysisFinished_Dll == true && Instance.m_UndoneTasks == 0 && Common.WritingDBCount == 0)
                {
                    DoFinish();
                }
            }
        }

        /// <summary>
        /// Applies the finish gate without changing any counter. It lets a caller trigger DoFinish
        /// once database writes have drained, in case the other two conditions were already met.
        /// </summary>
        internal void DBFinish()
        {
            if (AnalysisFinished_Dll == true && Instance.m_UndoneTasks == 0 && Common.WritingDBCount == 0)
            {
                DoFinish();
            }
        }

        /// <summary>
        /// Marks the view model for one scan type as analysed. Types without a case here are
        /// ignored.
        /// </summary>
        public void Wrap_eventAnalysisOneTypeFinish(object sender, System.Enum dataType)
        {
            switch ((EnumScanType)dataType)
            {
                case EnumScanType.ViberCall:
                    ViberCallVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.VoiceMemo:
                    VoiceMemoVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.VoiceMail:
                    VoiceMailVM.Instance.IsAnalysisCompleted = true;
                    break;

                // One Call result marks both the call list and the FaceTime list as complete.
                case EnumScanType.Call:
                    CallVM.Instance.IsAnalysisCompleted = true;
                    FaceTimeVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.SafariBookmark:
                    SafariBookmarkVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.Contact:
                    ContactsVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.SMS:
                    MessageVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.Notes:
                    NoteVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.Calendar:
                    CalendarVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.Reminders:
                    RemindersVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.SafariHistory:
                    SafariHistoryVM.Instance.IsAnalysisCompleted = true;
                    break;

                case EnumScanType.Messenger:
                    MessengerVM.Instance.IsAnalysisCompleted = true;
                    break;
            }
        }

        /// <summary>
        /// Ends the analysis stage: sends the two reports, raises AnalysisFinished_Dll, then runs
        /// DoFinish at once if no tasks or database writes are pending. Otherwise the last of those
        /// callbacks runs it later.
        /// </summary>
        public void Wrap_eventAnalysisFinish(object sender)
        {
            if(MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                try
                {
                    SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment, GAction.InsAttachListTime,
                   new Dictionary<string, string>() { { "Label1", TimeHelper.ToStr(startTime, "yyyyMMddHHmmss") }, { "Label2", TimeHelper.ToStr(stratInsTime, "yyyyMMddHHmmss") }, { "Label3", TimeHelper.ToStr(DateTime.Now, "yyyyMMddHHmmss") } });
                }
                catch (Exception ee)
                {
                    Logger.Error(string.Format("GAction InsAttachListTime error:{0}", ee));
                }            
            }

            // Unlike the timing report, this count report is outside any try block, so an
            // exception here would skip setting the flag and the finish check.
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.InstagramAttachment, GAction.InsAttachNum,
                new Dictionary<string, string>() { { "Label1", _insImageNum.ToString() }, { "Label2", _insVideoNum.ToString() }, { "Label3", _insAudioNum.ToString() } });

            // The flag must be set before the check below. Wrap_eventAnalysisUndone and DBFinish
            // rely on it to finish later if work is still pending now.
            AnalysisFinished_Dll = true;

            Logger.Info("Wrap_eventAnalysisFinish");
            // Stored so later code can refer to the wrapper that raised the finish.
            ObjSender = sender;
            if (Instance.m_UndoneTasks == 0 && Common.WritingDBCount == 0)
            {
                DoFinish();
            }
        }

        /// <summary>
        /// May be reached from several callbacks, but it only acts while the scan result is still
        /// Scanning.
        /// </summary>
        public void DoFinish()
        {
            if (Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
            {
                Execute.OnUIThread(() =>
                {
                    // Restarts the timer with the full stage maximum as its ceiling, unlike the
                    // reduced ceiling set in Wrap_eventAnalysisUninit.
                    DataManageVM.Instance.InitTimer(500, GetStageMaxProgress(), 2, 1);
                });
            }           
        }

        /// <summary>
        /// Called when one analysis pass completes. The recovery mode decides whether results are
        /// shown at once or whether a second backup pass follows.
        /// </summary>
        public void ActualFinishOneAnalysis(object sender)
        {
            AnalysisFinished = true;
            // Modes that analyse an existing backup in a single pass go straight to showing the
            // data.
            if(Equals(DataRecoveryMode.FromiTunes, MainViewModel.Instance.DataRecoveryMode)
                || Equals(DataRecoveryMode.History, MainViewModel.Instance.DataRecoveryMode) 
                ||  Equals(DataRecoveryMode.IMBackupRestore, MainViewModel.Instance.DataRecoveryMode))
            {//经典模式备份数据完成
                BeginShowDataView();
            }
            else if (Equals(DataRecoveryMode.FromDevice, MainViewModel.Instance.DataRecoveryMode)
                || Equals(DataRecoveryMode.Backup, MainViewModel.Instance.DataRecoveryMode))
            {//新备份解析一个文件夹完成 完成此足够把这个文件夹数据加载出来 开始下一轮的解析
                // Here the next step depends on the wrapper's analysis mode; if sender is not a
                // DataAnalysisWrapper, nothing happens in this branch.
                if (sender is DataAnalysisWrapper wrapper)
                {
                    var analysisMode = (DataAnalysisHelper.AnalysisMode)wrapper.GetAnalysisMode();
                    // While the backup is still running, a finished pass neither shows data nor
                    // starts another pass.
                    if (BackupFinished)
                    {
                        // Solution 2 analyses the backup folder first and then runs
                        // DoBackupSecond; the files pass that follows it ends the sequence. A stop
                        // request skips the second pass and shows what was found.
                        if (BackupSolution == 2)
                        {
                            if (analysisMode == DataAnalysisHelper.AnalysisMode.BackupFolder)
                            {
                                if (Instance.m_bStopped == true)
                                {
                                    BeginShowDataView();
                                }
                                else
                                {
                                    DoBackupSecond();
                                }
                            }
                            else if (analysisMode == DataAnalysisHelper.AnalysisMode.BackupFiles)
                            {
                                BeginShowDataView();
                            }
                        }
                        else if (BackupSolution == 5)
                        {
                            // Solution 5 is the reverse of solution 2: the files pass comes first
                            // and triggers DoBackupSecond, and the folder pass ends the sequence.
                            if (analysisMode == DataAnalysisHelper.AnalysisMode.BackupFiles)
                            {
                                if (Instance.m_bStopped == true)
                                {
                                    BeginShowDataView();
                                }
                                else
                                {
                                    DoBackupSecond();
                                }
                            }
                            else if (analysisMode == DataAnalysisHelper.AnalysisMode.BackupFolder)
                            {
                                BeginShowDataView();
                            }
                        }
                        else
                        {
                            // Any other backup solution has only one pass, so its first completion
                            // shows the data.
                            BeginShowDataView();
                        }
                    }
                }
            }

            //分析完成后清空筛选条件 避免批量勾选
            if (CallRecordingVM.Instance.NoteFilterList.Any())
            {
                // OrderByDescending on a bool puts deleted entries (true) first, and the sort is
                // stable. For example [kept A, deleted B, kept C] becomes [B, A, C]. Items is then
                // refilled from the sorted list.
                CallRecordingVM.Instance.NoteFilterList = CallRecordingVM.Instance.NoteFilterList.OrderByDescending(x => x.IsDeleted).ToList();
                CallRecordingVM.Instance.Items.Clear();
                CallRecordingVM.Instance.Items.AddRange(CallRecordingVM.Instance.NoteFilterList);
            }
            if (CalculatorMathNotesVM.Instance.NoteFilterList.Any())
            {
                CalculatorMathNotesVM.Instance.NoteFilterList = CalculatorMathNotesVM.Instance.NoteFilterList.OrderByDescending(x => x.IsDeleted).ToList();
                CalculatorMathNotesVM.Instance.Items.Clear();
                CalculatorMathNotesVM.Instance.Items.AddRange(CalculatorMathNotesVM.Instance.NoteFilterList);
            }
        }

        /// <summary>
        /// Gives the progress ceiling for the current stage: 100 for FromiTunes and
        /// IMBackupRestore, m_dbStageMaxProgressValue for FromDevice, and 0 for every other mode.
        /// </summary>
        private double GetStageMaxProgress()
        {
            double val = 0;

            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes || MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                val = 100;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                val = m_dbStageMaxProgressValue;
            }

            return val;
        }

        /// <summary>
        /// Caches every stored network file record, so NodesTask can mark nodes that were already
        /// downloaded without querying the database for each node.
        /// </summary>
        public void InitNetworkFileInfo()
        {
            _allNetworkFiles = NetworkFileInfoSqliteHelper.Instance.ReadAll();
        }

        /// <summary>
        /// Producer side of the iCloud pipeline: nodes go into the _nodes queue, and NodesTask
        /// consumes them on its own loop.
        /// </summary>
        public void Wrapper_eventQueryiCloudDisk(object sender, List<iCloudNode> nodes)
        {
            foreach (var item in nodes)
            {
                _nodes.Enqueue(item);
            }
            UpdateMainCheckStatus(DataManageType.iCloud);
        }

        /// <summary>
        /// Blocking polling loop that turns queued iCloud nodes into attachment list entries. It
        /// ends when iCloudDataSelectVM reports a stop, when IsFinish is set and a batch comes up
        /// empty, or when no iCloud attachment group exists.
        /// </summary>
        public void NodesTask()
        {
            // Cleared at the start, so that a finish flag left over from an earlier run cannot end
            // this loop before any nodes arrive.
            iCloudDataSelectVM.Instance.IsFinish = false;

            InitNetworkFileInfo();
            while (true)
            {
                if (iCloudDataSelectVM.Instance.IsStopped)
                {
                    break;
                }
                // The one-second wait lets nodes build up into batches, so the lists are updated
                // once per second rather than once per node.
                Thread.Sleep(1000);
                var tempNodes = new List<iCloudNode>();
                // Drains everything queued so far into one batch. Nodes added while the batch is
                // being processed wait for the next iteration.
                while (_nodes.TryDequeue(out iCloudNode node))
                {
                    if (iCloudDataSelectVM.Instance.IsStopped)
                    {
                        return ;
                    }
                    tempNodes.Add(node);
                }
                // Finishing needs both IsFinish and an empty batch. This makes sure nodes queued
                // just before IsFinish was set are still processed.
                if (iCloudDataSelectVM.Instance.IsFinish && 0 == tempNodes.Count)
                {
                    break;
                }
                if (0 == tempNodes.Count)
                {
                    continue;
                }

                var appMediaDataVMs = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                if (appMediaDataVMs == null)
                {
                    break;
                }

                var type_node = new Dictionary<string, List<iCloudFileModel>>();
                // The group name is the save folder's name up to its first underscore. For
                // example, a folder named "abc_123" gives "abc", and an empty save path gives "".
                var groupName = string.IsNullOrEmpty(CommonVar.iColudSavePath)
                    ? ""
                    : Path.GetFileName(CommonVar.iColudSavePath)?.Split('_')?.FirstOrDefault();
                string extension = null;
                foreach (var node in tempNodes)
                {
                    if (iCloudDataSelectVM.Instance.IsStopped)
                    {
                        return;
                    }
                    extension = node.Extension?.ToLower();
                    var bindingP = new iCloudFileModel();
                    bindingP.Node = node;
                    bindingP.GroupName = groupName;
                    // A node whose DownloadID matches a stored record is shown as already
                    // downloaded, with its local path.
                    var model = _allNetworkFiles?.FirstOrDefault(x => x.DownloadID == node.DownloadID);
                    if (model != null)
                    {
                        bindingP.Status = DownloadFileStatus.DownloadSuccess;
                        bindingP.Path = model.Path;
                    }
                    // Categories are tested in order: documents, images, videos, audio, archives.
                    // An extension in more than one set goes to the first match, and an extension
                    // in none goes to Others.
                    if (CommonVar.Docs.Contains(extension))
                    {
                        if (!type_node.TryGetValue("ListView_Document_Phone", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 2: new docs");
                            list = new List<iCloudFileModel>();
                            type_node.Add("ListView_Document_Phone", list);
                        }
                        list.Add(bindingP);
                    }
                    else if (CommonVar.Images.Contains(extension))
                    {
                        if (!type_node.TryGetValue("ListView_Document_Photos", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 3: new images");
                            list = new List<iCloudFileModel>();
                            type_node.Add("ListView_Document_Photos", list);
                        }
                        list.Add(bindingP);
                    }
                    else if (CommonVar.Videos.Contains(extension))
                    {
                        if (!type_node.TryGetValue("ListView_Document_Videos", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 4: new videos");
                            list = new List<iCloudFileModel>();
                            type_node.Add("ListView_Document_Videos", list);
                        }
                        list.Add(bindingP);
                    }
                    else if (CommonVar.Audios.Contains(extension))
                    {
                        if (!type_node.TryGetValue("ListView_Document_Audios", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 5: new audios");
                            list = new List<iCloudFileModel>();
                            type_node.Add("ListView_Document_Audios", list);
                        }
                        list.Add(bindingP);
                    }
                    else if (CommonVar.Files.Contains(extension))
                    {
                        if (!type_node.TryGetValue("Archives", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 6: new archives");
                            list = new List<iCloudFileModel>();
                            type_node.Add("Archives", list);
                        }
                        list.Add(bindingP);
                    }
                    else
                    {
                        if (!type_node.TryGetValue("ListView_Document_Others", out List<iCloudFileModel> list))
                        {
                            Logger.Info(" === NodesTask 7: new others");
                            list = new List<iCloudFileModel>();
                            type_node.Add("ListView_Document_Others", list);
                        }
                        list.Add(bindingP);
                    }
                }

                Logger.Info(string.Format(" === NodesTask 8: {0}, {1}", tempNodes.Count, type_node.Count));

                foreach (var kvp in type_node)
                {
                    if (iCloudDataSelectVM.Instance.IsStopped)
                    {
                        return;
                    }
                    // Merges each category into the iCloud group. A missing category gets a new
                    // AppDataVM named through the language service; an existing one has the batch
                    // appended to both ItemsFilter and Items.
                    var appDataVM = appMediaDataVMs.AppTypes.FirstOrDefault(x => x.TypeKey == kvp.Key);
                    if (appDataVM == null)
                    {
                        Logger.Info(" === NodesTask 9: new dir");
                        appDataVM = new AppDataVM();
                        appDataVM.TypeKey = kvp.Key;
                        appDataVM.TypeName = Components.LanSer.GetString(kvp.Key);
                        appDataVM.ItemsFilter = new List<object>(kvp.Value);
                        appDataVM.Items = new BindableCollection<object>(kvp.Value);
                        appMediaDataVMs.AppTypes.Add(appDataVM);
                        appMediaDataVMs.FilterList.Add(appDataVM);
                    }
                    else
                    {
                        Logger.Info(string.Format(" === NodesTask 10: {0}, {1}, {2}", appDataVM.ItemsFilter.Count, appDataVM.Items.Count, kvp.Value.Count));
                        appDataVM.ItemsFilter.AddRange(kvp.Value);
                        appDataVM.Items.AddRange(kvp.Value);
                        Logger.Info(string.Format(" === NodesTask 11: {0}, {1}, {2}", appDataVM.ItemsFilter.Count, appDataVM.Items.Count, kvp.Value.Count));
                        // A fully checked category now holds unchecked new items, so its check
                        // state becomes null (partly checked).
                        if (true == appDataVM.IsChecked)
                        {
                            appDataVM.IsChecked = null;
                        }
                    }
                }

                // Compares the current category order with CommonVar.iCloudFolderSorts by their
                // JSON text. When they differ, both lists are rebuilt in the sort-list order.
                var filterList = appMediaDataVMs.FilterList.ToList();
                var filterKeys = filterList?.Where(x => x != null)?.Select(x => x.TypeKey)?.ToList();
                if (filterKeys == null)
                {
                    filterKeys = new List<string>();
                }
                if (JsonUtil.ToJson(filterKeys) != JsonUtil.ToJson(CommonVar.iCloudFolderSorts))
                {
                    Logger.Info(" === NodesTask 12: not same");
                    // Only categories named in iCloudFolderSorts are added back, so a category
                    // whose key is not in that list is left out after the rebuild.
                    appMediaDataVMs.FilterList.Clear();
                    appMediaDataVMs.AppTypes.Clear();
                    foreach (var item in CommonVar.iCloudFolderSorts)
                    {
                        if (iCloudDataSelectVM.Instance.IsStopped)
                        {
                            return;
                        }
                        var appDataVM = filterList.FirstOrDefault(x => x.TypeKey == item);
                        if (appDataVM != null)
                        {
                            Logger.Info(" === NodesTask 13: add " + item);
                            appMediaDataVMs.AppTypes.Add(appDataVM);
                            appMediaDataVMs.FilterList.Add(appDataVM);
                        }
                    }
                }

                // The iCloud entry in the main type list counts every node in the batch, whatever
                // its category.
                var mainModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => Equals(DataManageType.iCloud, x.SwitchType));
                if (mainModel != null)
                {
                    mainModel.TypeDataCount += tempNodes.Count;
                }

                // A full garbage collection runs after every batch, that is, at most about once
                // per second while nodes keep arriving.
                GC.Collect();
            }
        }

        #endregion
    }
}
