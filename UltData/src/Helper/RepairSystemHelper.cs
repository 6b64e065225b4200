/*
 * Runs a device system repair by launching a bundled restore executable and listening to it over a
 * named pipe. StartRepair builds the command line. Repair then opens the pipe server on a
 * background task, launches the executable through LoadExe on another task, and reads progress
 * messages until the pipe closes, when the exit code decides success or failure. Status and
 * progress go out through events, and a failure while the device is not in DFU mode restarts the
 * whole sequence up to two more times. One shared instance holds the retry counters, which only
 * Init resets.
 */
using TS.Foundation.Data.Device;
using UltData.Manager;
using UltData.Model;
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using UltData.Helper;
using log4net;
using AppService.Core;

namespace UltData.Helper
{
    public class RepairSystemHelper
    {
        public event RepairProgressEventHandler RepairProgressEvent;
        public event RepairFinishedEventHandler RepairFinishedEvent;

        /// <summary>
        /// lastProgress holds the latest percentage from the pipe. retryStartPos, the point from
        /// which a retried run's progress is rescaled, is only ever set to 0, by Init.
        /// </summary>
        private double lastProgress;
        private int retryTimes;
        private double retryStartPos;

        private bool isRepairing;
        /// <summary>
        /// The class itself only clears this flag, on Succeed or Failed; setting it is left to the
        /// public setter.
        /// </summary>
        public bool IsRepairing { get => isRepairing; set => isRepairing = value; }

        public void Init()
        {
            lastProgress = 0;
            retryTimes = 0;
            retryStartPos = 0;
        }

        private static object _lock = new object();
		private static RepairSystemHelper _instance = null;
		/// <summary>
		/// Double-checked locking creates the single instance lazily, and the private constructor
		/// keeps other code from making more.
		/// </summary>
		public static RepairSystemHelper GetInstance()
		{
			if (_instance == null)
			{
                lock(_lock)
                {
                    if (_instance == null)
                        _instance = new RepairSystemHelper();
                }
			}
			return _instance;
		}

        public event RepairStatusChangedEventHandle RepairStatusChangedEvent;
        private void OnRepairStatusChanged(RepairSystemStatus state)
        {
            if (state != RepairSystemStatus.Repairing)
                logger.Info($"RepairSystemStatus:{state}");

            // A failure outside DFU mode kills the restore process and reruns Repair with the
            // saved arguments. retryTimes is incremented first, so starting from 0 the counts 1
            // and 2 retry and the third failure is reported. A retried failure returns early, so
            // listeners never see it and IsRepairing stays as it was.
            if (state==RepairSystemStatus.Failed
                && DeviceManager.GetInstance().GetCurDeviceMode() != DeviceMode.DFU)
            {
                //重试
                logger.Error($"brush failed, closing process{"irestore"}");
                MultProcessUtil.KillProcess("irestore");

                if (++retryTimes < 3)
                {
                    logger.Error($"brush failed，try again {retryTimes}");
                    Repair(firmwareSource);
                    return;
                }
            }

            if (state == RepairSystemStatus.Succeed
                || state == RepairSystemStatus.Failed)
                isRepairing = false;

            if(RepairStatusChangedEvent != null)
                RepairStatusChangedEvent?.Invoke(this, new RepairStatusEventArgs { Statue = state });
            else
                logger.Info($"RepairStatusChangedEvent:Null");
        }

        public event RepairProgressChangedEventHandle RepairProgressChangedEvent;
        /// <summary>
        /// Rescales a percentage as pValue * (100 - retryStartPos) / 100 + retryStartPos, so with a
        /// start of 40 a reported 50 becomes 70. With the start at 0, as Init leaves it, the value
        /// passes through unchanged, and a lastProgress of 0 skips the scaling.
        /// </summary>
        private void OnRepairProgressChanged(string msg, double pValue)
        {
            //根据是否重试算出继续修复与重试的进度比
            if (lastProgress > 0)
                pValue = (pValue * (100 - retryStartPos) / 100) + retryStartPos;
            if (RepairProgressChangedEvent != null)
                RepairProgressChangedEvent?.Invoke(this, new RepairProgressEventArgs { Code = msg, Progress = pValue });
        }

        private string firmwareSource = string.Empty;
        private ILog logger = LogManager.GetLogger("RepairSystem");

        private RepairSystemHelper() { }
		/// <summary>
		/// Starts irestore on the firmware and returns 0 at once; how the repair goes is told by
		/// the status and progress events.
		/// </summary>
		public int StartRepair(string source, RepairMode mode)
		{
            OnRepairStatusChanged(RepairSystemStatus.Preparing);
            string ecidLow = "0";
            ecidLow = DeviceManager.GetInstance().GetCurDeviceId();
            // Advance mode adds -e to the base -o -v switches. -i passes the current device ID, -p
            // the pipe that Repair listens on, and -f the firmware path in quotes. The string is
            // kept in firmwareSource so that retries reuse it.
            firmwareSource = mode == RepairMode.Advance ? " -o -e -v " : " -o -v ";
            firmwareSource += "-i " + ecidLow + " -p \\\\.\\pipe\\restorepipe -f \"" + source + "\"";
            logger.Error($"Brush command:{firmwareSource}");
            Repair(firmwareSource);
            return 0;
        }

