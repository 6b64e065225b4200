/*
 * Wraps one analysed voice memo record for display and preview. The constructor sets IsDeleted and
 * SortStr at once but queues the derivation of Name, Duration, DateTime, Size and SortSize onto
 * the UI dispatcher, so those values appear only after that callback runs. Path, FileName and
 * FileSize read straight from the record or SortSize and ignore assignment.
 */
using AppService.VVM;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Voice
{
    public class VoiceMemoModel : ViewModelBase, CYSAREX.Preview.Interfaces.IPreview
    {
        public CYSAREX.Preview.Enums.FileType Type { get; set; } = CYSAREX.Preview.Enums.FileType.VoiceMiemo;
        public VoiceMemoModel(StructVoiceMemoData data)
        {
            Data = data;
            string extension;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                extension = System.IO.Path.GetExtension(data.media_path); //文件后缀。
                Name = data.label + extension;
                // If either conversion throws, the remaining assignments here are skipped, so
                // Duration or DateTime keeps its default and only the raw datetime is logged.
                try
                {
                    //音频时长处理
                    int duration = Convert.ToInt32(Convert.ToDouble(data.duration));

                    // Convert.ToInt32 rounds the parsed double to the nearest whole number, halves
                    // to even, so 61.6 becomes 62 and 12.5 becomes 12.
                    Duration = TimeHelper.NumberToDuration(duration);

                    DateTime = DateTime.Parse(TimeHelper.TimeStampToDatetimeStr(data.datetime));
                }
                catch (Exception)
                {
                    Logger.Info(data.datetime ?? "");
                }

                //-----------音频文件大小处理
                if (data.filesize > 0)
                {
                    // The analysed size wins; the backup file on disk is read only when that size
                    // is zero or less.
                    Size = FileSizeHelper.GetFileSize((long)data.filesize);
                }
                else if (data.media_backup.Length > 0 && File.Exists(data.media_backup))
                {
                    Size = FileSizeHelper.GetFileSize(data.media_backup);
                    SortSize = FileSizeHelper.GetSortSize(data.media_backup);
                }
                else
                {
                    DeviceProcessor.Utils.LogUtil.Info("文件大小小于等于0，且文件路径不存在：" + data.media_backup);
                }
                DataManageVM.Instance._findFileSizeTmp += this.SortSize;
            }));
            // Only the exact, case-sensitive tag "deleted" counts; SortStr gives deleted memos "a"
            // and the rest "b", so an ordinal sort lists deleted memos first.
            IsDeleted = data.tag == "deleted" ? true : false;
            SortStr = data.tag == "deleted" ? "a" : "b";
        }

        /// <summary>
        /// Store the voice memo data from analyse
        /// </summary>
        public StructVoiceMemoData Data { get; set; }

        public bool IsDeleted { get; set; }

        private bool _isSelected;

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
        public string SortStr { get; set; }
        public string Name { get; set; }
        public string Duration { get; set; }
        public DateTime DateTime { get; set; }
        public string Size { get; set; }
        public long SortSize { get; set; }


        public string Path { get => Data?.media_backup; set { } }

        public string FileName { get => Data?.media_path; set { } }

        public long FileSize { get => SortSize; set { } }

        public string PreviewImage { get; set; }
    }
}
