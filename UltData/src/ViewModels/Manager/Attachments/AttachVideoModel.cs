/*
 * Wraps one scanned video record (StructMediaData) as a selectable IPreview item. The constructor
 * derives the name, extension and size, and adds the size to DataManageVM's running total. It
 * builds a thumbnail from the backup file and uses it as both ImgSource and PreviewImage. It then
 * reuses the stored InsFileInfo for the backup path, taking its file name, or builds a new Video
 * record that carries the thumbnail.
 */
using System;
using System.IO;
using System.Linq;
using AppService.VVM;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Utils;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AttachVideoModel : ViewModelBase, IPreview
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public AttachVideoModel(StructMediaData data)
        {
            Data = data;
            // Text after the last '/'; with no slash the whole relative path is kept.
            FileName = data.relative_path.Substring(data.relative_path.LastIndexOf('/') + 1);
            Path = data.backup_path;
            Type = FileType.Video;
            try
            {
                FileExtention = System.IO.Path.GetExtension(data.relative_path);
            }
            catch (Exception)
            {
                // With no dot in the path endIndex is -1, which yields an empty extension.
                var endIndex = data.relative_path.LastIndexOf('.');
                FileExtention = endIndex >= 0 ? data.relative_path.Substring(endIndex) : string.Empty;
            }

            // The size of the file on disk wins over the recorded size; the same value is added to
            // the shared total on every construction.
            SortSize = File.Exists(data.backup_path) ? data.backup_path.GetSortSize() : data.file_size;
            FileSize = SortSize.GetFileSize();
            DataManageVM.Instance._findFileSizeTmp += SortSize;

            var resultPath = String.Empty;
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                if (ViewModels.RecoverFromiCloud.iCloudListVM.Instance.IsScanLocalFile)
                {
                    resultPath = ViewModels.RecoverFromiCloud.iCloudListVM.Instance.SelectedItem.BackupPath;
                }
                else if (ViewModels.RecoverFromiCloud.iCloudListVM.Instance.DownLoadItem != null)
                {
                    resultPath = ViewModels.RecoverFromiCloud.iCloudListVM.Instance.DownLoadItem.BackupPath;
                }
            }
            else
            {
                resultPath = DiskSpaceHelper.GetUltdataSavePath();
            }
            
            // The thumbnail comes from the backup file (Path), not from relative_path.
            ImgSource = AnalysisUtil.GetVideoImage(Path);
            PreviewImage = ImgSource;
            // When a stored record is found, its VideoImage is left as stored and only its
            // FileName is copied.
            _info = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(data.backup_path);

            if (_info == null)
            {
                _info = new InsFileInfo(MediaType.Video)
                {
                    Url = data.backup_path,
                    Path = data.backup_path,
                    Status = DownloadFileStatus.DownloadSuccess,
                    VideoImage = ImgSource
                };
            }
            else
            {
                FileName = _info.FileName;
            }
        }

        private string _imgSource;
        private bool _isSelected;
        private InsFileInfo _info;

        public StructMediaData Data { get; set; }

        public string ImgSource
        {
            get
            {
                return _imgSource;
            }
            set
            {
                _imgSource = value;
                RaisePropertyChanged("ImgSource");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string FileName { get; set; }
        public string FileExtention { get; set; }
        public long SortSize { get; set; }
        public string FileSize { get; set; }

        /// <summary>
        /// VIDEO
        /// </summary>
        public InsFileInfo Info
        {
            get
            {
                return _info;
            }
            set
            {
                if (_info == value) return;
                _info = value;
                RaisePropertyChanged("Info");
            }
        }

        /// <summary>
        /// Computed from the backup file on every read and never cached, so each binding refresh
        /// reads the file again.
        /// </summary>
        public long Duration
        {
            get { return AnalysisUtil.GetDuration(Path); }
        }

        public string Path { get; set; }


        public string PreviewImage { get; set; }
        
        public FileType Type { get; set; }

        /// <summary>
        /// Exposes SortSize as the IPreview size; assignments are ignored.
        /// </summary>
        long IPreview.FileSize
        {
            get { return this.SortSize; }
            set { }
        }
    }
}
