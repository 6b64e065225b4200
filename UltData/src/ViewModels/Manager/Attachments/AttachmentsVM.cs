/*
 * Holds one shared instance that groups attachment items by app and fills a fixed list of app
 * media entries, and it drives the attachment screen owned by DataManageVM. Switching to a
 * category clears its search text and installs a search view and a type-specific view into
 * DataManageVM. Outside iTunes mode, it then starts a background task that writes thumbnail files
 * for photos and videos and stores their paths in ImgSource. The select/unselect command sets
 * IsSelected on every filtered item of a category. It then writes the category set's combined
 * all/part/none state back to the matching entry in DataManageVM and calls
 * Common.SelectAllSelecteCtlType. Creating the instance runs InitAttachmentsTypes once.
 */
using AppService.Core;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Attachments;
using File = System.IO.File;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AttachmentsVM : ViewModelBase
    {
        /// <summary>
        /// Guards creation of the single instance so that concurrent first reads of Instance build
        /// only one object.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static AttachmentsVM _instance;

        /// <summary>
        /// Uses double-checked locking: the outer check skips the lock once an instance exists, and
        /// the inner check stops a second thread that waited on the lock from constructing again.
        /// InitAttachmentsTypes runs once, right after the one construction.
        /// </summary>
        public static AttachmentsVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new AttachmentsVM();
                            _instance.InitAttachmentsTypes();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 应用附件类型
        /// </summary>
        public SelectedAttachType SelectedAttType { get; set; }

        #region 附件数据 集合
        /// <summary>
        /// whatsApp附件类型 集合
        /// </summary>
        public List<AttachmentsModelVM> WhatsAppAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// KakaoTalk附件类型 集合
        /// </summary>
        public List<AttachmentsModelVM> KakaoTalkAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Instagram 附件类型集合
        /// </summary>
        public List<AttachmentsModelVM> InstagramAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Message 附件类型 集合
        /// </summary>
        public List<AttachmentsModelVM> MessageAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Note 附件类型 集合
        /// </summary>
        public List<AttachmentsModelVM> NotesAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Calculator 附件类型 集合。。。。
        /// </summary>
        public List<AttachmentsModelVM> CalculatorAttachementItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// CallRecordingAttachement 附件类型 集合。。。。
        /// </summary>
        public List<AttachmentsModelVM> CallRecordingAttachementItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Reminder 附件类型 集合。。。。
        /// </summary>
        public List<AttachmentsModelVM> ReminderAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Calendar 附件类型 集合。。。。
        /// </summary>
        public List<AttachmentsModelVM> CalendarAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        ///  viber 附件类型集合
        /// </summary>
        public List<AttachmentsModelVM> ViberAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Line 附件类型集合
        /// </summary>
        public List<AttachmentsModelVM> LineAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// Kik附件类型集合
        /// </summary>
        public List<AttachmentsModelVM> KikAttachItems { get; set; } = new List<AttachmentsModelVM>();
        /// <summary>
        /// wechat 附件类型集合
        /// </summary>
        public List<AttachmentsModelVM> WeChatAttachItems { get; set; } = new List<AttachmentsModelVM>();

        /// <summary>
        /// app 附件数据集合。。
        /// </summary>
        public List<AppMediaFilesVM> AppDataItems { get; set; } = new List<AppMediaFilesVM>();
        #endregion

        /// <summary>
        /// Created on first read of SwitchToDataDisplayCommand and reused afterwards.
        /// </summary>
        private TS.MvvmLight.Command.RelayCommand _switchToDataDisplayCommand;

        public TS.MvvmLight.Command.RelayCommand SwitchToDataDisplayCommand
        {
            get
            {
                if (this._switchToDataDisplayCommand == null)
                {
                    // The can-execute test returns false for a null parameter, so the command
                    // stays disabled until a category object is bound to it.
                    this._switchToDataDisplayCommand = new TS.MvvmLight.Command.RelayCommand(SwitchToDataDisplay, o => o != null);
                }

                return this._switchToDataDisplayCommand;
            }
        }

        /// <summary>
        /// Expects an AttachmentsModelVM parameter. The category's view is installed on the calling
        /// thread, and thumbnails are produced later on a background task. That task reads
        /// vm.ItemsFilter and updates each item's ImgSource.
        /// </summary>
        private void SwitchToDataDisplay(object para)
        {
            //切换至预览状态
            AttachmentsModelVM vm = para as AttachmentsModelVM;
            // Clears any previous search text, so the category opens showing its full filtered
            // list.
            vm.SearchKey = string.Empty;
            // While the scan result is Scanning, the search view is not replaced, so the previous
            // filter view stays in place until extraction ends.
            if (!Enum.ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult))//只有extract完成才开始过滤初始化，否则空显示
            {
                DataManageVM.Instance.DataFileterView = new AttachmensSearchView() { DataContext = vm };
            }
            // Resets the view before the switch, so an AttType with no matching case below leaves
            // SelectedDataTypeView null.
            DataManageVM.Instance.SelectedDataTypeView = null;

            switch (vm.AttType)
            {
                case Enum.AttachmentsType.Photos:
                    DataManageVM.Instance.SelectedDataTypeView = new PhotoAttView() { DataContext = vm };
                    break;
                case Enum.AttachmentsType.Videos:
                    DataManageVM.Instance.SelectedDataTypeView = new VideoAttView() { DataContext = vm };
                    break;
                case Enum.AttachmentsType.Audios:
                    DataManageVM.Instance.SelectedDataTypeView = new AudioAttView() { DataContext = vm };
                    break;
                case Enum.AttachmentsType.Documents:
                    DataManageVM.Instance.SelectedDataTypeView = new DocAttView() { DataContext = vm };
                    break;
                case Enum.AttachmentsType.Others:
                    DataManageVM.Instance.SelectedDataTypeView = new OtherAttView() { DataContext = vm };
                    break;
                default:
                    break;

            }

            // Thumbnails are built only outside FromiTunes mode, and only for Photos and Videos;
            // the other types get their view and nothing more.
            if (MainViewModel.Instance.DataRecoveryMode != Enum.DataRecoveryMode.FromiTunes)
            {
                if (vm.AttType == UltData.Enum.AttachmentsType.Photos || vm.AttType == Enum.AttachmentsType.Videos)
                {
                    // Runs off the calling thread so the view appears before thumbnails exist. If
                    // one item throws, the exception ends the loop for all remaining items, and
                    // the empty catch keeps the task from faulting.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            foreach (var item in vm.ItemsFilter)
                            {
                                // Base folder under which the thumbnail and temp subfolders are
                                // created.
                                string tempdbPath = Helper.DiskSpaceHelper.GetUltdataSavePath();
                                if (vm.AttType == UltData.Enum.AttachmentsType.Photos)
                                {
                                    // Stops the loop once the user has switched to another view,
                                    // because the next switch replaces SelectedDataTypeView with a
                                    // different type.
                                    if (!(DataManageVM.Instance.SelectedDataTypeView is PhotoAttView))
                                    {
                                        break;
                                    }

                                    AttachPhotoModel rs = item as AttachPhotoModel;
                                    var resultPath = rs.Data.backup_path;
                                    // Work is done only when the backup file exists and the item
                                    // has no thumbnail file on disk yet. Reopening the category
                                    // therefore skips items already handled and retries those
                                    // whose thumbnail was deleted.
                                    if (File.Exists(resultPath) && (string.IsNullOrWhiteSpace(rs.ImgSource) || !File.Exists(rs.ImgSource)))
                                    {

                                        String path1 = Path.Combine(tempdbPath, "Peldabex", "AttPhotoPath");
                                        if (!Directory.Exists(path1))
                                            Directory.CreateDirectory(path1);

                                        string orgFileName = Path.GetFileNameWithoutExtension(resultPath);
                                        // The thumbnail is named after the backup file's name
                                        // without its extension, plus ".jpg". For example, a
                                        // backup path ending in "ab12" gives
                                        // "AttPhotoPath/ab12.jpg".
                                        string thumFileName = Path.Combine(path1, orgFileName + ".jpg");

                                        // The extension comes from relative_path, from the last
                                        // dot onward, lowercased. For example, "DCIM/IMG_1.HEIC"
                                        // gives ".heic". A path with no dot gives an empty string,
                                        // which skips the conversion branch.
                                        var ext = rs.Data.relative_path.LastIndexOf(".") == -1 ? string.Empty : rs.Data.relative_path.Substring(rs.Data.relative_path.LastIndexOf(".")).ToLower();
                                        if (ext.Equals(".heic", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            string outdir = Path.Combine(tempdbPath, "temp");
                                            if (!Directory.Exists(outdir))
                                                Directory.CreateDirectory(outdir);

                                            string outpath = Path.Combine(outdir, Path.GetFileNameWithoutExtension(resultPath) + ".jpg");

                                            // HEIC sources are converted to a JPEG in the "temp"
                                            // folder first. If that output file does not appear,
                                            // resultPath keeps the original file and the thumbnail
                                            // step reads it directly.
                                            Singleton<UltData.Manager.DeviceManager>.GetInstance().ConverterHeicPhoto(resultPath, outpath, 20);
                                            if (File.Exists(outpath)) resultPath = outpath;
                                        }

                                        // The thumbnail is written first and ImgSource is set
                                        // after, so ImgSource only points at a file that
                                        // SaveThubmFile was asked to create.
                                        Helper.ImageHelper.SaveThubmFile(resultPath, thumFileName, 122, false);
                                        rs.ImgSource = thumFileName;
                                    }
                                }
                                else if (vm.AttType == UltData.Enum.AttachmentsType.Videos)
                                {
                                    // Same early stop as for photos: leaving the video view
                                    // abandons the remaining items.
                                    if (!(DataManageVM.Instance.SelectedDataTypeView is VideoAttView))
                                    {
                                        break;
                                    }
                                    var rs = item as AttachVideoModel;
                                    var resultPath = rs.Data.backup_path;
                                    if (File.Exists(resultPath))
                                    {
                                        // As for photos, an existing thumbnail file on disk is
                                        // reused and not regenerated.
                                        if (string.IsNullOrWhiteSpace(rs.ImgSource) || !File.Exists(rs.ImgSource))
                                        {
                                            String path1 = Path.Combine(tempdbPath, "Peldabex", "CutPhotos");
                                            if (!Directory.Exists(path1))
                                                Directory.CreateDirectory(path1);

                                            string orgFileName = Path.GetFileNameWithoutExtension(resultPath);
                                            string thumFileName = Path.Combine(path1, orgFileName + ".jpg");

                                            // The raw frame is written to an intermediate file
                                            // named like the thumbnail plus "_ori", for example
                                            // "x.jpg_ori". It is then resized into the real
                                            // thumbnail path and deleted.
                                            string outPath = thumFileName + "_ori";
                                            var bytes = Helper.FFmpegHelper.GetVideoImageEx(resultPath, 122, 122);

                                            // When no frame bytes come back, ImgSource stays
                                            // unchanged, so the next switch to the video view
                                            // tries this item again.
                                            if (bytes != null)
                                            {
                                                using (FileStream fs = new FileStream(outPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                                                {
                                                    fs.Write(bytes, 0, bytes.Length);
                                                    fs.Flush();
                                                }

                                                if (File.Exists(outPath))
                                                {
                                                    Helper.ImageHelper.SaveThubmFile(outPath, thumFileName, 122, false);
                                                    File.Delete(outPath);
                                                    rs.ImgSource = thumFileName;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception)
                        {

                        }
                    }, TaskCreationOptions.PreferFairness);
                }
            }
        }

        /// <summary>
        /// Created on first read of SelectOrUnSelectCommand; it has no can-execute test, so it
        /// always runs with whatever parameter it receives.
        /// </summary>
        private TS.MvvmLight.Command.RelayCommand _selectOrUnSelectCommand;
        public TS.MvvmLight.Command.RelayCommand SelectOrUnSelectCommand
        {
            get
            {
                if (this._selectOrUnSelectCommand == null)
                {
                    this._selectOrUnSelectCommand = new TS.MvvmLight.Command.RelayCommand(SelectOrUnSelect);
                }
                return this._selectOrUnSelectCommand;
            }
        }

        /// <summary>
        /// Pushes the category's checkbox down to its filtered items. IsChecked true selects them
        /// all; false or null unselects them all, since null falls into the else branch. It then
        /// recomputes the app-level state from all categories of the current app.
        /// </summary>
        private void SelectOrUnSelect(object para)
        {
            AttachmentsModelVM attModelVm = para as AttachmentsModelVM;
            if (attModelVm.IsChecked == true)
            {
                foreach (CYSAREX.Preview.Interfaces.IPreview vm in attModelVm.ItemsFilter)
                {
                    vm.IsSelected = true;
                }
            }
            else
            {
                foreach (CYSAREX.Preview.Interfaces.IPreview vm in attModelVm.ItemsFilter)
                {
                    vm.IsSelected = false;
                }
            }
            //贴近whatsapp
            switch (Instance.SelectedAttType)
            {
                case SelectedAttachType.Whatsapp:
                    DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.WhatsAppAttachment).SelectedType = this.GetChecked(Instance.WhatsAppAttachItems);
                    break;
                case SelectedAttachType.KakaoTalk:
                    DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.KakaoTalkAttachment).SelectedType = this.GetChecked(Instance.KakaoTalkAttachItems);
                    break;
                case SelectedAttachType.Line:
                    DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.LineAttachment).SelectedType = this.GetChecked(Instance.LineAttachItems);
                    break;
                case SelectedAttachType.Wechat:
                    DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.WeChatAttachment).SelectedType = this.GetChecked(Instance.WeChatAttachItems);
                    break;
                case SelectedAttachType.Viber:
                    DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.ViberAttachment).SelectedType = this.GetChecked(Instance.ViberAttachItems);
                    break;
                case SelectedAttachType.Message:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.MessagesAttachment).SelectedType = this.GetChecked(Instance.MessageAttachItems);
                    break;
                case SelectedAttachType.Note:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.NotesAttachment).SelectedType = this.GetChecked(Instance.NotesAttachItems);
                    break;
                case SelectedAttachType.Calculator:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CalculatorAttachement).SelectedType = this.GetChecked(Instance.CalculatorAttachementItems);
                    break;
                case SelectedAttachType.CallRecording:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CallRecordingAttachment).SelectedType = this.GetChecked(Instance.CallRecordingAttachementItems);
                    break;
                case SelectedAttachType.Reminder:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.RemindersAttachment).SelectedType = this.GetChecked(Instance.ReminderAttachItems);
                    break;
                case SelectedAttachType.Calendar:
                    DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CalendarsAttachment).SelectedType = this.GetChecked(Instance.CalendarAttachItems);
                    break;
            }

            // Runs after the per-app state has been written, so the global select-all control sees
            // the updated value.
            Common.SelectAllSelecteCtlType();
        }

        /// <summary>
        /// Derives the combined state from the categories' IsChecked values. For example, [true,
        /// true] gives AllSelect, [false, false] gives UnSelect, and [true, false] gives
        /// PartSelect. A null IsChecked counts as neither, so [true, null] gives PartSelect. An
        /// empty list gives AllSelect, because 0 selected equals 0 total.
        /// </summary>
        private Enum.DataSelectedType GetChecked(List<AttachmentsModelVM> items)
        {
            int total = items.Count;
            int countSelected = items.Count(x => x.IsChecked == true);
            int countUnSelected = items.Count(x => x.IsChecked == false);

            if (countSelected == total)
            {
                return Enum.DataSelectedType.AllSelect;
            }

            if (countUnSelected == total)
            {
                return Enum.DataSelectedType.UnSelect;
            }
            return Enum.DataSelectedType.PartSelect;
        }

        /// <summary>
        /// Fills AppDataItems with the fixed media entries when the instance is first built.
        /// </summary>
        private void InitAttachmentsTypes()
        {
            InitTypes(this.AppDataItems);
        }

        /// <summary>
        /// Clears the given list and adds five entries in a fixed order: iCloud, AppAudio,
        /// AppPhoto, AppDocument, AppVideo. A null argument gets a new local list that the caller
        /// never receives; AppDataItems starts non-null, so the Clear path is the one taken.
        /// </summary>
        private void InitTypes(List<AppMediaFilesVM> list)
        {
            if (list == null)
            {
                list = new List<AppMediaFilesVM>();
            }
            else
            {
                list.Clear();
            }
            list.Add(new AppMediaFilesVM() { AppmediaType = Enum.FileMediaType.iCloud });
            list.Add(new AppMediaFilesVM() { AppmediaType = Enum.FileMediaType.AppAudio });
            list.Add(new AppMediaFilesVM() { AppmediaType = Enum.FileMediaType.AppPhoto });
            list.Add(new AppMediaFilesVM() { AppmediaType = Enum.FileMediaType.AppDocument });
            list.Add(new AppMediaFilesVM() { AppmediaType = Enum.FileMediaType.AppVideo });
        }
    }
}
