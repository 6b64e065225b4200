/*
 * Fetches a promotional offer from a web service for unregistered copies, shows its picture in a
 * dialog and counts down to the offer's deadline. A lazily created singleton downloads the offer
 * JSON on a worker task, reports timings to analytics, and keeps the parsed offer and its
 * local-time deadline for the countdown timer and for HasActivity and CurrentAct. UpdateContent
 * requests the offer again, saves its background picture under the roaming application data
 * folder, and shows it through the UI dispatcher. When no live offer or picture is available, the
 * program's own banner is shown instead, but only once StartTime.txt, which GetActives increments,
 * records at least two starts. A language change repeats the display step.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using TS.Common.Helper;
using TSCommon;
using UltData.Dialogs;
using UltData.Helper;
using UltData.Manager;
using UltData.Views.Activity;

namespace UltData.ViewModels
{
    public class ActivityViewModel
    {
        /// <summary>
        /// Created on first use of Instance and never replaced afterwards.
        /// </summary>
        private static ActivityViewModel _instance;
        private static ILog _logger = LogManager.GetLogger("ActivityViewModel");
        private static readonly object _lock = new object();
        private HttpClient client = new HttpClient();

        /// <summary>
        /// Set before the worker task starts and cleared once the response is logged, so a
        /// GetActives call made while a request is in flight returns without sending another.
        /// </summary>
        private bool isGetting;
        private AppService.Component.ILanguageService lang;
        public static Dictionary<string, bool> DownLoadResultDic = null;


        /// <summary>
        /// Started when GetActives begins a fetch and stopped when the offer dialog is first shown,
        /// so LoadingCloudTime measures whole seconds from fetch to display.
        /// </summary>
        private Stopwatch swall = new Stopwatch();
        public static ActivityViewModel Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the first test from each
                // building an instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ActivityViewModel();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Any exception here is swallowed, so Instance still yields an object even when the
        /// language service lookup fails.
        /// </summary>
        private ActivityViewModel()
        {
            try
            {
                DownLoadResultDic = new Dictionary<string, bool>();
                DownLoadResultDic.Clear();
                this.lang = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
                this.lang.LanguageChangedEvent += this.Lang_LanguageChangedEvent;

                client.Timeout = new TimeSpan(0, 0, 30);
            }
            catch
            {
            }
        }

        /// <summary>
        /// For the two listed sites nothing happens. Otherwise the new culture goes to the agent,
        /// listeners are told, and UpdateContent runs on a pool thread because it makes blocking
        /// HTTP and image requests.
        /// </summary>
        private void Lang_LanguageChangedEvent(object sender, AppService.Component.LanguageChangedEventArgs e)
        {
            string site = AppService.Component.Components.AppConfig.Site.ToLower();
            if (site.Equals("tscn") || site.Equals("nxzsw"))
            {
                return;
            }
            var culture = e.NewValue.Culture;
            AgentSupportImpl.Instance().ChangedLanguage(culture);
            ActionGettedInfo?.Invoke();

            Task.Run(() =>
            {
                UpdateContent(3);
            });
        }

        //剩余时间事件
        public event Action<int, int, int, int> ActionRemainingTime;

        /// <summary>
        /// Reads the Version property of the first Win32_OperatingSystem instance through WMI and
        /// keeps only major and minor, so "10.0.19045" becomes "10.0". Any failure or unparseable
        /// value gives an empty string.
        /// </summary>
        private static string GetOSVersion()
        {
            try
            {
                Version version;
                if (Version.TryParse(new ManagementClass("Win32_OperatingSystem").GetInstances().Cast<ManagementObject>().Select(p => p.Properties["Version"].Value).FirstOrDefault()?.ToString(), out version))
                {
                    return $"{version.Major}.{version.Minor}";
                }
            }
            catch //get os version error
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// An empty OS version falls back to "10.0". On a 64-bit OS the result begins "Mozilla/5.0
        /// (Windows NT 10.0; Win64; x64)".
        /// </summary>
        private static string GetHttpUserAgent()
        {
            var os_version = GetOSVersion();
            os_version = string.IsNullOrWhiteSpace(os_version) ? "10.0" : os_version;
            var bit = Environment.Is64BitOperatingSystem ? "; Win64; x64" : string.Empty;
            var agent = $"Mozilla/5.0 (Windows NT {os_version}{bit}) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/86.0.4240.75 Safari/537.36";
            return agent;
        }

        /// <summary>
        /// Sends a blocking GET and returns the body decoded as UTF-8. It returns an empty string
        /// when the network is down or on any error, which callers read as "no offer". A new cookie
        /// container is made for each request, so no cookies carry over.
        /// </summary>
        private string Get(string url)
        {
            try
            {
                //前置条件 网络请求可用

                if (!NetworkStatus.IsAvailable)
                {
                    return string.Empty;
                }


                string result = string.Empty;
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                CookieContainer cookieContainer = new CookieContainer();

                request.CookieContainer = cookieContainer;
                request.Method = "GET";
                request.ContentType = "application/json";
                request.UserAgent = GetHttpUserAgent();
                request.KeepAlive = false;
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    result = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error("Get url info", ex);
                return string.Empty;
            }

        }

        /// <summary>
        /// Keeps a persisted start counter. A missing file is created holding "1", an empty file is
        /// written as 1, and "4" becomes "5". Non-numeric content makes int.Parse throw, which is
        /// logged and leaves the file unchanged.
        /// </summary>
        private void WriteStartTimes()
        {
            try
            {

                var folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Peldabex", "UltdataAct");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                var filepath = Path.Combine(folder, "StartTime.txt");
                if (File.Exists(filepath))
                {
                    string content = WriteReadDataHelper.ReadData(filepath, false);

                    var times = string.IsNullOrEmpty(content) ? 1 : int.Parse(content) + 1;

                    WriteReadDataHelper.WriteData(filepath, times.ToString());
                }
                else
                {
                    int times = 1;
                    using (FileStream file = File.Create(filepath))
                    {
                        byte[] by = Encoding.UTF8.GetBytes(times.ToString());
                        file.Write(by, 0, by.Length);
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Activity Error {0}", ex);
            }
        }

        /// <summary>
        /// Does nothing for registered copies and the two listed sites. The start is counted before
        /// the network check, so offline starts also count towards the two-start threshold for the
        /// banner.
        /// </summary>
        public void GetActives(int productCode = 3)
        {
            string site = AppService.Component.Components.AppConfig.Site.ToLower();
            if (CommonRegister.Helpers.RegisterHelper.IsRegsitered() || site.Equals("tscn") || site.Equals("nxzsw"))
            {
                return;
            }


            WriteStartTimes();

            bool isNetAvaiable = NetworkStatus.IsAvailable;
            if (isNetAvaiable)
            {
                if (isGetting)
                {
                    return;
                }
                isGetting = true;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        swall.Start();
                        int pid = AgentSupportImpl.Instance().GetPID();
                        string url = string.Format(@"https://activity.service.example/api/v1/mapbox/activityInfo?productCode={0}&pid={1}", productCode, pid);
                        string content = Get(url);
                        sw.Stop();
                        // Integer division truncates, so 2,999 ms is reported as "2".
                        var second = sw.ElapsedMilliseconds / 1000;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.GetCloudTime, second.ToString());
                        // The language flag is only written to the log.
                        string lang = GetLangFlag();
                        // Braces are swapped for &lt; and &gt; only in the logged copy. The "null"
                        // check uses this copy too, which gives the same result because "null"
                        // contains no braces.
                        string cstr = content.Replace("{", "&lt;").Replace("}", "&gt;");
                        _logger.Info($"Current Language={lang}, Request url:{url},Response str={cstr}");
                        isGetting = false;
                        if (!string.IsNullOrWhiteSpace(content) && !cstr.Equals("null"))
                        {
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.GetCloudResult, "Successful");
                            _activityInfo = content.JsonDerialize<ActivityInfo>();
                            if (_activityInfo != null)
                            {
                                // Deadline holds Unix seconds as text. The 1970 epoch is converted
                                // to local time, so adding the seconds yields the local deadline.
                                // An unparseable deadline leaves 0, which puts ExpiredDate at the
                                // epoch and marks the offer as expired.
                                DateTime timeStampStartDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                                double.TryParse(_activityInfo.Deadline, out double unixTimeStamp);
                                ExpiredDate = timeStampStartDate.AddSeconds(unixTimeStamp);
                                // An expired offer is dropped, so HasActivity returns false. A
                                // live one starts the one-second countdown.
                                if (DateTime.Now > ExpiredDate)
                                {
                                    _activityInfo = null;
                                }
                                else
                                {
                                    StartThread();
                                }
                            }
                        }
                        else
                        {
                            // With no usable response, the banner appears only from the second
                            // recorded start on. A missing or non-numeric counter counts as fewer
                            // than two.
                            int count;
                            string writedtimes = GetWritedTimes();
                            if (int.TryParse(writedtimes, out count) && count >= 2)
                            {
                                ShowInnerView();
                            }

                            _logger.Info("Get Activities Failed,activity json is null!!!!!!!!!!!!!!!!!!!!!!!!!!");
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.GetCloudResult, "Failed");
                        }
                        // UpdateContent sends its own request instead of reusing content, then
                        // shows the offer, shows the banner or closes the dialog.
                        ActionGettedInfo?.Invoke();
                        UpdateContent(3);
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else
            {
                _logger.Error($"isNetAvailable = {isNetAvaiable}");
                string writedtimes = GetWritedTimes();
                int count;
                if (!string.IsNullOrEmpty(writedtimes) && int.TryParse(writedtimes, out count) && count >= 2)
                {
                    ShowInnerView();
                }
            }
        }

        /// <summary>
        /// Same path that WriteStartTimes writes to; returns the raw counter text.
        /// </summary>
        private string GetWritedTimes()
        {
            var filepath = Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Peldabex", "UltdataAct"), "StartTime.txt");
            return WriteReadDataHelper.ReadData(filepath, false);
        }

        /// <summary>
        /// Recomputes ExpiredDate from the offer and restarts the timer, which replaces any timer
        /// already running.
        /// </summary>
        private void RefreshCountDown(ActivityInfo act)
        {
            try
            {
                DateTime timeStampStartDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                double.TryParse(act.Deadline, out double unixTimeStamp);
                ExpiredDate = timeStampStartDate.AddSeconds(unixTimeStamp);
                InitRemainTimeTimer();
            }
            catch (Exception ex)
            {
                _logger.Error("RefreshCountDown", ex);
            }

        }

        /// <summary>
        /// Runs on worker threads. It fetches, parses, checks the deadline, downloads the picture
        /// and only then touches the UI through the dispatcher.
        /// </summary>
        private void UpdateContent(int productCode = 3)
        {
            try
            {
                string site = AppService.Component.Components.AppConfig.Site.ToLower();
                if (CommonRegister.Helpers.RegisterHelper.IsRegsitered() || site.Equals("tscn") || site.Equals("nxzsw"))
                {
                    return;
                }


                int pid = AgentSupportImpl.Instance().GetPID();
                string url = string.Format(@"https://activity.service.example/api/v1/mapbox/activityInfo?productCode={0}&pid={1}", productCode, pid);
                string content = Get(url);


                // With no offer, the held offer is cleared. From the second start on the banner
                // replaces the dialog content, otherwise the dialog is closed, so an offer shown
                // earlier disappears after a language change.
                if (string.IsNullOrWhiteSpace(content) || content.Equals("null"))
                {
                    _activityInfo = null;
                    int count;
                    string writedtimes = GetWritedTimes();
                    if (int.TryParse(writedtimes, out count) && count >= 2)
                    {
                        ShowInnerView();
                    }
                    else
                    {
                        CommonDialog.CloseWin();
                    }
                    return;
                }

                var sw = new Stopwatch();
                sw.Start();
                ActivityInfo act = content.JsonDerialize<ActivityInfo>();
                _activityInfo = act;

                DateTime timeStampStartDate = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                double.TryParse(_activityInfo.Deadline, out double unixTimeStamp);
                ExpiredDate = timeStampStartDate.AddSeconds(unixTimeStamp);
                // Past the deadline, no offer picture is shown. Only the banner may appear, from
                // the second start on.
                if (DateTime.Now > ExpiredDate)
                {
                    int count;
                    string writedtimes = GetWritedTimes();
                    if (int.TryParse(writedtimes, out count) && count >= 2)
                    {
                        ShowInnerView();
                    }
                    return;
                }


                string imgpath;
                // Always saved under the base name "activity"; imgpath receives the actual file
                // used.
                bool result = SaveImage(act.Backgroundpicture, "activity", out imgpath);
                sw.Stop();
                // Covers parsing plus the picture download, truncated to whole seconds.
                var second = sw.ElapsedMilliseconds / 1000;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.LoadingPictureTime, second.ToString());
                if (result)
                {
                    // The countdown restarts from the new deadline before display.
                    // Dispatcher.Invoke is needed because the view must be built on the UI thread,
                    // and it blocks this worker until the dialog call returns.
                    RefreshCountDown(act);
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            CommonDialog.ShowContent(new CloudView(ImageHelper.GetBitmapImageFromFilePath(imgpath)), 450d, null);
                            // Reported only while swall is running, that is after GetActives
                            // started it and before the first display stopped it.
                            if (swall.IsRunning)
                            {
                                swall.Stop();
                                second = swall.ElapsedMilliseconds / 1000;
                                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.LoadingCloudTime, second.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("GetImage From path Failed", ex);
                        }
                    }));
                }
                else
                {
                    _logger.Info("DownLoad Image Failed");
                    int count;
                    string writedtimes = GetWritedTimes();
                    if (int.TryParse(writedtimes, out count) && count >= 2)
                    {
                        ShowInnerView();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("UpdateContent", ex);
            }
        }

        /// <summary>
        /// Returns false with an empty path when offline or on any error. The picture stream is
        /// decoded into a Bitmap and saved to the chosen path.
        /// </summary>
        public bool SaveImage(string url, string filename, out string imgpath)
        {
            try
            {
                if (!NetworkStatus.IsAvailable)
                {
                    imgpath = string.Empty;
                    return false;
                }


                string localpath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                string folder = Path.Combine(localpath, "Peldabex", "UltdataAct");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                imgpath = Path.Combine(folder, filename + ".png");

                // Suffix counter for fallback names.
                int num = 1;
                //file is lock
                while (File.Exists(imgpath))
                {
                    // An existing file is deleted so the name can be reused. If deletion throws,
                    // the loop moves on to "activity(1).png", then "activity(2).png", until it
                    // finds a free name or a file it can delete.
                    try
                    {
                        File.Delete(imgpath);
                    }
                    catch
                    {
                        imgpath = System.IO.Path.Combine(folder, string.Format("{0}({1}).png", filename, num));
                        num++;
                    }
                }
                using (WebClient client = new WebClient())
                {
                    Stream stream = client.OpenRead(url);
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);
                    if (bitmap != null)
                    {
                        bitmap.Save(imgpath);
                    }
                    stream.Flush();
                    stream.Close();
                }

                _logger.Info("DownLoad Image Success!");
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("SaveImage {0}", ex);
                imgpath = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Without an offer from the server, the program's own banner is shown in the same dialog
        /// as the offer; the callers run on worker threads too.
        /// </summary>
        private void ShowInnerView()
        {
            Application.Current.Dispatcher.Invoke(() => CommonDialog.ShowContent(new InnerView(), 450d, null));
        }
        /// <summary>
        /// True while a parsed offer is held. Both fetch paths set it, and GetActives clears it for
        /// an expired offer.
        /// </summary>
        public bool HasActivity()
        {
            if (_activityInfo != null)
            {
                return true;
            }
            return false;
        }

        public ActivityInfo CurrentAct
        {
            get
            {
                return _activityInfo;
            }
        }

        /// <summary>
        /// Lowercases the current culture name and drops a leading "zh": "zh-CN" gives "-cn", and
        /// "en-US" gives "en-us".
        /// </summary>
        private string GetLangFlag()
        {
            string flag = App.CurrentLang.Name;
            flag = flag.ToLower();
            if (flag.StartsWith("zh"))
            {
                flag = flag.Remove(0, 2);
            }
            return flag;
        }

        private ActivityInfo _activityInfo;
        /// <summary>
        /// Local-time deadline shared by both fetch paths, RefreshCountDown and the timer tick.
        /// </summary>
        private DateTime ExpiredDate;
        #region 显示 倒计时时间 

        /// <summary>
        /// Invoked after GetActives finishes its fetch and on a language change, on whichever
        /// thread ran that code.
        /// </summary>
        public Action ActionGettedInfo;
        private Timer _timer;
        /// <summary>
        /// Any previous timer is stopped and disposed first, so only one countdown ticks, once a
        /// second.
        /// </summary>
        private void InitRemainTimeTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
            _timer = new Timer(1000);
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;
            _timer.Start();
            _timer.AutoReset = true;  //回调多次执行
        }

        /// <summary>
        /// Stops and releases the countdown; does nothing when no timer exists.
        /// </summary>
        public void KillRemainTimeTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Elapsed runs on a pool thread, so handlers of ActionRemainingTime must marshal to the UI
        /// themselves. For 1 day 2:03:04.6 left it passes (1, 2, 3, 4); after the deadline it
        /// passes four zeros.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            var time = (Instance.ExpiredDate - DateTime.Now);
            int day = 0, hour = 0, minutes = 0, second = 0;
            if (time.TotalSeconds > 0)
            {
                day = time.Days;
                hour = time.Hours;
                minutes = time.Minutes;
                second = time.Seconds;
            }
            ActionRemainingTime?.Invoke(day, hour, minutes, second);
        }

        /// <summary>
        /// Only starts the countdown timer.
        /// </summary>
        private void StartThread()
        {
            InitRemainTimeTimer();
        }

        #endregion
    }

    /// <summary>
    /// {"banner":"banner.png","backgroundpicture":"fk.png","text":"英文"} 
    /// </summary>
    public class ActivityInfo
    {
        public string Banner { get; set; }
        /// <summary>
        /// URL of the picture that SaveImage downloads and the offer dialog shows.
        /// </summary>
        public string Backgroundpicture { get; set; }
        public string Text { get; set; }//预留
        public string Remaining { get; set; }
        /// <summary>
        /// Unix time in seconds as text, read with double.TryParse; the other string fields are not
        /// read in this class.
        /// </summary>
        public string Deadline { get; set; }
    }
}
