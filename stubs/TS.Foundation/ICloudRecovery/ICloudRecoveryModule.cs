// Stand-in for the maker's ICloudRecovery module (outside code): the iCloud sign-in and backup pages that the
// program hosts, and the hooks it hands them. Apple's servers are not here, so the module signs nobody in and
// lists no backup: its entry page says so and offers only the way home, through the program's navigate-home hook.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ICloudRecovery.Module.Helper
{
    public enum ICloudBackupServerRegion
    {
        GLOBAL,
        CN
    }

    /// <summary>The program's name and brand shown on the module's pages.</summary>
    public class CommonProductInfo
    {
        public string Product { get; set; }
        public string ProductName { get; set; }
        public string Brand { get; set; }
    }

    /// <summary>An analytics event the module asks the program to send.</summary>
    public class iCloudGaNotifyEventArgs
    {
        public string Func_name { get; set; }
        public string Category { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> Labels { get; set; }
    }

    /// <summary>The module asks how many iCloud accounts the licence allows; the program fills <see cref="LimitNum"/>.</summary>
    public class ICloudAccountLimitRequest
    {
        public int LimitNum { get; set; }
    }

    /// <summary>The module asks the program to show its registration-limit dialog.</summary>
    public class RegisterLimitDialogRequest
    {
        public string LimitValue { get; set; }
        public bool IsClickRecover { get; set; }
        public int DataCount { get; set; }
        /// <summary>
        /// Where the upgrade was asked for, and from which page: values of the program's own kinds, which the module
        /// hands on without knowing their types.
        /// </summary>
        public dynamic GetShowUpgradeSource { get; set; }
        public dynamic GetShowPageSource { get; set; }
    }

    /// <summary>The hooks between the program and the module.</summary>
    public static class iCloudMethodAction
    {
        public static event Action BuyAction;
        public static event Action AppleSupportAction;
        public static event Action ForgetAction;
        public static event Action TwoStepVerifyAction;
        public static event Action NavigateHomeAction;
        public static event Action AccountCenterPoll;
        public static event Action<RegisterLimitDialogRequest> ShowRegisterLimitDialog;
        public static event Action<ICloudAccountLimitRequest> RequestICloudAccountLimit;
        public static event Action<iCloudGaNotifyEventArgs> iCloudOnGaNotify;

        /// <summary>The module page on show; the entry page, the only one here, has no token.</summary>
        public static object CurrentPageToken { get; private set; } = string.Empty;
        /// <summary>Whether the module is reading the backup list.</summary>
        public static bool isGetBaskuping { get; private set; }
        /// <summary>Whether the module is downloading a backup.</summary>
        public static bool isBaskupDowning { get; private set; }
        /// <summary>Whether the module shows the data of a downloaded backup.</summary>
        public static bool IsDataManageView { get; private set; }

        // Whether the program's licence is paid, and for which account; kept for the module's pages.
        private static bool _isPaid;
        private static string _account;
        private static string _userId;

        public static void UpdatePayStatus(bool isPaid, string account, string userId)
        {
            _isPaid = isPaid;
            _account = account;
            _userId = userId;
        }

        internal static void NavigateHome()
        {
            NavigateHomeAction?.Invoke();
        }
    }

    /// <summary>The analytics labels of the module's last buy click; the module records none.</summary>
    public static class ICR_GAHelper
    {
        public static string Click_Buy_Label1 { get; private set; } = string.Empty;
        public static string Click_Buy_Label2 { get; private set; } = string.Empty;
    }

    public static class ICR_LogHelper
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger("ICloudRecovery");

        public static void WriteLog(string message, Exception exception = null)
        {
            Logger.Info(message, exception);
        }
    }

    /// <summary>Sets the module up inside the program's window.</summary>
    public static class iCloudPurchaseInitHelper
    {
        public static void Initialize(Window mainWindow, Window owner, string modulesPath, string logPath)
        {
        }

        public static void SetiCloudServerRegion(ICloudBackupServerRegion region)
        {
        }

        public static void InitLanguageResource(System.Globalization.CultureInfo culture)
        {
        }
    }

    /// <summary>The pictures, colour and names the module's pages use.</summary>
    public static class iCloudResourceResetHelper
    {
        public static void SetHostElement(FrameworkElement host) { }
        public static void SetProductInfo(CommonProductInfo info) { }
        public static void SetAccentcolor(string color) { }
        public static void SetiCloudWebImg(object image) { }
        public static void SetCloudBackupImg(object image) { }
        public static void SetMainSelectBGImg(object image) { }
        public static void SetGetBackupFieFailImg(object image) { }
        public static void SetGetBackupFileNetErrorFailImg(object image) { }
        public static void SetGetBackupFileSuccessImg(object image) { }
        public static void SetGetBackupListImg(object image) { }
        public static void SetGetBakupListNullImgImg(object image) { }
        public static void SetGetBackupListFailImg(object image) { }
    }
}

namespace ICloudRecovery.Module.Hosting
{
    public static class ICloudRecoveryEntryViewFactory
    {
        /// <summary>The module's first page: Apple's servers cannot be reached here, so it offers only the Home button.</summary>
        public static object CreateEntryView()
        {
            var home = new Button { Content = "Home", HorizontalAlignment = HorizontalAlignment.Center };
            home.Click += (s, e) => Helper.iCloudMethodAction.NavigateHome();
            var page = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            page.Children.Add(new TextBlock { Text = "iCloud recovery cannot reach Apple's servers here.", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 16) });
            page.Children.Add(home);
            return page;
        }
    }
}
