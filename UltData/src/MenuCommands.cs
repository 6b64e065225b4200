/*
 * Exposes the main window's menu, title bar and home page actions as static RelayCommand
 * properties, and every getter builds a new command whose lambda runs when the bound control
 * fires. The purchase, register and title bar commands send click reports through SendGAManager
 * and then call shared helpers: Common.BuyProduct for purchases and ComRegisterHelper for the
 * account center. Other commands open pages through AgentSupportImpl.JumpLink or show dialogs.
 * Purchase and register reports read MainViewModel.Instance.DataRecoveryMode to choose a category
 * for each mode, so that instance must exist before they run. GetCurrentLan maps the active
 * language name to the updater's LanguageType.
 */
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using TS.Common;
using TS.Foundation.Data.Device;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Command;
using TSCommon;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.RecoverFromiTunes;
using UltData.Views.RecoverFromiTunes;
using UpdateCom.Helpers;

namespace UltData
{
    /// <summary>
    /// MenuCommands类。
    /// </summary>
    public static class MenuCommands
    {
        /// <summary>
        /// Starts true and is cleared by the first JumpLinkBuy call, so the DiscountPopup
        /// BuyFromUnique report goes out at most once; nothing here sets it back to true.
        /// </summary>
        private static bool isFlagsGA = true;

        /// <summary>
        /// 点击跳转购买事件
        /// </summary>
        public static event EventHandler ClickBuyEvent;

