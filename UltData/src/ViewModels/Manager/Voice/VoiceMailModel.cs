/*
 * Wraps one voicemail record for a selectable list and a preview pane. The constructor keeps the
 * record in Data at once. It queues the rest of the setup to the UI dispatcher: the sender, the
 * parsed date, the size of the backed-up media file (which is also added to a shared running total
 * in DataManageVM) and a formatted duration. Path, FileName and FileSize are read-only views onto
 * the record or the computed size, and writes to them are ignored. IsSelected is the only property
 * that raises change notifications.
 */
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;
using System;
using System.Windows;
using System.Windows.Threading;
using AppService.VVM;

namespace UltData.ViewModels.Manager.Voice
{
    public class VoiceMailModel : ViewModelBase, IPreview
    {
        public FileType Type { get; set; } = FileType.Unkown;

        public VoiceMailModel(StructVoiceMailData data)
        {
            // Data is assigned synchronously, so Path and FileName return the record's values
            // immediately, before the dispatched setup below runs.
            Data = data;
            // BeginInvoke only queues the work, so right after construction Sender, DateTime,
            // SortSize and Duration still hold their defaults (null, DateTime.MinValue, 0, null)
            // until the UI thread processes the queue.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
             {
                 Sender = data.sender;
                 try
                 {
                     // Parsing uses invariant culture. If it throws, the next two lines are
                     // skipped, so SortSize stays 0 and nothing is added to the shared total.
                     DateTime = DateTime.Parse(data.datetime, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                     SortSize = FileSizeHelper.GetSortSize(data.media_backup);
                     // The total accumulates across every model built, so constructing the same
                     // record twice counts its size twice.
                     DataManageVM.Instance._findFileSizeTmp += SortSize;
                 }
                 catch (System.Exception)
                 {
                 }

                 // This is outside the try; a duration that is not numeric shows as 00:00:00.
                 Duration = TimeHelper.NumberToDuration(data.duration);
             }));
            // This runs before the queued setup, so IsDeleted is false from the start. Nothing in
            // this class sets it true.
            IsDeleted = false;
        }

        /// <summary>
        /// Data structure
        /// </summary>
        public StructVoiceMailData Data { get; set; }

        private bool _isSelected;
        /// <summary>
        /// Select or not
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Caller ID
        /// </summary>
        public string Sender { get; set; }

        /// <summary>
        /// Call time
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Voice length
        /// </summary>
        public string Duration { get; set; }
        /// <summary>
        /// Is it deleted?
        /// </summary>
        public bool IsDeleted { get; set; }

        public long SortSize { get; set; }

        public string Path
        {
            get
            {
                return Data?.media_backup;
            }
            // The setters of Path, FileName and FileSize discard the value. They can be written,
            // but they always read from Data or SortSize.
            set { }
        }
        public string FileName
        {
            get
            {
                return Data?.sender;
            }
            set
            {
            }
        }
        public long FileSize
        {
            get
            {
                return SortSize;
            }
            set
            {

            }
        }
        public string PreviewImage { get; set; }
    }
}
