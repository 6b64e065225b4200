using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DeviceProcessor.Bases;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.EventArgs;
using DeviceProcessor.iCloud.Enums.Interlayers;
using DeviceProcessor.iCloud.EventArgs;
using DeviceProcessor.iCloud.Models.Underlyings;
using DeviceProcessor.iCloud.Services;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;

namespace DeviceProcessor.iCloud.Analyses
{
    /// <summary>
    /// Recovery from iCloud: signs in to an Apple ID, with a two-factor code when Apple asks for
    /// one, then downloads the chosen kinds of data into <see cref="AnalysisBase.InitInfo"/>'s
    /// folder and hands each kind on through the events as it is read: notes as chat sessions,
    /// and photos and the attachments of notes, calendars and reminders as media of their app.
    /// </summary>
    public class iCloudAnalysis : AnalysisBase
    {
        private const int FailedCode = -1;
        private const int StoppedCode = 1;

        private readonly iCloudService _service = new iCloudService();

        public iCloudAnalysis(AnalysisInitInfo initInfo) : base(initInfo)
        {
        }

        public event EventHandler<iCloudLoginStepEventArgs> LoginStepChanged;

        public event EventHandler<iCloudDiskMediaEventArgs> DiskMediaEvent;

        /// <summary>
        /// Signs in; how it went comes through <see cref="LoginStepChanged"/>.
        /// </summary>
        public void Login(string account, string password)
        {
            LoginStepChanged?.Invoke(this, _service.Login(account, password));
        }

        public int SendCodeDevice() => _service.SendCode(iCloudLoginCodeType.codeDevice, 0);

        public int SendCodeMessage(int phoneId) => _service.SendCode(iCloudLoginCodeType.codeMessage, phoneId);

        /// <summary>
        /// Checks a two-factor code: 0 when it was right, and the sign-in then completes through
        /// <see cref="LoginStepChanged"/>; else an error code.
        /// </summary>
        public int LoginVerify(string code, iCloudLoginCodeType codeType, int phoneId)
        {
            int result = _service.Verify(code, codeType, phoneId);
            if (result == 0)
            {
                LoginStepChanged?.Invoke(this, new iCloudLoginStepEventArgs(iCloudLoginStepType.Completed));
            }
            return result;
        }

        public void LoginOut() => _service.LoginOut();

        /// <summary>
        /// How many items of a kind the account holds; negative when that could not be had.
        /// </summary>
        public int GetItemSize(iCloudDataType dataType) => _service.GetItemSize(dataType);

        /// <summary>
        /// The address an iCloud Drive file is downloaded from; empty when there is none.
        /// </summary>
        public string DownloadDiskFile(string downloadId, string name) => _service.GetDiskFileUrl(downloadId, name);

        /// <summary>
        /// Reads the kinds in order, reporting progress after each, until all are read or the
        /// analysis is stopped; then finishes with 0, the stopped code, or the failed code and the
        /// kinds that could not be downloaded. Returns when it has finished.
        /// </summary>
        public void Scan(List<iCloudDataType> dataTypes)
        {
            var watch = Stopwatch.StartNew();
            Directory.CreateDirectory(InitInfo.AnalysisPath);
            var failed = new List<iCloudDataType>();
            int done = 0;
            foreach (var dataType in dataTypes)
            {
                if (IsStopped)
                {
                    break;
                }
                if (!Read(dataType))
                {
                    failed.Add(dataType);
                }
                OnProgress(++done * 100d / dataTypes.Count);
            }

            if (IsStopped)
            {
                OnFinish(new AnalysisFinishEventArgsBase(StoppedCode, "Stopped", watch.Elapsed));
            }
            else if (failed.Count > 0)
            {
                OnFinish(new AnalysisFinishEventArgsBase(FailedCode, "Not downloaded: " + string.Join(", ", failed), watch.Elapsed));
            }
            else
            {
                OnFinish(new AnalysisFinishEventArgsBase(0, string.Empty, watch.Elapsed));
            }
        }

        private bool Read(iCloudDataType dataType)
        {
            switch (dataType)
            {
                case iCloudDataType.Contact:
                    return Read<AnalysisContactInfo>(dataType, OnContact);
                case iCloudDataType.Calendar:
                    return Read<AnalysisCalendarInfo>(dataType, data =>
                    {
                        OnCalendar(data);
                        OnMedia(AppType.Calendar, data.SelectMany(x => x.Files ?? new List<CalendarFile>())
                            .Select(x => new AnalysisMediaInfo { MediaType = x.MediaType, BackupPath = x.FilePath }));
                    });
                case iCloudDataType.Reminder:
                    return Read<AnalysisReminderInfo>(dataType, data =>
                    {
                        OnReminder(data);
                        OnMedia(AppType.Reminder, data.SelectMany(x => x.Details?.Medias ?? new List<AnalysisMediaInfo>()));
                    });
                case iCloudDataType.Note:
                    return Read<AnalysisChatSessionInfo>(dataType, data =>
                    {
                        OnChat(AppType.Notes, new AnalysisChatInfo { Sessions = data });
                        OnMedia(AppType.Notes, data.SelectMany(x => x.Messages).Where(x => !string.IsNullOrEmpty(x.MediaBackup))
                            .Select(x => new AnalysisMediaInfo { MediaType = FileUtil.GteFileType(x.MediaBackup), BackupPath = x.MediaBackup, RelativePath = x.RelativePath }));
                    });
                case iCloudDataType.Photo:
                    return Read<AnalysisMediaInfo>(dataType, data => OnMedia(AppType.Photo, data));
                case iCloudDataType.Disk:
                    return Read<iCloudDiskInfo>(dataType, data => DiskMediaEvent?.Invoke(this, new iCloudDiskMediaEventArgs(data)));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Downloads the records of a kind and hands them on; false when they could not be
        /// downloaded.
        /// </summary>
        private bool Read<T>(iCloudDataType dataType, Action<List<T>> handOn)
        {
            var data = _service.Download<T>(dataType, InitInfo.AnalysisPath);
            if (data == null)
            {
                return false;
            }
            handOn(data);
            return true;
        }
    }
}
