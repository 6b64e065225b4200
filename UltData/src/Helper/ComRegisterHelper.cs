/*
 * Connects the shared registration and account library to this application and answers account
 * questions for the rest of the app. Init runs the setup in order: logger, account domain, product
 * info from register.json, language resources, callbacks, theme brushes, and then the account
 * center, which registers its own event handlers. Each query method first calls
 * IsUseAccountCenterV3 and then reads either the legacy NewRegisterBuyHelper state or the
 * AccountCenterManager entitlements snapshot. Most of them catch exceptions, log them, and return
 * a default such as false, 0, -255 or an empty string. The four polling methods share the
 * MainViewModel.Instance.Ac3PollTriggered flag and only act on the polling states that fit their
 * step.
 */
using AppService;
using AppService.Component;
using static AppService.Component.Components;
using AppService.Core;
using CommonRegister.Helpers;
using CommonRegister.Models;
using CommonRegister.ViewModels;
using DllWrapper.Register;
using ICloudRecovery.Module.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TS.Common.Helper;
using TS.Common.Helper.TSConfig;
using TS.UI;
using TSCommon;
using UltData.Manager;
using UltData.ViewModels;

namespace UltData.Helper
{
    /// <summary>
    /// Holds only static members, so every caller shares the same state and the same library
    /// singletons that these methods configure.
    /// </summary>
    internal class ComRegisterHelper
    {
        #region 外部调用

        /// <summary>
        /// Call this once before any other member: the query and polling methods use the
        /// AccountCenterManager that InitAccountCenterV3 sets up, and the library callbacks exist
        /// only after InitReigsterEvent has run.
        /// </summary>
        public static void Init()
        {
  
            ResourceDictionaryHelper.InitLogger(new CommonLogImpl(), false);

            // The outside domain is the default, and two site codes switch it to the domain for
            // their region. Site is lower-cased before an exact Equals, so a site value in any
            // casing matches.
            NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.OutsideDomain;
            if (AppConfig.Site.ToLower().Equals("tscn") || AppConfig.Site.ToLower().Equals("nxzsw"))
                NewRegisterBuyHelper.AccountDomain = NewRegisterBuyHelper.CnDomain;


            // register.json is read from the AppDomain base directory. Its ProductName is then
            // replaced by the site-dependent name, so that field in the file has no effect.
            var registerJson = ObjSerializer.JsonFileToObject<ProductInfo>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "register.json"));
            registerJson.ProductName = GetProductName();

