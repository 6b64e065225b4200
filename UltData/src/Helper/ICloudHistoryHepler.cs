/*
 * Records scanned iCloud data as numbered entries in an LZMA zip archive and replays such an
 * archive later. A writer follows a fixed order on one instance: InitSaveFile opens the archive
 * and sets the per-user key, Add appends each buffer, and Close finishes the archive. Close then
 * stores the archive path, as JSON of the passed ICloudHistoryInfo, in the ICloudHistory table
 * under that key. ReadHistory and Delete look that record up again for the current user. The
 * static Read walks an archive's entries, hands each one to ICloudDataHelper.ParseBuffer and
 * reports progress through events and callbacks.
 */
using SharpCompress.Common;
using SharpCompress.Common.Zip;
using SharpCompress.Readers;
using SharpCompress.Readers.Zip;
using SharpCompress.Writers;
using SharpCompress.Writers.Zip;
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Threading;
using UltData.Base;
using UltData.Model.iCloud;

namespace UltData.Helper
{
    public class ICloudHistoryHepler : SqliteHelperBase<ICloudHistoryHepler>
    {
        /// <summary>
        /// The archive writer and its file stream are created by InitSaveFile without a lock; Add
        /// and Close use and release them under _writeLock.
        /// </summary>
        ZipWriter _zipWriter;
        FileStream _zipStream;
        /// <summary>
        /// _outFile is the archive path that Close records, _key is the per-user record key that
        /// Close reuses, and _fileIndex numbers the entries Add writes.
        /// </summary>
        String _outFile;
        String _key;
        Int32 _fileIndex;

        /// <summary>
        /// The dbFile and isAutoClose arguments are not used: the base store is always opened as
        /// "Common" with auto-close on. A failure while creating the ICloudHistory table is
        /// swallowed and does not propagate.
        /// </summary>
        protected override void Create(String dbFile, bool isAutoClose = true)
        {
            base.Create("Common", true);
            try
            {
                Db.CodeFirst.InitTables(typeof(ICloudHistory));
            }
            catch { }
        }

        private static readonly object _objLock = new object();
        /// <summary>
        /// _readLock serializes the static Read calls; _writeLock serializes Add and Close on the
        /// shared archive state.
        /// </summary>
        private static readonly object _readLock = new object();
        private static readonly object _writeLock = new object();

        /// <summary>
        /// True while a Read call is running inside _readLock. The flag is kept as 0 or 1 in
        /// _lsLoading through Interlocked, so other threads can read it without taking a lock.
        /// </summary>
        public static bool IsLoading
        {
            get { return Interlocked.Read(ref _lsLoading) == 1; }
            private set { Interlocked.Exchange(ref _lsLoading, value ? 1 : 0); }
        }

        public static event Action ReadStarted;
        public static event Action<Double> ReadProgress;
        public static event Action ReadCompleted;
        private static Int64 _lsLoading = 0;

