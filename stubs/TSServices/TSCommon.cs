// Stand-in for the maker's TSCommon library (outside code): the product links, product ids, mail and
// update hooks of the support agent. It opens no link, sends no mail and knows no product id, so it
// answers 0 and nothing.
using System;
using System.Collections.Generic;

namespace TSCommon
{
    /// <summary>The pages of the maker's site that the program links to.</summary>
    public enum ProductLinkType
    {
        Agreement,
        AppleForgetNotSolve,
        Buy,
        BuyDevice,
        BuyProduct,
        ChangeOrder,
        ContactSupport,
        CustomerCenter,
        CustomerSupport,
        DeviceLimit,
        DiskDiG,
        FAQ,
        FaqForCnReg,
        FeedBack,
        FeedBackProblemEx,
        Help,
        HelpLink,
        OJKHF,
        PPCDiscountBuy,
        Policy,
        ProductPurchase,
        RecoveryMode,
        RecoveryQuestion,
        RegisterLine,
        RegisterSuccess,
        Repairtool,
        ScreenUnlockerTool,
        Support,
        SupportPage,
        Sw_iPart_Landing,
        UltData,
        iTunes_Unlocker,
        support_win_ultdata,
    }

    /// <summary>This product's own pages, cast to <see cref="ProductLinkType"/>.</summary>
    public enum ProductLink_UltData
    {
        Order_FAQ_Link = 1000,
        OrderCenter_Link,
        Origin_Support_Link,
        Order_Query_Link,
    }

    public class AgentSupportImpl
    {
        private static readonly AgentSupportImpl _instance = new AgentSupportImpl();

        public static AgentSupportImpl Instance() => _instance;

        /// <summary>Raised before the updater restarts the program; no updater runs here.</summary>
        public event EventHandler UpdaterInstallWillRelanchHandler;

        /// <summary>Opens the page of <paramref name="type"/>; no page is opened here.</summary>
        public void JumpLink(ProductLinkType type, string source = null)
        {
        }

        public int GetPID() => 0;

        public int GetMainPID() => 0;

        public int GetUpdatePID() => 0;

        public List<int> GetAllPIDs() => new List<int>();

        public void ChangedLanguage(System.Globalization.CultureInfo culture)
        {
        }

        public string GetHomeAddressForAboutShow() => string.Empty;

        /// <summary>Sends nothing and reports that nothing was sent.</summary>
        public bool SendMail(string email, string content, string attachmentPath) => false;
    }
}
