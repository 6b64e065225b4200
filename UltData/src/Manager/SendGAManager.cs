/*
 * Process-wide singleton that sends analytics reports through DllWrapper.Weblog.WeblogWrapper.
 * Each public send method turns its category and action into strings and builds a custom-dimension
 * string, cd1 to cd8. That string combines the cached version, site and channel with the current
 * account flag, country, OS bitness, user id and language. The method then reads the current
 * process id and user email and passes everything to the wrapper's single-label, multi-label or
 * core-function call. The language is kept current through the language service's change event.
 * IsSendGAInfo answers once-only checks, and UploadClose sends one final close report.
 */
using AppService.Component;
using AppService.Core;
using CommonRegister;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows;
using UltData.Helper;

namespace UltData.Manager
{
    public class SendGAManager
    {
        /// <summary>
        /// Created lazily by GetInstance under double-checked locking; the constructor is private.
        /// </summary>
        private static SendGAManager _manager;
        private static readonly object _lock = new object();

        private string strAppName;
        private string strGAid;
        private string strVersion;
        private string strSiteName;
        /// <summary>
        /// iPid and strMail are overwritten on every send, so they only hold the values of the most
        /// recent report.
        /// </summary>
        private string strMail;
        private int iPid = 0;
        private string _strLangues;
        /// <summary>
        /// The channel label is derived once from the site name in the constructor and is sent as
        /// cd8.
        /// </summary>
        private string _strChannel;

        private ILog _logger = LogManager.GetLogger("GAManager");

        //同一个GA上报，中断后2次从头开始测试，但是GA只报一次都会被拦截掉
        private List<string> isSendGAInfoList;
        private ILanguageService _languageSer;

        public static SendGAManager GetInstance()
        {
            if (_manager == null)
            {
                lock (_lock)
                {
                    if (_manager == null)
                    {
                        _manager = new SendGAManager();
                    }
                }
            }
            return _manager;
        }

        private SendGAManager()
        {
            _languageSer = IoC.Get<ILanguageService>();
            if (null != _languageSer)
            {
                // Unsubscribing before subscribing keeps the handler attached only once; without a
                // language service, the language stays at its startup value.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }

            isSendGAInfoList = new List<string>();
            strAppName = Components.AppConfig.Name;
            strGAid = Components.AppConfig.GA_Id;
            strVersion = Components.AppConfig.Version.ToString();
            strSiteName = Components.AppConfig.Site;
            iPid = 0;
            strMail = "";
            _strLangues = Components.LanSer.CurrentInfo.Name;

            // The channel is chosen from the configured site before the override below: "TS"
            // lowercases to "ts" and gives SEO, "Qualalio" gives the Chinese label, and any other
            // site gives PPC.
            string strLowerSiteName = strSiteName.ToLower();
            if (strLowerSiteName == "ts" || strLowerSiteName == "galtanix")
            {
                _strChannel = "SEO";
            }
            else if (strLowerSiteName == "tscn" || strLowerSiteName == "qualalio")
            {
                _strChannel = "中文";
            }
            else
            {
                _strChannel = "PPC";
            }

            // The sub-site checks then replace the site name reported as cd3, while _strChannel
            // keeps the value computed from the original site.
            if (UltData.Helper.SiteConfigHelper.Is4DDiGSubTS())
            {
                strSiteName = "telriRelSubTS";
            }
            else if (UltData.Helper.SiteConfigHelper.Is4DDiGSubGaltaNix())
            {
                strSiteName = "telriRelSubGaltaNix";
            }
        }

        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            // Only the new language's Name is kept; it is sent as cd7 on later reports.
            _strLangues = args.NewValue.Name;
        }

        /// <summary>
        /// 发送GA异步
        /// 所有的GA统计通过该接口调用
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        public void SendGAReportAsyn(GACategory category, GAction action, string label = "")
        {
            try
            {
                // Enum values are sent as their identifiers, except for the two actions renamed
                // below to the names the server expects.
                string strCategory = category.ToString();
                string strAction = action.ToString();

                // 转换为后台要求的名称
                if (strAction == "RegisteredOverdueExpired")
                {
                    strAction = "RegisteredOverdue and Expired";
                }
                else if (strAction == "CallHistory")
                {
                    strAction = "Call History";
                }
                
                //发送GA
                SendGAReport(strCategory,strAction, label);
            }
            catch (Exception ex)
            {
                // Only a MissingMethodException produces a message box; any other exception thrown
                // while sending is dropped here.
                if (ex is MissingMethodException)
                {
                    MessageBox.Show("Please do not replace dll library！");
                }
            }
        }

