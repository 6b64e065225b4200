using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using UltData.Model.iCloud;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.Views.RecoverFromiCloud;

namespace UltData.Helper
{
    public enum RecoveryType
    {
        Preview
    }

    /// <summary>
    /// Takes the scan data the iCloud service sends: each batch is saved to the scan history and
    /// parsed; note attachments are kept by their attachment id for the note view.
    /// </summary>
    public static class ICloudDataHelper
    {
        private static readonly BlockingCollection<byte[]> _queue = new BlockingCollection<byte[]>();
        private static readonly Lazy<Task> _worker = new Lazy<Task>(() => Task.Factory.StartNew(() =>
        {
            foreach (var buffer in _queue.GetConsumingEnumerable())
            {
                try
                {
                    ICloudHistoryHepler.Instance.Add(buffer);
                    ParseBuffer(buffer);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("icloud parse data", ex);
                }
            }
        }, TaskCreationOptions.LongRunning));

        /// <summary>
        /// Note attachments by attachment id (the file's TagName).
        /// </summary>
        public static readonly ConcurrentDictionary<string, DiskFile> NoteFileDic = new ConcurrentDictionary<string, DiskFile>();

        /// <summary>
        /// Queues a batch for a background thread, so the shared-memory reader is not held up.
        /// </summary>
        public static void AddBufferToQueue(byte[] buffer)
        {
            _queue.Add(buffer);
            _ = _worker.Value;
        }

        /// <summary>
        /// Parses one protobuf DiskDataWrapper batch.
        /// </summary>
        public static void ParseBuffer(byte[] buffer)
        {
            var wrapper = buffer.ProtoBufDerialize<DiskDataWrapper>();
            if (wrapper?.File_list == null)
            {
                return;
            }
            foreach (var file in wrapper.File_list)
            {
                if (file.ScanType == FileScanType.ICLOUD_NOTE_ATTACH_SCAN && !string.IsNullOrEmpty(file.TagName))
                {
                    NoteFileDic[file.TagName] = file;
                }
            }
        }

        /// <summary>
        /// The trusted phone numbers, sent by the service as a UTF-8 JSON list.
        /// </summary>
        public static List<PhoneInfo> ParsePhoneInfo(byte[] buffer)
        {
            return Encoding.UTF8.GetString(buffer).JsonDerialize<List<PhoneInfo>>();
        }

        /// <summary>
        /// iCloud times are Unix milliseconds; 0 or less gives null.
        /// </summary>
        public static DateTime? TimestampToDataTime(long timestamp)
        {
            return timestamp <= 0 ? (DateTime?)null : DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
        }

        /// <summary>
        /// Asks for a folder with room for totalSize bytes, then recovers the files there in the
        /// progress dialog.
        /// </summary>
        public static void RecoveryFiles(List<DiskFile> files, long totalSize, bool recoverToDevice, RecoveryType type)
        {
            string path;
            using (var dialog = new FolderBrowserDialog { SelectedPath = ConfigHelper.GetKeyValue("SelectedRecoverPath") })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                path = dialog.SelectedPath;
            }
            if (new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace < totalSize)
            {
                LogHelper.WriteLog("icloud recovery: not enough space on " + path);
                return;
            }
            ConfigHelper.AddKey("SelectedRecoverPath", path);
            var dialogWindow = new iCloudRecoverDialog { Owner = System.Windows.Application.Current.MainWindow };
            dialogWindow.DataContext = new iCloudRecoverDialogVM
            {
                Files = files,
                RecoverToDevice = recoverToDevice,
                RecoveryPath = path,
                Closed = dialogWindow.Close
            };
            dialogWindow.ShowDialog();
        }
    }
}
