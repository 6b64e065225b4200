/*
 * Sets up the embedded iCloud recovery module once per process and connects its requests back to
 * this application. Under a lock, PreInitialize sets the module and log folders and picks the
 * server region from the configured site. It then resets the module's images and accent colour,
 * passes product and brand details, loads the current language and subscribes handlers to the
 * module's action events. Those handlers route purchase, help-link, dialog, analytics, navigation
 * and account-poll requests to the host's services. AttachHost supplies the element that hosts the
 * module, and GetProductName maps the configured site to a display name.
 */
using System;
using System.Windows;
using AppService.Component;
using CommonRegister.Models;
using ICloudRecovery.Module.Helper;
using TS.Common.Helper;
using TSCommon;
using UltData.Dialogs;
using UltData.Manager;

namespace UltData.Helper
{
    internal class iCloudCommonHelper
    {
        private static readonly object _initLock = new object();
        /// <summary>
        /// Set only after every step of PreInitialize succeeds. A call that throws partway leaves
        /// it false, and a later call retries from the start.
        /// </summary>
        private static bool _isInitialized;

        public static void PreInitialize(Window ownerWindow)
        {
            // A null owner returns without taking the lock or marking initialization, so a later
            // call with a real window still runs.
            if (ownerWindow == null) return;

            lock (_initLock)
            {
                if (_isInitialized) return;

                try
                {
                    // 1) Initialize iCloud module
                    string modulesPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules", "ICloudRecovery");
                    string logPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                    iCloudPurchaseInitHelper.Initialize(ownerWindow, ownerWindow, modulesPath, logPath);

                    // The comparison uses the lower-cased site name, so any casing of the two
                    // listed sites selects the CN region. Every other site gets GLOBAL. A null
                    // Site throws and ends in the catch below.
                    if (Components.AppConfig.Site.ToLower().Equals("tscn") ||
                        Components.AppConfig.Site.ToLower().Equals("nxzsw"))
                    {
                        iCloudPurchaseInitHelper.SetiCloudServerRegion(ICloudBackupServerRegion.CN);
                        ICR_LogHelper.WriteLog("SetiCloudServerRegion is ICloudBackupServerRegion.CN");
                    }
                    else
                    {
                        iCloudPurchaseInitHelper.SetiCloudServerRegion(ICloudBackupServerRegion.GLOBAL);
                        ICR_LogHelper.WriteLog("SetiCloudServerRegion is ICloudBackupServerRegion.GLOBAL");
                    }

                    // 2) Resources (images + accent)
                    iCloudResourceResetHelper.SetiCloudWebImg(null);
                    iCloudResourceResetHelper.SetCloudBackupImg(null);
                    iCloudResourceResetHelper.SetMainSelectBGImg(null);
                    iCloudResourceResetHelper.SetCloudBackupImg(null);

                    iCloudResourceResetHelper.SetGetBackupFieFailImg(null);
                    iCloudResourceResetHelper.SetGetBackupFileNetErrorFailImg(null);
                    iCloudResourceResetHelper.SetGetBackupFileSuccessImg(null);
                    iCloudResourceResetHelper.SetGetBackupListImg(null);
                    iCloudResourceResetHelper.SetGetBakupListNullImgImg(null);
                    iCloudResourceResetHelper.SetGetBackupListFailImg(null);

                    iCloudResourceResetHelper.SetAccentcolor("#3883FE");

                    // 3) Product info
                    var pi = new CommonProductInfo { Product = GetProductName() };
                    var registerInfo = ObjSerializer.JsonFileToObject<ProductInfo>(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "register.json"));
                    // When register.json is missing or has no brand, the brand falls back to
                    // "Peldabex".
                    pi.Brand = registerInfo?.Brand ?? "Peldabex";
                    // ProductName repeats Product, which came from GetProductName.
                    pi.ProductName = pi.Product;
                    iCloudResourceResetHelper.SetProductInfo(pi);

                    // 4) Language
                    iCloudPurchaseInitHelper.InitLanguageResource(Components.LanSer.CurrentInfo.Culture);
                    // Each subscription is removed before it is added, so a PreInitialize retried
                    // after a failure attaches each handler once, not twice.
                    Components.LanSer.LanguageChangedEvent -= LanSer_LanguageChangedEvent;
                    Components.LanSer.LanguageChangedEvent += LanSer_LanguageChangedEvent;

                    iCloudMethodAction.BuyAction -= ICloudMethodAction_BuyAction;
                    iCloudMethodAction.BuyAction += ICloudMethodAction_BuyAction;

                    iCloudMethodAction.ShowRegisterLimitDialog -= ICloudMethodAction_ShowRegisterLimitDialog;
                    iCloudMethodAction.ShowRegisterLimitDialog += ICloudMethodAction_ShowRegisterLimitDialog;

                    iCloudMethodAction.RequestICloudAccountLimit -= ICloudMethodAction_RequestICloudAccountLimit;
                    iCloudMethodAction.RequestICloudAccountLimit += ICloudMethodAction_RequestICloudAccountLimit;

                    iCloudMethodAction.iCloudOnGaNotify -= ICloudMethodAction_iCloudOnGaNotify;
                    iCloudMethodAction.iCloudOnGaNotify += ICloudMethodAction_iCloudOnGaNotify;

                    iCloudMethodAction.AppleSupportAction -= ICloudMethodAction_AppleSupportAction;
                    iCloudMethodAction.AppleSupportAction += ICloudMethodAction_AppleSupportAction;

                    iCloudMethodAction.ForgetAction -= ICloudMethodAction_ForgetAction;
                    iCloudMethodAction.ForgetAction += ICloudMethodAction_ForgetAction;

                    iCloudMethodAction.TwoStepVerifyAction -= ICloudMethodAction_TwoStepVerifyAction;
                    iCloudMethodAction.TwoStepVerifyAction += ICloudMethodAction_TwoStepVerifyAction;

                    iCloudMethodAction.NavigateHomeAction -= ICloudMethodAction_NavigateHome;
                    iCloudMethodAction.NavigateHomeAction += ICloudMethodAction_NavigateHome;

                    iCloudMethodAction.AccountCenterPoll -= ICloudMethodAction_AccountCenterPoll;
                    iCloudMethodAction.AccountCenterPoll += ICloudMethodAction_AccountCenterPoll;
                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the caller cannot tell whether
                    // initialization succeeded; only _isInitialized reflects it.
                    ICR_LogHelper.WriteLog("iCloudPreInitialize is error:", ex);
                }
            }
        }

