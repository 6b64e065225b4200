// Stand-in for the maker's register library (outside code): the hooks the register window calls back.
// The window does not open here, so they are kept and not called.
using System;
using DllWrapper.Register;
using LibcurlCLR;

namespace CommonRegister.Helpers
{
    public enum EnumBuyType
    {
        TsProtocol,
    }

    public static class CommonUrlAction
    {
        public static Action<string> OpenBrowserAction;
        public static Action OrderFAQAction;
        public static Action<EnumBuyType> BuyProductAction;
        public static Action CustomerCenterAction;
        public static Action SupportAction;
        public static Action RegisterQueryAction;
        public static Action ThanksRegisterAction;
        public static Action UnRegisterSuccessAction;
        public static Action<RegisterResult, RegisterInfoModel> RegisterStateChangedAction;
        public static Action<string, string, string> GACollectAction;

        /// <summary>The HTTP client the register window would send its requests through.</summary>
        public static void InitHttpRequest(IHttpRequestBase http)
        {
        }
    }
}
