// Stand-in for the maker's feedback library (outside code): the feedback window and the hooks it
// calls back. The window sends feedback to the maker, so it does not open here.
using System;
using System.Globalization;
using System.Windows;
using CommonLibrary.Models;

namespace CommonLibrary.Models
{
    /// <summary>A feedback mail the window asks the program to send.</summary>
    public class FeedbackMailInfo
    {
        public string UserEmailAddress { get; set; }
        public string MailContent { get; set; }
        public string AttachmentPath { get; set; }
    }
}

namespace FeedbackCommon.Models
{
    public static class CommonAction
    {
        /// <summary>Returns the folder of the logs to attach.</summary>
        public static event Func<string> CompressLog;
        public static event Func<FeedbackMailInfo, bool> SendMailFunc;
        public static event Action CustomerCenterAction;
        public static event Action SupportAction;
        public static event Action OrderFAQAction;
    }
}

namespace FeedbackCommon.Helpers
{
    public static class ResourceDictionaryHelper
    {
        public static string SuccessImagePath { get; set; }
        public static string ErrorImagePath { get; set; }

        /// <summary>Takes the program's logger (TS.Base.ILogBase); the stand-in logs nothing.</summary>
        public static void InitLogger(object logger)
        {
        }
    }

    public static class FeedBackHelper
    {
        /// <summary>The feedback window sends to the maker; it does not open.</summary>
        public static void ShowFeedBackWin(CultureInfo culture, string info, Window owner)
        {
        }
    }
}
