/*
 * Wraps a DataAnalysisWrapper from UltDataLibs so the recovery view model can drive one analysis
 * run. A constructor initializes the wrapper with log, config and work paths, records on the
 * shared view model whether the work disk has at least 200 MiB free, binds wrapper events to
 * handlers on the caller, and may register export folders for photos and voice memos. Callers then
 * add scan types, each attaching its own handlers, and feed input as a backup folder or as file
 * descriptions followed by a finish call, depending on the mode. Progress reports become weighted
 * increments forwarded to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using UltData.Manager;
using UltDataLibs.JsonAnalysis;
using UltData.ViewModels.RecoverFromDevice;
namespace UltData.Helper
{
    /// <summary>
    /// Data analysis thread invoke helper.
    /// </summary>
    public class DataAnalysisHelper
    {
        #region Public enumeration

        /// <summary>
        /// Each value is cast to int and handed to the DataAnalysisWrapper constructor, so the
        /// members' order fixes the numbers the library receives: Unknown is 0, BackupFolder 1,
        /// BackupFiles 2. The mode also gates the public methods: StartAnalysis acts only in
        /// BackupFolder, AddAnalysisFile and AddAnalysisFileFinish only in BackupFiles.
        /// </summary>
        public enum AnalysisMode : int
        {
            Unknown,         // Undefined
            BackupFolder,    // Scan folder
            BackupFiles,     // Scan iOS device
        }
        #endregion

        #region Private field

        /// <summary>
        /// The analysis wrapper that every public method forwards to; it is assigned only in the
        /// constructors and never replaced afterwards.
        /// </summary>
        private UltDataLibs.DataAnalysis.DataAnalysisWrapper wrap;

        /// <summary>
        /// Only the first constructor assigns this, so a helper built with the single-argument
        /// constructor keeps the default Unknown.
        /// </summary>
        private AnalysisMode mode;

        /// <summary>
        /// The caller cast to DataSelectVM, or null when it is another type; the progress handler
        /// checks it for null, but each event binding builds a delegate on it.
        /// </summary>
        private DataSelectVM vm;

        /// <summary>
        /// Weight applied to every progress increment before it reaches the view model; with the
        /// default 1.0 increments pass unchanged, with 0.5 each percent of analysis moves the
        /// caller by half a percent.
        /// </summary>
        private double ratio;

        /// <summary>
        /// Highest raw percent seen so far; it starts at 0 and only grows, so repeated or lower
        /// reports are dropped.
        /// </summary>
        private double progress;

        #endregion

        #region Public function

        /// <summary>
        /// Construct the data analysis object.
        /// </summary>
        /// <param name="setMode">Data analysis type.</param>
        /// <param name="caller">Callback class.</param>
        /// <param name="fRatio">Data analysis progress weights.</param>
        public DataAnalysisHelper(AnalysisMode setMode, object caller, double fRatio = 1.0, bool isScanSocialAppBackup = false)
        {
            mode = setMode;
            vm = caller as DataSelectVM;
            ratio = fRatio;
            // The log and config folders sit under the application base directory and go to Init
            // as given; they are not created here.
            string strLogPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "logs");
            string strConfigPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "config");
            string deviceId = DeviceManager.GetInstance().GetCurDeviceId();

            // The work folder is chosen per device id and is created when missing, before the
            // free-space query and Init use it.
            string tempPath = DiskSpaceHelper.GetUltdataAnalysisPath(deviceId);
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            wrap = new UltDataLibs.DataAnalysis.DataAnalysisWrapper((int)setMode);
            if (null != wrap)
            {
                var freeSpace = TS.Common.Helper.DiskHelper.GetSpecifyDirectoryFreeSpace(tempPath);
                // 200*1024*1024 is 209,715,200 bytes. The flag is written on both branches, so a
                // value left from an earlier helper is always replaced, and it lives on
                // DataSelectVM.Instance rather than on the caller.
                if(freeSpace < 200*1024*1024)
                {
                    DataSelectVM.Instance.m_bPCSpaceNotEnough = true;
                }
                else
                {
                    DataSelectVM.Instance.m_bPCSpaceNotEnough = false;
                }

                wrap.Init(strLogPath, strConfigPath, tempPath);
                // Each event is removed before it is added; removing a handler that is not
                // attached does nothing, so the pair leaves one subscription instead of a
                // duplicate that would fire twice.
                wrap.eventAnalysisProgress -= new UltDataLibs.DataAnalysis.AnalysisProgressEventHandler(Wrap_eventAnalysisProgress);
                wrap.eventAnalysisProgress += new UltDataLibs.DataAnalysis.AnalysisProgressEventHandler(Wrap_eventAnalysisProgress);
                // From here on handlers are bound to vm, so caller must be a DataSelectVM; binding
                // an instance method on a null vm would throw.
                wrap.eventAnalysisFinish -= new UltDataLibs.DataAnalysis.AnalysisFinishEventHandler(vm.Wrap_eventAnalysisFinish);
                wrap.eventAnalysisFinish += new UltDataLibs.DataAnalysis.AnalysisFinishEventHandler(vm.Wrap_eventAnalysisFinish);
                wrap.eventAnalysisError -= new UltDataLibs.DataAnalysis.AnalysisErrorEventHandler(vm.Wrap_eventAnalysisError);
                wrap.eventAnalysisError += new UltDataLibs.DataAnalysis.AnalysisErrorEventHandler(vm.Wrap_eventAnalysisError);
                wrap.eventAnalysisUninit -= new UltDataLibs.DataAnalysis.AnalysisUninitEventHandler(vm.Wrap_eventAnalysisUninit);
                wrap.eventAnalysisUninit += new UltDataLibs.DataAnalysis.AnalysisUninitEventHandler(vm.Wrap_eventAnalysisUninit);

                wrap.eventAnalysisUndone -= new UltDataLibs.DataAnalysis.AnalysisUndoneEventHandler(vm.Wrap_eventAnalysisUndone);
                wrap.eventAnalysisUndone += new UltDataLibs.DataAnalysis.AnalysisUndoneEventHandler(vm.Wrap_eventAnalysisUndone);

                wrap.eventAnalysisOneTypeFinish -= new UltDataLibs.DataAnalysis.AnalysisOneTypeFinishEventHandler(vm.Wrap_eventAnalysisOneTypeFinish);
                wrap.eventAnalysisOneTypeFinish += new UltDataLibs.DataAnalysis.AnalysisOneTypeFinishEventHandler(vm.Wrap_eventAnalysisOneTypeFinish);

                // Only device-files mode starts the callback here, before any export folder is
                // added; folder mode gets its input later through StartAnalysis.
                if (mode == AnalysisMode.BackupFiles)
                {
                    wrap.StartCallback();
                }

                // A social-app backup scan skips the whole export block, including the
                // DataTypeItems lookups below.
                if (!isScanSocialAppBackup)
                {
                    // These settings are read from DataSelectVM.Instance, not from the caller, and
                    // reflect its state at construction time.
                    int _BackupSolution = DataSelectVM.Instance.BackupSolution;
                    bool _bHaveExportPhoto = DataSelectVM.Instance.m_bHaveExportPhoto;
                    bool _bHaveExportVoiceMemo = DataSelectVM.Instance.m_bHaveExportVoiceMemo;
                    var mediaType = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.PhotoVideo);
                    var cameraPhoto = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.CameraRoll);
                    var photosPhoto = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.VoiceMemos);
                    // FirstOrDefault returns null when no item has that scan type, and reading
                    // IsSelected would then throw. This requires DataTypeItems to contain the
                    // PhotoVideo, CameraRoll and VoiceMemos entries.
                    var isPhotoSelect = mediaType.IsSelected || cameraPhoto.IsSelected;
                    // isMemoSelect comes from the VoiceMemos entry; isPhotoSelect is true when
                    // either the PhotoVideo or the CameraRoll entry is selected.
                    var isMemoSelect = photosPhoto.IsSelected;

                    // For solution values 2 and 5 the export folders are registered only in
                    // BackupFiles mode, and the photo and voice-memo handlers are attached only
                    // for 5. Example: solution 2 with photos exported and selected adds the
                    // PhotoData folder but leaves the photo event without this handler.
                    if (_BackupSolution == 2 || _BackupSolution == 5)
                    {
                        if (mode == AnalysisMode.BackupFiles)
                        {
                            if (_bHaveExportPhoto)
                            {
                                wrap.eventAnalysisPhoto -= new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                                if (isPhotoSelect && _BackupSolution == 5)
                                {
                                    wrap.eventAnalysisPhoto += new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                                }

                                // Export folders resolve to the save path plus
                                // Export_<deviceId>/PhotoData, or Export_<deviceId>/Recordings for
                                // voice memos, the same layout the second constructor uses.
                                wrap.AddExportPhotoDir(Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "PhotoData"));
                            }
                            if (_bHaveExportVoiceMemo)
                            {
                                wrap.eventAnalysisVoiceMemo -= new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                                if (isMemoSelect && _BackupSolution == 5)
                                {
                                    wrap.eventAnalysisVoiceMemo += new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                                }

                                wrap.AddExportVoiceMemoDir(Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "Recordings"));
                            }
                        }
                    }
                    else if (_BackupSolution != -1)
                    {
                        if (_bHaveExportPhoto)
                        {
                            wrap.eventAnalysisPhoto -= new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                            if (isPhotoSelect)
                            {
                                wrap.eventAnalysisPhoto += new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                            }

                            var dirSource = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "PhotoData");
                            wrap.AddExportPhotoDir(dirSource);
                        }
                        if (_bHaveExportVoiceMemo)
                        {
                            wrap.eventAnalysisVoiceMemo -= new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                            if (isMemoSelect)
                            {
                                wrap.eventAnalysisVoiceMemo += new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                            }

                            wrap.AddExportVoiceMemoDir(Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "Recordings"));
                        }
                        // Solution 666 also calls AddFinish here, the same call
                        // AddAnalysisFileFinish makes, so the file input is closed before any file
                        // has been added.
                        if(_BackupSolution ==666)
                        {
                            wrap.AddFinish();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The wrapper is created in BackupFiles mode with the save path as work folder, but the
        /// mode field stays Unknown, so StartAnalysis, AddAnalysisFile and AddAnalysisFileFinish do
        /// nothing on this helper while AddAnalysisType and AddTvVideo still reach the wrapper.
        /// </summary>
        public DataAnalysisHelper(object caller)
        {
            vm = caller as DataSelectVM;
            string strLogPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "logs");
            string strConfigPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "config");
            // Unlike the first constructor, the work folder is the save path itself and is not
            // created when missing.
            string tempPath = DiskSpaceHelper.GetUltdataSavePath();
            string deviceId = DeviceManager.GetInstance().GetCurDeviceId();

            wrap = new UltDataLibs.DataAnalysis.DataAnalysisWrapper((int)AnalysisMode.BackupFiles);
            if (null != wrap)
            {
                var freeSpace = TS.Common.Helper.DiskHelper.GetSpecifyDirectoryFreeSpace(tempPath);
                if (freeSpace < 200 * 1024 * 1024)
                {
                    DataSelectVM.Instance.m_bPCSpaceNotEnough = true;
                }
                else
                {
                    DataSelectVM.Instance.m_bPCSpaceNotEnough = false;
                }

                // No progress, finish, error, uninit, undone or one-type-finish handlers are
                // attached in this constructor; only the photo and voice-memo handlers below may
                // be.
                wrap.Init(strLogPath, strConfigPath, tempPath);
                wrap.StartCallback();

                bool _bHaveExportPhoto = DataSelectVM.Instance.m_bHaveExportPhoto;
                bool _bHaveExportVoiceMemo = DataSelectVM.Instance.m_bHaveExportVoiceMemo;
                var mediaType = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.PhotoVideo);
                var cameraPhoto = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.CameraRoll);
                var photosPhoto = DataSelectVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.VoiceMemos);
                // These lookups run without the social-app switch of the first constructor, so the
                // same three entries must always exist for this constructor.
                var isPhotoSelect = mediaType.IsSelected || cameraPhoto.IsSelected;
                var isMemoSelect = photosPhoto.IsSelected;

                // This mirrors the first constructor's general branch: a folder is registered
                // whenever its type was exported, and the handler only when that type is also
                // selected.
                if (_bHaveExportPhoto)
                {
                    wrap.eventAnalysisPhoto -= new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                    if (isPhotoSelect)
                    {
                        wrap.eventAnalysisPhoto += new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                    }

                    wrap.AddExportPhotoDir(Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "PhotoData"));
                }
                if (_bHaveExportVoiceMemo)
                {
                    wrap.eventAnalysisVoiceMemo -= new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                    if (isMemoSelect)
                    {
                        wrap.eventAnalysisVoiceMemo += new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                    }

                    wrap.AddExportVoiceMemoDir(Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Export_" + deviceId, "Recordings"));
                }
                
                // The file input is finished right after the folders are registered, without
                // waiting for any files.
                wrap.AddFinish();
            }
        }

        /// <summary>
        /// Data analysis progress notify.
        /// </summary>
        /// <param name="sender">DataAnalysisWrapper</param>
        /// <param name="curPercent">Data analysis progress.</param>
        private void Wrap_eventAnalysisProgress(object sender, double curPercent)
        {
            // Reports at or below the last value are ignored. Example with ratio 0.5: 40 sends an
            // increment of 20 and stores 40; a later 30 is dropped; then 60 sends (60-40)*0.5 =
            // 10. The raw percent and this helper are passed along with the increment.
            if (curPercent > progress)
            {
                double fCurPercent = (curPercent - progress) * ratio;
                if (null != vm)
                    vm.SetProgressInfo(fCurPercent, curPercent, this);
                progress = curPercent;
            }
        }

        /// <summary>
        /// Add com.apple.TV file.
        /// </summary>
        public void AddTvVideo()
        {
            // Runs when either TV videos or music were exported; the file at
            // DataSelectVM.Instance.TvVideoPath is added as one item under the device-relative
            // path /iTunes_Control/iTunes/MediaLibrary.sqlitedb.
            if(DataSelectVM.Instance.m_bHaveExportTvVideos || DataSelectVM.Instance.m_bHaveExportMusic)
            {
                List<FileInfoItem> src = new List<FileInfoItem>();
                FileInfoItem srcItem = new FileInfoItem();
                srcItem.src_fullpath = DataSelectVM.Instance.TvVideoPath; 
                srcItem.relative_fullpath = "/iTunes_Control/iTunes/MediaLibrary.sqlitedb";
                src.Add(srcItem);
                // The one-item list is serialized to JSON and its character count is passed as the
                // length, the same json and len pair that AddAnalysisFile forwards.
                string cur_json = new JsonAnalysisWrapper().serialization_add_file_info(src);
                wrap.AddFile(cur_json, cur_json.Length);
            }
        }

        /// <summary>
        /// Add all enum analysis types and register event notify.
        /// </summary>
        /// <param name="type">EnumScanType.</param>
        public void AddAnalysisType(UltDataLibs.DataAnalysis.EnumScanType type)
        {
            if (null != wrap)
            {
                // The scan type is registered first; the wiring below depends only on type, and
                // several types attach more than one event.
                wrap.AddScanType(type);

                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_TAUOLL_Contact)
                {
                    wrap.eventAnalysisContact -= new UltDataLibs.DataAnalysis.AnalysisContactEventHandler(vm.Wrap_eventAnalysisContact);
                    wrap.eventAnalysisContact += new UltDataLibs.DataAnalysis.AnalysisContactEventHandler(vm.Wrap_eventAnalysisContact);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_PhotosPhoto)
                {
                    wrap.eventAnalysisPhoto -= new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                    wrap.eventAnalysisPhoto += new UltDataLibs.DataAnalysis.AnalysisPhotoEventHandler(vm.Wrap_eventAnalysisPhoto);
                }

                // All these types share the media handler; types that also have their own block
                // below, such as ST_Note, ST_MultimediaSMS or ST_Whatsapp, receive both events.
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_AppPhoto || type == UltDataLibs.DataAnalysis.EnumScanType.ST_AppVideo
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_WALLPAPER || type == UltDataLibs.DataAnalysis.EnumScanType.ST_PhotosCache
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Viber || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Line
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Whatsapp || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Wechat
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_MultimediaSMS || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Note
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_CALENDAR || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Reminders
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Instagram || type == UltDataLibs.DataAnalysis.EnumScanType.ST_KakaoTalk
                    || type == UltDataLibs.DataAnalysis.EnumScanType.ST_Kik)
                {
                    wrap.eventAnalysisMedia -= new UltDataLibs.DataAnalysis.AnalysisMediaEventHandler(vm.Wrap_eventAnalysisMedia);
                    wrap.eventAnalysisMedia += new UltDataLibs.DataAnalysis.AnalysisMediaEventHandler(vm.Wrap_eventAnalysisMedia);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_CallHistory)
                {
                    wrap.eventAnalysisCall -= new UltDataLibs.DataAnalysis.AnalysisCallEventHandler(vm.Wrap_eventAnalysisCall);
                    wrap.eventAnalysisCall += new UltDataLibs.DataAnalysis.AnalysisCallEventHandler(vm.Wrap_eventAnalysisCall);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_SafariBookmark)
                {
                    wrap.eventAnalysisSafariBookmark -= new UltDataLibs.DataAnalysis.AnalysisSafariBookmarkEventHandler(vm.Wrap_eventAnalysisSafariBookmark);
                    wrap.eventAnalysisSafariBookmark += new UltDataLibs.DataAnalysis.AnalysisSafariBookmarkEventHandler(vm.Wrap_eventAnalysisSafariBookmark);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_MultimediaSMS)
                {
                    wrap.eventAnalysisSMS -= new UltDataLibs.DataAnalysis.AnalysisSMSEventHandler(vm.Wrap_eventAnalysisSMS);
                    wrap.eventAnalysisSMS += new UltDataLibs.DataAnalysis.AnalysisSMSEventHandler(vm.Wrap_eventAnalysisSMS);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Note)
                {
                    wrap.eventAnalysisNote -= new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisNote);
                    wrap.eventAnalysisNote += new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisNote);

                    // ST_Note also wires the call-recording event, whose handler uses the note
                    // handler type.
                    wrap.eventAnalysisCallRecording -= new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisCallRecording);
                    wrap.eventAnalysisCallRecording += new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisCallRecording);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_CALENDAR)
                {
                    wrap.eventAnalysisCalendar -= new UltDataLibs.DataAnalysis.AnalysisCalendarEventHandler(vm.Wrap_eventAnalysisCalendar);
                    wrap.eventAnalysisCalendar += new UltDataLibs.DataAnalysis.AnalysisCalendarEventHandler(vm.Wrap_eventAnalysisCalendar);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Reminders)
                {
                    wrap.eventAnalysisReminder -= new UltDataLibs.DataAnalysis.AnalysisReminderEventHandler(vm.Wrap_eventAnalysisReminder);
                    wrap.eventAnalysisReminder += new UltDataLibs.DataAnalysis.AnalysisReminderEventHandler(vm.Wrap_eventAnalysisReminder);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_SafariHistory)
                {
                    wrap.eventAnalysisSafariHistory -= new UltDataLibs.DataAnalysis.AnalysisSafariHistoryEventHandler(vm.Wrap_eventAnalysisSafariHistory);
                    wrap.eventAnalysisSafariHistory += new UltDataLibs.DataAnalysis.AnalysisSafariHistoryEventHandler(vm.Wrap_eventAnalysisSafariHistory);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Wechat)
                {
                    wrap.eventAnalysisWechat -= new UltDataLibs.DataAnalysis.AnalysisWechatEventHandler(vm.Wrap_eventAnalysisWechat);
                    wrap.eventAnalysisWechat += new UltDataLibs.DataAnalysis.AnalysisWechatEventHandler(vm.Wrap_eventAnalysisWechat);
                }
                // ST_Voicemail is bound to the voice-memo event, while ST_Ios7Voicemail below uses
                // the separate voice-mail event.
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Voicemail)
                {
                    wrap.eventAnalysisVoiceMemo -= new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                    wrap.eventAnalysisVoiceMemo += new UltDataLibs.DataAnalysis.AnalysisVoiceMemoEventHandler(vm.Wrap_eventAnalysisVoiceMemo);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Messenger)
                {
                    wrap.eventAnalysisMessenger -= new UltDataLibs.DataAnalysis.AnalysisMessengerEventHandler(vm.Wrap_eventAnalysisMessenger);
                    wrap.eventAnalysisMessenger += new UltDataLibs.DataAnalysis.AnalysisMessengerEventHandler(vm.Wrap_eventAnalysisMessenger);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Viber)
                {
                    wrap.eventAnalysisViberCall -= new UltDataLibs.DataAnalysis.AnalysisViberCallEventHandler(vm.Wrap_eventAnalysisViberCall);
                    wrap.eventAnalysisViberMsg -= new UltDataLibs.DataAnalysis.AnalysisViberMsgEventHandler(vm.Wrap_eventAnalysisViberMsg);
                    wrap.eventAnalysisViberCall += new UltDataLibs.DataAnalysis.AnalysisViberCallEventHandler(vm.Wrap_eventAnalysisViberCall);
                    wrap.eventAnalysisViberMsg += new UltDataLibs.DataAnalysis.AnalysisViberMsgEventHandler(vm.Wrap_eventAnalysisViberMsg);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Ios7Voicemail)
                {
                    wrap.eventAnalysisVoiceMail -= new UltDataLibs.DataAnalysis.AnalysisVoiceMailEventHandler(vm.Wrap_eventAnalysisVoiceMail);
                    wrap.eventAnalysisVoiceMail += new UltDataLibs.DataAnalysis.AnalysisVoiceMailEventHandler(vm.Wrap_eventAnalysisVoiceMail);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Whatsapp)
                {
                    wrap.eventAnalysisWhatsapp -= new UltDataLibs.DataAnalysis.AnalysisWhatsappEventHandler(vm.Wrap_eventAnalysisWhatsapp);
                    wrap.eventAnalysisWhatsapp += new UltDataLibs.DataAnalysis.AnalysisWhatsappEventHandler(vm.Wrap_eventAnalysisWhatsapp);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Line)
                {
                    wrap.eventAnalysisLine -= new UltDataLibs.DataAnalysis.AnalysisLineEventHandler(vm.Wrap_eventAnalysisLine);
                    wrap.eventAnalysisLine += new UltDataLibs.DataAnalysis.AnalysisLineEventHandler(vm.Wrap_eventAnalysisLine);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Instagram)
                {
                    wrap.eventAnalysisInstagram -= new UltDataLibs.DataAnalysis.AnalysisInstagramEventHandler(vm.Wrap_eventAnalysisInstagram);
                    wrap.eventAnalysisInstagram += new UltDataLibs.DataAnalysis.AnalysisInstagramEventHandler(vm.Wrap_eventAnalysisInstagram);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_KakaoTalk)
                {
                    wrap.eventAnalysisKakaoTalk -= new UltDataLibs.DataAnalysis.AnalysisKakaoTalkEventHandler(vm.Wrap_eventAnalysisKakaoTalk);
                    wrap.eventAnalysisKakaoTalk += new UltDataLibs.DataAnalysis.AnalysisKakaoTalkEventHandler(vm.Wrap_eventAnalysisKakaoTalk);
                }
                if (type == UltDataLibs.DataAnalysis.EnumScanType.ST_Kik)
                {
                    wrap.eventAnalysisKik -= new UltDataLibs.DataAnalysis.AnalysisKikEventHandler(vm.Wrap_eventAnalysisKik);
                    wrap.eventAnalysisKik += new UltDataLibs.DataAnalysis.AnalysisKikEventHandler(vm.Wrap_eventAnalysisKik);
                }
                if(type == UltDataLibs.DataAnalysis.EnumScanType.ST_Calculator)
                {
                    wrap.eventAnalysisCalculator -= new UltDataLibs.DataAnalysis.AnalysisCalculatorEventHandler(vm.Wrap_eventAnalysisCalculator);
                    wrap.eventAnalysisCalculator += new UltDataLibs.DataAnalysis.AnalysisCalculatorEventHandler(vm.Wrap_eventAnalysisCalculator);

                    // The math-notes event reuses the note handler type.
                    wrap.eventAnalysisCalculatorMathNotes -= new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisCalculatorMathNotes);
                    wrap.eventAnalysisCalculatorMathNotes += new UltDataLibs.DataAnalysis.AnalysisNoteEventHandler(vm.Wrap_eventAnalysisCalculatorMathNotes);
                }
                // Equals compares the boxed enum values and gives the same result as ==; this type
                // attaches both the videos and the music event.
                if (Equals(UltDataLibs.DataAnalysis.EnumScanType.ST_VideoForTV, type))
                {
                    wrap.eventAnalysisVideos -= new UltDataLibs.DataAnalysis.AnalysisVideosEventHandler(vm.Wrap_eventAnalysisVideos);
                    wrap.eventAnalysisVideos += new UltDataLibs.DataAnalysis.AnalysisVideosEventHandler(vm.Wrap_eventAnalysisVideos);

                    wrap.eventAnalysisMusic -= new UltDataLibs.DataAnalysis.AnalysisMusicEventHandler(vm.Wrap_eventAnalysisMusic);
                    wrap.eventAnalysisMusic += new UltDataLibs.DataAnalysis.AnalysisMusicEventHandler(vm.Wrap_eventAnalysisMusic);
                }

                // The download-media and video-image handlers are attached on every call whatever
                // the type; the remove-then-add pair keeps one subscription when many types are
                // added.
                wrap.eventDownloadMedia -= new UltDataLibs.DataAnalysis.DownloadMediaEventHandler(vm.Wrap_eventDownloadMedia);
                wrap.eventDownloadMedia += new UltDataLibs.DataAnalysis.DownloadMediaEventHandler(vm.Wrap_eventDownloadMedia);

                wrap.eventVideoImage -= new UltDataLibs.DataAnalysis.VideoImageEventHandler(vm.Wrap_eventVideoImage);
                wrap.eventVideoImage += new UltDataLibs.DataAnalysis.VideoImageEventHandler(vm.Wrap_eventVideoImage);
            }
        }

        /// <summary>
        /// Start backup folder data analysis.
        /// </summary>
        /// <param name="strFolder">Backup folder.</param>
        public void StartAnalysis(string strFolder)
        {
            // Outside BackupFolder mode the call does nothing and reports no error.
            if (mode == AnalysisMode.BackupFolder)
            {
                if (null != wrap)
                    wrap.StartAnalysis(strFolder);
            }
        }

        /// <summary>
        /// iOS device data analysis.
        /// </summary>
        public void AddAnalysisFile(string json, int len)
        {
            if (mode == AnalysisMode.BackupFiles)
            {
                // json must not be null, because Contains runs before anything else. When the
                // description names that database path, the current time is stored on vm before
                // the file is passed on, so vm must be set.
                if(json.Contains("Library/Application Support/DirectSQLiteDatabase"))
                {
                    vm.stratInsTime = DateTime.Now;
                }

                if (null != wrap)
                {
                    // len is passed through unchanged and is not compared with json.Length here.
                    wrap.AddFile(json, len);
                }
            }
        }

        /// <summary>
        /// iOS device data analysis finish.
        /// </summary>
        public void AddAnalysisFileFinish()
        {
            // Closes the file input in BackupFiles mode; in other modes, including helpers from
            // the single-argument constructor, nothing happens.
            if (mode == AnalysisMode.BackupFiles)
            {
                if (null != wrap)
                    wrap.AddFinish();
            }
        }
        #endregion
    }
}
