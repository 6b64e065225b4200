/*
 * Writes the selected recovered data out: notes and calculator entries become HTML, PDF or CSV
 * tables with their attachments copied beside them, attachment files are copied into per-type
 * folders, and contacts or messages are restored to the connected device. The export steps add to
 * the shared Current and SuccessNum counters and then call UpdateRecoverPercent, which turns
 * Current against Total into RecoverPercent. ResetTypes, AddType and AddFileCount set up the
 * selected types and totals before a run. StopRecovery is checked inside the copy loops and when a
 * device restore ends, so work can stop early. The IProgressor callbacks receive progress from the
 * message restore, and on some iOS versions they start a passcode dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UltData.Dialogs;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.Manager;
using UltData.Helper;
using AppService.Component;
using TS.Service.Core;
using UltData.Enum;
using AppService.Core;
using UltData.ViewModels.Manager.Attachments;
using System.Windows;
using TS.Common.Helper;
using CYSAREX.Preview.Interfaces;
using UltDataLibs.HtmlSerial;
using AppService.VVM;
using UltData.Themes.Controls;
using System.Threading.Tasks;
using DeviceModel = UltData.Manager.DeviceManager;
using TS.Service.ManagerEncaps;
using TS.Foundation;
using TS.Foundation.Data.Device;
using TS.Foundation.Data.Message;
using TS.Foundation.Data.Contact;
using System.Threading;
using UltData.ViewModels.Manager.WeChat;
using UltData.Manager;
using System.Diagnostics;
using DeviceProcessor.Utils;
using UltData.Enum;
using UltData;
using DeviceProcessor.Bases;
using AppService;
using System.ComponentModel;
using System.Windows.Data;

namespace UltData.ViewModels.RecoverFromDevice
{
    internal partial class DataRecoverVM : ViewModelBase, IProgressor
    {
        #region Members
        private log4net.ILog _logger = log4net.LogManager.GetLogger("DataRecoverVM");

        private static readonly object _lockObj = new object();
        #endregion

        #region Public Functions
        ///根据文件路径和数据列表生成CSV
        private int WriteToCSV(string file, List<string> listTitle, List<List<string>> listItems)
        {
            // Writes the title row and then one line per item, each built by FormatLine. Returns 0
            // on success, or -1 after logging any exception, such as an unwritable path. Fields
            // are joined with commas as they are, without quoting, so the row ["12:00","3 kg"]
            // becomes 12:00,3 kg. File.WriteAllLines replaces any existing file.
            try
            {
                List<string> outputList = new List<string>();
                outputList.Add(FormatLine(listTitle));
                foreach (var curLine in listItems)
                {
                    outputList.Add(FormatLine(curLine));
                }

                File.WriteAllLines(file, outputList);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.Error("WriteToCSV exception: " + ex.ToString());
            }
            return -1;
        }

        private string FormatLine(List<string> curLine)
        {
            try
            {
                // A null or empty row gives an empty string, which still becomes a blank line in
                // the CSV.
                if (curLine != null && curLine.Any())
                {
                    return string.Join(",", curLine.ToArray());
                }
            }
            catch (Exception ex)
            {
                Logger.Error("FormatLine exception: " + ex.ToString());
            }
            return string.Empty;
        }

        private void CopyFile(string strDir, List<IPreview> files)
        {
            // A null or empty list returns before the target folder is created, so no empty folder
            // is made and the progress counters don't change.
            if (files == null || (files != null && !files.Any()))
            {
                return;
            }
            Directory.CreateDirectory(strDir);
            foreach (var preview in files)
            {
                // Each preview goes through the three-argument overload, which advances Current
                // even when the source file is missing.
                CopyFile(preview.Path, strDir, preview.FileName);
            }
        }

        private void CopyFile(string strDir, IEnumerable<AttachmentsModelVM> files)
        {
            // Returns without creating the folder when there are no attachment groups.
            if (!files.Any())
            {
                return;
            }
            Directory.CreateDirectory(strDir);
            foreach (AttachmentsModelVM attachItem in files)
            {
                // Stop is checked for each group and again for each item. The inner break only
                // leaves the item loop, and this return then ends the whole copy at the next
                // group.
                if (StopRecovery)
                    return;

                // Each group gets its own subfolder named after its TypeName, so files of
                // different types land in separate folders.
                var subDir = Path.Combine(strDir, attachItem.TypeName);
                Directory.CreateDirectory(subDir);
                foreach (var item in attachItem.Items)
                {
                    if (StopRecovery)
                        break;

                    // The five attachment model types are handled the same way. Only selected
                    // items are copied, and items that are unselected or of another type are
                    // neither copied nor counted in Current.
                    if (item is AttachAudioModel)
                    {
                        var preview = item as AttachAudioModel;
                        if (preview.IsSelected)
                            CopyFile(preview.Data?.backup_path, subDir, preview.FileName);
                    }
                    else if (item is AttachDocumentModel)
                    {
                        var preview = item as AttachDocumentModel;
                        if (preview.IsSelected)
                            CopyFile(preview.Data?.backup_path, subDir, preview.FileName);
                    }
                    else if (item is AttachPhotoModel)
                    {
                        var preview = item as AttachPhotoModel;
                        if (preview.IsSelected)
                            CopyFile(preview.Data?.backup_path, subDir, preview.FileName);
                    }
                    else if (item is AttachVideoModel)
                    {
                        var preview = item as AttachVideoModel;
                        if (preview.IsSelected)
                            CopyFile(preview.Data?.backup_path, subDir, preview.FileName);
                    }
                    else if (item is AttachOtherDocModel)
                    {
                        var preview = item as AttachOtherDocModel;
                        if (preview.IsSelected)
                            CopyFile(preview.Data?.backup_path, subDir, preview.FileName);
                    }
                }
            }
        }

        void CopyFile(string strSrc, string strSubDir, string fileName)
        {
            // strDest stays null when the source doesn't exist, and File.Exists(null) returns
            // false, so no success is counted in that case.
            string strDest = null;
            try
            {
                if (File.Exists(strSrc))
                {
                    // Invalid characters in the file name are replaced with underscores, and the
                    // combined path is passed through DiskHelper.GenerateLoadFileName before the
                    // copy.
                    strDest = DiskHelper.GenerateLoadFileName(Path.Combine(strSubDir, FilePathHelper.ReplaceInvalidChars(fileName, "_")), 0);
                    CopyFile(strSrc, strDest, true);
                }
            }
            catch (Exception ex)
            {
                // Copy failures are only logged. The check below then decides success by whether
                // the destination file exists.
                Logger.Info("NoteAtt recover exception: " + ex.Message);
            }
            // Current advances on every call, whether or not the file was copied, so progress
            // still reaches the end when sources are missing. SuccessNum counts only files that
            // exist at the destination.
            if (File.Exists(strDest))
                SuccessNum++;
            ++Current;
            UpdateRecoverPercent();
        }

        void RecoverNotes(string strSubSearchText, string strHtmlWrap, List<NoteModel> notes, List<string> listTitle, string dirName, string title, DataManageType dmt)
        {
            // listItems and listIsDeleted run in parallel: entry i of listIsDeleted is 1 when row
            // i comes from a note marked IsDeleted. Both lists are passed together to the HTML
            // exporter.
            List<List<string>> listItems = new List<List<string>>();
            List<int> listIsDeleted = new List<int>();
            //创建子目录
            string subDir = Path.Combine(FolderToOpen, dirName);
            Directory.CreateDirectory(subDir);
            // Picture, video and audio files are copied into this Attachments folder. The
            // generated HTML refers to them by the relative path Attachments/<name>.
            var attDir = Path.Combine(subDir, "Attachments");
            Directory.CreateDirectory(attDir);
            //填充备忘录数据
            var GroupNotes = System.Windows.Data.CollectionViewSource.GetDefaultView(notes.Where(y => y.IsSelected));
            // Only selected notes are included. The default view groups them by SortStr and sorts
            // them by SortStr ascending, then by DateTime descending, so the loop sees the newest
            // notes first within each group.
            GroupNotes.GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "SortStr" });
            GroupNotes.SortDescriptions.Add(new SortDescription() { PropertyName = "SortStr", Direction = ListSortDirection.Ascending });
            GroupNotes.SortDescriptions.Add(new SortDescription() { PropertyName = "DateTime", Direction = ListSortDirection.Descending });

            foreach (NoteModel model in GroupNotes)
            {
                listIsDeleted.Add(model.IsDeleted ? 1 : 0);
                var record = new List<string>();
                record.Add(model.Title);
                record.Add(TimeHelper.ToStr(model.DateTime));
                // Each content piece adds one line ending in \n. These breaks are replaced by
                // strHtmlWrap once the whole note has been read.
                string content = "";

                foreach (var conItem in model.NoteItems)
                {
                    if (conItem.NoteType == NoteContentType.String)
                    {
                        content += conItem.Content + "\n";
                    }
                    else if (conItem.NoteType == NoteContentType.Picture)
                    {
                        string subName = FilePathHelper.ReplaceInvalidChars(conItem.AttachName, "_");
                        // The sanitized name is run through DiskHelper.GenerateLoadFileName
                        // against attDir and only the file-name part is kept, so the img link and
                        // the copy target below use the same name.
                        subName = Path.GetFileName(DiskHelper.GenerateLoadFileName(Path.Combine(attDir, subName), 0));
                        string preName = "Attachments/" + subName;
                        // The image is embedded as a 160x160 thumbnail inside a link that opens
                        // the full picture in a new tab.
                        string strImgTag = "<A HREF=\"" + preName + "\" target=\"_blank\"><img src=\"" + preName + "\" width=\"160\" height=\"160\" align=\"middle\"/></A>";
                        content += strImgTag + "\n";
                        try
                        {
                            // For pictures, Content holds the source path. Copy errors are
                            // swallowed, so one bad attachment doesn't stop the note from being
                            // exported.
                            CopyFile(conItem.Content, Path.Combine(attDir, subName), true);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else if (conItem.NoteType == NoteContentType.Video)
                    {
                        // A video appears in the text only as its name in brackets, for example
                        // [clip.mov]. The file itself is copied to the Attachments folder under
                        // that name.
                        string subName = FilePathHelper.ReplaceInvalidChars(conItem.AttachName, "_");
                        string html = "[" + subName + "]";
                        content += html + "\n";
                        try
                        {
                            CopyFile(conItem.Content, Path.Combine(attDir, subName), true);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    else if (NoteContentType.Audio.Equals(conItem.NoteType))
                    {
                        // For audio, the name comes from Content rather than AttachName, and the
                        // extension comes from Data.origin_filename.
                        string subName = FilePathHelper.ReplaceInvalidChars(conItem.Content, "_");
                        string html = "[" + subName + "]";
                        content += html + "\n";
                        string destFile = Path.Combine(attDir, subName + Path.GetExtension(conItem.Data.origin_filename));
                        // When the name is already taken, numbered names are tried until a free
                        // one is found: with memo.m4a present, memo(1).m4a is tried, then
                        // memo(2).m4a, and so on.
                        if (File.Exists(destFile))
                        {
                            int subIndex = 1;
                            while (true)
                            {
                                destFile = Path.Combine(attDir, string.Format("{0}({1}){2}", subName, subIndex, Path.GetExtension(conItem.Data.origin_filename)));
                                if (!File.Exists(destFile))
                                {
                                    break;
                                }
                                subIndex++;
                            }
                        }

                        try
                        {
                            // The audio source is the backup audio path, not Content.
                            CopyFile(conItem.Data.backup_audio_path, destFile, true);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // Every \n is replaced with the caller's line-break text, including any \n inside
                // the text pieces themselves.
                content = content.Replace("\n", strHtmlWrap);
                record.Add(content);
                listItems.Add(record);
            }

            //生成备忘录数据文件
            string strHtml = Path.Combine(subDir, title + ".html");
            string strPdf = Path.Combine(subDir, title + ".pdf");
            // For PDF, the HTML is written first and then converted, and the search text is left
            // out of the HTML.
            bool isPdf = RecoverSettingVM.Instance.GetRecoverFormat(dmt) == RecoverFormat.RF_pdf;
            ExportHtmlWrapper eh = new ExportHtmlWrapper();
            // ExportMultiColumn returning 0 counts as success. Only then do the rows count toward
            // SuccessNum, and for PDF only if the conversion also succeeds.
            if (0 == eh.ExportMultiColumn(strHtml, title, isPdf?"":strSubSearchText, listTitle, listItems, listIsDeleted))
            {
                if (isPdf)
                {
                    if (PdfGenerator.GeneratePdf(strHtml, strPdf))
                    {
                        // After a successful PDF conversion, the intermediate HTML file gets the
                        // attributes returned by FilePathHelper.GetAttibuteByInt(2).
                        File.SetAttributes(strHtml, FilePathHelper.GetAttibuteByInt(2));
                        SuccessNum += listItems.Count;
                    }
                }
                else
                {
                    SuccessNum += listItems.Count;
                }
            }
            // Current advances by the row count whether or not the export succeeded, so the
            // progress bar keeps moving.
            Current += listItems.Count;
            UpdateRecoverPercent();
        }

        void RecoverCalculator(string strSubSearchText, string strHtmlWrap, List<CalculatorInfo> calculators, List<string> listTitle, string dirName, string title)
        {
            List<List<string>> listItems = new List<List<string>>();
            List<int> listIsDeleted = new List<int>();
            //创建子目录
            string subDir = Path.Combine(FolderToOpen, dirName);
            Directory.CreateDirectory(subDir);
            var attDir = Path.Combine(subDir, "Attachments");
            Directory.CreateDirectory(attDir);
            //填充计算器数据
            var curSelected = from y in calculators where true.Equals(y.IsSelected) orderby y.CreateTime select y;
            // Selected entries are ordered by CreateTime ascending, and every calculator row gets
            // a deleted flag of 0.
            foreach (CalculatorInfo model in curSelected)
            {
                //根据是否是删除状态修改背景色
                listIsDeleted.Add(0);

                // Each row has three columns: the formatted creation time, the input value and
                // unit, and the result value and unit. Each value and unit pair is joined by a
                // space, for example 10 kg.
                var record = new List<string>();
                record.Add(TimeHelper.ToStr(model.CreateTime));
                record.Add(model.InputValue + " " + model.InputUnit);
                record.Add(model.ResultValue + " " + model.ResultUnit);

                listItems.Add(record);
            }

            #region 导出计算器csv
            // The format setting picks one of three outputs. CSV is written directly and the
            // method returns early; otherwise HTML is written, and for PDF it is then converted.
            RecoverFormat format = RecoverSettingVM.Instance.GetRecoverFormat(DataManageType.Calculator);
            bool isPdf = format == RecoverFormat.RF_pdf;
            bool isCsv = format == RecoverFormat.RF_csv;

            //生成计算器数据文件
            string strHtml = Path.Combine(subDir, title + ".html");
            string strPdf = Path.Combine(subDir, title + ".pdf");
            string strCsv = Path.Combine(subDir, title + ".csv");

            if (isCsv)
            {
                // WriteToCSV returns 0 on success. On -1 no success is counted, but Current still
                // advances.
                if (0 == WriteToCSV(strCsv, listTitle, listItems))
                {
                    SuccessNum += listItems.Count;
                }

                Current += listItems.Count;
                UpdateRecoverPercent();

                return;

            }
            #endregion

            // 原html格式
            ExportHtmlWrapper eh = new ExportHtmlWrapper();
            if (0 == eh.ExportMultiColumn(strHtml, title, isPdf?"":strSubSearchText, listTitle, listItems, listIsDeleted))
            {
                if (isPdf)
                {
                    if (PdfGenerator.GeneratePdf(strHtml, strPdf))
                    {
                        File.SetAttributes(strHtml, FilePathHelper.GetAttibuteByInt(2));
                        SuccessNum += listItems.Count;
                    }
                }
                else
                {
                    SuccessNum += listItems.Count;
                }
            }
            Current += listItems.Count;
            UpdateRecoverPercent();
        }

        /// <summary>
        /// Maps Current against Total to a percentage. When _isDownloadFile is set, this phase
        /// fills 70 to 100: Current 15 of Total 30 gives 70 + 15*30/30 = 85. Otherwise it spans 0
        /// to 100: 3 of 4 gives 75. Once Current is greater than Total, the value is held at 99.9.
        /// </summary>
        public void UpdateRecoverPercent()
        {
            if (_isDownloadFile)
            {
                double tmp = 70 + ((double)Current * 30 / (double)Total);
                RecoverPercent = Current > Total ? 99.9 : tmp;
            }
            else
            {
                double tmp = Current * 100d / (double)Total;
                RecoverPercent = Current > Total ? 99.9 : tmp;
            }
        }

        int StartRecover(int iSuccessNum, string strFileAndTitle, string strAttachDir, List<ViewModels.Manager.WeChat.ChatVM> selectItems)
        {
            // Sets up a chat export. The HTML goes to FolderToOpen/<name>/<name>.html, and the
            // chat data is built with media files placed under the media subfolder of
            // strAttachDir.
            var recover = new RecoverBase();
            recover.ChatFileName = Path.Combine(FolderToOpen, strFileAndTitle, strFileAndTitle + ".html");
            recover.ChatPath = strAttachDir;
            recover.HtmlTitle = strFileAndTitle;
            recover.ChatDatas = GetChatDatas(selectItems, System.IO.Path.Combine(strAttachDir, "media"));

            var str = JsonUtil.ToJson(recover);
            // Both handlers are attached before StartRecover runs. The end handler always advances
            // Current, and counts a success only when recovery wasn't stopped and the result list
            // isn't empty.
            recover.RecoverEndEvent += (rec) =>
            {
                Logger.Info($"恢复完成: {StopRecovery} {recover.GetRecoverDataResult().Count > 0}");
                if (!StopRecovery)
                {
                    if (recover.GetRecoverDataResult().Count > 0)
                    {
                        ++iSuccessNum;
                    }
                }

                ++Current;
                UpdateRecoverPercent();
            };

            recover.RecoverErrorEvent += (sender, ex) =>
            {
                LogUtil.Error(ex.Message, ex);
            };
            recover.StartRecover();
            // The end handler changes the captured iSuccessNum, so the returned value includes
            // that success only if the end event fired before StartRecover returned.
            return iSuccessNum;
        }

        int RecoverDataToDevice()
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRate, GAction.StartRecoveryDevice, "");
            #region recover
            int iSuccessNum = 0;
            // Only the first selected type is restored here. Other types restore nothing but still
            // go through the result logic below.
            var curType = SelectedTypes.FirstOrDefault();
            if (curType == DataManageType.Contacts)
            {
                // Contact restore has no progress callbacks, so a timer fakes the progress. Up to
                // 100 contacts, it adds 10 every 180 ms. Above that, the time scales with blocks
                // of 100: a Total of 250 gives 3 blocks and time = 3*30*60 = 5400, so each 500 ms
                // tick adds 500*100/5400 ≈ 9.26.
                if (Total <= 100)
                {
                    InitTimer(180 * 1, 10);
                }
                else
                {
                    int num = Total / 100;
                    if (Total % 100 != 0)
                    {
                        num += 1;
                    }
                    double time = num * 30 * 60;
                    double dbInterval = 500;
                    double dbInc = (double)(dbInterval * 100 / time);
                    InitTimer(dbInterval, dbInc);
                }

                List<ContactInfoWrapper> wrappersNoIds = new List<ContactInfoWrapper>();
                // Only selected contacts from the filtered list are converted. A stop request ends
                // the loop early, and the partial list is still imported.
                foreach (var model in ContactsVM.Instance.ContactsFileterList.Where(y => y.IsSelected))
                {
                    if (StopRecovery)
                        break;

                    var info = model.Data;
                    var wrapper = ConvertContactStruct(info);

                    wrappersNoIds.Add(wrapper);
                }
                int iRes = new ContactManager().ImportContacts(Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceId(), wrappersNoIds);
                Logger.Info("Recover contact to device: " + iRes.ToString());

                // ImportContacts returning 0 counts the whole batch as successful; any other code
                // counts none of it.
                if (0 == iRes)
                {
                    iSuccessNum += wrappersNoIds.Count;
                }

                Current += wrappersNoIds.Count;
                UpdateRecoverPercent();
            }
            else if (curType == DataManageType.Messages)
            {
                List<MessageInfoWrapper> wrappers = new List<MessageInfoWrapper>();
                // Chats whose SelectedType isn't UnSelect are converted, which includes partly
                // selected chats.
                foreach (var model in
                   MessageVM.Instance.ChatsFileterList.Where(y => DataSelectedType.UnSelect != y.SelectedType))
                {
                    if (StopRecovery)
                        break;

                    var wrapper = ConvertMessageStruct(model);

                    wrappers.Add(wrapper);
                }

                // This view model, which implements IProgressor, is passed along with the batch of
                // messages.
                int iRes = Singleton<UltData.Manager.DeviceManager>.GetInstance().RestoreMessageToDevice(this, wrappers);
                Logger.Info("Recover msg to device: " + iRes.ToString());
                if (0 == iRes)
                {
                    iSuccessNum += wrappers.Count;
                }

                Current += wrappers.Count;
                UpdateRecoverPercent();
            }

            // The result is worked out here. A stop, checked on Instance, gives Fail. If every
            // item succeeded, the result is Success only when the device is in Normal mode, and
            // Complete otherwise. Zero successes give Fail, and partial success stays Complete.
            FinishFlag = true;
            RecoverResult res = RecoverResult.Complete;
            if (Instance.StopRecovery)
                res = RecoverResult.Fail;
            else if (iSuccessNum == Total)
            {
                if (Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceMode() == TS.Foundation.Data.Device.DeviceMode.Normal)
                {
                    res = RecoverResult.Success;
                }
            }
            else if (iSuccessNum == 0)
                res = RecoverResult.Fail;
            // The success report is sent for both Complete and Success.
            if (RecoverResult.Fail != res)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveryRate, GAction.RecoveryDeviceSuccess, "");
            }
            // A stopped run returns 1 without raising eventRecoverFinish or setting 100%.
            // Otherwise, listeners get the result and progress is set to 100 before returning 0.
            if (StopRecovery)
                return 1;
            else
            {
                eventRecoverFinish?.Invoke(this, res);
                RecoverPercent = 100;
            }

            #endregion

            return 0;
        }

        /// <summary>
        /// Stops and closes the progress timer and clears the field. It also runs from the timer's
        /// own Elapsed handler, and any exception it raises is ignored.
        /// </summary>
        void KillTimer()
        {
            try
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Close();
                    m_timer = null;
                }
            }
            catch (Exception)
            {

            }
        }

        void InitTimer(double dbInterval, double dbInc)
        {
            // Any earlier timer is removed first, so it stops changing RecoverPercent before the
            // new one starts from 0.
            KillTimer();
            RecoverPercent = 0;
            m_timer = new System.Timers.Timer(dbInterval);
            // System.Timers.Timer raises Elapsed on a thread-pool thread. Each tick adds dbInc
            // while the sum stays below 100; once it wouldn't, the timer kills itself instead of
            // reaching 100. The final 100 is set when RecoverDataToDevice finishes without a stop.
            m_timer.Elapsed += (x, y) =>
              {
                  if (RecoverPercent + dbInc < 100)
                  {
                      RecoverPercent = RecoverPercent + dbInc;
                  }
                  else
                  {
                      KillTimer();
                  }
              };
            m_timer.AutoReset = true;
            m_timer.Enabled = true;
            m_timer.Start();
        }

        public void ResetTypes()
        {
            // Clears the selected types and every counter, so the next run starts from zero;
            // AddFileCount only ever adds. The stop and finish flags are cleared as well.
            SelectedTypes.Clear();

            RecoverPercent = 0;
            Current = 0;
            Total = 0;
            _exportTotal = 0;
            TotalSize = 0;
            FailTip = "";
            _downFailNum = 0;

            StopRecovery = false;
            FinishFlag = false;
        }

        /// <summary>
        /// Expects a ChatModel. Each member gives first plus last name with no space between them,
        /// followed by the phone number in brackets, or just the phone number when both names are
        /// empty. The entries are joined with commas: members (X, Y, 1) and (no name, 2) give
        /// XY(1),2.
        /// </summary>
        public string GetMessageName(object value)
        {
            if (null != value)
            {
                ChatModel info = value as ChatModel;

                StringBuilder sb = new StringBuilder();
                foreach (var member in info.Data.members)
                {
                    var tmp = member.first + member.last;
                    if (string.IsNullOrEmpty(tmp))
                    {
                        sb.Append(member.phone_number);
                    }
                    else
                    {
                        sb.Append(tmp);
                        sb.Append("(" + member.phone_number + ")");
                    }
                    sb.Append(",");
                }

                // TrimEnd removes the trailing comma left by the loop.
                string strName = sb.ToString().TrimEnd(',');
                if (string.IsNullOrEmpty(strName))
                {
                    return "";
                }
                else
                {
                    return strName;
                }
            }
            return "";
        }

        public void AddType(DataManageType type)
        {
            SelectedTypes.Add(type);
        }

        public void AddFileCount(int count, long size = 0)
        {
            // Counts and size add up across calls, so callers add one amount per type; ResetTypes
            // sets them back to zero.
            Total += count;
            _exportTotal += count;
            TotalSize += size;
        }

        public void SetRecoverType(DataRecoverType type)
        {
            RecoverType = type;
        }

        public void SetSingleFileOnly(string singleFilePath, string singleFileName, ViewModels.Manager.Attachments.iCloudFileModel icloudInfo)
        {
            recoverSingleFilePath = singleFilePath;
            recoverSingleFileName = singleFileName;
            iCloudFileModel = icloudInfo;
        }

        public void OpenRecoverPath(DataRecoverVM.RecoverResult res)
        {
            // Device restores have no output folder to show. For file exports, the folder opens in
            // the shell only when the result isn't Fail and the folder exists.
            if (this.RecoverType == DataRecoverType.RecoverToDevice)
                return;

            if (FolderToOpen?.Length > 0)
            {
                if (res != DataRecoverVM.RecoverResult.Fail)
                {
                    if (Directory.Exists(FolderToOpen))
                    { 
                        Process.Start(FolderToOpen);
                    }
                }
            }
        }
        #endregion

        #region Extend Interface
        /// <summary>
        /// The version check runs on a worker task, so this callback returns without waiting for
        /// the device lookup or the dialog.
        /// </summary>
        public void OnProgressStarted(object obj)
        {
            Logger.Info($"Msg restore: OnProgressStarted");
            Task.Factory.StartNew(EnableIphoneXSRestore);
        }
        public void OnProgressCompleted(object obj)
        {
            Logger.Info($"Msg restore: OnProgressCompleted");
            // Force-closes the passcode dialog that EnableIphoneXSRestore may have shown.
            ShowInputPwdDialog.ForceCloseWindow();
        }

        public void OnProgressUpdated(double dblProgress, ProgressMsgArgs args)
        {
            // The value is multiplied by 100, so 0.42 becomes 42, and set synchronously through
            // the UI dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                double progress = dblProgress * 100;
                RecoverPercent = progress;
            });
        }

        public void OnProgressFailured(int iError, object obj)
        {
            Logger.Info($"Msg restore: OnProgressFailured {iError}");
        }

        public void OnProgressSucceed(object obj)
        {
            Logger.Info($"Msg restore: OnProgressSucceed");
        }

        /// <summary>
        /// Lets the restore check for cancellation: it returns true once StopRecovery is set.
        /// </summary>
        public bool OnProgressCancelled()
        {
            return StopRecovery;
        }

        private void ShowWindow()
        {
            // The message is filled in with the first character of FolderToOpen, for example D
            // from D:\Out, so FolderToOpen must not be empty.
            OkMessageDialogCustom.ShowMessage(string.Format(Components.LanSer.GetString("NoPermissionsTip"), FolderToOpen.Substring(0, 1)), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
        }

        private void EnableIphoneXSRestore()
        {
            var device = Singleton<UltData.Manager.DeviceManager>.GetInstance().GetCurDeviceObj();
            if (device != null)
            {
                string deviceProductVersion = device?.Property.ProductVersion;
                if (!String.IsNullOrWhiteSpace(deviceProductVersion))
                {
                    Version curVersion = new Version(deviceProductVersion);
                    // The passcode dialog is shown for version 16.1 and above, and for 15.7.1 up
                    // to but not including 16.0. So 15.7.2 and 17.0 qualify, while 16.0.3 and 15.7
                    // don't.
                    if (curVersion >= new Version(16, 1) || (curVersion >= new Version(15, 7, 1) && curVersion < new Version(16, 0)))
                    {
                        // The dialog runs on the UI thread. If the user doesn't complete it, the
                        // manager's RestoreMessageToDevice(false, this) is called, which the log
                        // describes as creating a new UUID.
                        AppService.Core.Execute.OnUIThread(
                           () =>
                           {
                               var dialog = ShowInputPwdDialog.GetInstance(2);

                               if (DataRecoveryMode.FromDevice == MainViewModel.Instance.DataRecoveryMode)
                               {
                                   SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass);
                               }
                               dialog.ShowDialog();
                               if (!dialog.IsOperateSucces)
                               {
                                   Logger.Info("Msg restore: User closed passcode|Create new UUID");
                                   Singleton<UltData.Manager.DeviceManager>.GetInstance().RestoreMessageToDevice(false, this);
                               }
                           });
                    }
                }
            }
        }

        private void CheckPwdRestoreToDevice()
        {
            // Shows the same passcode dialog, but here an unfinished dialog stops the message
            // restore on the device.
            ShowInputPwdDialog dialog = ShowInputPwdDialog.GetInstance(2, string.Empty);
            if (DataRecoveryMode.FromDevice == MainViewModel.Instance.DataRecoveryMode)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.InputPass, "Null");
            }
            dialog.ShowDialog();
            if (!dialog.IsOperateSucces)
            {
                Logger.Info("User closed 16.1 passcode dialog_3");
                Singleton<UltData.Manager.DeviceManager>.GetInstance().StopRestoreMessageToDevice();
            }
        }
        #endregion
    }
}