        private Process _firmwareProcess = null;
        private void LoadExe(string arg)
        {
            // The executable is expected in a subfolder of the application base directory; without
            // it the run is reported as Failed at once.
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "irestore", "irestore.exe");
            if (!File.Exists(path))
            {
                logger.Error("irestore.exe has not found!!!!!");
                OnRepairStatusChanged(RepairSystemStatus.Failed);
                return;
            }

            _firmwareProcess = new Process();
            _firmwareProcess.StartInfo.Arguments = arg;
            _firmwareProcess.StartInfo.CreateNoWindow = true;
            _firmwareProcess.StartInfo.FileName = path;
            _firmwareProcess.StartInfo.UseShellExecute = false;
            _firmwareProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (!_firmwareProcess.Start())
            {
                logger.Error("Failed to load irestore process");
                OnRepairStatusChanged(RepairSystemStatus.Failed);
            }
            OnRepairStatusChanged(RepairSystemStatus.Repairing);

            // A watchdog task waits up to 2,400,000 ms, which is 40 minutes, and kills the process
            // if it is still running. Errors, such as the process having already exited, are
            // ignored.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (!_firmwareProcess.WaitForExit(2400000))
                    {
                        _firmwareProcess.Kill();
                    }
                }
                catch
                {

                }
            });
        }

		private void Repair(string arg)
		{
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // The pipe name matches the -p argument built in StartRepair. Up to 5 server
                // instances are allowed, and data is read as messages rather than as a byte
                // stream.
                using (NamedPipeServerStream pipeStream = new NamedPipeServerStream("restorepipe", PipeDirection.InOut, 5, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                {
                    logger.Info("RepairStart");
                    // The executable is launched only after the server pipe exists, so its client
                    // side has something to connect to; WaitForConnection then blocks until it
                    // connects.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        LoadExe(arg);
                    });

                    pipeStream.WaitForConnection();
                    if (!pipeStream.IsConnected)
                    {
                        OnRepairStatusChanged(RepairSystemStatus.Failed);
                        logger.Error($"管道Pipe connection failure");
                        return;
                    }
                    using (StreamReader _pipeSR = new StreamReader(pipeStream, Encoding.ASCII))
                    {
                        try
                        {
                            while (true)
                            {
                                // Disconnection marks the end of the run. After the process exits,
                                // exit code 0 is reported as Succeed and any other code as Failed.
                                if (!pipeStream.IsConnected)
                                {
                                    _firmwareProcess.WaitForExit(-1);

                                    if (!_firmwareProcess.HasExited) break;
                                    var code = _firmwareProcess.ExitCode;
                                    logger.Info($"code:{code}");
                                    if (code == 0)
                                    {
                                        OnRepairStatusChanged(RepairSystemStatus.Succeed);
                                        break;
                                    }
                                    OnRepairStatusChanged(RepairSystemStatus.Failed);
                                    break;
                                }

                                var m1 = new byte[1024];
                                // Each message longer than four bytes is read as two Int32 values,
                                // a result code and then a percentage; shorter messages are
                                // ignored.
                                if (pipeStream.Read(m1, 0, m1.Length) > 4)
                                {
                                    int result = BitConverter.ToInt32(m1, 0);
                                    int progressTemp = BitConverter.ToInt32(m1, 4);

                                    // A percentage of 100 is skipped, which leaves the final
                                    // outcome to the exit code. Any other value is stored in
                                    // lastProgress before the rescaling runs, then raises the raw
                                    // event with the result code, a Repairing status and the
                                    // rescaled progress.
                                    if (100 != progressTemp)
                                    {
                                        this.lastProgress = progressTemp;
                                        RepairProgressEvent?.Invoke(this, result);
                                        OnRepairStatusChanged(RepairSystemStatus.Repairing);
                                        OnRepairProgressChanged(string.Empty, progressTemp);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read error is reported as Failed, which may start a retry, and the
                            // restore process is killed.
                            logger.Error(ex.Message, ex);
                            OnRepairStatusChanged(RepairSystemStatus.Failed);
                            MultProcessUtil.KillProcess("irestore");
                        }
                        finally
                        {
                            _pipeSR.Close();
                            pipeStream.Close();
                            // RepairFinishedEvent fires with the arguments on every run that
                            // reached the read loop, including runs that are followed by a retry.
                            RepairFinishedEvent?.Invoke(this, arg);
                        }

                    }
                }
            });
			
		}
	}
}
