/*
 * Wraps one scanned audio record (StructMediaData) as a selectable IPreview item. The constructor
 * takes the display name and extension from relative_path. It takes the size from the backup file
 * when that file exists, and adds this size to DataManageVM's running total. It then reuses a
 * stored InsFileInfo for the backup path, whose file name replaces the derived one, or builds a
 * new Music record that points at the backup file.
 */
using System;
using System.IO;
using System.Linq;
using AppService.VVM;
using DeviceProcessor.Enums.Interlayers;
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
    public class AttachAudioModel : AppService.VVM.ViewModelBase, IPreview
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public AttachAudioModel(StructMediaData data)
        {
            Data = data;
            Path = data.backup_path;
            // Keeps the text after the last '/'; for "a/b/song.m4a" this gives "song.m4a", and a
            // path with no slash gives -1 + 1 = 0, so the whole path.
            FileName = data.relative_path.Substring(data.relative_path.LastIndexOf('/') + 1);
            Type = FileType.Audio;
            try
            {
                FileExtention = System.IO.Path.GetExtension(data.relative_path);
            }
            catch (Exception)
            {
                //在文件名称中有点获取后缀会获取错误
                var endIndex = data.relative_path.LastIndexOf('.'); //结束位置
                // A path that holds no dot gets an empty extension, because LastIndexOf then returns -1.
                FileExtention = endIndex >= 0 ? data.relative_path.Substring(endIndex) : string.Empty;
            }

            // The size of the file on disk wins over the size recorded in the scan data.
            SortSize = File.Exists(data.backup_path) ? data.backup_path.GetSortSize() : data.file_size;
            FileSize = SortSize.GetFileSize();
            // Each construction adds to the shared total, so building the same record twice counts
            // its size twice.
            DataManageVM.Instance._findFileSizeTmp += SortSize;

            //数据库判断数据是否已存在
            _info = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(data.backup_path);
            if (_info == null)
            {
                _info = new InsFileInfo(MediaType.Music)
                {
                    Url = data.backup_path,
                    Path = data.backup_path,
                    Status = DownloadFileStatus.DownloadSuccess
                };
            }
            else
            {
                // A name from the stored record overrides the one taken from relative_path.
                FileName = _info.FileName;
            }
        }

        private bool _isSelected;
        private InsFileInfo _info;

        public StructMediaData Data { get; set; }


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
        public string FileSize { get; set; }
        public long SortSize { get; set; }

        /// <summary>
        /// AUDIO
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
        /// Preview code reads the numeric SortSize through this explicit member; values assigned to
        /// it are discarded.
        /// </summary>
        long IPreview.FileSize
        {
            get { return this.SortSize; }
            set { }
        }
    }
}
