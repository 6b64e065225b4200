// Stand-in for the maker's in-app purchase library (outside code): the purchase window and its
// setup. Buying needs the maker's billing servers, so nothing can be bought: the purchase window does
// not open and nothing is reported.
using System;
using System.Windows;

namespace TSEmbeddedPurchase.Services
{
    /// <summary>The program's analytics sink for the purchase window.</summary>
    public interface IGABase
    {
    }

    /// <summary>The program's registration state as the purchase window asks for it.</summary>
    public interface IRegisters
    {
    }
}

namespace TSEmbeddedPurchase.Helpers
{
    using TSEmbeddedPurchase.Services;

    public static class TSChinesePurchaseInitHelper
    {
        public static Action FeedBackFunc;
        public static Action JumpWebBuyFunc;
        public static Action UserAgreementFunc;
        public static Action PrivacyPolicyFunc;
        public static Action UserRegisterSuccesFunc;

        /// <summary>Takes the program's logger (TS.Base.ILogBase); the stand-in logs nothing.</summary>
        public static void InitLogger(object logger)
        {
        }

        public static void InitGABase(IGABase ga)
        {
        }

        public static void InitRegisters(IRegisters registers)
        {
        }
    }

    public static class TSResourceResetHelper
    {
        public static void SetProductMinPid(int pid)
        {
        }

        public static void SetOrderPriceWinBanner(FrameworkElement banner)
        {
        }
    }

    public static class TSChinesePurchaseBaseHelper
    {
        public static string GetTSEmbeddedPurchaseVersion() => string.Empty;

        public static string GetComputerInformation() => string.Empty;

        /// <summary>The purchase window needs the billing servers; it does not open.</summary>
        public static void ShowPurchaseDialog()
        {
        }
    }
}