        public void InitSaveFile()
        {
            // Any failure leaves _zipWriter null, which makes later Add calls return without
            // writing.
            try
            {
                // The key depends only on the user name, so every session of the same user maps to
                // the same history record, and each Close replaces that user's previous record.
                _key = CmdHelper.GenerateMD5ForString(NamedPipeiCloudScan.Instance.UserName);
                var path = DiskSpaceHelper.GetiCloudSave();
                // The file is named "<key>_yyyyMMddHHmmss.rsf" in the iCloud save folder. The
                // timestamp has one-second resolution, and FileMode.Create overwrites an existing
                // file of the same name.
                var remoteDirectory = _key + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                _outFile = Path.Combine(path, remoteDirectory + ".rsf");
                // FileShare.ReadWrite lets other handles open the archive while it is still being
                // written.
                _zipStream = new FileStream(_outFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                var zipWriterOptions = new ZipWriterOptions(CompressionType.LZMA);
                zipWriterOptions.ArchiveEncoding.Default = Encoding.UTF8;
                _zipWriter = new ZipWriter(_zipStream, zipWriterOptions);
            }
            catch { }
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public static void Read(String filePath, Action<Boolean> progressAction, Action afterAction)
        {
            // Only one archive is read at a time. A second caller blocks here until the first
            // finishes, including its finally callbacks.
            lock (_readLock)
            {
                IsLoading = true;
                try
                {
                    // A blank, missing or empty file returns early, but the finally block still
                    // runs. So afterAction, progressAction(true) and ReadCompleted fire even
                    // though ReadStarted did not.
                    if (String.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath) ||
                        new FileInfo(filePath).Length <= 0)
                    {
                        return;
                    }

                    ReadStarted?.Invoke();

                    // Starting two seconds in the past makes the first parsed entry trigger
                    // progressAction(false) at once. After that it fires at most once every two
                    // seconds.
                    var date = DateTime.UtcNow.AddSeconds(-2);

                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var readerOptions = new ReaderOptions();
                        readerOptions.ArchiveEncoding.Default = Encoding.UTF8;
                        Double position = 0;
                        var length = stream.Length;
                        using (var reader = ZipReader.Open(stream, readerOptions))
                        {
                            while (reader.MoveToNextEntry())
                            {
                                // Directory entries and entries with no compressed data are
                                // skipped and do not advance the progress position.
                                if (!reader.Entry.IsDirectory && reader.Entry.CompressedSize > 0)
                                {
                                    position += reader.Entry.CompressedSize;
                                    using (var memory = new MemoryStream())
                                    {
                                        reader.WriteEntryTo(memory);
                                        ICloudDataHelper.ParseBuffer(memory.ToArray());

                                        // Progress is compressed bytes consumed over the total
                                        // file size. Entries of 30 and 70 bytes in a 200-byte file
                                        // report 15 and then 50. Zip headers are not counted, so
                                        // the figure stays below 100.
                                        ReadProgress?.Invoke(position / stream.Length * 100);

                                        if ((DateTime.UtcNow - date).TotalSeconds >= 2)
                                        {
                                            date = DateTime.UtcNow;
                                            progressAction?.Invoke(false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on success, on error and on early return, in this order: the loading
                    // flag clears first, then afterAction, the final progressAction(true), then
                    // ReadCompleted.
                    IsLoading = false;
                    afterAction?.Invoke();
                    progressAction?.Invoke(true);
                    ReadCompleted?.Invoke();
                }
            }
        }

        public void Add(Byte[] buffer)
        {
            lock (_writeLock)
            {
                try
                {
                    // The writer is null when InitSaveFile failed or after Close, so buffers
                    // arriving then are dropped.
                    if (_zipWriter == null)
                    {
                        return;
                    }
                    using (var ms = new MemoryStream(buffer))
                    {
                        // The counter is pre-incremented, so entries are named 1.bin, 2.bin and so
                        // on.
                        _zipWriter.Write(String.Format("{0}.bin", ++_fileIndex), ms, DateTime.Now);
                    }
                    // Flushing after each entry pushes its bytes from the FileStream buffer to the
                    // file.
                    _zipStream.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public void Close(ICloudHistoryInfo info)
        {
            lock (_writeLock)
            {
                try
                {
                    // Disposing the writer finishes the archive before the stream is disposed.
                    // Each step has its own try, so a failure in one still lets the other run.
                    if (_zipWriter != null)
                    {
                        _zipWriter.Dispose();
                        _zipWriter = null;
                    }
                }
                catch (Exception) { }

                try
                {
                    if (_zipStream != null)
                    {
                        _zipStream.Dispose();
                        _zipStream = null;
                    }
                }
                catch (Exception) { }
            }

            // This part runs outside _writeLock. The record is written only when the archive file
            // exists, and info.SaveFilePath is set before serialization so ReadHistory can find
            // the file again.
            try
            {
                if (!String.IsNullOrWhiteSpace(_outFile) && File.Exists(_outFile))
                {
                    info.SaveFilePath = _outFile;
                    UpdateHistory(_key, info.JsonSerialize());
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Upserts by key: inserts a new row when none matches, otherwise replaces Value. The write
        /// is issued through ExecuteCommandAsync.
        /// </summary>
        void UpdateHistory(String key, String value)
        {
            var temp = Db.Queryable<ICloudHistory>().First(x => x.Key == key);
            if (temp == null)
            {
                temp = new ICloudHistory();
                temp.Key = key;
                temp.Value = value;
                Db.Insertable(temp).ExecuteCommandAsync();
            }
            else
            {
                temp.Value = value;
                Db.Updateable(temp).ExecuteCommandAsync();
            }
        }

        /// <summary>
        /// Returns null when the current user has no record, the stored JSON yields null, or the
        /// recorded archive path is null or no longer exists on disk.
        /// </summary>
        public ICloudHistoryInfo ReadHistory()
        {
            var tempKey = CmdHelper.GenerateMD5ForString(NamedPipeiCloudScan.Instance.UserName);
            var temp = Db.Queryable<ICloudHistory>().First(x => x.Key == tempKey)?.Value?.JsonDerialize<ICloudHistoryInfo>();
            if (temp == null || temp.SaveFilePath == null || !File.Exists(temp.SaveFilePath))
            {
                return null;
            }

            return temp;
        }

        /// <summary>
        /// Removes the archive file recorded for the current user but leaves the database row in
        /// place. Later ReadHistory calls then return null because the file check fails.
        /// </summary>
        public bool Delete()
        {
            try
            {
                var info = ReadHistory();
                if (info == null)
                {
                    return false;
                }
                CmdHelper.DelFile(info.SaveFilePath);
            }
            catch (Exception)
            { }
            return false;
        }


    }
}