        /// <summary>
        /// 菜单关于
        /// </summary>
        public static RelayCommand MenuAboutCommand
        {
            get
            {
                // The command parameter is ignored; the dialog is owned by and centered on the
                // main window, and ShowDialog blocks until it closes.
                return new RelayCommand(p =>
                {
                    new AboutDialog { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
                }, null);
            }
        }

        /// <summary>
        /// 菜单升级
        /// </summary>
        public static RelayCommand MenuUpgradeCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // An update-specific product id takes precedence; a value of zero or less
                    // means it is not set, and the general product id is used instead.
                    int pid = TSCommon.AgentSupportImpl.Instance().GetUpdatePID();
                    if (pid <= 0)
                    {
                        pid = TSCommon.AgentSupportImpl.Instance().GetPID();
                    }
                    var service = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
                   
                    LogHelper.WriteLog(string.Format("-=-=CheckUpdateWithMenu pid is {0}", pid));
                        
                    // The current language's culture is passed along, so the update check runs in
                    // the language the user selected.
                    UpdaterHelper.CheckUpdateWithMenu(service.CurrentInfo.Culture, pid, Application.Current.MainWindow);
                }, null);
            }
        }

        /// <summary>
        /// 打开日志
        /// </summary>
        public static RelayCommand OpenLogsCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // The logs folder is looked up under the application base directory; if it
                    // does not exist, the click has no effect.
                    var logPath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "logs");
                    if (logPath.Length > 0 && Directory.Exists(logPath))
                    {
                        // Starting a directory path opens that folder in the shell's file browser.
                        Process.Start(logPath);
                    }
                }, null);
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        public static RelayCommand MenuChangeLanguageCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // The parameter carries the target language name; a null parameter makes
                    // p.ToString() throw, and the catch below logs it.
                    try
                    {
                        var service = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
                        TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                        // The language must change first, because the culture read on the next
                        // line is then the new one, and the three components below are updated
                        // with it.
                        service.ChangeLanguage(p.ToString());
                        CultureInfo cul=service.CurrentInfo.Culture;
                        agent.ChangedLanguage(cul);
                        TSQuestionnaireLib.Helpers.QuestionnaireResourceHelper.InitLanguageResource(cul);
                        ViewModels.Activity.DiscountHelper.LanTextNetUpdata();
                    }
                    catch (Exception ex)
                    {
                        // A failure only gets logged: the steps after the failing one are skipped,
                        // so those components keep their previous language.
                        LogManager.GetLogger(typeof(MenuCommands)).Error(ex);
                    }
                }, null);
            }

        }

        /// <summary>
        /// 菜单购买按钮 statistics
        /// </summary>
        public static RelayCommand MenuBuyCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Account center polling starts before any report is sent or the buy page is
                    // opened.
                    ComRegisterHelper.StartAccountCenterPoll();
                    // Records SettingMenu as the buy source under BuyInfo.
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("SettingMenu", "BuyInfo");
                    // Notifies every listener registered for the BtnBuyClickMessage token.
                    Messenger.Default.Send<bool>(true, "BtnBuyClickMessage");
                    //GA
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromSettingMenuBuy, "");

                    // At most one mode-specific report is sent: FromDevice, FromiTunes,
                    // SystemRepair, FromiCloud and IMBackupRestore each map to their own category
                    // with label Menu, and any other mode sends none.
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BuyClick, "Menu");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiTunes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.BuyClick, "Menu");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.SystemRepair)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BuyClick, "Menu");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiCloud)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BuyClick, "Menu");
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.IMBackupRestore)
                    {
                        IMTypeVM curImType = IMBackRestoreVM.Instance.SelectedItem;
                        // The label is the selected app type; with nothing selected, the
                        // null-conditional yields null and the interpolation turns it into an
                        // empty string.
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.BuyClick, $"{curImType?.IMType}");

                    }

                    // Purchase funnel report with Label1 Direct and Label2 Direct_Menu, which sets
                    // this entry point apart from the title bar's Direct_Titlebar.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Others, null, 0,
                          GACategory.AllPurchase, GAction.Click_Buy,
                          new Dictionary<string, string>() { { "Label1", "Direct" }, { "Label2", "Direct_Menu" } });


                    // The purchase hand-off comes last, after all reports have been queued.
                    Common.BuyProduct(ClickFunctionType.Menu, CoreFunc.Menu, BuyJumpType.Direct);
                }, null);
            }

        }

        /// <summary>
        /// Reports the click, opens a purchase link and then raises ClickBuyEvent. The GoToBuy
        /// report takes its core function from GAHelper.GetDataFromSource, and its Label1 is the
        /// click type's enum name, for example ClickBuy_Menu with the defaults.
        /// </summary>
        public static void JumpLinkBuy(ClickBuyType clikType = ClickBuyType.ClickBuy_Menu, BuyJumpType buyJumpType = BuyJumpType.Direct, BuyIndirectJumpType buyIndirectJump = BuyIndirectJumpType.ClickBuy_Coupon, CoreFunc coreFuncType = CoreFunc.None)
        {
            if (isFlagsGA)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DiscountPopup, GAction.BuyFromUnique, "");
                isFlagsGA = false;
            }
            CoreFunc corefunc = GAHelper.GetDataFromSource();

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(corefunc, null, 0,
                                           GACategory.Buy, GAction.GoToBuy,
                                          new Dictionary<string, string>() { { "Label1", clikType.ToString() } });


            // Only a coupon jump while the discount dialog is in PPCNewMode opens the
            // PPCDiscountBuy link; every other combination opens the BuyProduct link with an empty
            // tag.
            if (buyIndirectJump == BuyIndirectJumpType.ClickBuy_Coupon && ViewModels.Activity.DiscountDialogVM.DisType == ViewModels.Activity.DiscountType.PPCNewMode)
            {
                new TSCommon.AgentSupportImpl().JumpLink(ProductLinkType.PPCDiscountBuy, "PPCDiscountBuy");
            }
            else
            {
                new TSCommon.AgentSupportImpl().JumpLink(ProductLinkType.BuyProduct, string.Empty);
            }

            // Raised with a null sender and empty arguments after the link is opened, so handlers
            // cannot tell which button was clicked.
            ClickBuyEvent?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// 菜单促销活动按钮
        /// </summary>
        public static RelayCommand ShowDiscountDialogCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Sends a title bar coupon click report first, then opens the discount dialog.
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Titlebar, GAction.Click_Coupon, "null");
                    ViewModels.Activity.DiscountDialogVM.ShowDiscountDialog(ViewModels.Activity.DiscountDialogVM.AllShowDiscountIcon, 2);

                }, null);
            }
        }

        /// <summary>
        /// 菜单按钮点击事件GA
        /// </summary>
        public static RelayCommand ExecuteClickMenu
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Sends the menu click report and does nothing else.
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Titlebar, GAction.Click_Menu, "null");
                }, null);
            }
        }


        /// <summary>
        /// 首页购物车按钮
        /// </summary>
        public static RelayCommand HomeBuyCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Records ShopCartiCon as the buy source under BuyInfo, where the menu command
                    // records SettingMenu.
                    WriteReadDataHelper.WriteBuyOrRegisterInfo("ShopCartiCon", "BuyInfo");
                    Messenger.Default.Send<bool>(true, "BtnBuyClickMessage");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromShopCartiCon, "");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Titlebar, GAction.Click_Buy, "null");

                  
                    // Same purchase funnel report as the menu buy, but with Label2
                    // Direct_Titlebar.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Others, null, 0,
                         GACategory.AllPurchase, GAction.Click_Buy,
                         new Dictionary<string, string>() { { "Label1", "Direct" }, { "Label2", "Direct_Titlebar" } });


                    // CoreFuncType is a shared static that MenuRegisterCommand also sets; here it
                    // is set to Titlebar before BuyProduct runs.
                    GAHelper.CoreFuncType = CoreFunc.Titlebar;
                    Common.BuyProduct(ClickFunctionType.Public, CoreFunc.Titlebar, BuyJumpType.Direct);
                }, null);
            }

        }

        /// <summary>
        /// 手机购买按钮
        /// </summary>
        public static RelayCommand TitleBuyCommand
        {
            get
            {
                return new RelayCommand(p =>
                {

                    // Unlike HomeBuyCommand, this records no buy source, sends no funnel report
                    // and leaves CoreFuncType unchanged.
                    Messenger.Default.Send<bool>(true, "BtnBuyClickMessage");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.BuyFrom, GAction.FromShopCartiCon, "");

                    // BuyProduct gets None for both the core function and the jump type.
                    Common.BuyProduct(ClickFunctionType.Public, CoreFunc.None, BuyJumpType.None);
                }, null);
            }

        }


        /// <summary>
        /// 菜单注册cmd
        /// </summary>
        public static RelayCommand MenuRegisterCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    LogHelper.WriteLog("MenuRegisterCommand triggered...");
                    // The parameter must be a string: "1" means the title bar and any other value
                    // means the menu. A null parameter throws at Equals, and a non-string one
                    // throws at the cast.
                    var sourceP = (string)p;
                    WriteReadDataHelper.WriteBuyOrRegisterInfo((sourceP.Equals("1") ? "ShopCartiConRegistration" : "SettingMenuRegistration"), "RegiterInfo");
                    var langService = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
                    string sourceStr = sourceP.Equals("1") ? "Title" : "Menu";
                    CoreFunc coreFunc = sourceP.Equals("1") ? CoreFunc.Titlebar : CoreFunc.Menu;
                    // Set before the reports below, so GetAllCoreFuncSource further down sees this
                    // source.
                    GAHelper.CoreFuncType = coreFunc;
                    //GA 统计
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Buy, GAction.TriggerBuy, "Register");
                    // Label1 records the login state at the moment of the click, Is_Login or
                    // Not_Login.
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0,
                         GACategory.Titlebar, GAction.Click_Register,
                         new Dictionary<string, string>() { { "Label1", ComRegisterHelper.IsLogin() ? "Is_Login" : "Not_Login" } });

                    // Same mapping from mode to category as the menu buy command, but the label is
                    // Title or Menu depending on the source.
                    if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.ClickReg, sourceStr);
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiTunes)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.ClickReg, sourceStr);
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.SystemRepair)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.ClickReg, sourceStr);
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.FromiCloud)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickReg, sourceStr);
                    }
                    else if (MainViewModel.Instance.DataRecoveryMode == Enum.DataRecoveryMode.IMBackupRestore)
                    {
                        IMTypeVM curImType = IMBackRestoreVM.Instance.SelectedItem;
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.ClickReg, $"{curImType?.IMType}");

                    }
                    GAHelper.Click_Buy_Label1 = "Register";//reg窗口label
                    GAHelper.Click_Buy_Label2 = sourceP.Equals("1") ? "Register_Titlebar" : "Register_Menu";

                    // Differs from the stored label when account center V3 is in use and the user
                    // is logged in; it is then Register_UserCtr for either source. For example,
                    // "1" while logged out gives Register_Titlebar.
                    var Click_Buy_Label2 = ComRegisterHelper.IsUseAccountCenterV3() && ComRegisterHelper.IsLogin() ? "Register_UserCtr" : sourceP.Equals("1") ? "Register_Titlebar" : "Register_Menu";
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                         GACategory.AllPurchase, GAction.Show_Buy,
                         new Dictionary<string, string>() { { "Label1", "Register" }, { "Label2", Click_Buy_Label2 } });

                    // The account center window opens only after all reports have been queued.
                    ComRegisterHelper.ShowAccountCenterV3();
                }, null);
            }

        }

        /// <summary>
        /// 菜单 Facebook
        /// </summary>
        public static RelayCommand MenuFacebookCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    // Uses the BuyProduct link type with the tag Facebook, so which page opens
                    // depends on how JumpLink resolves that tag.
                    agent.JumpLink(ProductLinkType.BuyProduct, "Facebook");
                }, null);
            }
        }

        /// <summary>
        /// 菜单 FeedbackCommand
        /// </summary>
        public static RelayCommand MenuFeedbackCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Builds a single underscore-separated summary such as PC Version:x_Device
                    // Model:y_IOS Version:z_iTunes Dll Version:w and passes it to the feedback
                    // dialog.
                    StringBuilder sb = new StringBuilder();
                    var os = Environment.OSVersion;
                    UltDataLibs.iCloudWrapper.iCloudLoginWrapper loginService =
                     new UltDataLibs.iCloudWrapper.iCloudLoginWrapper(false);
                    // The PC version text comes from the iCloud login wrapper's getSysVersion.
                    string win_version = loginService.getSysVersion();
                    sb.Append("PC Version:");
                    sb.Append(win_version);

                    // Device and iTunes details are optional; any exception while reading them is
                    // swallowed, and the dialog still opens with whatever was appended before the
                    // failure.
                    try
                    {
                        DeviceMode currentDeviceMode = AppService.Core.Singleton<Manager.DeviceManager>.GetInstance().GetCurDeviceMode();
                        IDeviceContext context = AppService.Core.Singleton<Manager.DeviceManager>.GetInstance().GetCurDeviceObj();
                        var product = AppService.Core.Singleton<Manager.DeviceManager>.GetInstance().GetCurDeviceModel((int)GetModelType.ProductType);
                        var version = string.Empty;
                        // Model and version are added only for a non-Android device mode with a
                        // device context; Android modes or a null context add nothing.
                        if (currentDeviceMode != DeviceMode.Android && currentDeviceMode != DeviceMode.AndroidWaitingUnlocked && context != null)
                        {
                            sb.Append("_");
                            sb.Append("Device Model:");
                            sb.Append(product);
                            sb.Append("_");
                            sb.Append("IOS Version:");
                            version = context.Property.ProductVersion;
                            sb.Append(version);
                        }

                        // The iTunes library version is appended only when it is known, that is,
                        // not null or empty.
                        if (!string.IsNullOrEmpty(MainViewModel.Instance.iTunesDllVersion))
                        {
                            sb.Append("_");
                            sb.Append("iTunes Dll Version:");
                            sb.Append(MainViewModel.Instance.iTunesDllVersion);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                    FeedBackCommonHepler.ShowFeedBackDialog(sb.ToString());
                }, null);
            }

        }

        /// <summary>
        /// 菜单 Help
        /// </summary>
        public static RelayCommand MenuHelpCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    // Opens the UltData link type with an empty tag.
                    agent.JumpLink(ProductLinkType.UltData, "");
                }, null);
            }

        }


        /// <summary>
        /// Calling this raises a NullReferenceException at the first Substring, so the out-of-range
        /// Substring and the division by zero after it are never reached.
        /// </summary>
        private static void CrashTest()
        {
            string sss = null;
            sss.Substring(4, 5);
            string s = "123";
            s.Substring(100, 5);
            int c = 6;
            int cc = 0;
            int r = c / cc;
        }


        /// <summary>
        /// 菜单 Support
        /// </summary>
        public static RelayCommand MenuSupportCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    // Opens the support page with an empty tag; SupportCommand below does the
                    // same.
                    agent.JumpLink(ProductLinkType.SupportPage, "");
                }, null);
            }

        }

        /// <summary>
        /// 菜单 RegisterFAQ
        /// </summary>
        public static RelayCommand MenuRegisterFAQCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    // The site name is lowercased first, so the comparison below ignores case. The
                    // two listed sites get the FaqForCnReg link, and all others get BuyProduct
                    // with the tag RegisterFAQ.
                    string site = AppService.Component.Components.AppConfig.Site.ToLower();
                    if(site.Equals("tscn") || site.Equals("nxzsw")){
                     agent.JumpLink(ProductLinkType.FaqForCnReg, "");
                    }else{
                     agent.JumpLink(ProductLinkType.BuyProduct, "RegisterFAQ");
                    }
                }, null);
            }

        }

        /// <summary>
        /// 支持页面
        /// </summary>
        public static RelayCommand SupportCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    agent.JumpLink(ProductLinkType.SupportPage, "");
                }, null);
            }

        }


        /// <summary>
        /// 菜单 RegisterLine
        /// </summary>
        public static RelayCommand RegisterLineCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    TSCommon.AgentSupportImpl agent = new TSCommon.AgentSupportImpl();
                    // Opens the RegisterLine link type with an empty tag.
                    agent.JumpLink(ProductLinkType.RegisterLine, "");
                }, null);
            }

        }

        /// <summary>
        /// 下载itunes 重装
        /// </summary>
        public static RelayCommand ShowDownloadSetupiTunesWindow
        {
            get
            {
                return new RelayCommand(p =>
                {
                    MainViewModel.Instance.IsHideDownLoadiTunesWin = false;
                    // The dialog reuses the shared iTunesSetUpVM instance, so state left from an
                    // earlier opening carries over, and it is titled with the main window's title
                    // string.
                    ShowWindowHelper.ShowDialogWin(new iTunesDownSetUp() { DataContext = iTunesSetUpVM.Instance },
                        MainViewModel.Instance.TitleString.Value, false, null, null,
                        Application.Current.MainWindow);
                }, null);
            }
        }
        private static Visibility myProperty = Visibility.Collapsed;
        public static event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter raises the static PropertyChanged on every assignment, even when the value is
        /// unchanged, and passes the new value as the sender.
        /// </summary>
        public static Visibility MyProperty
        {
            get { return myProperty; }
            set
            {
                myProperty = value;
                if (PropertyChanged != null)
                    PropertyChanged(MyProperty, new System.ComponentModel.PropertyChangedEventArgs("MyProperty"));
            }
        }

        /// <summary>
        /// 续费
        /// </summary>
        public static RelayCommand RenewalCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
   
                }, null);
            }

        }

        public static void OpenWebsite(string target)
        {
            var mainWindow = Application.Current;
            var service = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();

        }

        /// <summary>
        /// Compares the service's current language name exactly and case-sensitively; for example,
        /// "zhcn" gives Zhcn. An unlisted name such as "ko", or a missing service, falls back to
        /// En.
        /// </summary>
        public static UpdateCom.Helpers.LanguageType GetCurrentLan()
        {
            var service = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
            UpdateCom.Helpers.LanguageType LastLanguage = UpdateCom.Helpers.LanguageType.En;
            if (service != null)
            {
                if (service.CurrentInfo.Name == "en")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.En;
                }
                else if (service.CurrentInfo.Name == "ar")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Ar;
                }
                else if (service.CurrentInfo.Name == "de")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.De;
                }
                else if (service.CurrentInfo.Name == "es")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Es;

                }
                else if (service.CurrentInfo.Name == "fr")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Fr;
                }
                else if (service.CurrentInfo.Name == "ja")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Ja;
                }
                else if (service.CurrentInfo.Name == "pt")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Pt;
                }
                else if (service.CurrentInfo.Name == "ru")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Ru;
                }
                else if (service.CurrentInfo.Name == "it")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.It;

                }
                else if (service.CurrentInfo.Name == "id")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Id;
                }
                else if (service.CurrentInfo.Name == "nl")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Nl;
                }
                else if (service.CurrentInfo.Name == "th")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Th;
                }
                else if (service.CurrentInfo.Name == "tr")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Tr;
                }
                else if (service.CurrentInfo.Name == "zhcn")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Zhcn;
                }
                else if (service.CurrentInfo.Name == "zhtw")
                {
                    LastLanguage = UpdateCom.Helpers.LanguageType.Zhtw;
                }
            }
            return LastLanguage;

        }
    }
}
