/*
 * Drives an iCloud scanning service that runs as a separate process, reached through named pipes,
 * a shared memory block and two events whose names carry this process's id. Init first disposes
 * prior state and requires CheckProcess to succeed. It then connects the command pipes, maps a 90
 * MiB view, opens the events and starts two tasks: one waits for the service process to exit, the
 * other reads scan records. Commands are JSON PipeMsg requests, each answered by one read under
 * _synLock; recovery uses its own pipe pair under _recoveryLock. Start blocks its caller on
 * _waitEvent until the scan ends. Results reach listeners through ScanProgressChanged,
 * ScanCompleted and Messenger messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppService.Component;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using UltData.Enum;
using UltData.Model.iCloud;
using UltData.Themes.Controls;

namespace UltData.Helper
{
    public class NamedPipeiCloudScan : NamedPipeBase
    {
        #region field
        public static bool IsScanHistory { get; set; } = false;

        /// <summary>
        /// Desired access mask passed to OpenEvent for both shared-memory events.
        /// </summary>
        private const uint EventAllAccess = 0x1F0003;
        /// <summary>
        /// Length of the mapped view: 90 × 1024 × 1024 = 94,371,840 bytes; a record, its 8-byte
        /// header included, is read only from within this view.
        /// </summary>
        private const long ScanViewSize = 90L * 1024 * 1024;

        /// <summary>
        /// Guards _cancelToken between Dispose, which cancels it, and the reader task's finally
        /// block, which disposes and clears it.
        /// </summary>
        private readonly object _tokenLock = new object();
        // 数据更新时
        public event Action<double> ScanProgressChanged;
        /// <summary>
        /// Called with a ScanResult or service code when a scan ends by result, user stop or login
        /// loss; it is a public delegate field, so holders can also assign it directly.
        /// </summary>
        public Action<int> ScanCompleted;

        /// <summary>
        /// Second pipe pair used only by StartRecovery; created on demand by InitRecoveryPipe and
        /// released in Dispose.
        /// </summary>
        protected NamedPipeClientStream _writeRecoveryPipe;
        protected NamedPipeClientStream _readRecoveryPipe;
        /// <summary>
        /// Flags stored as longs so Interlocked can read and write them atomically across the UI,
        /// reader and watcher threads; 1 means true, 0 false.
        /// </summary>
        private long _isLogined;
        private long _isScaning;
        private long _isStoped;
        private static readonly object _objLock = new object();
        private MemoryMappedFile _scanMappedFile;
        private MemoryMappedViewStream _scanMappedStream;
        /// <summary>
        /// Stops the reader loop; a new one is created on each successful Init, and the reader task
        /// disposes it when it exits.
        /// </summary>
        private CancellationTokenSource _cancelToken;
        private static NamedPipeiCloudScan _instance;
        /// <summary>
        /// Static gate that Start blocks on; it is set by a ScanResult record, Stop, login expiry
        /// and Dispose, and is replaced on each Start.
        /// </summary>
        private static AutoResetEvent _waitEvent = null;
        #endregion

        #region property
        public override string ProcessName => "iCloudUltdataService";

        /// <summary>
        /// Names embed this process's id so each client pairs with its own service instance; the
        /// same id is the only argument passed to the service.
        /// </summary>
        public override string WritePipeName => string.Format("icloud_ultdata_service_receive_{0}", Win32Helper.CurrentProcessPid);

        public override string ReadPipeName => string.Format("icloud_ultdata_service_return_{0}", Win32Helper.CurrentProcessPid);

        public string WriteRecoveryPipeName => string.Format("icloud_ultdata_service_recovery_receive_{0}", Win32Helper.CurrentProcessPid);

        public string ReadRecoveryPipeName => string.Format("icloud_ultdata_service_recovery_return_{0}", Win32Helper.CurrentProcessPid);

        public override string Arguments => string.Format("{0}", Win32Helper.CurrentProcessPid);

        /// <summary>
        /// Size of the buffer for each reply; a reply is taken from one Read call of at most this
        /// many bytes (1 MiB).
        /// </summary>
        public override uint ReveiveBufferSize => 1024 * 1024;

        /// <summary>
        /// Raw payload of the last PhoneInfo record, stored unparsed and cleared by Dispose.
        /// </summary>
        public byte[] PhoneBuffer { get; private set; }

        public string UserName { get; private set; }

        // 是否登录
        public bool IsLogined
        {
            get
            {
                return Interlocked.Read(ref _isLogined) == 1;
            }
            set
            {
                Interlocked.Exchange(ref _isLogined, value ? (long)1 : 0);
            }
        }

        // 是否扫描
        public bool IsScaning
        {
            get
            {
                return Interlocked.Read(ref _isScaning) == 1;
            }
            set
            {
                Interlocked.Exchange(ref _isScaning, value ? (long)1 : 0);
            }
        }

        // 扫描是否停止
        public bool IsStoped
        {
            get
            {
                return Interlocked.Read(ref _isStoped) == 1;
            }
            set
            {
                Interlocked.Exchange(ref _isStoped, value ? (long)1 : 0);
            }
        }

        //单列属性
        public static NamedPipeiCloudScan Instance
        {
            // Double-checked lock: the outer test skips locking once the instance exists, and the
            // inner test stops two racing threads from each constructing one.
            get
            {
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NamedPipeiCloudScan();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Scan selection, keyed by type and sent whole with the Start command; GetCategoryTypes
        /// derives UI categories from its keys.
        /// </summary>
        public readonly Dictionary<ICloudTypeNumber, int> ScanTypes = new Dictionary<ICloudTypeNumber, int>();

        //数据共享句柄
        private volatile IntPtr _scanReadEvent = IntPtr.Zero;
        /// <summary>
        /// The reader waits on _scanReadEvent for a record, then resets it and sets _scanWriteEvent
        /// once the record is consumed, so the other side may write the next one.
        /// </summary>
        private volatile IntPtr _scanWriteEvent = IntPtr.Zero;

        //恢复词条操作命名管道互斥
        private readonly object _recoveryLock = new object();

        #endregion

        #region ctor
        /// <summary>
        /// Private so Instance is the only way to obtain the object.
        /// </summary>
        private NamedPipeiCloudScan()
        {
        }
        #endregion


        #region func
        /// <summary>
        /// Maps selected types to categories in a fixed order, some types yielding two: for keys
        /// {CALENDAR, PHOTO} the result is [PHOTO, PHOTO_VIDEO, CALENDAR], whatever the dictionary
        /// order.
        /// </summary>
        public List<ICloudCategoryType> GetCategoryTypes()
        {
            List<ICloudCategoryType> cats = new List<ICloudCategoryType>();
            if (ScanTypes.ContainsKey(ICloudTypeNumber.DISK))
            {
                cats.Add(ICloudCategoryType.DISK);
            }

            if (ScanTypes.ContainsKey(ICloudTypeNumber.PHOTO))
            {
                cats.Add(ICloudCategoryType.PHOTO);
                cats.Add(ICloudCategoryType.PHOTO_VIDEO);
            }

            if (ScanTypes.ContainsKey(ICloudTypeNumber.REMINDER))
            {
                cats.Add(ICloudCategoryType.REMIND);
            }

            if (ScanTypes.ContainsKey(ICloudTypeNumber.CONTACT))
            {
                cats.Add(ICloudCategoryType.CONTACT);
                cats.Add(ICloudCategoryType.WECHAT);
            }

            if (ScanTypes.ContainsKey(ICloudTypeNumber.CALENDAR))
            {
                cats.Add(ICloudCategoryType.CALENDAR);
            }

            if (ScanTypes.ContainsKey(ICloudTypeNumber.BACKUP))
            {
                cats.Add(ICloudCategoryType.REMIND_NOTES);
                cats.Add(ICloudCategoryType.NOTES);
            }

            return cats;
        }

        /// <summary>
        /// Detaches every handler from both delegates. GetInvocationList returns an array, so
        /// removing handlers while iterating over it is allowed.
        /// </summary>
        public void RemoveAllEvent()
        {
            try
            {
                if (ScanProgressChanged != null)
                {
                    var events = ScanProgressChanged.GetInvocationList();
                    foreach (var item in events)
                    {
                        if (item is Action<double>)
                        {
                            ScanProgressChanged -= item as Action<double>;
                        }
                    }
                }

                if (ScanCompleted != null)
                {
                    var events = ScanCompleted.GetInvocationList();
                    foreach (var item in events)
                    {
                        if (item is Action<int>)
                        {
                            ScanCompleted -= item as Action<int>;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //单列初始化
        public bool Init()
        {
            try
            {
                // Tearing down first releases any earlier connection, cancels the previous reader
                // and clears the login flag, so Init can be called again to reconnect.
                Dispose();

                if (!CheckProcess())
                {
                    return false;
                }

                _writePipe = new NamedPipeClientStream(".", WritePipeName, PipeDirection.InOut);
                _readPipe = new NamedPipeClientStream(".", ReadPipeName, PipeDirection.InOut);
                // Both pipes must connect within TimeOut; on failure the streams stay assigned
                // until the next Dispose.
                if (!ConnectPipe(_writePipe, TimeOut))
                {
                    return false;
                }

                if (!ConnectPipe(_readPipe, TimeOut))
                {
                    return false;
                }

                string mmFileName = string.Format("icloud_ultdata_service_shared_mem_{0}", Win32Helper.CurrentProcessPid);
                // Opens rather than creates the mapping, so it must already exist under the
                // pid-based name; if it is missing, the call throws and Init returns false through
                // the catch.
                _scanMappedFile = MemoryMappedFile.OpenExisting(mmFileName, MemoryMappedFileRights.ReadWrite);
                _scanMappedStream = _scanMappedFile.CreateViewStream(0, ScanViewSize, MemoryMappedFileAccess.ReadWrite);

                // Passing 0 makes the handles non-inheritable; a zero return means the event could
                // not be opened, and Init then fails.
                _scanReadEvent = Win32Helper.OpenEvent(EventAllAccess, 0, string.Format("icloud_ultdata_service_shared_mem_{0}_event_r", Win32Helper.CurrentProcessPid));
                _scanWriteEvent = Win32Helper.OpenEvent(EventAllAccess, 0, string.Format("icloud_ultdata_service_shared_mem_{0}_event_w", Win32Helper.CurrentProcessPid));
                if (_scanReadEvent == IntPtr.Zero || _scanWriteEvent == IntPtr.Zero)
                {
                    return false;
                }

                // 监控登录失效
                Task.Factory.StartNew(OnLoginExpired, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                // Must be assigned before the reader starts, since OnReadScanData reads
                // _cancelToken directly in its loop condition.
                _cancelToken = new CancellationTokenSource();
                // 读取扫描数据
                Task.Factory.StartNew(OnReadScanData, _cancelToken.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("icloud init", ex);
            }

            return false;
        }

        /// <summary>
        /// Blocks until the service process exits. If the user was still logged in, that exit is
        /// treated as an expired session: a running scan is reported as ICloud_NotLogined and Start
        /// is released. A warning dialog and an iCloudExpired message are then posted to the UI
        /// thread. Dispose clears IsLogined first, so an exit after Dispose shows nothing.
        /// </summary>
        private void OnLoginExpired()
        {
            try
            {
                _process.WaitForExit();

                if (IsLogined)
                {
                    // Cleared before anything else, so commands issued meanwhile return early.
                    IsLogined = false;
                    // iCloude 未登录
                    if (IsScaning)
                    {
                        try
                        {
                            ScanCompleted?.Invoke((int)ScanResult.ICloud_NotLogined);
                            _waitEvent?.Set();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Marshalled to the UI thread because this runs on a background task.
                    DispatcherHelper.AsyncRunOnUI(() =>
                    {
                        OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloudLogin_ShowMessage_Timeout"), "", Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);

                        // iCloud过期
                        Messenger.Default.Send<bool>(false, MsgType.iCloudExpired);
                    });
                }
            }
            catch (Exception)
            {

            }
        }

        //登录
        public int Login(string userName, string pwd)
        {
            // Cmd 0 carries the name and password as a JSON tuple nested inside the JSON message.
            // The reply's Code is returned, or Failure when no reply was parsed because the pipes
            // were down or an exception occurred.
            UserName = userName;
            PipeMsg<string> resMsg;
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 0,
                Data = Tuple.Create<string, string>(userName, pwd).JsonSerialize()
            }.JsonSerialize(), out resMsg);
            if (resMsg == null)
            {
                return (int)ICloudLoginResult.Failure;
            }

            return resMsg.Code;
        }

        //验证登录
        public int LoginCode(string code, bool isMsg, int phoneId)
        {
            PipeMsg<string> resMsg;
            // Cmd 1 sends the code, whether it came by text message, and the chosen phone id.
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 1,
                Data = Tuple.Create<string, bool, int>(code, isMsg, phoneId).JsonSerialize()
            }.JsonSerialize(), out resMsg);
            if (resMsg == null)
            {
                return (int)ICloudLoginResult.Failure;
            }

            return resMsg.Code;
        }

        //发送手机验证码
        public int SendPhoneMsg(int phoneId)
        {
            PipeMsg<string> resMsg;
            // Cmd 2 asks for a code to be sent to the given phone id.
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 2,
                Data = Tuple.Create<int>(phoneId).JsonSerialize()
            }.JsonSerialize(), out resMsg);
            if (resMsg == null)
            {
                return (int)ICloudLoginResult.Failure;
            }

            return resMsg.Code;
        }

        //再次发送
        public int SendVerify(bool isMsg, int phoneId)
        {
            PipeMsg<string> resMsg;
            // Cmd 3 repeats the verification request with the same delivery choice and phone id.
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 3,
                Data = Tuple.Create<bool, int>(isMsg, phoneId).JsonSerialize()
            }.JsonSerialize(), out resMsg);
            if (resMsg == null)
            {
                return (int)ICloudLoginResult.Failure;
            }

            return resMsg.Code;
        }

        //刷新数据
        public void RefreshType(List<ICloudTypeNumber> types)
        {
            // Ignored when not logged in; the reply is not inspected.
            if (!IsLogined)
            {
                return;
            }

            PipeMsg<string> resMsg;
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 4,
                Data = Tuple.Create<List<ICloudTypeNumber>>(types).JsonSerialize()
            }.JsonSerialize(), out resMsg);
        }

        //开始扫描
        public void Start(string downloadDir)
        {
            if (!IsLogined)
            {
                return;
            }
            // Reset so a Stop from an earlier scan does not end the new drive walk at once.
            IsStoped = false;
            // A Start still blocked on the old gate is released before the gate is disposed and
            // replaced.
            if (_waitEvent != null)
            {
                _waitEvent.Set();
                _waitEvent.Dispose();
            }
            _waitEvent = new AutoResetEvent(false);

            PipeMsg<string> resMsg;
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 5,
                Data = Tuple.Create<Dictionary<ICloudTypeNumber, int>, string>(ScanTypes, downloadDir).JsonSerialize()
            }.JsonSerialize(), out resMsg);
            // With no reply the drive walk is skipped and the gate is not waited on.
            if (resMsg == null)
            {
                return;
            }

            // 检测iCloud盘
            Task.Factory.StartNew(OnQuryLocaliCloudDrive, TaskCreationOptions.LongRunning);
            // Blocks the calling thread until a ScanResult record, Stop, login expiry or Dispose
            // sets the gate.
            _waitEvent.WaitOne();
        }

        /// <summary>
        /// Walks the iCloudDrive folder in the user profile breadth-first. Each directory's files
        /// are packed into one DiskDataWrapper and queued as protobuf bytes, then its subfolders
        /// are queued. A root holding two files and one subfolder thus yields one buffer of two
        /// entries before the subfolder is visited.
        /// </summary>
        private void OnQuryLocaliCloudDrive()
        {
            try
            {
                //获取iCloudDrive路径
                var iCloudDrivePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "iCloudDrive");
                if (!Directory.Exists(iCloudDrivePath))
                {
                    return;
                }

                Queue<string> queue = new Queue<string>();
                queue.Enqueue(iCloudDrivePath);

                DiskDataWrapper wrapper = new DiskDataWrapper();
                // The ICLOUD_DISK type number, as text, marks these entries as local drive files.
                wrapper.Uuid = ((int)ICloudTypeNumber.ICLOUD_DISK).ToString();
                wrapper.File_list = new List<DiskFile>();
                while (queue.Count > 0)
                {
                    var dir = queue.Dequeue();

                    // The wrapper is reused, so it is cleared per directory after the previous
                    // list was serialized; a directory without files adds no buffer.
                    wrapper.File_list.Clear();
                    var files = Directory.GetFiles(dir);
                    if (files != null)
                    {
                        foreach (var file in files)
                        {
                            // Checked per file so Stop ends the walk quickly; the partial list of
                            // the current directory is not queued.
                            if (IsStoped)
                            {
                                return;
                            }

                            // A file that cannot be inspected is skipped. A directory that cannot
                            // be listed throws out of the whole walk into the outer catch.
                            try
                            {
                                var fileInfo = new FileInfo(file);
                                wrapper.File_list.Add(new DiskFile()
                                {
                                    ScanType = FileScanType.ICLOUD_DISK_SCAN,
                                    TempFullPath = fileInfo.Name,
                                    Size = (ulong)fileInfo.Length,
                                    IsExist = true,
                                    SourcePath = file,
                                    TagName = "1"
                                });
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    if (wrapper.File_list.Count > 0)
                    {
                        ICloudDataHelper.AddBufferToQueue(wrapper.ProtoBufSerialize());
                    }

                    var dirs = Directory.GetDirectories(dir);
                    foreach (var item in dirs)
                    {
                        queue.Enqueue(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
            }
        }

        //停止扫描
        public void Stop()
        {
            // When logged in, marks the stop for the drive walk and sends Cmd 6. It then reports
            // UserInterruputed and releases Start itself, without waiting for a ScanResult from
            // the service.
            if (!IsLogined)
            {
                return;
            }

            IsStoped = true;
            PipeMsg<string> resMsg;
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 6
            }.JsonSerialize(), out resMsg);

            ScanCompleted?.Invoke((int)ScanResult.UserInterruputed);
            _waitEvent?.Set();
        }

        public void StopRecovery()
        {
            if (!IsLogined)
            {
                return;
            }

            // Goes through SendScanMsg under _synLock, so it is not blocked while StartRecovery
            // holds _recoveryLock waiting for its reply.
            PipeMsg<string> resMsg;
            SendScanMsg(new PipeMsg<string>()
            {
                Cmd = 8
            }.JsonSerialize(), out resMsg);
        }

        // 恢复词条
        public int StartRecovery(string docFileId, string recoveryPath)
        {
            if (!IsLogined)
            {
                return (int)IOStatus.ERROR_SERVER_UNAVAILABLE;
            }
            // The lock keeps one request paired with its reply on the recovery pipes; any failure,
            // including an exception, yields ERROR_SERVER_UNAVAILABLE.
            lock (_recoveryLock)
            {
                try
                {
                    if (!InitRecoveryPipe())
                    {
                        return (int)IOStatus.ERROR_SERVER_UNAVAILABLE;
                    }

                    string retVal = new PipeMsg<string>()
                    {
                        Cmd = 7,
                        Data = Tuple.Create<string, string>(docFileId, recoveryPath).JsonSerialize()
                    }.JsonSerialize();
                    byte[] wBuffer = Encoding.UTF8.GetBytes(retVal);

                    //发送
                    _writeRecoveryPipe.Write(wBuffer, 0, wBuffer.Length);
                    _writeRecoveryPipe.Flush();
                    _writeRecoveryPipe.WaitForPipeDrain();

                    //接收
                    wBuffer = new byte[ReveiveBufferSize];
                    // One Read of up to ReveiveBufferSize bytes is taken as the whole reply.
                    int recBytes = _readRecoveryPipe.Read(wBuffer, 0, wBuffer.Length);
                    string data = Encoding.UTF8.GetString(wBuffer, 0, recBytes);
                    var msg = data.JsonDerialize<PipeMsg<string>>();
                    return msg == null ? (int)IOStatus.ERROR_SERVER_UNAVAILABLE : msg.Code;
                }
                catch (Exception)
                {

                }
            }

            return (int)IOStatus.ERROR_SERVER_UNAVAILABLE;
        }

        private bool InitRecoveryPipe()
        {
            // Reuses the recovery pipes while both report connected; otherwise it creates new
            // streams and connects write then read, and && skips the read connect if the write
            // connect fails.
            if (_writeRecoveryPipe != null
                && _writeRecoveryPipe.IsConnected
                && _readRecoveryPipe != null
                && _readRecoveryPipe.IsConnected)
            {
                return true;
            }

            _writeRecoveryPipe = new NamedPipeClientStream(".", WriteRecoveryPipeName, PipeDirection.InOut);
            _readRecoveryPipe = new NamedPipeClientStream(".", ReadRecoveryPipeName, PipeDirection.InOut);
            return ConnectPipe(_writeRecoveryPipe, TimeOut) && ConnectPipe(_readRecoveryPipe, TimeOut);
        }
        #endregion

        #region pipe
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        private void OnReadScanData()
        {
            try
            {
                while (!_cancelToken.IsCancellationRequested)
                {
                    try
                    {
                        // Waits without timeout (uint.MaxValue). A result other than 0
                        // (signalled), or state already cleared by Dispose, ends the task. Dispose
                        // cancels the token and sets this event, so the wait returns and the loop
                        // ends at its next check.
                        uint ret = Win32Helper.WaitForSingleObject(_scanReadEvent, uint.MaxValue);
                        if (ret != 0 ||
                            _scanMappedFile == null ||
                            _scanMappedStream == null ||
                            _scanReadEvent == IntPtr.Zero)
                        {
                            return;
                        }

                        // Layout from offset 0: a 4-byte type code, a 4-byte payload length, then
                        // the payload, read in machine byte order. For example, header ints 3 and
                        // 4 mean type 3 followed by a 4-byte payload.
                        _scanMappedStream.Seek(0, SeekOrigin.Begin);
                        byte[] headerBuffer = new byte[sizeof(int)];
                        _scanMappedStream.Read(headerBuffer, 0, headerBuffer.Length);
                        int exitCode = BitConverter.ToInt32(headerBuffer, 0);

                        _scanMappedStream.Read(headerBuffer, 0, headerBuffer.Length);
                        int headerCode = BitConverter.ToInt32(headerBuffer, 0);

                        byte[] buffer = new byte[headerCode];
                        int pos = 0;
                        // Read may return fewer bytes than asked, so it loops until pos reaches
                        // the stated length.
                        while (pos < headerCode)
                        {
                            int recLen = _scanMappedStream.Read(buffer, pos, headerCode - pos);
                            pos += recLen;
                        }

                        // A code outside ICloudDataType is read and dropped, and the buffer is
                        // still handed back in the finally block.
                        if (System.Enum.IsDefined(typeof(ICloudDataType), exitCode))
                        {
                            OnParseDataType((ICloudDataType)exitCode, buffer);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("icloud read data", ex);
                    }
                    finally
                    {
                        // Runs after every record, whether it parsed or failed. Resetting the read
                        // event keeps the same record from being processed twice, and setting the
                        // write event hands the buffer back to the writing side.
                        try
                        {
                            if (_scanReadEvent != IntPtr.Zero)
                            {
                                Win32Helper.ResetEvent(_scanReadEvent);
                            }

                            if (_scanWriteEvent != IntPtr.Zero)
                            {
                                Win32Helper.SetEvent(_scanWriteEvent);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            finally
            {
                try
                {
                    // The reader owns disposal of the token, done under _tokenLock so it does not
                    // race Dispose calling Cancel.
                    lock (_tokenLock)
                    {
                        if (_cancelToken != null)
                        {
                            _cancelToken.Dispose();
                            _cancelToken = null;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// PhoneInfo is kept raw, and the count and progress types read a 4-byte int from the
        /// payload start. ScanData goes to the shared data queue, and ScanResult reports completion
        /// and releases Start.
        /// </summary>
        private void OnParseDataType(ICloudDataType type, byte[] buffer)
        {
            switch (type)
            {
                case ICloudDataType.PhoneInfo:
                    {
                        PhoneBuffer = buffer;
                    }
                    break;
                case ICloudDataType.DiskNumber:
                case ICloudDataType.PhotoNumber:
                case ICloudDataType.ContactNumber:
                case ICloudDataType.NoteNumber:
                case ICloudDataType.ReminderNumber:
                case ICloudDataType.CalendarNumber:
                    {
                        int num = BitConverter.ToInt32(buffer, 0);
                        // The enum value is the message token, so listeners subscribe to each
                        // count type separately.
                        Messenger.Default.Send<int>(num, type);
                    }
                    break;
                case ICloudDataType.ScanData:
                    {
                        ICloudDataHelper.AddBufferToQueue(buffer);
                    }
                    break;
                case ICloudDataType.ScanProgress:
                    {
                        int progress = BitConverter.ToInt32(buffer, 0);
                        // The int percentage is widened to double for the event.
                        RaiseProgressChanged(progress);
                    }
                    break;
                case ICloudDataType.ScanResult:
                    {
                        int code = BitConverter.ToInt32(buffer, 0);
                        ScanCompleted?.Invoke(code);
                        _waitEvent?.Set();
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes the UTF-8 JSON, drains it, then parses one Read of up to ReveiveBufferSize bytes
        /// as PipeMsg&lt;T&gt;. _synLock keeps concurrent callers from interleaving requests and
        /// replies. result stays null when either pipe is disconnected or any step throws, which
        /// callers turn into Failure.
        /// </summary>
        private void SendScanMsg<T>(string json, out PipeMsg<T> result)
        {
            result = null;
            lock (_synLock)
            {
                try
                {
                    if (_writePipe != null
                        && _writePipe.IsConnected
                        && _readPipe != null
                        && _readPipe.IsConnected)
                    {
                        byte[] wBuffer = Encoding.UTF8.GetBytes(json);

                        //发送
                        _writePipe.Write(wBuffer, 0, wBuffer.Length);
                        _writePipe.Flush();
                        _writePipe.WaitForPipeDrain();

                        //接收
                        wBuffer = new byte[ReveiveBufferSize];
                        int recBytes = _readPipe.Read(wBuffer, 0, wBuffer.Length);
                        string data = Encoding.UTF8.GetString(wBuffer, 0, recBytes);
                        result = data == null ? null : data.JsonDerialize<PipeMsg<T>>();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ProcessName + " pipe error", ex);
                }
            }
        }

        public void RaiseProgressChanged(double progress)
        {
            if (ScanProgressChanged != null)
            {
                ScanProgressChanged(progress);
            }
        }
        #endregion
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public override void Dispose()
        {
            // Cleared first so the exit watcher treats a later process exit as deliberate, and
            // commands sent meanwhile return early.
            IsLogined = false;
            try
            {
                lock (_tokenLock)
                {
                    if (_cancelToken != null)
                    {
                        // Only cancels here; the reader task's finally block disposes the token.
                        if (!_cancelToken.IsCancellationRequested)
                        {
                            _cancelToken.Cancel();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                base.Dispose();

                lock (_disposeLock)
                {
                    try
                    {
                        _writeRecoveryPipe?.Dispose();
                        _readRecoveryPipe?.Dispose();
                    }
                    catch (Exception)
                    { }

                    _scanMappedStream?.Dispose();
                    _scanMappedFile?.Dispose();
                    if (_scanWriteEvent != IntPtr.Zero)
                    {
                        Win32Helper.CloseHandle(_scanWriteEvent);
                    }

                    if (_scanReadEvent != IntPtr.Zero)
                    {
                        // Setting the read event before closing it wakes a reader blocked in
                        // WaitForSingleObject, so it can see the cancellation and exit.
                        Win32Helper.SetEvent(_scanReadEvent);
                        Win32Helper.CloseHandle(_scanReadEvent);
                    }
                }
            }
            catch (Exception)
            {

            }

            try
            {
                // Zeroed after release so a repeated Dispose or a later Init does not reuse closed
                // handles or streams.
                _scanWriteEvent = IntPtr.Zero;
                _scanReadEvent = IntPtr.Zero;
                _scanMappedFile = null;
                _scanMappedStream = null;
                _writeRecoveryPipe = null;
                _readRecoveryPipe = null;
                PhoneBuffer = null;
               
                // Any Start still waiting is released before the event is disposed.
                _waitEvent?.Set();
                _waitEvent?.Dispose();
                _waitEvent = null;
            }
            catch (Exception)
            {

            }
        }
    }
}