        /// <summary>
        /// 发送GA 同步/异步
        /// </summary>
        public void SendGAReport(string category, string action, string label = "", bool isAsync = true)
        {
            // Unlike the enum overload, this method has no try/catch, so failures in the helpers
            // or the wrapper reach the caller.
            _logger.Info($"category:{category},action:{action},label:{label}");

            // 定制化判断是否有账户体系3.0月费会员
            string IsActivity = ComRegisterHelper.CanUseFeatureAccountCenterV3(out string _) ? "1" : "0";

            // 国家代码
            string countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

            // 操作系统位数
            bool is64Bit = Environment.Is64BitOperatingSystem;

            // Example: version 1.2.3, account flag 0, site ts, region US and a 64-bit system give
            // &cd1=1.2.3&cd2=0&cd3=ts&cd4=US&cd5=64, followed by cd6 user id, cd7 language and cd8
            // channel.
            string strAppInfo = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}",
                strVersion,
                IsActivity,
                strSiteName,
                countryCode,
                is64Bit ? 64 : 32,
                ComRegisterHelper.GetRegUserIdStr(),
                _strLangues,
                _strChannel);

            // The pid comes from MainProcessIdHelper and is passed to the wrapper with the report,
            // together with the email.
            iPid = AppService.Core.MainProcessIdHelper.Instance().GetPID();

            // 获取电子邮箱
            strMail = ComRegisterHelper.GetUserEmail();
            // A null email is normalised to "" before it reaches the wrapper.
            if (string.IsNullOrEmpty(strMail))
            {
                strMail = "";
            }

