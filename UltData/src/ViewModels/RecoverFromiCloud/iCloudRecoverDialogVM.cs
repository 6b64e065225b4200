/*
 * Runs the save step after an iCloud scan. OnLoaded starts one long-running task that either
 * imports the selected contacts into the connected device or writes the selected items under
 * RecoveryPath; in the second case Files is grouped by scan type and each group goes to its own
 * handler. File handlers copy local sources or download through NamedPipeiCloudScan, while the
 * contact, note, reminder and calendar handlers build tables saved as HTML, PDF, VCF or CSV. Every
 * handler adds into one shared recoveredCount, pushes Progress to the UI thread and polls the
 * static IsStop flag that OnStop and OnClose set once the user confirms. A continuation then fills
 * the completion title and tip from the counts.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using AppService.Component;
using AppService.Core;
using CommonRegister;
using Newtonsoft.Json;
using ServiceStack;
using TS.Foundation.Data.Contact;
using AppService.VVM;
using TS.MvvmLight.Command;
using TS.MvvmLight.Threading;
using TS.Service.ManagerEncaps;
using TS.UI.Controls;
using UltData.Converters;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model.iCloud;
using UltData.Themes.Controls;
using UltData.ViewModels.RecoverFromDevice;

#endregion

namespace UltData.ViewModels.RecoverFromiCloud
{
    /// <summary>
    /// View model for the recovery dialog. Before the view's Loaded command fires, the owner must
    /// set Files, RecoverToDevice, RecoveryPath and Closed, because OnLoaded reads them straight
    /// from the background task. The completion text and Progress are bound properties written back
    /// on the UI thread.
    /// </summary>
    public class iCloudRecoverDialogVM : ViewModelBase
    {
        #region Command

        /// <summary>
        /// 加载
        /// </summary>
        public DelegateCommand ExecuteLoaded
        {
            // Each read of a command property builds a new DelegateCommand, so the binding holds
            // whichever instance it fetched. This one starts the recovery.
            get { return new DelegateCommand(OnLoaded); }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public DelegateCommand ExecuteStop
        {
            // Asks for confirmation and, on yes, raises the stop flag. It never closes the dialog.
            get { return new DelegateCommand(OnStop); }
        }

        /// <summary>
        ///     保存后查看
        /// </summary>
        public DelegateCommand ExecuteViewResult
        {
            // Opens the output folder for a PC save, then closes the dialog.
            get { return new DelegateCommand(OnViewResult); }
        }

        /// <summary>
        ///     关闭
        /// </summary>
        public DelegateCommand ExecuteClose
        {
            // Closes only when recovery has finished; while it is still running it asks to stop
            // instead.
            get { return new DelegateCommand(OnClose); }
        }
        #endregion

        #region Field

        /// <summary>
        /// Percentage from 0 to 100, computed by the handlers as recoveredCount / Files.Count *
        /// 100.
        /// </summary>
        private double _progress;

        /// <summary>
        /// 是否已保存
        /// </summary>
        private bool _isCompleted;

        private string _completeTitle;
        private string _completeTip;


        /// <summary>
        /// Stored as a long so Interlocked can read and swap it across threads: 1 means stop
        /// requested, 0 means run. Because it is static, the flag is shared by every dialog
        /// instance and is visible to the static CopyFile.
        /// </summary>
        private static long _isStop;

        #endregion

        #region Property

        public double Progress
        {
            get { return _progress; }

            set
            {
                // Raises PropertyChanged only when the value actually changes, which avoids extra
                // UI updates from the frequent Progress writes.
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }

            set
            {
                if (_isCompleted != value)
                {
                    _isCompleted = value;
                    RaisePropertyChanged("IsCompleted");
                }
            }
        }

        public string CompleteTitle
        {
            get { return _completeTitle; }

            set
            {
                if (_completeTitle != value)
                {
                    _completeTitle = value;
                    RaisePropertyChanged("CompleteTitle");
                }
            }
        }

        public string CompleteTip
        {
            get { return _completeTip; }

            set
            {
                if (_completeTip != value)
                {
                    _completeTip = value;
                    RaisePropertyChanged("CompleteTip");
                }
            }
        }

        /// <summary>
        /// Thread-safe view of _isStop. The setter is private, so only OnLoaded, the completion
        /// continuation and IsStopRecovery can change it, while the copy and download loops only
        /// read it.
        /// </summary>
        public static bool IsStop
        {
            get { return Interlocked.Read(ref _isStop) == 1; }

            private set { Interlocked.Exchange(ref _isStop, value ? 1 : 0); }
        }

        /// <summary>
        /// Items chosen for recovery. Files.Count is the denominator for every progress update and
        /// for the success checks. It must not be null when OnLoaded runs.
        /// </summary>
        public List<DiskFile> Files { get; set; }

        /// <summary>
        /// When true, only the contact import into the current device runs and RecoveryPath is not
        /// used. When false, everything is written to disk.
        /// </summary>
        public bool RecoverToDevice { get; set; }


        /// <summary>
        /// Root output folder for a PC save. It is created if missing, and each data type gets its
        /// own localized subfolder under it.
        /// </summary>
        public string RecoveryPath { get; set; }

        /// <summary>
        /// Callback that closes the dialog. It is called after viewing results, on a confirmed
        /// close of a finished run, and before the warning shown when nothing was saved to the PC.
        /// </summary>
        public Action Closed { get; set; }
        #endregion

        /// <summary>
        /// Resets the flags, then runs the whole recovery on a background task that returns (last
        /// handler code, recovered item count, recovered byte total). A continuation then turns
        /// that tuple into completion text.
        /// </summary>
        private void OnLoaded()
        {
            LogHelper.WriteLog("start icloud recovery");

            // The flag is static and may still be set from an earlier stopped run, so it is
            // cleared first; otherwise the new run would stop at its first check.
            IsStop = false;
            IsCompleted = false;
            // LongRunning asks for a dedicated thread because the work blocks on file copies and
            // pipe calls for the whole run. Item1 of the tuple is only logged, Item2 drives the
            // completion text, and Item3 is unused by the continuation.
            var recoverTask = Task<Tuple<int, ulong, ulong>>.Factory.StartNew(() =>
            {
                var start = DateTime.Now;
                var type = 0;
                ulong recoveredCount = 0;
                ulong recoveredTotolSize = 0;
                try
                {
                    // Trigger report. Label1 joins one "{type}({count})" entry per CategoryType
                    // with ";". The empty catch means a failure in building or sending the report
                    // never stops the recovery.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.DataRecover, GAction.TriggerRecover, new Dictionary<string, string>
                    {
                        ["Label1"] = string.Join(";", Files.GroupBy(p => p.CategoryType).Select(p => string.Format("{0}({1})", ICloudType.GetDataManageType(p.Key), p.Count()))),
                        ["Label2"] = RecoverToDevice ? "Device" : "PC",
                        ["Label3"] = NamedPipeiCloudScan.IsScanHistory ? "History" : "Current"
                    });
                }
                catch
                {
                }

                // Start event, chosen by destination.
                if (RecoverToDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudStartRecoveryDevice);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudStartRecoveryPC);
                }

                try
                {
                    if (RecoverToDevice)
                    {
                        // Device path: each file is converted by ConvertContactStruct, which
                        // returns null for items without contact JSON. The whole list goes to
                        // ImportContacts in one call.
                        var contactMgr = new ContactManager();
                        var importResult = contactMgr.ImportContacts(Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceId(), Files.Select(p => ConvertContactStruct(p)).ToList());
                        LogHelper.WriteLog("Recover contact to device: " + importResult.ToString());
                        // An import result of 0 counts every selected file as recovered; any other
                        // result leaves the count at 0, which the continuation reports with the
                        // plain completion title.
                        if (0 == importResult)
                        {
                            recoveredCount = (ulong)Files.Count;
                        }
                    }
                    else
                    {
                        // The root is created up front. Each handler then creates its own
                        // subfolder.
                        if (!Directory.Exists(RecoveryPath)) Directory.CreateDirectory(RecoveryPath);

                        // Groups are handled in descending numeric order of FileScanType, one
                        // handler per group. A scan type missing from the switch is skipped and
                        // its files are never counted.
                        foreach (var item in Files.GroupBy(p => p.ScanType).OrderByDescending(p => (int)p.Key))
                        {
                            switch (item.Key)
                            {
                                case FileScanType.ICLOUD_DISK_SCAN:
                                    // type is overwritten for every group, so the returned Item1
                                    // is the code from whichever group ran last.
                                    type = OnRecoveryiCloudDiskFiles(item, ref recoveredCount, ref recoveredTotolSize);
                                    break;
                                case FileScanType.ICLOUD_PHOTO_SCAN:
                                case FileScanType.ICLOUD_VIDEO_SCAN:
                                case FileScanType.ICLOUD_NOTE_ATTACH_SCAN:
                                case FileScanType.ICLOUD_CALENDAR_ATTACH_SCAN:
                                    type = OnRecoveryiCloudExistFiles(item, ref recoveredCount, ref recoveredTotolSize);
                                    break;
                                case FileScanType.ICLOUD_CONTACT_SCAN:
                                    type = OnRecoveryContactsFiles(item, ref recoveredCount);
                                    break;
                                case FileScanType.ICLOUD_NOTE_SCAN:
                                    type = OnRecoveryNoteFiles(item, ref recoveredCount);
                                    break;
                                case FileScanType.ICLOUD_REMINDER_SCAN:
                                    type = OnRecoveryReminderFiles(item, ref recoveredCount);
                                    break;
                                case FileScanType.ICLOUD_CALENDAR_SCAN:
                                    type = OnRecoveryCalendarFiles(item, ref recoveredCount);
                                    break;
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown by a handler ends the remaining groups. recoveredCount
                    // and the byte total keep whatever was added before the throw.
                    LogHelper.WriteLog(ex);
                }

                try
                {
                    if (RecoverToDevice)
                    {
                        // This event is sent once the attempt ends, however many items were
                        // recovered.
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudRecoveryDeviceSuccess);
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRateiCloud, GAction.iCloudRecoveryPCSuccess);
                    }

                    // Outcome label: "Success" when every file was recovered, "Complete" when only
                    // some were, "Fail" when none were. For example, 10 files with 7 recovered
                    // gives "Complete" here, while Label2 reports "Fail".
                    var result = "Fail";
                    if ((int)recoveredCount == Files.Count)
                    {
                        result = "Success";
                    }
                    else if (recoveredCount > 0)
                    {
                        result = "Complete";
                    }

                    // Result report with the elapsed seconds formatted by
                    // TimeHelper.NumberToDuration. Like the trigger report, it sits in an empty
                    // catch.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.DataRecover, GAction.ResultRecover, new Dictionary<string, string>
                    {
                        ["Label1"] = TimeHelper.NumberToDuration((int)((DateTime.Now - start).TotalSeconds)),
                        ["Label2"] = (int)recoveredCount == Files.Count ? "Success" : "Fail",
                        ["Label3"] = result,
                        ["Label4"] = NamedPipeiCloudScan.IsScanHistory ? "History" : "Current"
                    });
                }
                catch
                {
                }

                // Returned whether or not the work above threw, so the continuation always
                // receives counts.
                return Tuple.Create(type, recoveredCount, recoveredTotolSize);
            }, TaskCreationOptions.LongRunning);

            // ConfigureAwait(true) resumes on the context captured when OnLoaded ran. For a
            // command invoked from the view that is the UI thread, which is where the bound
            // properties below must be set.
            recoverTask.ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
            {
                try
                {
                    IsCompleted = true;
                    // Clearing the flag here lets a later run, or another dialog sharing the
                    // static flag, start clean after a stop.
                    IsStop = false;
                    if (RecoverToDevice)
                    {
                        // The device path sets only the title, whatever the import returned; no
                        // tip is set.
                        CompleteTitle = Components.LanSer.GetString("DataRecoveryComplete");
                    }
                    else
                    {
                        // Nothing saved to the PC: the dialog is closed first, and the warning is
                        // then shown over the main window.
                        if (recoverTask.Result.Item2 == 0)
                        {
                            Closed?.Invoke();
                            string btnString = Components.LanSer.GetString("btn_ok");
                            OkMessageDialogCustom.ShowMessage(
                                   Components.LanSer.GetString("RecoverToPC_RecoverFailed"), "", btnString,
                                   MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                        }
                        else if (Files.Count == (int)recoverTask.Result.Item2)
                        {
                            // Everything saved: the tip is formatted with the recovered count.
                            CompleteTitle = Components.LanSer.GetString("SaveOver_Title");
                            CompleteTip = string.Format(Components.LanSer.GetString("Save_tips"), recoverTask.Result.Item2);
                        }
                        else
                        {
                            // Partial save: the tip is formatted with the number of files not
                            // saved. For example, 10 selected and 7 saved gives 3.
                            CompleteTitle = Components.LanSer.GetString("SaveOver_Title");
                            CompleteTip = string.Format(Components.LanSer.GetString("InsFileDownFailedTip1"),
                                Files.Count - (int)recoverTask.Result.Item2);
                        }
                    }

                    // Reading Result here does not block, because the task has already finished
                    // when the continuation runs. Any exception in this block is swallowed, so the
                    // dialog may be left without text.
                    LogHelper.WriteLog(string.Format("end icloud recovery,num ;{0}", recoverTask.Result.Item1));
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Saves iCloud Drive items. Items already on disk (IsExist) are copied; the others are
        /// downloaded through NamedPipeiCloudScan.StartRecovery. Returns the last code seen: 0 for
        /// success, -2 when stopped or when the root folder has vanished, -3 when offline, or the
        /// download's own code. dic counts how often each download code occurred, for the log line.
        /// </summary>
        private int OnRecoveryiCloudDiskFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount, ref ulong recoveredTotolSize)
        {
            var res = 0;
            Dictionary<int, int> dic = new Dictionary<int, int>();

            foreach (var info in files)
            {
                // Each item has its own try, so an exception skips only that item and the loop
                // moves on.
                try
                {
                    // A stop check before each item. The break leaves the rest of this group
                    // unprocessed, and the caller then moves on to the next group.
                    if (IsStop)
                    {
                        res = -2;
                        break;
                    }

                    // The root can disappear mid-run, for example if a removable drive is
                    // unplugged; the remaining items are then abandoned with -2.
                    if (!Directory.Exists(RecoveryPath))
                    {
                        res = -2;
                        LogHelper.WriteLog("Recovery Directory is not exist :" + RecoveryPath);
                        break;
                    }

                    // Subfolder such as the localized iCloud name plus a type folder, built by
                    // GetPathLanguge from the scan and folder type.
                    var path = Path.Combine(RecoveryPath,
                        GetPathLanguge(info.ScanType, info.FolderType)); //Parameter_Photo Contacts Notes Reminders
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                    var destFile = DiskSpaceHelper.GetUniqueFilePath(path, info.FileName);


                    if (info.IsExist)
                    {
                        // CopyFile receives the name without its extension so that, if the
                        // destination already exists, it can build "name_1.ext", "name_2.ext" and
                        // so on. The count and size grow once CopyFile returns, whether or not it
                        // wrote anything.
                        CopyFile(info.SourcePath, destFile, Path.GetFileNameWithoutExtension(info.FileName));
                        recoveredCount++;
                        var fileSize = info.Size;
                        recoveredTotolSize += fileSize;
                    }
                    else
                    {
                        // The network is checked only for items that need a download. Going
                        // offline ends the group with -3.
                        if (!NetworkStatus.IsAvailable)
                        {
                            LogHelper.WriteLog("recovery no netwrok...");
                            res = -3;
                            break;
                        }

                        // Only a 0 return from the pipe counts the item as recovered and adds its
                        // size.
                        res = NamedPipeiCloudScan.Instance.StartRecovery(info.ThumbnailUrl, destFile);
                        if (!dic.ContainsKey(res))
                        {
                            dic.Add(res, 0);
                        }

                        // Tally per return code. For example, three successes and one failure with
                        // code 5 log as {"0":3,"5":1}.
                        dic[res] ++;

                        if (res == 0)
                        {
                            recoveredCount++;

                            var fileSize = info.Size;
                            recoveredTotolSize += fileSize;
                        }
                    }

                    // The denominator is the overall Files.Count, not the group size, so progress
                    // keeps rising across groups. For example, 3 recovered out of 12 gives 25.
                    var progress = ((double)recoveredCount / Files.Count) * 100;
                    // Runs synchronously on the UI thread because DownloadStatus and Progress are
                    // bound. Status 1 is set when res is 0, otherwise 2.
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        info.DownloadStatus = res == 0 ? 1 : 2;
                        Progress = progress;
                    });
                }
                catch (Exception)
                {
                }

            }

            // Logs the group size and the JSON of the return-code tally.
            LogHelper.WriteLog(
                $"Recovery icloud disk Files :{files.Count()},Recovery Return Detail:{SerializableHelper.JsonSerialize(dic)}");

            return res;
        }

        /// <summary>
        /// Saves photos, videos and note or calendar attachments that already exist locally by
        /// copying them. No network is used, and it returns 0 unless a stop or a missing root sets
        /// -2.
        /// </summary>
        private int OnRecoveryiCloudExistFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount, ref ulong recoveredTotolSize)
        {
            var res = 0;
            foreach (var info in files)
            {
                try
                {
                    if (IsStop)
                    {
                        res = -2;
                        break;
                    }

                    if (!Directory.Exists(RecoveryPath))
                    {
                        res = -2;
                        LogHelper.WriteLog("Recovery Directory is not exist :" + RecoveryPath);
                        break;
                    }

                    // Progress is published before the copy, so it shows the count of items
                    // finished before this one.
                    var progress = ((double)recoveredCount / Files.Count) * 100;
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        Progress = progress;
                    });

                    var path = Path.Combine(RecoveryPath,
                        GetPathLanguge(info.ScanType, info.FolderType)); //Parameter_Photo Contacts Notes Reminders
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                    var destFile = DiskSpaceHelper.GetUniqueFilePath(path, info.FileName);
                    CopyFile(info.SourcePath, destFile, Path.GetFileNameWithoutExtension(info.FileName));

                    // Counted once CopyFile returns. Exceptions from the copy land in the empty
                    // catch, so the failing item is not counted.
                    recoveredCount++;
                    var fileSize = info.Size;
                    recoveredTotolSize += fileSize;
                }
                catch (Exception)
                {
                }
            }

            return res;
        }

        /// <summary>
        /// Writes every calendar event in the group as one row of Calendar.html, sorted newest
        /// creation time first, and converts it to Calendar.pdf when the saved format is PDF.
        /// Returns the HtmlHelper.Save result, or 0/-2 for PDF success or failure.
        /// </summary>
        private int OnRecoveryCalendarFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount)
        {

            // Column order here must match the order of the values added to each row below.
            var tableColumn = new List<string>
            {
                Components.LanSer.GetString("ListView_Calendar_Title"),
                Components.LanSer.GetString("ListView_Calendar_StartTime"),
                Components.LanSer.GetString("ListView_Calendar_EndTime"),
                Components.LanSer.GetString("ListView_Calendar_Location"),
                Components.LanSer.GetString("ListView_Calendar_URL"),
                Components.LanSer.GetString("ListView_Calendar_Calendar"),
                Components.LanSer.GetString("ListView_Calendar_InvitedPeople"),
                Components.LanSer.GetString("ListView_Calendar_Attachement"),
                Components.LanSer.GetString("ListView_Calendar_Note")
            };

            var tableData = new List<List<string>>();

            foreach (var info in files.OrderByDescending(p => p.Create_time))
            {
                // Key holds the event details as JSON for CalendarContent; location, organizer,
                // attachments and description come from it.
                var data = SerializableHelper.JsonDerialize<CalendarContent>(info.Key);

                var line = new List<string>();
                line.Add(info.FileName);
                // Create_time fills the start-time column and Modify_time the end-time column.
                // Both timestamps must convert to a value, because .Value is taken directly.
                line.Add(ICloudDataHelper.TimestampToDataTime(info.Create_time).Value.ToString("yyyy-MM-dd HH:mm:ss"));
                line.Add(ICloudDataHelper.TimestampToDataTime(info.Modify_time).Value.ToString("yyyy-MM-dd HH:mm:ss"));
                line.Add(data.Location);
                line.Add(info.ThumbnailUrl);
                line.Add(info.TagName);
                line.Add(data.Organizer);
                line.Add(data.Attachs);
                line.Add(data.Description);
                tableData.Add(line);
            }

            // FolderType.AllType is passed only because the signature needs one; the calendar case
            // of GetPathLanguge does not use the folder type.
            var path = Path.Combine(RecoveryPath, GetPathLanguge(FileScanType.ICLOUD_CALENDAR_SCAN, FolderType.AllType));
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            var htmlPath = PathHelper.Combine(path, "Calendar.html");

            var pdfPath = PathHelper.Combine(path, "Calendar.pdf");

            try
            {
                // All rows are counted before the file is written, so the count does not depend on
                // whether the save succeeds.
                recoveredCount += (ulong)tableData.Count;
                var progress = ((double)recoveredCount / Files.Count) * 100;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Progress = progress;
                });
            }
            catch (Exception)
            {
            }

            // The per-type output format comes from RecoverSettingVM. PDF output skips the
            // search-help text in the HTML, since the HTML then only feeds the PDF.
            bool isPdf = RecoverSettingVM.Instance.GetRecoverFormat(DataManageType.Calendars) == RecoverFormat.RF_pdf;

            var res = HtmlHelper.Save(htmlPath, "Calendar", isPdf ? "" : Components.LanSer.GetString("RecoverToPC_SearchHelp"), tableColumn, tableData);

            if (isPdf)
            {
                // When the PDF is produced, the intermediate HTML is kept but marked hidden and
                // the result becomes 0. When it fails, -2 is returned and the HTML stays visible.
                if(PdfGenerator.GeneratePdf(htmlPath, pdfPath))
                {
                    File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt((int)FileAttributes.Hidden));
                    res = 0;
                }
                else
                {
                    res = -2;
                }
            }

            return res;
        }
        /// <summary>
        /// Writes reminders as one table in Reminder.html, optionally converted to Reminder.pdf, in
        /// the same way as the calendar export. The flag, priority, URL and image columns are
        /// filled with empty strings so each row keeps all ten cells.
        /// </summary>
        private int OnRecoveryReminderFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount)
        {
            var tableColumn = new List<string>
            {
                Components.LanSer.GetString("ListView_Reminder_Title"),
                Components.LanSer.GetString("ListView_Reminder_List"),
                Components.LanSer.GetString("ListView_Reminder_Statues"),
                Components.LanSer.GetString("ListView_Reminder_FlagMarks"),
                Components.LanSer.GetString("ListView_Reminder_ReminderTime"),
                Components.LanSer.GetString("ListView_Reminder_Priority"),
                Components.LanSer.GetString("ListView_Reminder_Location"),
                Components.LanSer.GetString("ListView_Reminder_URL"),
                Components.LanSer.GetString("ListView_Reminder_Notes"),
                Components.LanSer.GetString("ListView_Reminder_Image")
            };

            var tableData = new List<List<string>>();

            foreach (var info in files.OrderByDescending(p => p.Create_time))
            {
                var line = new List<string>();
                line.Add(info.FileName);
                line.Add(info.TagName);
                // IsExist is used as the status: true shows the incomplete text, false shows the
                // complete text.
                line.Add(info.IsExist ? Components.LanSer.GetString("ListView_Reminder_Incomplete") : Components.LanSer.GetString("ListView_Reminder_Complete"));
                line.Add("");
                // The reminder-time column shows Create_time, formatted "yyyy-MM-dd HH:mm:ss".
                line.Add(ICloudDataHelper.TimestampToDataTime(info.Create_time).Value.ToString("yyyy-MM-dd HH:mm:ss"));
                line.Add("");
                // ThumbnailUrl fills the location column and Key fills the notes column, matching
                // the column list above by position.
                line.Add(info.ThumbnailUrl);
                line.Add("");
                line.Add(info.Key);
                line.Add("");
                tableData.Add(line);
            }

            var path = Path.Combine(RecoveryPath, GetPathLanguge(FileScanType.ICLOUD_REMINDER_SCAN, FolderType.AllType));
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            var htmlPath = PathHelper.Combine(path, "Reminder.html");

            var pdfPath = PathHelper.Combine(path, "Reminder.pdf");
            
            try
            {
                recoveredCount += (ulong)tableData.Count;
                var progress = ((double)recoveredCount / Files.Count) * 100;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Progress = progress;
                });
            }
            catch (Exception)
            {
            }

            bool isPdf = RecoverSettingVM.Instance.GetRecoverFormat(DataManageType.Reminders) == RecoverFormat.RF_pdf;

            // As with calendars, the search-help text is left out when the HTML is only an
            // intermediate for the PDF.
            var res = HtmlHelper.Save(htmlPath, "Reminder", isPdf?"": Components.LanSer.GetString("RecoverToPC_SearchHelp"), tableColumn, tableData);

            if (isPdf)
            {
                if (PdfGenerator.GeneratePdf(htmlPath, pdfPath))
                {
                    File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt((int)FileAttributes.Hidden));
                    res = 0;
                }
                else
                {
                    res = -2;
                }
            }

            return res;
        }
        /// <summary>
        /// Writes notes as a three-column table (title, date, body) to Note.html, optionally
        /// converted to Note.pdf, sorted newest first.
        /// </summary>
        private int OnRecoveryNoteFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount)
        {
            var tableColumn = new List<string>{
                Components.LanSer.GetString("ListView_Calendar_Title"),
                Components.LanSer.GetString("ListView_CallHistory_DateTime"),
                Components.LanSer.GetString("ListView_Calendar_Note") 
            };

            var tableData = new List<List<string>>();

            foreach (var info in files.OrderByDescending(p=>p.Create_time))
            {
                var line = new List<string>();
                line.Add(info.FileName);
                line.Add(ICloudDataHelper.TimestampToDataTime(info.Create_time).Value.ToString("yyyy-MM-dd HH:mm:ss"));
                // Key is a JSON list of LabelField entries, and each Label becomes one line of the
                // body cell. A null Key still adds an empty cell so the row keeps three values.
                if (info.Key != null)
                {
                    var data = SerializableHelper.JsonDerialize<List<LabelField>>(info.Key);
                    var sb = new StringBuilder();
                    foreach (var item in data)
                    {
                        sb.AppendLine(item.Label);
                    }
                    line.Add(sb.ToString());
                }
                else line.Add(string.Empty);
                tableData.Add(line);
            }

            var path = Path.Combine(RecoveryPath, GetPathLanguge(FileScanType.ICLOUD_NOTE_SCAN, FolderType.AllType));
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // HTML and PDF share the folder, which is named by the localized notes title.
            var htmlPath = PathHelper.Combine(path, "Note.html");


            var pdfPath = PathHelper.Combine(path, "Note.pdf");
            try
            {
                recoveredCount += (ulong)tableData.Count;
                var progress = ((double)recoveredCount / Files.Count) * 100;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Progress = progress;
                });
            }
            catch (Exception)
            {
            }

            // When the PDF succeeds, the HTML is hidden as in the other table exports.
            bool isPdf = RecoverSettingVM.Instance.GetRecoverFormat(DataManageType.Notes) == RecoverFormat.RF_pdf;

            var res = HtmlHelper.Save(htmlPath, "Note", isPdf?"": Components.LanSer.GetString("RecoverToPC_SearchHelp"), tableColumn, tableData);

            if (isPdf)
            {
                if (PdfGenerator.GeneratePdf(htmlPath, pdfPath))
                {
                    File.SetAttributes(htmlPath, FilePathHelper.GetAttibuteByInt((int)FileAttributes.Hidden));
                    res = 0;
                }
                else
                {
                    res = -2;
                }
            }

            return res;
        }
        /// <summary>
        /// Exports contacts sorted by FileName. Photos are copied into an Image subfolder, a list
        /// of (label, value) pairs is built for the HTML view, and the largest count per field kind
        /// is tracked for the CSV layout. The file is then written as VCF, CSV or HTML according to
        /// the saved format. It always returns 0.
        /// </summary>
        private int OnRecoveryContactsFiles(IEnumerable<DiskFile> files, ref ulong recoveredCount)
        {
            var path = Path.Combine(RecoveryPath, GetPathLanguge(FileScanType.ICLOUD_CONTACT_SCAN, FolderType.AllType));
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            var imgDir = Path.Combine(path, "Image");
            if (!Directory.Exists(imgDir)) Directory.CreateDirectory(imgDir);

            var titleconver = new ContactTitleConverter();
            var streetconver = new ContactValueConverter();

            // Per-kind maximum across all contacts: [0] phones, [1] emails, [2] URLs, [3]
            // addresses, [4] dates, [5] related names, [6] IMs plus profiles. For example,
            // contacts with 2 and 3 phones give htmlRow[0] = 3, which lets the CSV reserve three
            // phone columns.
            var htmlRow = new int[7];
            var contactData = new List<ContactBase>();
            var headerImage = new List<Tuple<string, string>>();
            var tableData = new List<List<Tuple<string, string>>>();

            int i = 0;
            foreach (var info in files.OrderBy(p=>p.FileName))
            {
                var iconPath = string.Empty;

                if (!string.IsNullOrWhiteSpace(info.SourcePath) && File.Exists(info.SourcePath))
                {
                    // i counts only contacts whose photo file exists. If only the first and third
                    // contacts have photos, they become 1.png and 2.png.
                    i++;
                    iconPath = Path.Combine(imgDir, $"{i}.png");
                    CopyFile(info.SourcePath, iconPath, $"{i}");
                }
                else
                {
                    // Contacts without a photo share User.png, rendered once from the
                    // Icon_Cloud_Contact resource and reused while that file exists.
                    iconPath = Path.Combine(imgDir, "User.png");
                    if (!File.Exists(iconPath))
                    {
                        var icon = System.Windows.Application.Current.Resources["Icon_Cloud_Contact"] as DrawingImage;
                        if (icon != null)
                        {
                            icon.SaveToFile(iconPath);
                        }
                    }
                }

                // Pairs of icon path and display name; the same list supplies names to the CSV and
                // photos to the VCF.
                headerImage.Add(Tuple.Create(iconPath, info.FileName));

                var showDataList = new List<Tuple<string, string>>();

                // The list is added before it is filled and is then populated through the same
                // reference, so the order of tableData matches headerImage.
                tableData.Add(showDataList);

                // Key holds the contact as ContactBase JSON. The same object goes to contactData
                // for the VCF and CSV writers.
                var realData = SerializableHelper.JsonDerialize<ContactBase>(info.Key);
                contactData.Add(realData);

                // Optional single-value fields are added only when they have visible text, so
                // blank fields get no row.
                if (!string.IsNullOrWhiteSpace(realData.PhoneticFirstName)){
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("Contact_FirstNamePY"), realData.PhoneticFirstName));
                }
                if (!string.IsNullOrWhiteSpace(realData.PhoneticLastName)){
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("Contact_LastNamePY"), realData.PhoneticLastName));
                }
                if (!string.IsNullOrWhiteSpace(realData.NickName))
                {
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("Contact_NickName"), realData.NickName));
                }
                if (!string.IsNullOrWhiteSpace(realData.CompanyName))
                {
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("ListView_Head_Company"), realData.CompanyName));
                }
                if (!string.IsNullOrWhiteSpace(realData.Department))
                {
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("Contact_Department"), realData.Department));
                }
                if (!string.IsNullOrWhiteSpace(realData.JobTitle))
                {
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("Contact_JobTitle"), realData.JobTitle));
                }


                if (realData.Phones != null)
                {
                    htmlRow[0] = Math.Max(htmlRow[0], realData.Phones.Count);
                    //phone title ,value
                    foreach (var item in realData.Phones)
                    {
                        // ContactTitleConverter receives {null, kind, label} and yields the
                        // display title for that label. ToString is null-guarded in case it
                        // returns nothing.
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Phone, item.Label }, null, null, null)?.ToString(), item.Field));
                    }
                }

                if (realData.EmailAddresses != null)
                {
                    htmlRow[1] = Math.Max(htmlRow[1], realData.EmailAddresses.Count);

                    foreach (var item in realData.EmailAddresses)
                    {
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Email, item.Label }, null, null, null)?.ToString(), item.Field));
                    }
                }

                if (realData.Urls != null)
                {
                    htmlRow[2] = Math.Max(htmlRow[2], realData.Urls.Count);
                    foreach (var item in realData.Urls)
                    {
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Url, item.Label }, null, null, null)?.ToString(), item.Field));
                    }
                }

                if (realData.StreetAddresses != null)
                {
                    htmlRow[3] = Math.Max(htmlRow[3], realData.StreetAddresses.Count);
                    foreach (var item in realData.StreetAddresses)
                    {
                        // Address values pass through ContactValueConverter with the Address kind
                        // to become display text, instead of the raw field list.
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Address, item.Label }, null, null, null)?.ToString(), streetconver.Convert(item.Field, null, ContactTitleType.Address, null)?.ToString()));
                    }
                }

                if (realData.Dates != null)
                {
                    htmlRow[4] = Math.Max(htmlRow[4], realData.Dates.Count);

                    foreach (var item in realData.Dates)
                    {
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Date, item.Label }, null, null, null)?.ToString(), item.Field));
                    }
                }

                if (realData.RelatedNames != null)
                {
                    htmlRow[5] = Math.Max(htmlRow[5], realData.RelatedNames.Count);
                    foreach (var item in realData.RelatedNames)
                    {
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Relate, item.Label }, null, null, null)?.ToString(), item.Field));
                    }
                }

                // IMs and profiles share index 6, so their counts are summed per contact before
                // the maximum is taken. For example, 1 IM and 2 profiles give 3.
                int mImCount = 0;

                if (realData.IMs != null)
                {
                    mImCount += realData.IMs.Count;

                    foreach (var item in realData.IMs)
                    {
                        // IM values are also converted by ContactValueConverter, this time with
                        // the IM kind.
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.IM, item.Label }, null, null, null)?.ToString(), streetconver.Convert(item.Field, null, ContactTitleType.IM, null)?.ToString()));
                    }
                }

                if (realData.Profiles != null)
                {
                    mImCount += realData.Profiles.Count;

                    foreach (var item in realData.Profiles)
                    {
                        showDataList.Add(Tuple.Create(titleconver.Convert(new object[] { null, ContactTitleType.Profile, item.Label }, null, null, null)?.ToString(), item.User));
                    }
                }

                htmlRow[6] = Math.Max(htmlRow[6], mImCount);

                if (!string.IsNullOrWhiteSpace(realData.Notes))
                {
                    showDataList.Add(Tuple.Create(Components.LanSer.GetString("ListView_Calendar_Note"), realData.Notes));
                }
            }

            try
            {
                // Every contact is counted at once before the file is written; a write failure
                // does not lower the count.
                recoveredCount += (ulong)tableData.Count;
                var progress = ((double)recoveredCount / Files.Count) * 100;
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Progress = progress;
                });
            }
            catch (Exception)
            {
            }


            var exportType = RecoverSettingVM.Instance.GetRecoverFormat(DataManageType.Contacts);

            if (exportType == RecoverFormat.RF_vcf)
            {
                // VCF output receives the folder rather than a file path, along with the icons and
                // parsed contacts.
                HtmlHelper.SaveToVCF(path, headerImage, contactData);
            }
            else if (exportType == RecoverFormat.RF_csv)
            {
                // CSV gets the display names and the htmlRow maxima so every contact row lines up
                // under the same columns.
                HtmlHelper.SaveToCSV(PathHelper.Combine(path, "Contacts.csv"), headerImage.Select(p => p.Item2).ToList(), htmlRow, contactData);
            }
            else
            {
                // Any other format falls back to the HTML table of label/value pairs with photos.
                HtmlHelper.Save(PathHelper.Combine(path, "Contacts.html"), "Contacts", Components.LanSer.GetString("RecoverToPC_SearchHelp"), headerImage, tableData);
            }

            // The lists are cleared so that the photo bytes and parsed contacts can be freed
            // before the next group.
            contactData.Clear();
            headerImage.Clear();
            tableData.Clear();

            return 0;
        }

        /// <summary>
        /// Maps a scan type to a relative folder name taken from localized strings. Disk,
        /// note-attachment and calendar-attachment scans add a subfolder from GetTypeString. Any
        /// other scan type yields an empty string, and Path.Combine then returns RecoveryPath
        /// itself.
        /// </summary>
        private static string GetPathLanguge(FileScanType scanType, FolderType type)
        {
            var path = string.Empty;
            switch (scanType)
            {
                case FileScanType.ICLOUD_DISK_SCAN:
                    // The separator is written as "\\", which fits Windows paths. An unmapped
                    // FolderType leaves the path ending in the separator.
                    path = Components.LanSer.GetString("iCloud") + "\\" + GetTypeString(type);
                    break;
                case FileScanType.ICLOUD_PHOTO_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_Photo");
                    break;
                case FileScanType.ICLOUD_VIDEO_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_PhotoVideo");
                    break;
                case FileScanType.ICLOUD_CONTACT_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_Contacts");
                    break;
                case FileScanType.ICLOUD_NOTE_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_Notes");
                    break;
                case FileScanType.ICLOUD_NOTE_ATTACH_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_NoteAttachements") + "\\" + GetTypeString(type);
                    break;
                case FileScanType.ICLOUD_REMINDER_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_Reminders");
                    break;
                case FileScanType.ICLOUD_CALENDAR_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_Calendar");
                    break;
                case FileScanType.ICLOUD_CALENDAR_ATTACH_SCAN:
                    path = Components.LanSer.GetString("ListView_Parameter_CalendarAttachements") + "\\" + GetTypeString(type);
                    break;
            }
            return path;
        }


        /// <summary>
        /// Localized subfolder per FolderType. Any type not listed, such as AllType, returns an
        /// empty string.
        /// </summary>
        private static string GetTypeString(FolderType type)
        {
            var path = string.Empty;
            switch (type)
            {
                case FolderType.BPhoto:
                    path = Components.LanSer.GetString("ListView_Document_Photos");
                    break;
                case FolderType.Document:
                    path = Components.LanSer.GetString("ListView_Document_Phone");
                    break;
                case FolderType.CVideo:
                    path = Components.LanSer.GetString("ListView_Document_Videos");
                    break;
                case FolderType.EAudio:
                    path = Components.LanSer.GetString("ListView_Document_Audios");
                    break;
                case FolderType.FArchive:
                    path = Components.LanSer.GetString("Archives");
                    break;
                case FolderType.IOther:
                    path = Components.LanSer.GetString("ListView_Document_Others");
                    break;
                default:
                    break;
            }
            return path;
        }

        /// <summary>
        /// Copies in 2 MB chunks and checks IsStop between chunks. A missing source returns without
        /// doing anything. When destFile already exists, it retries with "{destFileName}_{no}{ext}"
        /// and increments no, so with photo.jpg present the copy goes to photo_1.jpg, and to
        /// photo_2.jpg if that exists too.
        /// </summary>
        private static void CopyFile(string sourceFile, string destFile, string destFileName, int no = 1)
        {
            if (!File.Exists(sourceFile))
            {
                return;
            }

            if (!File.Exists(destFile))
            {
                // FileShare.Read lets other readers keep the source open during the copy.
                using (var fsRead = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    long total = 0;
                    using (var fsWrite = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                    {
                        int read = 0;
                        // 2 * 1024 * 1024 = 2,097,152 bytes per read.
                        var buffer = new byte[2 * 1024 * 1024];

                        // The stop flag is checked after each read, so a stop takes effect within
                        // one chunk.
                        while ((read = fsRead.Read(buffer, 0, buffer.Length)) > 0 && !IsStop)
                        {
                            total += read;
                            fsWrite.Write(buffer, 0, read);
                        }
                    }

                    // A file whose bytes all arrived before the stop is kept. Only a partial copy
                    // is deleted, which keeps truncated files out of the output.
                    if (IsStop && total < fsRead.Length)
                    {
                        CmdHelper.DelFile(destFile);
                    }
                }
            }
            else
            {
                // The retry name is built from the base name and the extension of destFile, so the
                // extension survives. Each existing name adds one level of recursion.
                var path = Path.Combine(PathHelper.GetDirectoryName(destFile), $"{destFileName}_{no}{PathHelper.GetExtension(destFile)}");
                CopyFile(sourceFile, path, destFileName, no + 1);
            }
        }

        /// <summary>
        /// Converts one scanned contact into the ContactInfoWrapper used by the device import. It
        /// returns null when Key is null or the JSON yields nothing. Missing strings become "", so
        /// the wrapper carries no null text fields.
        /// </summary>
        private static ContactInfoWrapper ConvertContactStruct(DiskFile data)
        {

            var contact = data.Key is null ? null : SerializableHelper.JsonDerialize<ContactBase>(data.Key);
            if (contact is null) return null;
            var wrap = new ContactInfoWrapper();

            wrap.LastName = contact.LastName ?? "";
            wrap.FirstName = contact.FirstName ?? "";
            wrap.MiddleName = contact.MiddleName ?? "";
            wrap.Note = contact.Notes ?? "";
            wrap.Company = contact.CompanyName ?? "";
            wrap.Key = contact.ContactId ?? "";

            wrap.FirstNameYomi = contact.PhoneticFirstName ?? "";
            wrap.MiddleNameYomi = "";
            wrap.LastNameYomi = contact.PhoneticLastName ?? "";
            wrap.Department = contact.Department ?? "";
            wrap.Job = contact.JobTitle ?? "";
            wrap.NickName = contact.NickName ?? "";
            wrap.Prefix = contact.Prefix ?? "";
            wrap.Suffix = contact.Suffix ?? "";
            wrap.ContactID = 0;

            string birtStr = string.Empty;
            // A five-character birthday such as "05-20" has no year, so "1604-" is put in front.
            // After parsing with the invariant culture, it becomes "1604-05-20 20:00:00".
            if (contact?.Birthday?.Length == 5)
            {
                //Birthday 格式为 05-20 而不是 1992-05-20
                birtStr = "1604-" + contact.Birthday;
            }
            else
            {
                birtStr = contact.Birthday ?? "";
            }
            try
            {
                // If parsing throws, the empty catch keeps the unparsed string, so the birthday
                // may then lack the time suffix.
                if (!string.IsNullOrWhiteSpace(birtStr))
                {
                    birtStr = DateTime.Parse(birtStr, DateTimeFormatInfo.InvariantInfo).ToStr("yyyy-MM-dd") + " 20:00:00";
                }
            }
            catch (Exception)
            {
            }
            wrap.Birthday = birtStr ?? "";

            // The photo is read into memory whole, and only when the file exists.
            if (!string.IsNullOrWhiteSpace(data.SourcePath) && File.Exists(data.SourcePath))
            {
                wrap.Headshot = File.ReadAllBytes(data.SourcePath);
            }

            ConvertContactStructByiCloud(wrap, contact);
            return wrap;
        }

        /// <summary>
        /// Copies the multi-value fields onto the wrapper. Labels that
        /// ContactTitleConverter.IsExist recognizes are normalized: empty, "other" or "default"
        /// become type "other" with a fixed marker label, a few special labels get their own
        /// markers, and other known labels become a lower-case Type with an empty Label.
        /// Unrecognized labels are kept as custom Label text with type "other". Each list is
        /// created only when the source has items.
        /// </summary>
        private static void ConvertContactStructByiCloud(ContactInfoWrapper wrap, ContactBase data)
        {
            var contactTitle = new ContactTitleConverter();

            if (data.EmailAddresses != null && data.EmailAddresses.Count > 0)
            {
                wrap.Emails = new List<EmailInfoWrapper>();
                foreach (var email in data.EmailAddresses)
                {
                    var info = new EmailInfoWrapper();

                    if (contactTitle.IsExist(ContactTitleType.Email, email.Label))
                    {
                        var str = email.Label;

                        var customlabel = "";
                        // The comparisons lower-case the label, so "Other", "OTHER" and "other"
                        // all match.
                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                            info.Email = email.Field;
                        }
                        else if (str.ToLower() == "school")
                        {
                            info.Label = "_$!<School>!$_";
                            info.Type = "other";
                            info.Email = email.Field;
                        }
                        else if (str.ToLower() == "icloud")
                        {
                            info.Type = "other";
                            info.Label = "iCloud";
                            info.Email = email.Field;
                        }
                        else
                        {
                            // A recognized label such as "Work" becomes Type "work" with an empty
                            // Label.
                            info.Type = str.ToLower();
                            info.Label = customlabel;
                            info.Email = email.Field;

                        }
                    }
                    else
                    {
                        // Unrecognized label: it is kept verbatim as a custom label, for example
                        // "Gym" becomes Type "other", Label "Gym".
                        info.Type = "other";
                        info.Label = email.Label;
                        info.Email = email.Field;
                    }
                    wrap.Emails.Add(info);
                }
            }

            if (data.Phones != null && data.Phones.Count > 0)
            {
                wrap.PhoneNumbers = new List<PhoneNumberInfoWrapper>();
                foreach (var phone in data.Phones)
                {
                    var info = new PhoneNumberInfoWrapper();

                    if (contactTitle.IsExist(ContactTitleType.Phone, phone.Label))
                    {
                        var str = phone.Label;

                        var customlabel = "";
                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                            info.Number = phone.Field;
                        }
                        else if (str.ToLower() == "school")
                        {
                            info.Type = "other";
                            info.Label = "_$!<School>!$_";
                            info.Number = phone.Field;
                        }
                        else if (str.ToLower() == "iphone")
                        {
                            // "iphone" in any case is written as the plain Label "iPhone", not as
                            // a marker.
                            info.Type = "other";
                            info.Label = "iPhone";
                            info.Number = phone.Field;
                        }
                        else
                        {
                            info.Type = str.ToLower();
                            info.Label = customlabel;
                            info.Number = phone.Field;
                        }
                    }
                    else
                    {
                        info.Type = "other";
                        info.Label = phone.Label;
                        info.Number = phone.Field;

                    }
                    wrap.PhoneNumbers.Add(info);
                }
            }

            if (data.Urls != null && data.Urls.Count > 0)
            {
                wrap.Urls = new List<UrlInfoWrapper>();

                foreach (var url in data.Urls)
                {
                    var info = new UrlInfoWrapper();

                    if (contactTitle.IsExist(ContactTitleType.Url, url.Label))
                    {
                        var str = url.Label;

                        var customlabel = "";
                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                            info.Url = url.Field;
                        }
                        else if (str.ToLower() == "school")
                        {
                            info.Label = "_$!<School>!$_";
                            info.Type = "other";
                            info.Url = url.Field;
                        }
                        else if (str.ToLower() == "homepage")
                        {
                            // "homepage" gets its own marker label; the other recognized URL
                            // labels fall through to a lower-case type.
                            info.Label = "_$!<HomePage>!$_";
                            info.Type = "other";
                            info.Url = url.Field;
                        }
                        else
                        {
                            info.Type = str.ToLower();
                            info.Label = customlabel;
                            info.Url = url.Field;
                        }

                    }
                    else
                    {
                        info.Type = "other";
                        info.Label = url.Label;
                        info.Url = url.Field;
                    }
                    wrap.Urls.Add(info);
                }
            }

            if (data.RelatedNames != null && data.RelatedNames.Count > 0)
            {
                wrap.Relateds = new List<RelatedInfoWrapper>();


                foreach (var realate in data.RelatedNames)
                {
                    var info = new RelatedInfoWrapper();


                    if (contactTitle.IsExist(ContactTitleType.Relate, realate.Label))
                    {
                        var str = realate.Label;

                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                        }
                        else
                        {
                            // For a recognized relation, the Type is capitalized "Other" and the
                            // label comes from GetContactRelateNameLabelInDevice, which returns ""
                            // for names it does not map.
                            info.Type = "Other";
                            info.Label = GetContactRelateNameLabelInDevice(str);
                        }
                        info.Related = realate.Field;
                    }
                    else
                    {
                        info.Type = "other";
                        info.Label = realate.Label;
                        info.Related = realate.Field;
                    }

                    wrap.Relateds.Add(info);
                }
            }

            if (data.Dates != null && data.Dates.Count > 0)
            {
                wrap.Dates = new List<DateInfoWrapper>();

                //可能会是5月15号这样的值,我们在构造club birth提醒要求统一时间标准，所以这里补一个虚拟的时间1604
                foreach (var date in data.Dates)
                {
                    var info = new DateInfoWrapper();
                    if (contactTitle.IsExist(ContactTitleType.Date, date.Label))
                    {
                        var str = date.Label;

                        var customlabel = "";
                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                        }
                        else
                        {
                            info.Type = str.ToLower();
                            info.Label = customlabel;

                        }
                    }
                    else
                    {
                        info.Type = "other";
                        info.Label = date.Label;
                    }

                    // Dates get a fixed " 20:00:00" time. "05-15" becomes "1604-05-15 20:00:00",
                    // "1992-05-20" becomes "1992-05-20 20:00:00", and a null field becomes "
                    // 20:00:00".
                    var t = string.Empty;
                    if (date.Field != null && date.Field.Length == 5)
                    {
                        t = "1604-" + date.Field + " 20:00:00";
                    }
                    else
                    {
                        t = date.Field + " 20:00:00";
                    }
                    info.Date = t;
                    wrap.Dates.Add(info);
                }
            }

            if (data.StreetAddresses != null && data.StreetAddresses.Count > 0)
            {
                wrap.Addresses = new List<AddressInfoWrapper>();
                foreach (var street in data.StreetAddresses)
                {
                    var info = new AddressInfoWrapper();
                    if (contactTitle.IsExist(ContactTitleType.Address, street.Label))
                    {
                        var str = street.Label;

                        var customlabel = "";

                        if (string.IsNullOrEmpty(str) || str.ToLower() == "other" || str.ToLower() == "default")
                        {
                            info.Type = "other";
                            info.Label = "_$!<Other>!$_";
                        }
                        else if (str.ToLower() == "school")
                        {
                            info.Label = "_$!<School>!$_";
                            info.Type = "other";
                        }
                        else
                        {
                            info.Type = str.ToLower();
                            info.Label = customlabel;
                        }
                    }
                    else
                    {
                        info.Type = "other";
                        info.Label = street.Label;
                    }


                    // Only the first entry of the address field list is used. A SubLocality is
                    // appended to Street after a newline.
                    if (street.Field != null && street.Field.Count > 0)
                    {
                        var ymsb = street.Field[0];
                        info.CountryCode = ymsb.CountryCode ?? "";
                        info.PostalCode = ymsb.PostalCode ?? "";
                        info.Country = ymsb.Country ?? "";
                        info.State = ymsb.State ?? "";
                        info.City = ymsb.City ?? "";
                        info.Street = ymsb.Street ?? "";
                        if (!string.IsNullOrWhiteSpace(ymsb.SubLocality))
                        {
                            info.Street = ymsb.Street + "\n" + ymsb.SubLocality;
                        }
                    }
                    wrap.Addresses.Add(info);
                }
            }

            if (data.IMs != null && data.IMs.Count > 0)
            {
                wrap.IMs = new List<IMInfoWrapper>();
                foreach (var im in data.IMs)
                {
                    var info = new IMInfoWrapper();

                    // IMs are not label-normalized: the type is always "Other", and service and
                    // user come from the first field entry when one exists.
                    info.Type = "Other";
                    info.Label = im.Label;

                    if (im.Field != null && im.Field.Count > 0)
                    {
                        info.Service = im.Field[0].IMService ?? "";
                        info.User = im.Field[0].UserName ?? "";
                    }
                    wrap.IMs.Add(info);
                }
            }

            // Profiles go into the same IMs list, which is created here if the contact had no IMs,
            // with an empty service name.
            if (data.Profiles != null && data.Profiles.Count > 0)
            {
                if (wrap.IMs == null)
                {
                    wrap.IMs = new List<IMInfoWrapper>();
                }

                foreach (var im in data.Profiles)
                {
                    var info = new IMInfoWrapper();

                    info.Type = "Other";
                    info.Label = im.Label;
                    info.Service = "";
                    info.User = im.User ?? "";

                    wrap.IMs.Add(info);
                }
            }
        }

        /// <summary>
        /// Case-insensitive lookup from a relation name to a fixed marker label. Names not in the
        /// list return "". A null label would throw, but the only caller passes a non-empty string.
        /// </summary>
        private static string GetContactRelateNameLabelInDevice(string icloudLabel)
        {
            string result = string.Empty;
            var str = icloudLabel.ToLower();
            if (str.Equals("parent")){
                result = "_$!<Parent>!$_";
            }
            else if (str.Equals("brother"))
            {
                result = "_$!<Brother>!$_";
            }
            else if (str.Equals("mother"))
            {
                result = "_$!<Mother>!$_";
            }
            else if (str.Equals("father"))
            {
                result = "_$!<Father>!$_";
            }
            else if (str.Equals("sister"))
            {
                result = "_$!<Sister>!$_";
            }
            else if (str.Equals("elderbrother"))
            {
                result = "_$!<ElderBrother>!$_";
            }
            else if (str.Equals("eldersister"))
            {
                result = "_$!<ElderSister>!$_";
            }
            else if (str.Equals("youngerbrother"))
            {
                result = "_$!<YoungerBrother>!$_";
            }
            else if (str.Equals("youngersister"))
            {
                result = "_$!<YoungerSister>!$_";
            }
            else if (str.Equals("husband"))
            {
                result = "_$!<Husband>!$_";
            }
            else if (str.Equals("wife"))
            {
                result = "_$!<Wife>!$_";
            }
            else if (str.Equals("colleague"))
            {
                result = "_$!<Colleague>!$_";
            }
            else if (str.Equals("son"))
            {
                result = "_$!<Son>!$_";
            }
            else if (str.Equals("daughter"))
            {
                result = "_$!<Daughter>!$_";
            }
            else if (str.Equals("child"))
            {
                result = "_$!<Child>!$_";
            }
            else if (str.Equals("friend"))
            {
                result = "_$!<Friend>!$_";
            }
            else if (str.Equals("spouse"))
            {
                result = "_$!<Spouse>!$_";
            }
            else if (str.Equals("partner"))
            {
                result = "_$!<Partner>!$_";
            }
            else if (str.Equals("assistant"))
            {
                result = "_$!<Assistant>!$_";
            }
            else if (str.Equals("manager"))
            {
                result = "_$!<Manager>!$_";
            }
            return result;
        }

        /// <summary>
        /// For a PC save, Explorer opens on RecoveryPath (quoted so spaces survive) when its drive
        /// root exists, and the dialog then closes. Errors are logged and the dialog may stay open.
        /// </summary>
        private void OnViewResult()
        {
            try
            {
                if (!RecoverToDevice && Directory.Exists(Path.GetPathRoot(RecoveryPath)))
                    Process.Start("explorer.exe", "\"" + RecoveryPath + "\"");
                Closed?.Invoke();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("OnViewResult", ex);
            }
        }

        /// <summary>
        ///     停止
        /// </summary>
        private void OnStop()
        {
            // The return value is ignored: stopping only raises the flag, and the dialog stays
            // open until the task's continuation marks it complete.
            IsStopRecovery();
        }

        private void OnClose()
        {
            // Closes only when recovery has already completed. While running, a confirmed stop
            // still returns false, so the dialog stays open.
            if (IsStopRecovery())
            {
                Closed?.Invoke();
            }
        }

        /// <summary>
        /// Returns true only when recovery has already completed. Otherwise it asks the user and,
        /// on yes, sets IsStop, which the handler loops and CopyFile read, and then asks the pipe
        /// to stop any download in progress.
        /// </summary>
        private bool IsStopRecovery()
        {
            if (IsCompleted)
                return true;

            var result = YesNoMessageDialogCustom.ShowMessage(Components.LanSer.GetString("Canel_StopSaveTips"),
                Components.LanSer.GetString("Canel_StopSaveTitles"),
                Components.LanSer.GetString("btn_yes"),
                Components.LanSer.GetString("btn_no"), MessageBoxImage.Question, Application.Current.MainWindow);
            if (result == TS.UI.Controls.MessageBoxResult.Yes)
            {
                IsStop = true;
                // StopRecovery runs on a separate task, so the UI handler returns without waiting
                // for the pipe.
                Task.Factory.StartNew(() =>
                {
                    NamedPipeiCloudScan.Instance.StopRecovery();
                }, TaskCreationOptions.PreferFairness);
            }
            // False even after a confirmed stop, because the background task may still be winding
            // down and closing now would drop its completion.
            return false;
        }
    }
}
