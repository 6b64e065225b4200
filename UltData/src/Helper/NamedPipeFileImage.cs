/*
 * Client for an image-decoding service process. It sends JSON requests over a pair of named pipes
 * and, for decodes, reads the pixel bytes the service leaves in a shared memory block. One
 * instance holds the pipes, the memory map and its view. Each public method takes _decodeLock,
 * connects the pipes and opens the map if needed, sends one request through SendMsg and reads the
 * reply. Any exception disposes these resources and nulls the map fields, so the next call
 * reconnects from scratch, and callers see null or Size.Empty instead of an exception.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Imaging;
using UltData.Model;

namespace UltData.Helper
{
    public class NamedPipeFileImage : NamedPipeBase
    {
        /// <summary>
        /// Set once by the static constructor. When true, DecodeBuffer returns null without
        /// contacting the service.
        /// </summary>
        static readonly bool _isWin764 = false;
        MemoryMappedFile _mappedFile;
        MemoryMappedViewStream _mappedStream;

        /// <summary>
        /// Guards only the creation of the singleton; _decodeLock is what serializes requests.
        /// </summary>
        static readonly object _objLock = new object();

        /// <summary>
        /// Held around each whole request and reply, because all calls share one pair of pipes and
        /// one view, and interleaved requests could mix up replies.
        /// </summary>
        readonly object _decodeLock = new object();
        static NamedPipeFileImage _instance;

        NamedPipeFileImage()
        {
        }

        public override string ProcessName => "PicturePreviewService";

        /// <summary>
        /// The pipe names, the Arguments string and the shared-memory name all include
        /// Win32Helper.CurrentProcessPid, so they must change together.
        /// </summary>
        public override string WritePipeName => string.Format("picture_preview_service_receive_{0}",
            Win32Helper.CurrentProcessPid);

        public override string ReadPipeName => string.Format("picture_preview_service_return_{0}",
            Win32Helper.CurrentProcessPid);

        public override string Arguments => string.Format("UltData_for_iOS_Win {0}", Win32Helper.CurrentProcessPid);

        public override uint ReveiveBufferSize => 1024 * 1024;


        /// <summary>
        /// Windows version 6.1 on a 64-bit OS means 64-bit Windows 7 or Server 2008 R2. The check
        /// runs once per process.
        /// </summary>
        static NamedPipeFileImage()
        {
            var version = Environment.OSVersion.Version;
            if (version.Major == 6 && version.Minor == 1)
            {
                if (Environment.Is64BitOperatingSystem)
                    _isWin764 = true;
            }
        }

        public static NamedPipeFileImage Instance
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_objLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NamedPipeFileImage();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch below, on .NET Framework, also
        /// catch corrupted-state exceptions such as access violations while reading the mapped
        /// memory. Those then dispose the connection like any other error.
        /// </summary>
        [SecurityCritical, SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public byte[] DecodeBuffer(string filePath, int maxPixelSize, out bool hasAlpha)
        {
            // Every early exit leaves hasAlpha true.
            if (_isWin764)
            {
                hasAlpha = true;
                return null;
            }

            // A missing or inaccessible path returns null before any pipe or mapping work.
            try
            {
                if (!File.Exists(filePath))
                {
                    hasAlpha = true;
                    return null;
                }
            }
            catch
            {
                hasAlpha = true;
                return null;
            }

            lock (_decodeLock)
            {
                hasAlpha = true;
                try
                {
                    if (!CheckProcess())
                        return null;
                    // Both pipes are rebuilt when they are absent or disconnected. Both must
                    // connect within TimeOut, or everything is disposed.
                    if (_writePipe == null || !_writePipe.IsConnected)
                    {
                        _writePipe = new NamedPipeClientStream(".", WritePipeName, PipeDirection.InOut);
                        _readPipe = new NamedPipeClientStream(".", ReadPipeName, PipeDirection.InOut);
                        if (!ConnectPipe(_writePipe, TimeOut) || !ConnectPipe(_readPipe, TimeOut))
                        {
                            Dispose();
                            return null;
                        }
                    }

                    // The map is opened by name, not created, so the service must already have
                    // created it. The view covers the first 6 MiB, which is 6,291,456 bytes.
                    if (_mappedFile == null)
                    {
                        _mappedFile =
                            MemoryMappedFile.OpenExisting(string.Format("picture_preview_service_shared_mem_{0}",
                                Win32Helper.CurrentProcessPid), MemoryMappedFileRights.ReadWrite);
                        _mappedStream = _mappedFile.CreateViewStream(0, 1024 * 1024 * 6,
                            MemoryMappedFileAccess.ReadWrite);
                    }

                    if (_mappedFile == null || _mappedStream == null)
                    {
                        Dispose();
                        return null;
                    }

                    // Cmd 0 is the decode request. Max_pixel_size is passed to the service
                    // unchanged.
                    var sendStr = SerializableHelper.JsonSerializeCaseName(new FreeImageDecodeMethod
                    {
                        Cmd = 0,
                        Max_pixel_size = maxPixelSize,
                        File_path = filePath
                    });
                    var msg = SendMsg<FreeImageDecodeResult>(sendStr);
                    if (msg == null || msg.Code != 0)
                        return null;
                    hasAlpha = msg.Data.Need_alpha;
                    // The reply is read with this layout: bytes 0–3 are skipped, bytes 4–7 hold an
                    // Int32 length in machine byte order, and the data starts at byte 8. For
                    // example, if bytes 4–7 are 00 10 00 00, the length is 4096 and bytes 8–4103
                    // are copied.
                    _mappedStream.Seek(4, SeekOrigin.Begin);
                    var buffer = new byte[4];
                    _mappedStream.Read(buffer, 0, buffer.Length);
                    var length = BitConverter.ToInt32(buffer, 0);
                    buffer = new byte[length];
                    var offset = 0;
                    // Read can return fewer bytes than requested, so the loop repeats until length
                    // bytes are in the buffer.
                    while (offset < length)
                    {
                        var current = _mappedStream.Read(buffer, offset, length - offset);
                        offset += current;
                    }

                    return buffer;
                }
                catch (Exception ex)
                {
                    Dispose();
                    LogHelper.WriteLog("DecodeImage", ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Does the same exchange as DecodeBuffer, but without the Windows 7 64-bit and
        /// file-existence checks. The pixel bytes are turned into a BitmapSource by
        /// BitmapExtensions.ToBitmap.
        /// </summary>
        [SecurityCritical, SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public BitmapSource DecodeImage(string filePath, int maxPixelSize, out bool hasAlpha)
        {
            lock (_decodeLock)
            {
                hasAlpha = true;
                try
                {
                    if (!CheckProcess())
                        return null;
                    if (_writePipe == null || !_writePipe.IsConnected)
                    {
                        _writePipe = new NamedPipeClientStream(".", WritePipeName, PipeDirection.InOut);
                        _readPipe = new NamedPipeClientStream(".", ReadPipeName, PipeDirection.InOut);
                        if (!ConnectPipe(_writePipe, TimeOut) || !ConnectPipe(_readPipe, TimeOut))
                        {
                            Dispose();
                            return null;
                        }
                    }

                    if (_mappedFile == null)
                    {
                        _mappedFile =
                            MemoryMappedFile.OpenExisting(string.Format("picture_preview_service_shared_mem_{0}",
                                Win32Helper.CurrentProcessPid), MemoryMappedFileRights.ReadWrite);
                        _mappedStream = _mappedFile.CreateViewStream(0, 1024 * 1024 * 6,
                            MemoryMappedFileAccess.ReadWrite);
                    }

                    if (_mappedFile == null || _mappedStream == null)
                    {
                        Dispose();
                        return null;
                    }

                    var sendStr = SerializableHelper.JsonSerializeCaseName(new FreeImageDecodeMethod
                    {
                        Cmd = 0,
                        Max_pixel_size = maxPixelSize,
                        File_path = filePath
                    });
                    var msg = SendMsg<FreeImageDecodeResult>(sendStr);
                    if (msg == null || msg.Code != 0)
                        return null;
                    hasAlpha = msg.Data.Need_alpha;
                    _mappedStream.Seek(4, SeekOrigin.Begin);
                    var buffer = new byte[4];
                    _mappedStream.Read(buffer, 0, buffer.Length);
                    var length = BitConverter.ToInt32(buffer, 0);
                    buffer = new byte[length];
                    var offset = 0;
                    while (offset < length)
                    {
                        var current = _mappedStream.Read(buffer, offset, length - offset);
                        offset += current;
                    }

                    return BitmapExtensions.ToBitmap(buffer);
                }
                catch (Exception ex)
                {
                    Dispose();
                    LogHelper.WriteLog("DecodeImage", ex);
                }

                return null;
            }
        }

        /// <summary>
        /// Uses only the pipes: it sends Cmd 1 and reads Width and Height from the reply's Data, so
        /// no shared-memory mapping is opened. Any failure gives Size.Empty.
        /// </summary>
        public Size GetImageSize(string path)
        {
            lock (_decodeLock)
            {
                try
                {
                    if (!CheckProcess())
                        return Size.Empty;
                    if (_writePipe == null || !_writePipe.IsConnected)
                    {
                        _writePipe = new NamedPipeClientStream(".", WritePipeName, PipeDirection.InOut);
                        _readPipe = new NamedPipeClientStream(".", ReadPipeName, PipeDirection.InOut);
                        if (!ConnectPipe(_writePipe, TimeOut) || !ConnectPipe(_readPipe, TimeOut))
                        {
                            Dispose();
                            return Size.Empty;
                        }
                    }

                    var sendStr = SerializableHelper.JsonSerializeCaseName(new FreeImageSizeMethod
                    {
                        Cmd = 1,
                        File_path = path
                    });
                    var msg = SendMsg<FreeImageDecodeResult>(sendStr);
                    if (msg == null || msg.Code != 0)
                        return Size.Empty;
                    return new Size(msg.Data.Width, msg.Data.Height);
                }
                catch (Exception ex)
                {
                    Dispose();
                    LogHelper.WriteLog("GetImageSize", ex);
                }

                return Size.Empty;
            }
        }

        /// <summary>
        /// Disposes the base resources first, then the view, then the map it belongs to. Errors are
        /// swallowed and the fields are nulled regardless, so the next request opens the mapping
        /// again.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                base.Dispose();
                _mappedStream?.Dispose();
                _mappedFile?.Dispose();
            }
            catch (Exception)
            {
            }

            _mappedFile = null;
            _mappedStream = null;
        }
    }
}