            // isAsync chooses between GAReportAsyn and GAReport; UploadClose passes false through
            // SendGAReportSync.
            if (isAsync)
            {
                DllWrapper.Weblog.WeblogWrapper.Instance().GAReportAsyn(iPid, category, action, label, strAppInfo, strMail);
            }
            else
            {
                DllWrapper.Weblog.WeblogWrapper.Instance().GAReport(iPid, category, action, label, strAppInfo, strMail);
            }
        }

        /// <summary>
        /// 发送GA异步
        /// 所有的GA统计通过该接口调用
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        public void SendGAReportAsyn(GACategory category, string action, string label = "")
        {
            //发送GA
            SendGAReport(category.ToString(), action, label, true);
        }

        /// <summary>
        /// 发送多label的GA 0913
        /// 异步
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public void SendMultiLabelGAReportAsyn(GACategory category, GAction action, Dictionary<string, string> labels)
        {
            // Logging happens before the null check, so a null labels dictionary is still logged,
            // as null, and then nothing is sent.
            _logger.Info($"GACategory:{category},action:{action},labels:{JsonConvert.SerializeObject(labels)}");
            try
            {
                //传入的参数不能为空
                if (null == labels)
                {
                    return;
                }

                //发送GA
                SendMultiLabelGAReportAsynNew(category.ToString(), action.ToString(), labels);
            }
            catch (Exception ex)
            {
                if (ex is MissingMethodException)
                {
                    MessageBox.Show("Please do not replace dll library！");
                }
            }
        }

        // 兼容新版GA接口【统一新增新变量传递】2023-09-25
        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public void SendMultiLabelGAReportAsynNew(string category, string action, Dictionary<string, string> labels)
        {
            // Builds the app info, pid and email the same way as SendGAReport, but every exception
            // is swallowed and nothing is logged.
            try
            {
                // 是否开通账户体系3.0
                string IsActivity = ComRegisterHelper.CanUseFeatureAccountCenterV3(out string _) ? "1" : "0";

                // 国家代码
                string countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

                // 操作系统位数
                bool is64Bit = Environment.Is64BitOperatingSystem;

                string strAppInfo = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}",
                    strVersion,  //cd1-版本
                    IsActivity,  //cd2-是否账户体系3.0
                    strSiteName,  //cd3-网站名称
                    countryCode, // cd4-国家代码
                    is64Bit ? 64 : 32, // cd5-操作系统位数 
                    ComRegisterHelper.GetRegUserIdStr(),// cd6-用户注册uid
                     _strLangues,   // cd7-软件语言
                    _strChannel);  // cd8-渠道


                iPid = AppService.Core.MainProcessIdHelper.Instance().GetPID();

                // 获取电子邮箱
                strMail = ComRegisterHelper.GetUserEmail();
                if (string.IsNullOrEmpty(strMail))
                {
                    strMail = "";
                }

                //异步发送GA
                DllWrapper.Weblog.WeblogWrapper.Instance().MultiLabelGAReportAsyn(iPid, category, action, labels, strAppInfo, strMail);
            }
            catch (Exception)
            {
                
            }

        }

        /// <summary>
        /// 发送多label的coreFunc 0913
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public void SendMultiCoreFuncLabelGAReportAsyn(CoreFunc coreFunc, string eventType, int stepNum, GACategory category, GAction action, Dictionary<string, string> labels = null, string result_lable = null)
        {
            _logger.Info($"coreFunc:{coreFunc},GACategory:{category},action:{action},labels:{JsonConvert.SerializeObject(labels)}");
            try
            {
                //传入的参数不能为空
                if (null == labels)
                {
                    // labels defaults to null, so a call that omits it returns here and sends no
                    // report.
                    return;
                }

                // 统计购买点击次数
                if (category == GACategory.AllPurchase && action == GAction.Click_Buy)
                {
                    // For AllPurchase and Click_Buy, the click time is stored in config as
                    // yyyy-MM-dd HH.mm.ss: GA_FirstClickBuy only while it is still empty, and
                    // GA_LastClickBuy on every such click.
                    string clickBuyTime = TimeHelper.ToStr(DateTime.Now, "yyyy-MM-dd HH.mm.ss");
                    if(string.IsNullOrEmpty(ConfigHelper.GetKeyValue("GA_FirstClickBuy")))
                    {
                        ConfigHelper.AddKey("GA_FirstClickBuy", clickBuyTime);
                    }
                    ConfigHelper.AddKey("GA_LastClickBuy", clickBuyTime);
                }

                // 是否开通账户体系3.0
                string IsActivity = ComRegisterHelper.CanUseFeatureAccountCenterV3(out string _) ? "1" : "0";

                // 国家代码
                string countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

                // 操作系统位数
                bool is64Bit = Environment.Is64BitOperatingSystem;

                string strAppInfo = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}",
                    strVersion,  //cd1-版本
                    IsActivity,  //cd2-是否账户体系3.0
                    strSiteName,  //cd3-网站名称
                    countryCode, // cd4-国家代码
                    is64Bit ? 64 : 32, // cd5-操作系统位数 
                    ComRegisterHelper.GetRegUserIdStr(),// cd6-用户注册uid
                     _strLangues,   // cd7-软件语言
                    _strChannel);  // cd8-渠道


                iPid = AppService.Core.MainProcessIdHelper.Instance().GetPID();

                // 获取电子邮箱
                strMail = ComRegisterHelper.GetUserEmail();
                if (string.IsNullOrEmpty(strMail))
                {
                    strMail = "";
                }

                //异步发送GA
                DllWrapper.Weblog.WeblogWrapper.Instance().CoreFuncReportAsyn(iPid, coreFunc.ToString(), eventType, stepNum, category.ToString(), action.ToString(), labels, result_lable, strAppInfo, strMail);
            }
            catch (Exception ex)
            {
                // As in the other senders, only a MissingMethodException is surfaced, with a
                // message box; other failures are dropped.
                if (ex is MissingMethodException)
                {
                    MessageBox.Show("SendMultiCoreFuncLabelGAReportAsyn do not replace dll library！");
                }
            }
        }


        /// <summary>
        /// Static, so iCloud core-function reports from all threads run through the method below
        /// one at a time.
        /// </summary>
        private static readonly object _gaSendLock = new object();

        /// <summary>
        /// iCloud core func ga
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public void iCloudCommonSendMultiCoreFuncLabelGAReportAsyn(string coreFunc, string eventType, int stepNum, string category, string action, Dictionary<string, string> labels, string result_lable = null)
        {
            // Held across the whole build-and-send, so another iCloud report cannot overwrite the
            // shared iPid and strMail fields in the middle of a call.
            lock (_gaSendLock)
            {
                // 打印日志
                try
                {
                    // Logging has its own try, so a failure in serialising or logging does not
                    // stop the report.
                    _logger.Info($"coreFunc:{coreFunc},GACategory:{category},action:{action},labels:{JsonConvert.SerializeObject(labels)}");
                }
                catch (Exception)
                {
                    // ignored
                }
                try
                {
                    //传入的参数不能为空
                    if (null == labels)
                    {
                        // Unlike SendMultiCoreFuncLabelGAReportAsyn, a null labels value is
                        // replaced by an empty dictionary, and the report is still sent.
                        labels = new Dictionary<string, string>();
                    }

                    // 是否开通账户体系3.0
                    string IsActivity = ComRegisterHelper.CanUseFeatureAccountCenterV3(out string _) ? "1" : "0";

                    // 国家代码
                    string countryCode = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;

                    // 操作系统位数
                    bool is64Bit = Environment.Is64BitOperatingSystem;

                    string strAppInfo = string.Format("&cd1={0}&cd2={1}&cd3={2}&cd4={3}&cd5={4}&cd6={5}&cd7={6}&cd8={7}",
                        strVersion,  //cd1-版本
                        IsActivity,  //cd2-是否账户体系3.0
                        strSiteName,  //cd3-网站名称
                        countryCode, // cd4-国家代码
                        is64Bit ? 64 : 32, // cd5-操作系统位数 
                        ComRegisterHelper.GetRegUserIdStr(),// cd6-用户注册uid
                        _strLangues,   // cd7-软件语言
                        _strChannel);  // cd8-渠道


                    iPid = AppService.Core.MainProcessIdHelper.Instance().GetPID();

                    // 获取电子邮箱
                    strMail = ComRegisterHelper.GetUserEmail();
                    if (string.IsNullOrEmpty(strMail))
                    {
                        strMail = "";
                    }

                    //异步发送GA
                    DllWrapper.Weblog.WeblogWrapper.Instance().CoreFuncReportAsyn(iPid, coreFunc.ToString(), eventType,
                        stepNum, category.ToString(), action, labels, result_lable, strAppInfo,
                        strMail);
                }
                catch (Exception ex)
                {
                    if (ex is MissingMethodException)
                    {
                        MessageBox.Show("SendMultiCoreFuncLabelGAReportAsyn do not replace dll library！");
                    }
                }
            }
        }

        /// <summary>
        /// Sends synchronously only when isAsync is false, since the default true takes the async
        /// path; unlike SendGAReportAsyn, nothing here catches exceptions.
        /// </summary>
        public void SendGAReportSync(GACategory category, GAction action, string label = "", bool isAsync = true)
        {
            string strCategory = category.ToString();
            string strAction = action.ToString();

            // 转换为后台要求的名称
            if (strAction == "RegisteredOverdueExpired")
            {
                strAction = "RegisteredOverdue&amp;Expired";
            }
            else if (strAction == "CallHistory")
            {
                strAction = "Call History";
            }
            //发送GA
            SendGAReport(strCategory, strAction, label, isAsync);
        }

        /// <summary>
        /// Accepts the state and does nothing with it.
        /// </summary>
        public void SetRegisterState(bool state)
        {
            
        }

        /// <summary>
        /// 是否已经发送了GA
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        [Obsolete("未考虑到不同类别相同事件的情况，建议使用GALabel相关接口")]
        public bool IsSendGAInfo(GAction action)
        {
            bool flag;
            string strAction = action.ToString();
            // Returns true and records the action name the first time, and false afterwards; the
            // string overload below uses the same list, so GAction.Close and "Close" share one
            // entry.
            if (isSendGAInfoList.Contains(strAction))
            {
                flag = false;
            }
            else
            {
                flag = true;
                isSendGAInfoList.Add(strAction);
            }

            return flag;
        }

        //仅用一次
        public bool IsSendGAInfo(string strAction)
        {
            bool flag;
            // Example: "Scan" returns true on its first call and false on every later call for the
            // life of the manager.
            if (isSendGAInfoList.Contains(strAction))
            {
                flag = false;
            }
            else
            {
                flag = true;
                isSendGAInfoList.Add(strAction);
            }

            return flag;
        }

        private bool _isUploadClose;
        public void UploadClose()
        {
            // Runs at most once per manager; later calls return immediately.
            if(_isUploadClose) return;
            _isUploadClose = true;
            App app = Application.Current as App;
            if (app != null)
            {
                // The program instance lock is released before the close report is sent.
                app.ReleaseProgramInstanceLock();
            }
            // isAsync false routes the report through the wrapper's GAReport rather than
            // GAReportAsyn.
            SendGAReportSync(GACategory.CrashRate, GAction.Close, "", false);
        }
    }
}
