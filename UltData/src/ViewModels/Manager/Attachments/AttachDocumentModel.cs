/*
 * Two view models wrap scanned document records (StructMediaData) as selectable IPreview items of
 * type Document. Each constructor derives the name, extension and size, and adds the size to
 * DataManageVM's running total. It then either reuses the stored InsFileInfo for the backup path,
 * taking its file name, or builds a new Document record. The two classes differ only in how the
 * fallback extension is computed when GetExtension throws.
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
using UltData.Views.Content;
using UltDataLibs.DataAnalysis;


namespace UltData.ViewModels.Manager.Attachments
{
    /// <summary>
    /// Wraps one scanned document attachment; the logic matches AttachOtherDocModel.
    /// </summary>
    public class AttachDocumentModel : ViewModelBaseOld, IPreview
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public AttachDocumentModel(StructMediaData data)
        {
            Data = data;
            Path = data.backup_path;
            // Text after the last '/'; with no slash, LastIndexOf gives -1, so the whole relative
            // path is kept.
            FileName = data.relative_path.Substring(data.relative_path.LastIndexOf('/') + 1);
            Type = FileType.Document;
            try
            {
                FileExtention = System.IO.Path.GetExtension(data.relative_path);
            }
            catch (Exception)
            {
                //在文件名称中有点获取后缀会获取错误
                var endIndex = data.relative_path.Contains(".") ? data.relative_path.Substring(data.relative_path.LastIndexOf(".")) : string.Empty; //结束位置
                FileExtention = endIndex;
            }

            // The size of the file on disk wins over the recorded size; the derived value feeds
            // both the display text and the sort key.
            SortSize = File.Exists(data.backup_path) ? data.backup_path.GetSortSize() : data.file_size;
            FileSize = SortSize.GetFileSize();
            // Every construction adds to the shared total, so building the same record twice
            // counts it twice.
            DataManageVM.Instance._findFileSizeTmp += SortSize;

            //数据库判断数据是否已存在
            _info = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(data.backup_path);

            if (_info == null)
            {
                _info = new InsFileInfo(MediaType.Document)
                {
                    Url = data.backup_path,
                    Path = data.backup_path,
                    Status = DownloadFileStatus.DownloadSuccess
                };
            }
            else
            {
                // A stored record's name replaces the one derived from the path.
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
        /// DOCUMENT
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

    /// <summary>
    /// Same shape as AttachDocumentModel and also typed Document; its extension fallback yields
    /// an empty extension when there is no dot.
    /// </summary>
    public class AttachOtherDocModel : ViewModelBaseOld, IPreview
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public AttachOtherDocModel(StructMediaData data)
        {
            Data = data;
            Path = data.backup_path;
            // Same name rule as AttachDocumentModel: the text after the last '/', or the whole
            // path when it has no slash.
            FileName = data.relative_path.Substring(data.relative_path.LastIndexOf('/') + 1);
            Type = FileType.Document;
            try
            {
                FileExtention = System.IO.Path.GetExtension(data.relative_path);
            }
            catch (Exception)
            {
                //在文件名称中有点获取后缀会获取错误
                var endIndex = data.relative_path.LastIndexOf('.'); //结束位置
                // endIndex is -1 for paths without a dot, which yields an empty extension.
                FileExtention = endIndex >= 0 ? data.relative_path.Substring(endIndex) : string.Empty;
            }

            // The size of the file on disk wins over the recorded size; the result is also added
            // to DataManageVM's running total.
            SortSize = File.Exists(data.backup_path) ? data.backup_path.GetSortSize() : data.file_size;
            FileSize = SortSize.GetFileSize();
            DataManageVM.Instance._findFileSizeTmp += SortSize;
            //数据库判断数据是否已存在
            _info = SqliteHelperBase<InsFileRecordSqliteHelper>.Instance.FirstOrDefault(data.backup_path);

            if (_info == null)
            {
                _info = new InsFileInfo(MediaType.Document)
                {
                    Url = data.backup_path,
                    Path = data.backup_path,
                    Status = DownloadFileStatus.DownloadSuccess
                };
            }
            else
            {
                // A record found in the database replaces the path-derived name.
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
        /// DOC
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
