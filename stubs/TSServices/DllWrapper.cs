// Stand-in for the maker's DllWrapper library (outside code): the register results, the analytics
// reporter and the feedback mail of its native services. It reports and sends nothing, and finds no
// licence.
using System.Collections.Generic;

namespace DllWrapper.Register
{
    /// <summary>How a registration ended.</summary>
    public enum RegisterResult
    {
        NoBuy,
        Success,
        LoginSuccess,
        DataError1,
        DataError2,
        TimeOut,
        AccountOver,
        BlackList,
        LocalNoCodeError,
        UUIDOver,
        RegError,
        Invalid,
        UseBuyCode,
    }

    public class RegisterInfoModel
    {
        public string RegisterEmail { get; set; }
    }
}

namespace DllWrapper.Weblog
{
    /// <summary>The analytics reporter; it sends nothing.</summary>
    public class WeblogWrapper
    {
        private static readonly WeblogWrapper _instance = new WeblogWrapper();

        public static WeblogWrapper Instance() => _instance;

        public void GAReport(int pid, string category, string action, string label, string appInfo, string email)
        {
        }

        public void GAReportAsyn(int pid, string category, string action, string label, string appInfo, string email)
        {
        }

        public void GAReportAsyn(string gaId, int pid, string category, string action, string label, string appInfo, string email)
        {
        }

        public void MultiLabelGAReportAsyn(int pid, string category, string action, Dictionary<string, string> labels, string appInfo, string email)
        {
        }

        public void CoreFuncReportAsyn(int pid, string coreFunc, string eventType, int stepNum, string category, string action, Dictionary<string, string> labels, string result, string appInfo, string email)
        {
        }

        /// <summary>Checks a licence on this machine; there is none, so no key is given.</summary>
        public bool VerifyRegisterInfoLocal(string email, string password, out string key)
        {
            key = string.Empty;
            return false;
        }
    }

    /// <summary>The background licence check; with no licence to check it reports no result.</summary>
    public class DllWeblog
    {
        private static readonly DllWeblog _instance = new DllWeblog();

        public static DllWeblog Instance() => _instance;

        public event System.Action<object, DllWrapper.Register.RegisterResult> CheckRegisterValidEvent;

        /// <summary>Removes the stored licence; none is stored.</summary>
        public void RemoveRegisterInfo()
        {
        }
    }
}

namespace DllWrapper.FeedBack
{
    public static class FeedBack
    {
        /// <summary>Sends nothing and reports that nothing was sent.</summary>
        public static bool SendMail(int pid, string email, string content, string attachmentPath) => false;
    }
}
