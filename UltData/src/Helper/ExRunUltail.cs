/*
 * Starts a helper executable from the entry assembly's folder and exchanges JSON messages with it
 * over two named pipes. Each request takes a lock, makes sure the process is alive (restarting it
 * after a full reset if not), connects both pipes if needed, writes the request to one pipe and
 * reads one reply from the other. Any failure goes through Dispose, which kills the process and
 * drops the pipes and job, so the next request starts from scratch. The rest of the file plugs the
 * app's logging, analytics, link callbacks and cached account credentials into the purchase and
 * account-center libraries.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using UltData.Enum;
using UltData.Manager;

namespace UltData.Helper
{
    /// <summary>
    /// Nothing in this class assigns ProcessName, WritePipeName, ReadPipeName or Arguments, so a
    /// subclass supplies them by overriding these properties.
    /// </summary>
    public abstract class NamedPipeBase : IDisposable
    {
        /// <summary>
        /// Replaced by StartProcess and set to null by Dispose; CheckExistProcess treats null or
        /// exited as "not running".
        /// </summary>
        protected ProcessEx _process;
        /// <summary>
        /// Each newly started process is added to a fresh job, and the previous job is disposed
        /// first.
        /// </summary>
        protected JobHelper _jobHelper;
        /// <summary>
        /// Both clients are opened InOut, but requests only go out on _writePipe and replies only
        /// come back on _readPipe.
        /// </summary>
        protected NamedPipeClientStream _writePipe;
        protected NamedPipeClientStream _readPipe;

        /// <summary>
        /// _synLock keeps one request and its reply together when several threads send. Dispose has
        /// its own lock, so it can run from inside SendPipeMsg while _synLock is held, or from
        /// anywhere else.
        /// </summary>
        protected readonly object _synLock = new object();
        protected readonly object _disposeLock = new object();
        /// <summary>
        /// Milliseconds. With the default 20000, ConnectPipe makes at most four 5000 ms connect
        /// attempts per pipe.
        /// </summary>
        private int _timeOut = 20000;

        public virtual string ProcessName { get; private set; }
        public virtual string WritePipeName { get; private set; }
        public virtual string ReadPipeName { get; private set; }
        public virtual string Arguments { get; private set; }
        /// <summary>
        /// A reply is taken from a single Read call, which returns at most this many bytes.
        /// </summary>
        public virtual uint ReveiveBufferSize => 1024;
        
        public string ExePath
        {
            get
            {
                // Resolves to ProcessName plus ".exe" in the same folder as the entry assembly.
                // StartProcess also uses that folder as the working directory.
                return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), this.ProcessName + ".exe");
            }
        }

        public int TimeOut
        {
            get => _timeOut;
            set => _timeOut = value;
        }
        
        /// <summary>
        /// Set back to null when a new process starts. Dispose sets it to the killed process's exit
        /// code, or to -1 if killing or reading the code throws.
        /// </summary>
        public long? ExitCode { get; protected set; }

        /// <summary>
        /// Creates new clients for both pipes when either one is missing or disconnected. Because
        /// of &amp;&amp;, the read pipe is only connected after the write pipe succeeds.
        /// </summary>
        protected virtual bool InitPipe()
        {
            if (_writePipe is null || !_writePipe.IsConnected || _readPipe is null || !_readPipe.IsConnected)
            {
                _writePipe = new NamedPipeClientStream(".", this.WritePipeName, PipeDirection.InOut);
                _readPipe = new NamedPipeClientStream(".", this.ReadPipeName, PipeDirection.InOut);

                return ConnectPipe(_writePipe, this.TimeOut) && ConnectPipe(_readPipe, this.TimeOut);
            }

            return true;
        }
        /// <summary>
        /// Returns null if the process can't be started or the pipes can't connect, and also when
        /// an exception occurs. The last two cases call Dispose first, which kills the helper so
        /// the next call relaunches it. The request is UTF-8 JSON wrapped in Base64: "{}" is sent
        /// as the bytes of "e30=". The reply is read as plain UTF-8 JSON.
        /// </summary>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        protected T SendPipeMsg<T>(string json) where T : class
        {
            lock (_synLock)
            {
                if (!this.CheckProcess())
                    return default;

                try
                {
                    if (!this.InitPipe())
                    {
                        this.Dispose();
                        return default;
                    }

                    if (_writePipe is null || _readPipe is null)
                        return default;
                    
                    var s = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
                    _writePipe.Write(s, 0, s.Length);
                    _writePipe.Flush();
                    // Blocks until the server has read every byte written, so the reply read below
                    // belongs to this request.
                    _writePipe.WaitForPipeDrain();
                    
                    s = new byte[ReveiveBufferSize];
                    // Read returns as many bytes as are available, up to the buffer size, and len
                    // limits decoding to those bytes.
                    var len = _readPipe.Read(s, 0, s.Length);
                    string str = Encoding.UTF8.GetString(s, 0, len);
                    return str is null ? default : str.JsonDerialize<T>();
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog("named pipe", e);
                    this.Dispose();
                }

                return default;
            }
        }

        /// <summary>
        /// Uses the same Base64 framing as SendPipeMsg, but without the lock, the process check or
        /// reconnection. It returns null unless both pipes are already connected, and parses the
        /// reply into a PipeMsg envelope.
        /// </summary>
        protected PipeMsg<T> SendMsg<T>(string json)
        {
            if (!(_writePipe is null) && _writePipe.IsConnected && !(_readPipe is null) && _readPipe.IsConnected)
            {
                var s = Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
                _writePipe.Write(s, 0, s.Length);
                _writePipe.Flush();
                _writePipe.WaitForPipeDrain();

                s = new byte[ReveiveBufferSize];
                var len = _readPipe.Read(s, 0, s.Length);
                string str = Encoding.UTF8.GetString(s, 0, len);
                return str is null ? null : str.JsonDerialize<PipeMsg<T>>();
            }

            return null;
        }
        /// <summary>
        /// True only while a process object exists and reports that it has not exited.
        /// </summary>
        protected bool CheckExistProcess()
        {
            return !(_process is null) && !_process.IsExited();
        }
        /// <summary>
        /// Returns false if the executable file is missing or an exception occurs. It returns true
        /// once Start succeeds, even when no handle is available and the process is therefore not
        /// placed in a job.
        /// </summary>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        protected virtual bool StartProcess()
        {
            try
            {
                if (!File.Exists(this.ExePath))
                {
                    LogHelper.WriteLog(this.ProcessName + ".exe not exists");
                    return false;
                }

                this.ExitCode = null;
                _process = new ProcessEx();

                if (_process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = this.ExePath,
                    WorkingDirectory = Path.GetDirectoryName(this.ExePath),
                    CreateNoWindow = true,
                    Arguments = this.Arguments,
                }, ProcessCreationFlags.NORMAL_PRIORITY_CLASS))
                {
                    if (_process.Handle.HasValue)
                    {
                        _jobHelper?.Dispose();
                        _jobHelper = new JobHelper();
                        _jobHelper.CreateJob();
                        _jobHelper.AddProcess(_process.Handle.Value);
                    }
                    return true;
                }

            }
            catch (Exception e)
            {
                LogHelper.WriteLog("StartProcess", e);
            }
            return false;
        }

        /// <summary>
        /// If the helper is already running, nothing else happens. Otherwise Dispose first clears
        /// stale pipes and the old job. After a start, the liveness check runs again to catch a
        /// process that exited immediately. Exceptions are swallowed and reported as false.
        /// </summary>
        protected bool CheckProcess()
        {
            try
            {
                if (this.CheckExistProcess())
                    return true;

                this.Dispose();

                if (!this.StartProcess())
                {
                    this.Dispose();
                    LogHelper.WriteLog(this.ProcessName + ".exe start failed...");
                    return false;
                }

                if (!this.CheckExistProcess())
                {
                    this.Dispose();
                    LogHelper.WriteLog(this.ProcessName + ".exe check exist failed...");
                    return false;
                }
                LogHelper.WriteLog(this.ProcessName + ".exe start successed ...");
                return true;

            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Each pass either sees a connected client or tries Connect for 5000 ms, then takes 5000
        /// from the budget. The loop stops early if the helper exits. Success is only recorded when
        /// a pass begins with the client connected. With 20000: pass one connects (budget now
        /// 15000), and pass two sees IsConnected and returns true.
        /// </summary>
        protected bool ConnectPipe(NamedPipeClientStream client, int timeOut)
        {
            var r = false;
            try
            {
                while (timeOut > 0 && this.CheckExistProcess() && !(client is null))
                {
                    try
                    {
                        if (client.IsConnected)
                        {
                            r = true;
                            break;
                        }

                        client.Connect(5000);

                    }
                    catch (Exception)
                    {
                    }

                    timeOut -= 5000;
                }
            }
            catch (Exception)
            {
            }
            return r;
        }
        /// <summary>
        /// Works as a reset rather than a final teardown, because CheckProcess calls it before
        /// every restart. Each stage has its own try, so a failure killing the process doesn't stop
        /// the pipes and job from being released.
        /// </summary>
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [HandleProcessCorruptedStateExceptions]
        public virtual void Dispose()
        {
            lock (_disposeLock)
            {
                try
                {
                    if (!(_process is null))
                    {
                        _process.Kill();
                        _process.Dispose();
                        this.ExitCode = _process.ExitCode;
                        _process = null;
                    }
                }
                catch
                {
                    this.ExitCode = -1;
                }

                try
                {
                    _writePipe?.Dispose();
                    _readPipe?.Dispose();
                }
                catch (Exception)
                {
                }


                try
                {

                    _writePipe = null;
                    _readPipe = null;
                    _process = null;
                    if (_jobHelper != null)
                    {
                        _jobHelper.Dispose();
                        _jobHelper = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
    /// <summary>
    /// Envelope returned by SendMsg, with a command, a status code, a message and a typed payload.
    /// </summary>
    public class PipeMsg<T>
    {
        public sbyte Cmd { get; set; }
        public int Code { get; set; }
        public string Msg { get; set; }
        public T Data { get; set; }
    }
}
    namespace UltData.Helper
    {
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using TS.Base;
    using UltData.ViewModels;
    using TSEmbeddedPurchase.Helpers;
    using CommonRegister.Helpers;
    using DllWrapper.Weblog;
    using TSEmbeddedPurchase.Services;
    /// <summary>
    /// Analytics sink for the purchase library. Purchase version and computer details are captured
    /// once, when the object is constructed.
    /// </summary>
    internal class CommonGAImpl : IGABase
    {

        //购买方式及首次购买时间
        protected string _isBuyVersion = "null";
        //电脑详细配置
        protected string _isComputerInformation = "null";
 
        internal CommonGAImpl()
        {
            _isBuyVersion = TSChinesePurchaseBaseHelper.GetTSEmbeddedPurchaseVersion();
            _isComputerInformation = TSChinesePurchaseBaseHelper.GetComputerInformation();
        }

        /// <summary>
        /// Reports made without pid and tracking ids are dropped.
        /// </summary>
        public void SendGAReport(string category, string action, string label, bool isAsync)
        {
        }

        /// <summary>
        /// pid 0 makes SendGAReportBuy fall back to the agent's PID.
        /// </summary>
        public void SendGAReport(int pid, string ga3id, string ga4id, string category, string action, string label, bool isAsync)
        {
            SendGAReportBuy(pid, ga3id, ga4id, category, action, label);
        }

        //如果购买域发送统计
        private void SendGAReportBuy(int pid, string ga3, string ga4, string category, string action, string label = "")
        {
            try
            {
                string actionl = action;
                string cat = category;
                // str1 through str10 become custom dimensions cd1 through cd10. The format
                // arguments are swapped at the end: cd9 gets the pid (str10) and cd10 gets the
                // assembly version (str9).
                var str1 = _isBuyVersion;//购买方式（在线购买、邮件购买等）
                var str2 = "UltData";
                var str3 = "CN";
                var str4 = Common.GetSite();
                var str5 = "Windows_10";
                var str6 = "Win";
                // Registration status comes from whether the account-center feature can be used.
                // The out value is ignored.
                var str7 = ComRegisterHelper.CanUseFeatureAccountCenterV3(out _) ? "Registered" : "Unregistered";
                var str8 = "null";

                var str9 = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                var str10 = pid == 0 ? TSCommon.AgentSupportImpl.Instance().GetPID() : pid;//注意Windows的pid值会转成32位数据类型存储，可能导致结果为负值
                // Builds a query fragment such as
                // "&cd1=…&cd2=UltData&cd3=CN&…&cd9=<pid>&cd10=<version>".
                string str = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}&cd9={8}&cd10={9}", (object)str1, (object)str2, (object)str3, (object)str4, (object)str5, (object)str6, (object)str7, (object)str8, (object)str10, (object)str9);

                // Sends an empty email when no user is logged in. Any exception during the report
                // is swallowed.
                var str12 = NewRegisterBuyHelper.UserInfo?.email ?? "";
                WeblogWrapper.Instance().GAReportAsyn(ga4, str10, cat, actionl, label, str, str12);
            }
            catch
            { }
        }
    }

    /// <summary>
    /// 购买模块。
    /// </summary>
    public class CNBuyHelper
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            //购买服务的Log实现
            TSChinesePurchaseInitHelper.InitLogger(new CommonLogImpl());
            //购买服务的GA实现
            TSChinesePurchaseInitHelper.InitGABase(new CommonGAImpl());

            // Registers the register context after logging and analytics are set up.
            TSChinesePurchaseInitHelper.InitRegisters(new ReigterContext());

            try
            {
                // Gives the purchase library the main PID as the minimum product pid. A failure is
                // only logged and does not stop initialization.
                TSResourceResetHelper.SetProductMinPid(TSCommon.AgentSupportImpl.Instance().GetMainPID());
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("GetMainPID:", e);
            }

            if (Application.Current.FindResource("CNRegisterLeftBackgroundBitmapImage") != null)
            {
                // The background image fills the order-price window banner and is cropped to keep
                // its aspect ratio.
                TSResourceResetHelper.SetOrderPriceWinBanner(new Image() { Source = (ImageSource)Application.Current.FindResource("CNRegisterLeftBackgroundBitmapImage"), Stretch = Stretch.UniformToFill, VerticalAlignment = VerticalAlignment.Center, });
            }

            // Each callback opens a product link of the matching type through the agent. Handlers
            // are added with +=, so every Init call adds another copy.
            TSChinesePurchaseInitHelper.FeedBackFunc += () =>
            {
                TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.FeedBack, null);
            };

            TSChinesePurchaseInitHelper.JumpWebBuyFunc += () =>
            {
                TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.Buy, null);
            };

            TSChinesePurchaseInitHelper.UserAgreementFunc += () =>
            {
                TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.Agreement, null);
            };

            TSChinesePurchaseInitHelper.PrivacyPolicyFunc += () =>
            {
                TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.Policy, null);
            };

            TSChinesePurchaseInitHelper.UserRegisterSuccesFunc += () =>
            {
                TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.RegisterSuccess, null);
            };
        }
    }
}
    namespace UltData.Helper
    {
    using TS.Base;
    using System;

    /// <summary>
    /// Adapts the purchase library's logging interface to LogHelper.
    /// </summary>
    internal class CommonLogImpl : ILogBase
    {

        public void Error(string msg, Exception ex)
        {
            LogHelper.WriteLog(msg, ex);
        }

        /// <summary>
        /// If string.Format throws, for example format "{1}" with one argument, the exception is
        /// swallowed and nothing is logged.
        /// </summary>
        public void Info(string format, params object[] args)
        {
            try
            {
                LogHelper.WriteLog(string.Format(format, args));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The level is ignored; every message is written the same way.
        /// </summary>
        public void Log(object msgObj, LogLevel level = LogLevel.None)
        {
            try
            {
                LogHelper.WriteLog(msgObj);
            }
            catch (Exception)
            {

            }
        }

        public void WriteExceptionLog(string exceptionTitle, Exception ex)
        {
            LogHelper.WriteLog(exceptionTitle, ex);
        }

        /// <summary>
        /// Format errors are swallowed here in the same way as in Info.
        /// </summary>
        public void WriteLog(string format, params object[] args)
        {
            try
            {
                LogHelper.WriteLog(string.Format(format, args));
            }
            catch (Exception)
            {

            }
        }

        public void WriteLog(object obj)
        {
            try
            {
                LogHelper.WriteLog(obj);
            }
            catch (Exception)
            {

            }
        }
    }
}
namespace UltData.Helper
{
    using AccountCenterV3.Services.Interfaces;
    using System;

    /// <summary>
    /// Account-center log messages go to LogHelper with a level tag in front.
    /// </summary>
    internal class AccountCenterV3Logger : ILogger
    {
        public void Debug(string message)
        {
            LogHelper.WriteLog("[AC.Debug] " + message);
        }

        public void Info(string message)
        {
            LogHelper.WriteLog("[AC.Info] " + message);
        }

        public void Warn(string message)
        {
            LogHelper.WriteLog("[AC.Warn] " + message);
        }

        /// <summary>
        /// Only the exception message is kept, with no stack trace. A null exception leaves a
        /// trailing space.
        /// </summary>
        public void Error(string message, Exception ex = null)
        {
            LogHelper.WriteLog("[AC.Error] " + message + " " + ex?.Message);
        }
    }
}
namespace UltData.Helper
{
    using AccountCenterV3.Models;
    using AccountCenterV3.Services.Interfaces;
    using CommonRegister.Helpers;
    using CommonRegister.Models.HttpJsons;

    /// <summary>
    /// Supplies account-center credentials and a license key checked locally by the weblog wrapper.
    /// </summary>
    internal class ExternalAccountInfoProviderV3 : IRequestExternalAccountInfo
    {
        public ExternalAccountInfo RequestAccountInfo()
        {
            // Credentials come from the cached user info. When none are cached, null email and
            // password are passed to the check and returned.
            LogonResponseData response = NewRegisterBuyHelper.GetCachedUserInfoFromRegedit();
            string key = string.Empty;
            DllWrapper.Weblog.WeblogWrapper.Instance().VerifyRegisterInfoLocal(response?.email, response?.Password, out key);
            return new ExternalAccountInfo() { Email = response?.email, PasswordOrRegCode = response?.Password, LicenseKey = key };
        }

        /// <summary>
        /// Builds the same result as RequestAccountInfo, but for the credentials the caller passes
        /// in.
        /// </summary>
        public ExternalAccountInfo RequestLicenseKey(string email, string passwordOrRegCode)
        {
            string key = string.Empty;
            DllWrapper.Weblog.WeblogWrapper.Instance().VerifyRegisterInfoLocal(email, passwordOrRegCode, out key);
            return new ExternalAccountInfo() { Email = email, PasswordOrRegCode = passwordOrRegCode, LicenseKey = key };
        }
    }
}
