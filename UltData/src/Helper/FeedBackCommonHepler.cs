/*
 * Connects a shared feedback library to this application. The static constructor runs Init once,
 * before ShowFeedBackDialog first executes. Init registers a logger and the success and warning
 * image URIs, then attaches CommonAction handlers that return the logs folder path, send mail, and
 * open the customer-center, support and order-change links through AgentSupportImpl.
 * ShowFeedBackDialog then opens the feedback window in the current culture, passing the optional
 * text.
 */
using AppService.Component;
using CommonLibrary.Models;
using DllWrapper.FeedBack;
using FeedbackCommon.Helpers;
using FeedbackCommon.Models;
using System;
using System.IO;
using TS.Base;
using TSCommon;

namespace UltData.Helper
{
    public class FeedBackCommonHepler
    {
        static FeedBackCommonHepler()
        {
            Init();
        }

        protected static void Init()
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            ResourceDictionaryHelper.InitLogger(new CommonLogImpl());
            ResourceDictionaryHelper.SuccessImagePath = "pack://application:,,,/UltData;component/Themes/Images/FeedBack/OK.png";
            ResourceDictionaryHelper.ErrorImagePath = "pack://application:,,,/UltData;component/Themes/Images/FeedBack/Warn.png";
            // Handlers are attached with +=, so each further call to Init would add another
            // subscription to every event.
            CommonAction.CompressLog += () => logPath;
            CommonAction.SendMailFunc += (p) => AgentSupportImpl.Instance().SendMail(p.UserEmailAddress, p.MailContent, p.AttachmentPath);
            CommonAction.CustomerCenterAction += () => AgentSupportImpl.Instance().JumpLink(ProductLinkType.CustomerCenter, string.Empty);
            CommonAction.SupportAction += () => AgentSupportImpl.Instance().JumpLink(ProductLinkType.Support, string.Empty);
            CommonAction.OrderFAQAction += () => AgentSupportImpl.Instance().JumpLink(ProductLinkType.ChangeOrder, string.Empty);

        }

        /// <summary>
        /// Reads Application.Current.MainWindow as the dialog owner, so it needs a running WPF
        /// application.
        /// </summary>
        public static void ShowFeedBackDialog(string info = "")
        {
            FeedBackHelper.ShowFeedBackWin(Components.LanSer.CurrentInfo.Culture, info, System.Windows.Application.Current.MainWindow);
        }
    }
}
