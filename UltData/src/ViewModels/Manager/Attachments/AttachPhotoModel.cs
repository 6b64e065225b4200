/*
 * Wraps one scanned photo record (StructMediaData) as a selectable IPreview item. It looks for a
 * .jpg thumbnail named after the backup file, inside a folder under a base path that depends on
 * the recovery mode. Unlike the other attachment models, it does no database lookup: Info is
 * always a new Photo record pointing at the thumbnail. All work after the name sits in one try
 * block, so a throw at any step leaves size, thumbnail and Info at their defaults and only sets
 * the fallback extension.
 */
using System;
using System.IO;
using AppService.VVM;
using DeviceProcessor.Enums.Interlayers;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AttachPhotoModel : ViewModelBase, IPreview
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public AttachPhotoModel(StructMediaData data)
        {
            Data = data;
            // Text after the last '/'; with no slash the whole relative path is kept.
            FileName = data.relative_path.Substring(data.relative_path.LastIndexOf('/') + 1);

            Path = data.backup_path;

            try
            {
                FileExtention = System.IO.Path.GetExtension(data.relative_path);
                var resultPath = String.Empty;
                // In iCloud mode the base is the selected item's backup path when scanning local
                // files, or else the download item's path; with neither it stays empty. Every
                // other mode uses the app save path.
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

                // The size of the file on disk wins over the recorded size, and it is added to
                // DataManageVM's running total.
                SortSize = File.Exists(data.backup_path) ? data.backup_path.GetSortSize() : data.file_size;
                FileSize = SortSize.GetFileSize();
                DataManageVM.Instance._findFileSizeTmp += SortSize;

                // The thumbnail path is <base>/Peldabex/AttPhotoPath/<backup file name without
                // extension>.jpg; a backup_path ending "abc123.dat" looks for "abc123.jpg".
                var atts = System.IO.Path.Combine(resultPath, "Peldabex", "AttPhotoPath");
                var fileName = System.IO.Path.GetFileNameWithoutExtension(data.backup_path);
                var imgPath = System.IO.Path.Combine(atts, fileName + ".jpg");

                //查找路径下是否有该缩略图
                ImgSource = File.Exists(imgPath) ? imgPath : string.Empty;

                // Url and Path hold the thumbnail, so both are empty when no thumbnail file
                // exists.
                _info = new InsFileInfo(MediaType.Photo)
                {
                    Url = ImgSource,
                    Path = ImgSource,
                    Status = DownloadFileStatus.DownloadSuccess
                };
            }
            catch (Exception)
            {
                // Reached on any exception in the block above; the extension runs from the last
                // dot, or is empty when there is none.
                var sPos = data.relative_path.LastIndexOf('.');
                FileExtention = sPos == -1 ? string.Empty : data.relative_path.Substring(sPos);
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

        public string FileSize { get; set; }
        public string FileName { get; set; }
        public long SortSize { get; set; }
        public string FileExtention { get; set; }

        /// <summary>
        /// PHOTO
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