        private static void ICloudMethodAction_AccountCenterPoll()
        {
            ComRegisterHelper.StartAccountCenterPoll();
        }

        private static void ICloudMethodAction_TwoStepVerifyAction()
        {
            // Each help handler opens the help link selected by a fixed topic key.
            new AgentSupportImpl().JumpLink(ProductLinkType.HelpLink, "TwoStepVerify");
        }

        private static void ICloudMethodAction_ForgetAction()
        {
            new AgentSupportImpl().JumpLink(ProductLinkType.HelpLink, "ForgetApple");
        }

        private static void ICloudMethodAction_AppleSupportAction()
        {
            new AgentSupportImpl().JumpLink(ProductLinkType.HelpLink, "HelpFromApple");
        }

        private static void ICloudMethodAction_NavigateHome()
        {
            // MainView is assigned twice: first a new HomeView bound to the main view model, then
            // the shared view held in CommonVar.MainView. The second value is the one left in
            // place.
            UltData.ViewModels.MainViewModel.Instance.MainView = new UltData.Views.HomeView() { DataContext = UltData.ViewModels.MainViewModel.Instance };
            UltData.ViewModels.MainViewModel.Instance.MainView = UltData.Model.CommonVar.MainView;
        }

        private static void ICloudMethodAction_iCloudOnGaNotify(iCloudGaNotifyEventArgs obj)
        {
            var vSendGAManager = SendGAManager.GetInstance();
            // There are three cases. A function name sends a labelled multi-core report. With no
            // function name and no labels, a single report with an empty label is sent. Otherwise
            // the labels go out as a multi-label report.
            if (obj.Func_name != null)
                vSendGAManager.iCloudCommonSendMultiCoreFuncLabelGAReportAsyn(obj.Func_name, null, 0, obj.Category, obj.Action, obj.Labels);
            else if (obj.Labels == null)
                vSendGAManager.SendGAReport(obj.Category, obj.Action, "", true);
            else
                vSendGAManager.SendMultiLabelGAReportAsynNew(obj.Category, obj.Action, obj.Labels);
        }

        /// <summary>
        /// Can be called separately from PreInitialize; a null element is ignored.
        /// </summary>
        public static void AttachHost(FrameworkElement hostElement)
        {
            if (hostElement == null) return;
            iCloudResourceResetHelper.SetHostElement(hostElement);
        }

        private static void LanSer_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // Reloads the module's text for the new culture whenever the host language changes.
            iCloudPurchaseInitHelper.InitLanguageResource(Components.LanSer.CurrentInfo.Culture);
        }

        private static void ICloudMethodAction_RequestICloudAccountLimit(ICloudAccountLimitRequest obj)
        {
            // Answers the request by writing the device limit into the request object instead of
            // returning it.
            obj.LimitNum = ComRegisterHelper.GetDeviceLimitNum();
        }

        private static void ICloudMethodAction_ShowRegisterLimitDialog(RegisterLimitDialogRequest obj)
        {
            var limitDialog = new RegisterLimitDialog
            {
                LimitValue = obj.LimitValue,
                GetShowUpgradeSource = obj.GetShowUpgradeSource,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                GetShowPageSource = obj.GetShowPageSource,
                _isClcikRecover = obj.IsClickRecover,
                dataCount = obj.DataCount
            };
            // ShowDialog blocks the calling handler until the user closes the dialog, which is
            // centred over the application's main window.
            limitDialog.ShowDialog();
        }

        private static void ICloudMethodAction_BuyAction()
        {
            // Uses the shared AgentSupportImpl instance, while the help handlers above each create
            // a new one.
            TSCommon.AgentSupportImpl.Instance().JumpLink(ProductLinkType.BuyProduct, null);
        }

        public static string GetProductName()
        {
            var productName = "UltData";
            // The site is lower-cased and then compared case-insensitively, and a site that
            // matches no branch keeps the default name. A null Site throws here.
            var siteName = AppService.Component.Components.AppConfig.Site.ToLower();
            if (siteName.Equals("galtanix", StringComparison.CurrentCultureIgnoreCase) ||
                siteName.Equals("galtaNixnet", StringComparison.CurrentCultureIgnoreCase))
            {
                productName = "GaltaNix iOS Data Recovery";
            }
            else if (siteName.Equals("tscn", StringComparison.CurrentCultureIgnoreCase) ||
                     siteName.Equals("nxzsw", StringComparison.CurrentCultureIgnoreCase))
            {
                productName = "牛学长苹果数据恢复工具";
            }
            else if (siteName.Equals("4ddignet", StringComparison.CurrentCultureIgnoreCase))
            {
                productName = "telriRel iOS Data Recovery";
            }
            return productName;
        }

    }
}
