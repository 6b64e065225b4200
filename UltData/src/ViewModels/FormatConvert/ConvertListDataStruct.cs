/*
 * Holds one row of the conversion list: the conversion type and step, the file's display name,
 * size text, thumbnail, progress text and value, error text, source and target paths, a process id
 * and a selection flag. Each of these setters stores the value and raises a change notification
 * under the property's own name, even when the value is unchanged. The class also implements
 * IPreview through plain auto-properties, which keep separate storage for name, size and path and
 * raise no notifications.
 */
using AppService.VVM;
using System;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;

namespace UltData.ViewModels.FormatConvert
{
    public class ConvertListDataStruct : ViewModelBase, IPreview
    {
        /// <summary>
        /// convert type
        /// </summary>
        private ConvertFunctionType _convertType;
        /// <summary>
        /// The notification string must match the property name exactly, including its lowercase
        /// first letter, or bindings to it will not refresh; the same holds for every property
        /// below.
        /// </summary>
        public ConvertFunctionType convertType
        {
            get
            {
                return _convertType;
            }
            set
            {
                _convertType = value;
                RaisePropertyChanged("convertType");
            }
        }

        /// <summary>
        /// convert procedure step type
        /// </summary>
        private ConvertProcedureType _procedureType;
        public ConvertProcedureType procedureType
        {
            get
            {
                return _procedureType;
            }
            set
            {
                _procedureType = value;
                RaisePropertyChanged("procedureType");
            }
        }

        /// <summary>
        ///  file thumb image path
        /// </summary>
        private string _thumbImage = string.Empty;
        /// <summary>
        /// Starts as an empty string, not null, like the other text properties here.
        /// </summary>
        public string thumbImage
		{
            get
			{
                return _thumbImage;
			}
            set
			{
                _thumbImage = value;
                RaisePropertyChanged("thumbImage");
			}
		}

        /// <summary>
        /// file name
        /// </summary>
        private string _fileName = string.Empty;
        public string fileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
                RaisePropertyChanged("fileName");
            }
        }

        /// <summary>
        /// file size
        /// </summary>
        private string _fileSize = string.Empty;
        /// <summary>
        /// The size is kept here as display text; the numeric long for previews lives separately in
        /// FileSize, and setting one does not update the other.
        /// </summary>
        public string fileSize
        {
            get
            {
                return _fileSize;
            }
            set
            {
                _fileSize = value;
                RaisePropertyChanged("fileSize");
            }
        }

        /// <summary>
        /// convert progress description text
        /// </summary>
        private string _showProgressText = string.Empty;
        public string showProgressText
        {
            get
            {
                return _showProgressText;
            }
            set
            {
                _showProgressText = value;
                RaisePropertyChanged("showProgressText");
            }
        }

        /// <summary>
        /// convert progress value
        /// </summary>
        private double _showProgressValue = 0;
        /// <summary>
        /// A double starting at 0; the setter applies no range limit, so callers decide the scale.
        /// </summary>
        public double showProgressValue
        {
            get
            {
                return _showProgressValue;
            }
            set
            {
                _showProgressValue = value;
                RaisePropertyChanged("showProgressValue");
            }
        }

        /// <summary>
        /// convert error msg description
        /// </summary>
        private string _errorMsg = string.Empty;
        /// <summary>
        /// Bindings see a change event on every assignment, including when the same text is
        /// assigned again.
        /// </summary>
        public string errorMsg
        {
            get
            {
                return _errorMsg;
            }
            set
            {
                _errorMsg = value;
                RaisePropertyChanged("errorMsg");
            }
        }

        /// <summary>
        /// convert source file path
        /// </summary>
        private string _sourcePath = string.Empty;
        public string sourcePath
        {
            get
            {
                return _sourcePath;
            }
            set
            {
                _sourcePath = value;
                RaisePropertyChanged("sourcePath");
            }
        }

        /// <summary>
        /// convert targetPath
        /// </summary>
        private string _targetPath = string.Empty;
        public string targetPath
        {
            get
            {
                return _targetPath;
            }
            set
            {
                _targetPath = value;
                RaisePropertyChanged("targetPath");
            }
        }

        /// <summary>
        /// convert process id
        /// </summary>
        private int _processId = 0;
        /// <summary>
        /// Defaults to 0; the setter only stores the number and notifies.
        /// </summary>
        public int processId
        {
            get
            {
                return _processId;
            }
            set
            {
                _processId = value;
                RaisePropertyChanged("processId");
            }
        }

        /// <summary>
        /// is selected
        /// </summary>
        private bool _isSelected = false;
        /// <summary>
        /// Unlike the other properties here, this one is named in PascalCase; the notification
        /// string still has to match it.
        /// </summary>
        public bool IsSelected {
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

        #region preview interface

        /// <summary>
        /// These IPreview members are auto-properties: assigning them raises no change event, so
        /// bound views will not refresh from them, and they are independent of fileName, fileSize
        /// and sourcePath.
        /// </summary>
        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string Path { get; set; }

        public string PreviewImage { get; set; }

        public FileType Type { get; set; }

		#endregion

	}
}