            ResourceDictionaryHelper.InitProductInfo(registerJson);
            ResourceDictionaryHelper.InitLanguageResource(Components.LanSer.CurrentInfo.Culture);
            // Removing the handler before adding it means a second Init call still leaves only one
            // subscription, so resources are not reloaded twice for each language change.
            Components.LanSer.LanguageChangedEvent -= OnLanguageChanged;
            Components.LanSer.LanguageChangedEvent += OnLanguageChanged;
            InitReigsterEvent();
            InitBanner();
            // Runs last and returns at once for sites that use the legacy register flow.
            InitAccountCenterV3();
        }

        /// <summary>
        /// Starts from a default name and replaces it when the lower-cased site matches one of the
        /// known site codes. The comparisons ignore case anyway. For example, site "NXZSW" becomes
        /// "nxzsw" and picks the same name as "tscn"; an unknown site keeps the default.
        /// </summary>
        public static string GetProductName()
        {
            string productName = "UltData";
            string site = AppService.Component.Components.AppConfig.Site.ToLower();

            if (site.Equals("galtanix", StringComparison.CurrentCultureIgnoreCase) || site.Equals("galtaNixnet", StringComparison.CurrentCultureIgnoreCase))
            {
                productName = "GaltaNix iOS Data Recovery";
            }
            else if (site.Equals("tscn", StringComparison.CurrentCultureIgnoreCase) || site.Equals("nxzsw", StringComparison.CurrentCultureIgnoreCase))
                productName = "牛学长苹果数据恢复工具";
            else if (site.Equals("4ddignet", StringComparison.CurrentCultureIgnoreCase)) // 4ddignet
                productName = "telriRel iOS Data Recovery";
            return productName;
        }

        #endregion 外部调用


        #region 初始化
        /// <summary>
        /// Registers the delegates that the register library calls for browsing, links, pay-status
        /// updates and analytics. Most use +=, so calling this again would add the same handlers a
        /// second time.
        /// </summary>
        protected static void InitReigsterEvent()
        {
            CommonUrlAction.InitHttpRequest(new HttpRequestHelper());
            ResourceDictionaryHelper.SetSuccessImagePath("/Reiboot;component/Themes/Images/Success.png");

            CommonUrlAction.OpenBrowserAction += (url) => TS.Common.Helper.WebSiteHelper.OpenWebSite(url);
            // Each link action casts a value of the product's link enum to ProductLinkType and
            // opens it through the agent singleton with an empty extra argument.
            CommonUrlAction.OrderFAQAction += () => TSCommon.AgentSupportImpl.Instance().JumpLink((ProductLinkType)ProductLink_UltData.Order_FAQ_Link, string.Empty);
            CommonUrlAction.BuyProductAction += CommonUrlAction_BuyProductAction;
            CommonUrlAction.CustomerCenterAction += () => TSCommon.AgentSupportImpl.Instance().JumpLink((ProductLinkType)ProductLink_UltData.OrderCenter_Link, string.Empty);
            CommonUrlAction.SupportAction += () => TSCommon.AgentSupportImpl.Instance().JumpLink((ProductLinkType)ProductLink_UltData.Origin_Support_Link, string.Empty);
            CommonUrlAction.RegisterQueryAction += () => TSCommon.AgentSupportImpl.Instance().JumpLink((ProductLinkType)ProductLink_UltData.Order_Query_Link, string.Empty);
            CommonUrlAction.ThanksRegisterAction += () =>
            {
                string email;
                // The pay status is 3 when an entitlement is active and 2 otherwise. The same
                // result goes to iCloudMethodAction as a bool (payStatus == 3) and to the
                // uninstaller registry as the number.
                int payStatus = CanUseFeatureAccountCenterV3(out email) ? 3 : 2;
                iCloudMethodAction.UpdatePayStatus(payStatus == 3, email, GetRegUserIdStr());
                UninstallerHelper.UpdateUserRegistryStatus(payStatus,"");
            };
            CommonUrlAction.UnRegisterSuccessAction += () =>
            {
                string email;
                // After unregistering, only the iCloud-side pay status is refreshed, using the
                // current entitlement check and the user id string.
                iCloudMethodAction.UpdatePayStatus(CanUseFeatureAccountCenterV3(out email), email,GetRegUserIdStr());
            };
            // Uses plain assignment, so this replaces any analytics delegate set earlier instead
            // of adding to it. The final true is passed to every report sent this way.
            CommonUrlAction.GACollectAction = (cate, act, lb) =>
            {
                SendGAManager.GetInstance().SendGAReport(cate, act, lb, true);
            };
        }

        private static void CommonUrlAction_BuyProductAction(EnumBuyType type)
        {
        }

        /// <summary>
        /// Reloads the library's string resources for the new culture so its windows follow the
        /// application's language.
        /// </summary>
        protected static void OnLanguageChanged(object sender, LanguageChangedEventArgs args)
        {
            ResourceDictionaryHelper.InitLanguageResource(args.NewValue.Culture);
        }

        /// <summary>
        /// Takes the accent brush from application resources (FindResource throws when the key is
        /// missing). It applies the brush to the library's check boxes, links and focus borders and
        /// sets the login banner image.
        /// </summary>
        protected static void InitBanner()
        {
            var brush = (Brush)Application.Current.FindResource("UltdataAccentColorBrush");
            // Dispatcher.Invoke runs the brush setters on the UI thread and blocks the caller
            // until they finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ResourceDictionaryHelper.SetCheckBoxAndAddImageColor(brush);
                ResourceDictionaryHelper.SetLinkBrush(brush);
                ResourceDictionaryHelper.SetFocusBorderBrush(brush);
            });

            ResourceDictionaryHelper.SetLogonBanner(new Image() { Source = (ImageSource)Application.Current.FindResource("RegisterLeftBackgroundBitmapImage"), Stretch = Stretch.Fill });
            
        }

        private static void OnRegisterStateChangedForGA(RegisterResult result, RegisterInfoModel info)
        {

        }

        /// <summary>
        /// Builds the product/goods mapping, forces the TLS protocol set, initializes the account
        /// center singleton, subscribes its events and reloads its config. Any exception is logged
        /// and swallowed, so a failure leaves the account center partly set up without stopping
        /// Init.
        /// </summary>
        protected static void InitAccountCenterV3()
        {
            // AccountCenter3.1.0: Initialization
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    return;
                }
                bool supportSubProduct = SubProductHelper.HaveSubProduct();
                // TSConfig files and logo.ico are looked up in the entry assembly's directory,
                // while account_center_config.json and the sub-product TSConfig.json use the
                // AppDomain base directory.
                string configPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                // The override file wins. The plain TSConfig.json is parsed only when parsing the
                // override yields null.
                TSConfig.MainProductGoodsConfig mainProductGoodsConfig = TSConfig.MainProductGoodsConfig.ParseJson(Path.Combine(configPath, "TSConfig.override.json"));
                if (mainProductGoodsConfig == null)
                {
                    mainProductGoodsConfig = TSConfig.MainProductGoodsConfig.ParseJson(Path.Combine(configPath, "TSConfig.json"));
                }
                // Stays null when there is no config or it lists no goods, and in that case
                // Initialize receives a null ProductInfoMapping.
                AccountCenterV3.Services.Interfaces.ProductInfoMappingConfiguration productInfoMappingConfiguration = null;
                if (mainProductGoodsConfig != null && mainProductGoodsConfig.GoodsConfigInfos != null && mainProductGoodsConfig.GoodsConfigInfos.Count > 0)
                {
                    // The default language is the first config entry's language. GoodsIdLists
                    // compares keys ignoring case.
                    productInfoMappingConfiguration = new AccountCenterV3.Services.Interfaces.ProductInfoMappingConfiguration()
                    {
                        MainProduct = new AccountCenterV3.Services.Interfaces.MainProductInfoMapping()
                        {
                            DefaultLanguage = mainProductGoodsConfig.GoodsConfigInfos.FirstOrDefault()?.Language,
                            GoodsIdLists = new Dictionary<string, AccountCenterV3.Services.Interfaces.LanguageGoodsMapping>(StringComparer.OrdinalIgnoreCase)
                        },
                        SubProducts = new Dictionary<string, AccountCenterV3.Services.Interfaces.SubProductInfoMapping>()
                    };
                    // Only the first entry for each language is kept. For example, entries "en"
                    // then "EN" give one mapping built from the "en" entry.
                    foreach (GoodsConfigInfo goodsConfigInfo in mainProductGoodsConfig.GoodsConfigInfos)
                    {
                        if (!productInfoMappingConfiguration.MainProduct.GoodsIdLists.ContainsKey(goodsConfigInfo.Language))
                        {
                            // Null GoodsInfos becomes an empty id list, so consumers always get a
                            // list.
                            productInfoMappingConfiguration.MainProduct.GoodsIdLists.Add(goodsConfigInfo.Language, new AccountCenterV3.Services.Interfaces.LanguageGoodsMapping()
                            {
                                Pid = goodsConfigInfo.PID,
                                Currency = goodsConfigInfo.Currency,
                                Description = goodsConfigInfo.Description,
                                GoodsIds = goodsConfigInfo.GoodsInfos == null ? new List<int>() : new List<int>(goodsConfigInfo.GoodsInfos.Select(p => p.GoodsId))
                            });
                        }
                    }
                    // 如果当前主产品支持子产品商品配置
                    if (supportSubProduct)
                    {
                        // telrirel
                        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TSConfig.json");
                        // The sub-product config is always read from the base directory
                        // TSConfig.json, under the key "telrirel". The override file is not
                        // consulted here.
                        var config4ddigInfo = new TsConfigSubProductService().ReadSubProductConfigByKey(path, "telrirel");
                        // The sub-product mapping is built from the separately read config, with
                        // its own display flags (device and times limits hidden). Languages uses
                        // the default comparer, unlike the main product map.
                        AccountCenterV3.Services.Interfaces.SubProductInfoMapping subProductInfo = new AccountCenterV3.Services.Interfaces.SubProductInfoMapping()
                        {
                            IconPath = SubProductHelper.GetSubProductIcon(SubProductType.SP_TELRIREL),
                            GlobalProductName = config4ddigInfo.ProductName,
                            DefaultLanguage = config4ddigInfo.GoodsConfigInfos.FirstOrDefault()?.Language,
                            PrivilegeDisplay = new AccountCenterV3.Utils.Config.PrivilegeDisplayConfig { ShowDeviceLimit = false, ShowExpiryDate = true, ShowPcLimit = true, ShowTimesLimit = false },
                            Languages = new Dictionary<string, AccountCenterV3.Services.Interfaces.SubProductInfoMapping.LanguageInfoMapping>()
                        };
                        // Makes one language mapping per config entry. Every mapping carries the
                        // sub-product's global name and that entry's PID, currency and
                        // description.
                        foreach (GoodsConfigInfo goodsConfigInfo in config4ddigInfo.GoodsConfigInfos)
                        {
                            AccountCenterV3.Services.Interfaces.SubProductInfoMapping.LanguageInfoMapping languageMapping = new AccountCenterV3.Services.Interfaces.SubProductInfoMapping.LanguageInfoMapping()
                            {
                                Pid = goodsConfigInfo.PID,
                                Currency = goodsConfigInfo.Currency,
                                ProductName = config4ddigInfo.ProductName,
                                ProductDescription = goodsConfigInfo.Description,
                                GoodsInfos = new List<AccountCenterV3.Services.Interfaces.SubProductInfoMapping.SubProductGoods>()
                            };
                            // Each goods item keeps its id and uses IsUsed as the enabled flag.
                            foreach (GoodsInfo goodsConfigItem in goodsConfigInfo.GoodsInfos)
                            {
                                languageMapping.GoodsInfos.Add(new AccountCenterV3.Services.Interfaces.SubProductInfoMapping.SubProductGoods()
                                {
                                    Id = goodsConfigItem.GoodsId,
                                    IsEnabled = goodsConfigItem.IsUsed
                                });
                            }
                            subProductInfo.Languages.Add(goodsConfigInfo.Language, languageMapping);
                        }
                        // Stored under the same key used to read the sub-product config.
                        productInfoMappingConfiguration.SubProducts.Add("telrirel", subProductInfo);
                    }
                }

                // 协议检测
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Tls |
                    SecurityProtocolType.Tls11 |
                    SecurityProtocolType.Tls12;
                // The manager is a process-wide singleton. Every later account call in this helper
                // goes through this same Instance.
                var accountInstance = AccountCenterV3.Services.AccountCenterManager.Instance;
                // ProductType is SubProduct when sub-product goods exist and MainProduct
                // otherwise. BrandId is 2 with its matching brand name when
                // SiteConfigHelper.IsGaltaNixSite() is true, and 1 otherwise.
                accountInstance.Initialize(new AccountCenterV3.Services.Interfaces.AccountCenterInitializationOptions()
                {
                    ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "account_center_config.json"),
                    Logger = new AccountCenterV3Logger(),
                    RequestExternalAccountInfo = new ExternalAccountInfoProviderV3(),
                    ProductInfoMapping = productInfoMappingConfiguration,
                    ProductConfigSection = new AccountCenterV3.Utils.Config.ProductConfigSection()
                    {
                        ProductName = GetProductName(),
                        LogoPath = Path.Combine(configPath, "logo.ico"),
                        ProductType = supportSubProduct ? AccountCenterV3.Utils.Config.ProductType.SubProduct : AccountCenterV3.Utils.Config.ProductType.MainProduct,
                        BrandId = SiteConfigHelper.IsGaltaNixSite() ? 2 : 1,
                        BrandName = SiteConfigHelper.IsGaltaNixSite() ? "GaltaNix" : "Peldabex",
                        // 优先使用AC3提供的默认配置，只有需要定制时才补充特有的
                        PrivilegeDisplay = new AccountCenterV3.Utils.Config.PrivilegeDisplayConfig { ShowDeviceLimit = true, ShowExpiryDate = true, ShowPcLimit = true, ShowTimesLimit = false }
                    }
                });
                LogHelper.WriteLog($"AC3 init1");
                // Login results are handed to the main window on the UI thread. The first argument
                // is true only for RegisterResult.Success, and the third argument 0 marks this as
                // the login-state source.
                accountInstance.OnLoginStateChanged += (s, e) =>
                {
                    LogHelper.WriteLog($"AC3 login state change: {e.ResultCode}, {e?.UserInfo?.Email}, {e?.UserInfo?.ContactEmail}");
                    Execute.OnUIThread(() =>
                    {
                        if (Application.Current.MainWindow is MainWindow mainWindow)
                        {
                            mainWindow.NewUpdatePayStatus(e.ResultCode == RegisterResult.Success, e.ResultCode, 0);
                        }
                    });
                };
                // On an entitlement change the login state is recomputed with IsLogin instead of
                // being read from the event. It reaches the main window as LoginSuccess or NoBuy,
                // with source 1.
                accountInstance.OnUserEntitlementsChanged += (s, e) =>
                {
                    LogHelper.WriteLog($"AC3 user entitlements change: {e?.UserInfo?.Email}, {e?.UserPermissions?.Length}");
                    Execute.OnUIThread(() =>
                    {
                        if (Application.Current.MainWindow is MainWindow mainWindow)
                        {
                            var isLoginSuccess = IsLogin();
                            mainWindow.NewUpdatePayStatus(isLoginSuccess, isLoginSuccess ? RegisterResult.LoginSuccess : RegisterResult.NoBuy, 1);
                        }
                    });
                };
                // Events without labels become a single report with an empty label. Labelled
                // events go to the multi-label asynchronous report.
                accountInstance.OnGaNotify += (s, e) =>
                {
                    if (e.Labels == null)
                    {
                        SendGAManager.GetInstance().SendGAReport(e.Category, e.Action, string.Empty, true);
                    }
                    else
                    {
                        SendGAManager.GetInstance().SendMultiLabelGAReportAsynNew(e.Category, e.Action, e.Labels);
                    }
                };
                // The support key opens the in-app feedback command instead of a browser. A
                // purchase from the CartShop source starts entitlement polling, sends a buy-click
                // report and uses the library's default URL. Every other key opens the buy service
                // URL built from this product's PID.
                accountInstance.OnExternalLinkRequested += (s, e) =>
                {
                    if (e.DccKey.Equals("support_link", StringComparison.CurrentCultureIgnoreCase))
                    {
                        MenuCommands.MenuFeedbackCommand.Execute(null);
                        return;
                    }
                    string trackingLink = string.Empty;
                    string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
                    if (e.DccKey.Equals("purchase_link", StringComparison.CurrentCultureIgnoreCase) && e.Source.Equals("CartShop", StringComparison.CurrentCultureIgnoreCase))
                    {
                        StartAccountCenterPoll();

                        // DO GA
                        var sources = GAHelper.GetAllCoreFuncSource();
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(sources, null, 0,
                        GACategory.AllPurchase, GAction.Click_Buy, new Dictionary<string, string> { { "Label1", "UserCtr" }, { "Label2", "UserCtr_Titlebar" } });

                        trackingLink = AppendTrackingCode(e.DefaultUrl, e.TrackingCode, version);
                    }
                    else
                        trackingLink = AppendTrackingCode($"{AppService.Component.Components.ServiceUrl.GetBuyCbsUrl()}/go?pid={TSCommon.AgentSupportImpl.Instance().GetPID()}", e.TrackingCode, version);

                    WebSiteHelper.OpenWebSite(trackingLink);
                };

                // Reload account center config
                AccountCenterV3.Utils.Config.ConfigManager.Reload();
                LogHelper.WriteLog($"AC3 init2");
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"AC3 init ex: {ex.ToString()}");
            }
        }
        #endregion
        #region 公开方法
        /// <summary>
        /// Returns the URL unchanged when it is blank, when the code is blank, or when it already
        /// contains "a=". Otherwise it adds a= with the right separator and v= when a version is
        /// given. For example, url "x/go?pid=5", code "t1", version "1.2.3" gives
        /// "x/go?pid=5&amp;a=t1&amp;v=1.2.3".
        /// </summary>
        private static string AppendTrackingCode(string url, string trackingCode, string cur_version)
        {
            if(string.IsNullOrWhiteSpace(url))
                return url;
            if(string.IsNullOrWhiteSpace(trackingCode) || url.Contains("a="))
                return url;
            return $"{url}{(url.Contains("?") ? "&" : "?")}a={trackingCode}{(string.IsNullOrWhiteSpace(cur_version) ? string.Empty : "&v=" + cur_version)}";
        }

        /// <summary>
        /// On legacy sites this opens the old register window; otherwise it opens the account
        /// center login window. Exceptions are logged only.
        /// </summary>
        public static async void ShowAccountCenterV3()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    NewRegisterBuyHelper.ShowRegister();
                    return;
                }
                LogHelper.WriteLog($"AC3 show...");
                AccountCenterV3.Services.AccountCenterManager.Instance.ShowLoginWindow();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 show ex: {ex.ToString()}");
            }
        }
        /// <summary>
        /// The legacy path starts AutoLogon and reports true without waiting for its outcome. The
        /// account center path returns the silent login result, and an exception gives false.
        /// </summary>
        public static async Task<bool> AutoLoginAccountCenterV3Async()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    NewRegisterBuyHelper.AutoLogon();
                    return true;
                }
                var accountInstance = AccountCenterV3.Services.AccountCenterManager.Instance;
                LogHelper.WriteLog($"AC3 autologin...");
                // 静默登录逻辑（无提示登录等）
                return await accountInstance.TrySilentLoginAsync();
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"AC3 autologin ex: {ex.ToString()}");
            }
            return false;
        }
        /// <summary>
        /// Counts a user as logged in when the entitlements snapshot has a non-blank email, whether
        /// or not any permission is active; CanUseFeatureAccountCenterV3 checks that.
        /// </summary>
        public static bool IsLogin()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    return NewRegisterBuyHelper.IsRegisted;
                }
                var current_accountInstance = AccountCenterV3.Services.AccountCenterManager.Instance;
                var userInfoSnapshot = current_accountInstance.GetUserEntitlements();
                if (userInfoSnapshot == null || userInfoSnapshot?.UserInfo == null || string.IsNullOrWhiteSpace(userInfoSnapshot?.UserInfo?.Email))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// The email is filled whenever the snapshot has one, even when the method then returns
        /// false for missing permissions, so callers can show the account without granting
        /// features.
        /// </summary>
        public static bool CanUseFeatureAccountCenterV3(out string userEmail)
        {
            userEmail = string.Empty;
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    userEmail = NewRegisterBuyHelper.UserInfo?.email;
                    return NewRegisterBuyHelper.IsRegisted;
                }
                var current_accountInstance = AccountCenterV3.Services.AccountCenterManager.Instance;
                var userInfoSnapshot = current_accountInstance.GetUserEntitlements();
                if(!string.IsNullOrWhiteSpace(userInfoSnapshot?.UserInfo?.Email))
                {
                    userEmail = userInfoSnapshot?.UserInfo?.Email;
                }
                if (userInfoSnapshot == null || userInfoSnapshot?.Permissions == null || userInfoSnapshot?.Permissions.Length == 0)
                {
                    return false;
                }
                // Current time in Unix seconds, for comparison with permission expiry values.
                var nowUnix = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                // A permission counts when its ExpireTime is 0 (no expiry) or later than now. For
                // example, with now = 1000, values {900, 0} give true through the 0, and {900}
                // alone gives false.
                return userInfoSnapshot.Permissions.Any(p => p != null && (p.ExpireTime == 0 || p.ExpireTime > nowUnix));
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"AC3 canuse ex: {ex.ToString()}");
            }
            return false;
        }
        /// <summary>
        /// Registers each device id in order and stops at the first status other than Success,
        /// reporting the limit as exceeded. An empty array returns false, and an exception returns
        /// true.
        /// </summary>
        public static bool IsExceedDeviceLimit(string[] deviceids, out bool isNetworkError)
        {
            isNetworkError = false;
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    return NewRegisterBuyHelper.IsExceedDeviceLimit(deviceids);
                }
                // 由于AC2 尚未支持多个设备，这里处理一下
                foreach (var device in deviceids)
                {
                    // Each device is registered with type 2 and the fixed name "Device".
                    var status = RegisterDeviceSync(2, device, "Device");
                    LogHelper.WriteLog($"AC3 check device limit...device count: {deviceids.Length}, result is {status}");
                    // Overwritten for every device, so it describes only the last device checked.
                    // A DeviceCheckFailed status also counts as exceeded through the return below.
                    isNetworkError = status == AccountCenterV3.Services.DeviceRegisterStatus.DeviceCheckFailed;
                    // 有一台超限则超限
                    if (status != AccountCenterV3.Services.DeviceRegisterStatus.Success)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 devicelimit ex: {ex.ToString()}");
            }
            return true;
        }

        /// <summary>
        /// Runs the async registration on the thread pool and blocks for its result, so the awaited
        /// work does not need the calling thread's synchronization context to finish.
        /// </summary>
        private static AccountCenterV3.Services.DeviceRegisterStatus RegisterDeviceSync(int deviceType, string deviceUuid, string deviceName)
        {
            return Task.Run(() => AccountCenterV3.Services.AccountCenterManager.Instance.RegisterDeviceAsync(deviceType, deviceUuid, deviceName)).GetAwaiter().GetResult();
        }
        /// <summary>
        /// The account center dialog is always shown with the DeviceExceeded status, whatever the
        /// real registration outcome was.
        /// </summary>
        public static void ShowDeviceLimitDialog()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    NewRegisterBuyHelper.ShowDeviceLimitDialog();
                    return;
                }
                LogHelper.WriteLog($"AC3 show devicelimit msg...");
                AccountCenterV3.Services.AccountCenterManager.Instance.ShowDeviceLimitExceededDialog(AccountCenterV3.Services.DeviceRegisterStatus.DeviceExceeded);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 show devicelimit msg ex: {ex.ToString()}");
            }
        }
        /// <summary>
        /// Returns -255 when there is no legacy user info, no snapshot or no permissions. On the
        /// account center path only the first permission's TotalDevices is read.
        /// </summary>
        public static int GetDeviceLimitNum()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                {
                    if(NewRegisterBuyHelper.UserInfo == null)
                    {
                        LogHelper.WriteLog($"CommonRegister.Helpers.NewRegisterBuyHelper.UserInfo is null.....");
                        return -255;
                    }
                    return NewRegisterBuyHelper.UserInfo.auth.total_devices;
                }
                var userInfoSnapshot = AccountCenterV3.Services.AccountCenterManager.Instance.GetUserEntitlements();
                if (userInfoSnapshot == null || userInfoSnapshot?.Permissions == null || userInfoSnapshot?.Permissions.Length == 0)
                {
                    return -255;
                }
                return userInfoSnapshot.Permissions[0].TotalDevices;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 get devicelimitnum ex: {ex.ToString()}");
            }
            return -255;
        }
        /// <summary>
        /// The legacy path returns the uid, which can be null. The account center path joins Uid
        /// and AccountId with an underscore, for example Uid 123 and AccountId "abc" give
        /// "123_abc".
        /// </summary>
        public static string GetRegUserIdStr()
        {
            try
            {
                if(!IsUseAccountCenterV3())
                {
                     return NewRegisterBuyHelper.UserInfo?.uid;
                }
                var userInfoSnapshot = AccountCenterV3.Services.AccountCenterManager.Instance.GetUserEntitlements();
                if(userInfoSnapshot == null || userInfoSnapshot?.UserInfo == null)
                {
                    return string.Empty;
                }
                return $"{userInfoSnapshot?.UserInfo?.Uid.ToString()}_{userInfoSnapshot?.UserInfo?.AccountId}";
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 GetRegUserIdStr ex: {ex.ToString()}");
            }
            return string.Empty;
        }
        #endregion
        #region 公开数据
        /// <summary>
        /// Every public switch between legacy and account center code calls this. It is false only
        /// for a CN site, and if the site check throws, the method logs and answers true.
        /// </summary>
        public static bool IsUseAccountCenterV3()
        {
            // 3.1.0 [集成]: 是否使用AC
            try
            {
                if (SiteConfigHelper.IsCnSite())
                    return false;
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"AC3 IsUseAC3 ex: {ex.ToString()}");
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when IsLogin is false. Otherwise it reads the email from
        /// whichever backend is active.
        /// </summary>
        public static string GetUserEmail()
        {
            try
            {
                if (IsLogin())
                {
                    if (!IsUseAccountCenterV3())
                    {
                        return NewRegisterBuyHelper.UserInfo?.email;
                    }
                    else
                    {
                        return AccountCenterV3.Services.AccountCenterManager.Instance.GetUserEntitlements()?.UserInfo?.Email;
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.WriteLog($"AC3 GetUserEmail ex: {ex.ToString()}");
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when not logged in or when there are no permissions. On the account center
        /// path it reads TotalPcs from the first non-null permission.
        /// </summary>
        public static int GetTotalPcNum()
        {
            try
            {
                if (!IsLogin())
                    return 0;
                if (!IsUseAccountCenterV3())
                {
                    return NewRegisterBuyHelper.UserInfo.auth.total_pcs;
                }
                LogHelper.WriteLog($"AC3 get user entitlements of total pcs...");
                var userInfoSnapshot = AccountCenterV3.Services.AccountCenterManager.Instance.GetUserEntitlements();
                if (userInfoSnapshot == null || userInfoSnapshot?.Permissions == null || userInfoSnapshot?.Permissions.Length == 0)
                {
                    return 0;
                }
                return userInfoSnapshot.Permissions.FirstOrDefault(x => x != null).TotalPcs;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog($"AC3 GetTotalPcNum ex: {ex.ToString()}");
            }
            return 0;
        }

        /// <summary>
        /// Picks the menu caption resource key from the active backend, so the menu says login for
        /// the account center and register for legacy sites.
        /// </summary>
        public static string GetRegMenuText()
        {
            return Components.LanSer.GetString(IsUseAccountCenterV3() ? "text1040_login" : "menu_register");
        }
        #endregion 公开数据

        #region 公开轮询流程
        /// <summary>
        /// Starts polling only when the view model shows a login but no active entitlement and
        /// polling is stopped, and records that with Ac3PollTriggered. In every other case it stops
        /// any running or paused polling and clears the flag.
        /// </summary>
        public static void StartAccountCenterPoll()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                    return;
                var status = AccountCenterV3.Services.AccountCenterManager.Instance.GetEntitlementsPollingState();
                // 未登录 或 已登录&无Login权益
                if (MainViewModel.Instance.IsLoginIn.Value && !CanUseFeatureAccountCenterV3(out var _))
                {
                    // 停止状态才需要开始
                    if (status == AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Stop)
                    {
                        // 仅开启轮询 场景：1040-点击Login-会中途关闭对话框（激活），之后 需要停止轮询
                        // 开启行为只有在重新点击Login再次打开时（此时可以激活）
                        MainViewModel.Instance.Ac3PollTriggered = true;
                        AccountCenterV3.Services.AccountCenterManager.Instance.StartEntitlementsPolling();
                    }
                }
                else
                {
                    // 非停止状态则停止
                    if (status != AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Stop)
                    {
                        MainViewModel.Instance.Ac3PollTriggered = false;
                        AccountCenterV3.Services.AccountCenterManager.Instance.StopEntitlementsPolling();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Resumes paused polling only when this run earlier triggered it and the user still lacks
        /// an active entitlement. Otherwise it stops polling and clears the flag.
        /// </summary>
        public static void ResumeAccountCenterPoll()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                    return;

                var status = AccountCenterV3.Services.AccountCenterManager.Instance.GetEntitlementsPollingState();
                // 已登录 且 无Login权益 且 本体期间被触发开启过
                if (MainViewModel.Instance.Ac3PollTriggered && !CanUseFeatureAccountCenterV3(out string _))
                {
                    // 暂停时才需要启动
                    if (status == AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Paused)
                        AccountCenterV3.Services.AccountCenterManager.Instance.ResumeEntitlementsPolling();
                }
                else
                {
                    // 非停止状态则停止
                    if (status != AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Stop)
                    {
                        MainViewModel.Instance.Ac3PollTriggered = false;
                        AccountCenterV3.Services.AccountCenterManager.Instance.StopEntitlementsPolling();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Pauses only polling that is Started, under the same trigger and entitlement check as
        /// Resume. Otherwise it stops polling and clears the flag.
        /// </summary>
        public static void PauseAccountCenterPoll()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                    return;

                var status = AccountCenterV3.Services.AccountCenterManager.Instance.GetEntitlementsPollingState();
                // 已登录 且 无Login权益 且 本体期间被触发开启过
                if (MainViewModel.Instance.Ac3PollTriggered && !CanUseFeatureAccountCenterV3(out string _))
                {
                    // 启动时才需要暂停
                    if (status == AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Started)
                        AccountCenterV3.Services.AccountCenterManager.Instance.PauseEntitlementsPolling();
                }
                else
                {
                    // 非停止状态则停止
                    if (status != AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Stop)
                    {
                        MainViewModel.Instance.Ac3PollTriggered = false;
                        AccountCenterV3.Services.AccountCenterManager.Instance.StopEntitlementsPolling();
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stops polling in any state other than Stop and clears Ac3PollTriggered, so a later
        /// Resume or Pause will not restart it.
        /// </summary>
        public static void StopAccountCenterPoll()
        {
            try
            {
                if (!IsUseAccountCenterV3())
                    return;

                var status = AccountCenterV3.Services.AccountCenterManager.Instance.GetEntitlementsPollingState();
                // 非停止状态则需要停止
                if (status != AccountCenterV3.Services.Interfaces.EntitlementsPollingState.Stop)
                {
                    MainViewModel.Instance.Ac3PollTriggered = false;
                    AccountCenterV3.Services.AccountCenterManager.Instance.StopEntitlementsPolling();
                }
            }
            catch
            {
            }
        }
        #endregion 公开轮询流程

        /// <summary>
        /// The interval is 2 * 1000 ms, that is 2 seconds.
        /// </summary>
        static System.Timers.Timer _jumpTimer = new System.Timers.Timer(2 * 1000);
    }
}
