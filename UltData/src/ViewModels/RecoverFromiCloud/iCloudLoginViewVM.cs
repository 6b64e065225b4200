/*
 * Drives the iCloud sign-in page. It restores the remembered account from the config store, then
 * logs in through NamedPipeiCloudScan on a background task and answers each result code with a
 * dialog and an analytics event. After sign-in, per-type item counts arrive as Messenger int
 * messages. Each count is written into the shared ICloudType objects, and the scan button unlocks
 * once every type has one. The user picks types with a tri-state select-all, can re-read counts
 * for the selected types, and then starts a new scan or loads a saved history; both fill
 * NamedPipeiCloudScan.Instance.ScanTypes and then replace the main view with iCloudScanView.
 * OnLoaded must run first, because it builds the type table and registers the message handlers
 * that receive the counts.
 */
using System;
using System.Net.Mail;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using AppService.VVM;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using UltData.Model.iCloud;
using UltData.Helper;
using UltData.Themes.Controls;
using UltData.Base;
using System.Windows;
using UltData.Enum;
using System.Data;
using System.Threading.Tasks;
using UltData.Manager;
using UltData.Views.RecoverFromiCloud;
using UltData.Views;
using UltData.ViewModels.RecoverFromDevice;
using AppService.Component;

namespace UltData.ViewModels.RecoverFromiCloud
{
    public class iCloudLoginViewVM : ViewModelBase
    {
        #region Command
        /// <summary>
        /// 页面加载事件
        /// </summary>
        public DelegateCommand ExecuteLoaded
        {
            // Each read of a command property builds a new DelegateCommand that wraps the handler;
            // the commands themselves keep no state.
            get { return new DelegateCommand(OnLoaded); }
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        public DelegateCommand ExecuteBackHome
        {
            get { return new DelegateCommand(OnBackHome); }
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        public DelegateCommand ExecuteiCloudForgotPwd
        {
            get { return new DelegateCommand(OniCloudForgotPwd); }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public DelegateCommand ExecuteiCloudLogin
        {
            get { return new DelegateCommand(OniCloudLogin); }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public DelegateCommand ExecuteiCloudLoginOut
        {
            get { return new DelegateCommand(OniCloudLoginOut); }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand ExecuteSelectedAll
        {
            get { return new DelegateCommand(OnSelectedAll); }
        }

        /// <summary>
        /// 全选状态更改
        /// </summary>
        public DelegateCommand ExecuteSelectChanged
        {
            get { return new DelegateCommand(OnSelectChanged); }
        }

        /// <summary>
        /// 刷新iCloud
        /// </summary>
        public DelegateCommand ExecuteRefreshiCloud
        {
            get { return new DelegateCommand(OnRefreshiCloudType); }
        }

        /// <summary>
        /// 开始扫描
        /// </summary>
        public DelegateCommand ExecuteiCloudScan
        {
            get { return new DelegateCommand(OniCloudScan); }
        }

        /// <summary>
        /// 加载历史记录
        /// </summary>
        public DelegateCommand ExecuteImportHistory
        {
            get { return new DelegateCommand(OnImportHistory); }
        }

        /// <summary>
        /// True after a login and false after a manual refresh; OnUpdateICloudNumber reports it as
        /// Label5, "Auto" or "Refresh", so the read-time event shows which action started the count
        /// read.
        /// </summary>
        private bool _isAutoRefresh = true;

        #endregion

        #region Properties

        /// <summary>
        /// Bound to the login form. OnInitiCloud fills it from the config store only while it is
        /// null, and OniCloudLogin trims and sends its name and password.
        /// </summary>
        private CloudUser _currentUser;
        /// <summary>
        /// 当前用户信息
        /// </summary>
        public CloudUser CurrentUser
        {
            get { return _currentUser; }
            set
            {
                if (_currentUser != value)
                {
                    _currentUser = value;
                    RaisePropertyChanged(() => CurrentUser);
                }
            }
        }

        private bool _isLogining;
        /// <summary>
        /// 是否再登录中
        /// </summary>
        public bool IsLogining
        {
            get { return _isLogining; }
            set
            {
                if (_isLogining != value)
                {
                    _isLogining = value;
                    RaisePropertyChanged(() => IsLogining);
                }
            }
        }

        /// <summary>
        /// Holds the same ICloudType instances as _icloudTypeDic, so a count written through the
        /// dictionary also shows in this list.
        /// </summary>
        private List<ICloudType> _iCloudTypes;
        /// <summary>
        /// iCloud数据类型
        /// </summary>
        public List<ICloudType> ICloudTypes
        {
            get { return _iCloudTypes; }
            set
            {
                if (_iCloudTypes != value)
                {
                    _iCloudTypes = value;
                    RaisePropertyChanged(() => ICloudTypes);
                }
            }
        }

        /// <summary>
        /// Tri-state: true when every type is selected, false when none is, null when only some
        /// are. OnSelectChanged derives it and OnSelectedAll applies it to the list.
        /// </summary>
        private bool? _isSelectAllType = null;
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool? IsSelectAllType
        {
            get { return _isSelectAllType; }
            set
            {
                if (_isSelectAllType != value)
                {
                    _isSelectAllType = value;
                    RaisePropertyChanged(() => IsSelectAllType);
                }
            }
        }

        /// <summary>
        /// Turned on by OnUpdateICloudNumber only once every type has a count, turned off while a
        /// refresh runs, and set on at logout.
        /// </summary>
        private bool _enableiCloudScan = false;
        /// <summary>
        /// 开始扫描按钮
        /// </summary>
        public bool EnableiCloudScan
        {
            get { return _enableiCloudScan; }
            set
            {
                if (_enableiCloudScan != value)
                {
                    _enableiCloudScan = value;
                    RaisePropertyChanged(() => EnableiCloudScan);
                }
            }
        }

        /// <summary>
        /// Shows the load-history option; it is set from whether ICloudHistoryHepler returns a
        /// saved record.
        /// </summary>
        private bool _displayHistory = false;
        public bool DisplayHistory
        {
            get { return _displayHistory; }
            set
            {
                if (_displayHistory != value)
                {
                    _displayHistory = value;
                    RaisePropertyChanged(() => DisplayHistory);
                }
            }
        }

        /// <summary>
        /// Shows the type list after a successful login or verification; it is set to false when
        /// not logged in and at logout.
        /// </summary>
        private bool _displayiCloudDataType = false;
        public bool DisplayiCloudDataType
        {
            get { return _displayiCloudDataType; }
            set
            {
                if (_displayiCloudDataType != value)
                {
                    _displayiCloudDataType = value;
                    RaisePropertyChanged(() => DisplayiCloudDataType);
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 页面加载方法
        /// </summary>
        private void OnLoaded()
        {
            OnInitiCloud();
        }

        /// <summary>
        /// Start time of the current count read; OnUpdateICloudNumber reports the seconds elapsed
        /// since it. It is reset on login success, on code-dialog completion and on refresh.
        /// </summary>
        DateTime _readStart = DateTime.Now;

        /// <summary>
        /// Maps each scannable type to its ICloudType so message handlers can find the entry by
        /// type; it is filled once and never emptied, which makes a non-zero Count the marker that
        /// setup is done.
        /// </summary>
        readonly ConcurrentDictionary<ICloudTypeNumber, ICloudType> _icloudTypeDic = new ConcurrentDictionary<ICloudTypeNumber, ICloudType>();

        private void OnInitiCloud()
        {
            try
            {
                // Not logged in: hide the type list and prefill the form from the last saved
                // login.
                if (!NamedPipeiCloudScan.Instance.IsLogined)
                {
                    DisplayiCloudDataType = false;

                    //从数据库中读取最后一次登录成功的用户
                    var remPwd = ConfigSqliteHelper.Instance.ReadConfig(ConfigKey.iCloudRememberPassword);
                    // The remember flag is stored as bool.ToString(), e.g. "True", which parses to
                    // true and allows the password to be read; a missing or unparsable value, e.g.
                    // "yes", gives false and an empty password.
                    var isRemPwd = remPwd != null && bool.TryParse(remPwd, out var isRem) && isRem;

                    // Built only when no user exists yet, so text already typed survives a reload
                    // of the page; IsRemember starts checked.
                    if (CurrentUser == null)
                        CurrentUser = new CloudUser()
                        {
                            UserName = ConfigSqliteHelper.Instance.ReadConfig(ConfigKey.iCloudUser),
                            Pwd = isRemPwd ? ConfigSqliteHelper.Instance.ReadConfig(ConfigKey.iCloudPassword) : string.Empty,
                            IsRemember = true
                        };

                    //清理上一次临时文件
                    DiskSpaceHelper.DeleteiCloudTemp();
                }
                else
                {
                    //! 登录成功后
                    if (!DisplayHistory)
                    {
                        // Already logged in: recheck for a saved history only while the option is
                        // hidden.
                        DisplayHistory = ICloudHistoryHepler.Instance.ReadHistory() != null;
                    }
                }

                // One-time setup per instance: register count handlers and build the type list.
                if (_icloudTypeDic.Count == 0)
                {
                    // Drops any registrations this instance already holds, so each token ends up
                    // with one handler and a count is not applied twice.
                    Messenger.Default.Unregister(this);

                    // Each token carries the item count for one type; the handlers route it to the
                    // matching dictionary entry.
                    Messenger.Default.Register<int>(this, ICloudDataType.DiskNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_DISK, result);
                    }, true);

                    Messenger.Default.Register<int>(this, ICloudDataType.PhotoNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_PHOTO, result);
                    }, true);

                    Messenger.Default.Register<int>(this, ICloudDataType.ContactNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_CONTACT, result);
                    }, true);

                    Messenger.Default.Register<int>(this, ICloudDataType.NoteNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_NOTE, result);
                    }, true);

                    Messenger.Default.Register<int>(this, ICloudDataType.ReminderNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_REMINDER, result);
                    }, true);

                    Messenger.Default.Register<int>(this, ICloudDataType.CalendarNumber, result =>
                    {
                        OnUpdateICloudNumber(ICloudTypeNumber.NUMBER_CALENDAR, result);
                    }, true);

                    //  iCloud可扫描类型
                    var tempItems = new List<ICloudType>()
                    {
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_DISK , IsSelected = true },
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_PHOTO , IsSelected = true },
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_CONTACT , IsSelected = true },
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_NOTE , IsSelected = true },
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_REMINDER , IsSelected = true },
                        new ICloudType() { Type = ICloudTypeNumber.NUMBER_CALENDAR , IsSelected = true },
                    };

                    // Keys are distinct, so TryAdd adds all six entries.
                    foreach (var item in tempItems)
                    {
                        _icloudTypeDic.TryAdd(item.Type, item);
                    }

                    // Publishing the same list that fills the dictionary lets counts set through
                    // the dictionary reach the bound items.
                    ICloudTypes = tempItems;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 返回主页
        /// </summary>
        private void OnBackHome()
        {
            MainViewModel.Instance.Switch(DevicePageToken.HomeView);
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        private void OniCloudForgotPwd()
        {
            // Reports the click, then opens the product help link for a forgotten Apple password.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BeforeLogin, "ClickForgetPassword");
            new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.AppleForgetNotSolve, "ForgetApple");
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void OniCloudLogin()
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.ClickLogin);

            // Shows the logging-in state; the completion handler clears it for every result.
            IsLogining = true;

            _isAutoRefresh = true;

            // Whitespace is stripped before sending, and the trimmed values are what SaveCloudUser
            // later stores.
            CurrentUser.UserName = CurrentUser.UserName.Trim();
            CurrentUser.Pwd = CurrentUser.Pwd.Trim();

            // Clears counts and reselects all types so the new session starts with no count shown
            // and the scan button waits for fresh numbers.
            ResetiCloudNumber();
            // Result codes: -3 when there is no network, -1 when Init fails or an exception is
            // logged, otherwise the value returned by Login, with 0 meaning success.
            Task<int> task = Task<int>.Factory.StartNew(() =>
            {
                try
                {
                    if (!NetworkStatus.IsAvailable)
                    {
                        return -3;
                    }
                    else
                    {
                        // Login is attempted only after Init succeeds on the pipe singleton.
                        if (NamedPipeiCloudScan.Instance.Init())
                            return NamedPipeiCloudScan.Instance.Login(CurrentUser.UserName, CurrentUser.Pwd);
                        else
                            return -1;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("OniCloudLogin", ex);
                }

                return -1;
            }, TaskCreationOptions.LongRunning);

            // ConfigureAwait(true) resumes on the captured context, the UI thread when the command
            // runs from the view, which the handler needs for bound properties and modal dialogs.
            task.ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
            {
                try
                {
                    // Cleared first so the busy state ends even if a later step throws.
                    IsLogining = false;

                    var result = task.Result;

                    // Success: persist the account, start timing the count read, show the type
                    // list and refresh the history option, then report the login and the automatic
                    // read.
                    if (result == 0)
                    {
                        //登录成功
                        SaveCloudUser();
                        _readStart = DateTime.Now;
                        DisplayiCloudDataType = true;

                        DisplayHistory = ICloudHistoryHepler.Instance.ReadHistory() != null;

                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultLogin
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Success" },
                                { "Label2", "" }
                            }
                            );

                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.TriggerRead
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Auto" }
                            }
                            );
                    }
                    else if (result == -3)
                    {
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultLogin
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Fail" },
                                { "Label2", "NetError" }
                            }
                            );

                        // No network: only a warning box is shown; nothing is saved and IsLogined
                        // is not set.
                        OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("iCloud_NetWorkError"), "", Components.LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                    }
                    else if (result == 32509954)//显示二级界面
                    {
                        // For this code the account is saved and IsLogined set before
                        // iCloudCodeDialog opens, and the type list waits for the dialog's
                        // Completed callback.
                        SaveCloudUser();

                        // The main window is covered while the modal dialog is open; Completed
                        // removes the cover.
                        MainViewModel.Instance.IsOcclusion = true;
                        var iCloudCodeDialog = new iCloudCodeDialog();
                        var iCloudCodeDialogVM = iCloudCodeDialog.DataContext as iCloudCodeDialogVM;
                        iCloudCodeDialog.Owner = Application.Current.MainWindow;
                        // If the dialog's DataContext is not an iCloudCodeDialogVM, no Completed
                        // handler is attached and the dialog is simply shown.
                        if (iCloudCodeDialogVM != null)
                        {
                            iCloudCodeDialogVM.Completed = (isSuccess) =>
                            {
                                MainViewModel.Instance.IsOcclusion = false;
                                iCloudCodeDialog.Close();
                                _readStart = DateTime.Now;
                                // The type list appears only when the dialog reports success.
                                DisplayiCloudDataType = isSuccess;

                                DisplayHistory = ICloudHistoryHepler.Instance.ReadHistory() != null;

                                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                                    , null
                                    , 0
                                    , GACategory.iCloud
                                    , GAction.ResultLogin
                                    , new Dictionary<string, string>()
                                    {
                                        { "Label1", "Success" },
                                        { "Label2", "" }
                                    }
                                    );

                                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                                    , null
                                    , 0
                                    , GACategory.iCloud
                                    , GAction.TriggerRead
                                    , new Dictionary<string, string>()
                                    {
                                        { "Label1", "Auto" }
                                    }
                                    );
                            };
                        }
                        // ShowDialog blocks until the dialog closes, and the Completed callback
                        // closes it.
                        iCloudCodeDialog.ShowDialog();
                    }
                    else if (result == 33492993)
                    {
                        // Shows the tip built from dt_ForgetApplePassword_Template; the analytics
                        // label for this code is "account or password error".
                        ShowWindowHelper.ShowDialogWin(new BackupTip(Components.LanSer.GetString("btn_ok"), "dt_ForgetApplePassword_Template")
                        {
                            DataContext = MainViewModel.Instance
                        }, "", true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true), Application.Current.MainWindow);

                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultLogin
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Fail" },
                                { "Label2", "account or password error" }
                            }
                            );
                    }
                    else if (result == 33492994)
                    {
                        // Shows the tip built from dt_UnlockAppleID_Template; the analytics label
                        // for this code is "account lock".
                        ShowWindowHelper.ShowDialogWin(new BackupTip(Components.LanSer.GetString("btn_ok"), "dt_UnlockAppleID_Template")
                        {
                            DataContext = MainViewModel.Instance
                        }, "", true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true), Application.Current.MainWindow);

                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultLogin
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Fail" },
                                { "Label2", "account lock" }
                            }
                            );
                    }
                    else
                    {
                        // Every other code, including -1 from a failed Init or an exception, shows
                        // the generic login error dialog.
                        ShowWindowHelper.ShowDialogWin(new OtherLogExcept(), "", true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true), Application.Current.MainWindow);

                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultLogin
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Fail" },
                                { "Label2", "other error" }
                            }
                            );
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("OniCloudLogin", ex);
                }
            });
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveCloudUser()
        {
            try
            {
                // Marks the pipe session as logged in, which OnInitiCloud checks on the next page
                // load.
                NamedPipeiCloudScan.Instance.IsLogined = true;

                ConfigSqliteHelper.Instance.UpdateConfig(ConfigKey.iCloudUser, CurrentUser.UserName);
                // The password is stored only when IsRemember is checked; otherwise an empty
                // string replaces any earlier one.
                ConfigSqliteHelper.Instance.UpdateConfig(ConfigKey.iCloudPassword, CurrentUser.IsRemember ? CurrentUser.Pwd : string.Empty);
                // bool.ToString() writes "True" or "False", the form that bool.TryParse in
                // OnInitiCloud reads back.
                ConfigSqliteHelper.Instance.UpdateConfig(ConfigKey.iCloudRememberPassword, CurrentUser.IsRemember.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 更新iCloud数据数量
        /// </summary>
        /// <param name="type"></param>
        /// <param name="number"></param>
        private void OnUpdateICloudNumber(ICloudTypeNumber type, int number)
        {
            try
            {
                // Counts for types outside the dictionary are ignored.
                if (_icloudTypeDic.ContainsKey(type))
                {
                    // The count and the scan-button state are set on the UI thread because they
                    // are bound properties.
                    DispatcherHelper.SyncRunOnUI(() =>
                    {
                        try
                        {
                            _icloudTypeDic[type].Number = number;
                            // The scan button turns on only when all six entries hold a count;
                            // while one is still null it stays off.
                            EnableiCloudScan = _icloudTypeDic.Values.All(P => P.Number.HasValue);
                        }
                        catch (Exception)
                        {
                        }
                    });

                    //统计GA
                    if (_icloudTypeDic.Values.All(p => p.Number.HasValue))
                    {
                        // Sent whenever every type has a count. Label1 is the elapsed read time: a
                        // read started 75 seconds earlier passes 75 to
                        // TimeHelper.NumberToDuration. Label4 lists only selected types as
                        // name(count), joined with commas.
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.ResultRead
                            , new Dictionary<string, string>()
                            {
                                { "Label1", TimeHelper.NumberToDuration((int)(DateTime.Now - _readStart).TotalSeconds ) },
                                { "Label2", "Success" },
                                { "Label3", null },
                                { "Label4", string.Join(",", _icloudTypeDic.Where(p => p.Value.IsSelected).Select(x => $"{ICloudType.GetDataManageType(x.Value.Type)}({x.Value.Number})")) },
                                { "Label5", _isAutoRefresh ? "Auto" : "Refresh"}
                            }
                            );
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 重置iCloud 数据数量
        /// </summary>
        private void ResetiCloudNumber()
        {
            // Applies to every entry, selected or not: counts become unknown and every type
            // becomes selected.
            foreach (var item in _icloudTypeDic.Values)
            {
                item.Number = null;
                item.IsSelected = true;
            }
            // Keeps the select-all box consistent with every type now being selected.
            IsSelectAllType = true;
        }

        /// <summary>
        /// 退出
        /// </summary>
        private void OniCloudLoginOut()
        {
            try
            {
                // Hides the type list and ends the pipe session by disposing the singleton.
                DisplayiCloudDataType = false;
                EnableiCloudScan = true;
                NamedPipeiCloudScan.Instance.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void OnSelectedAll()
        {
            foreach (var item in ICloudTypes)
            {
                // A null (partial) state counts as false, so clicking the box while it is partial
                // clears every type.
                item.IsSelected = IsSelectAllType.HasValue ? IsSelectAllType.Value : false;
            }
        }

        /// <summary>
        /// 全选状态改变
        /// </summary>
        private void OnSelectChanged()
        {
            // Example: with 6 of 6 selected the box is true, with 3 of 6 it is null, with 0 of 6
            // it is false.
            if (ICloudTypes.All(p => p.IsSelected))
            {
                IsSelectAllType = true;
            }
            else
            {
                if (ICloudTypes.Any(p => p.IsSelected))
                {
                    IsSelectAllType = null;
                }
                else
                {
                    IsSelectAllType = false;
                }
            }
        }

        /// <summary>
        /// 刷新iCloud数量 
        /// </summary>
        private void OnRefreshiCloudType()
        {
            // Only selected types are re-read; their counts are cleared first, so the scan button
            // cannot turn on until the pipe reports all of them again.
            List<ICloudTypeNumber> types = new List<ICloudTypeNumber>();

            foreach (var item in ICloudTypes.Where(p => p.IsSelected))
            {
                item.Number = null;
                types.Add(item.Type);
            }

            // With nothing selected the method returns before any event, timer reset or pipe call.
            if (types.Count == 0)
                return;

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                            , null
                            , 0
                            , GACategory.iCloud
                            , GAction.TriggerRead
                            , new Dictionary<string, string>()
                            {
                                { "Label1", "Refresh" }
                            }
                            );

            // The button is disabled and the timer restarted before the background request, so the
            // counts that follow are measured from this point and reported as "Refresh".
            EnableiCloudScan = false;
            _isAutoRefresh = false;
            _readStart = DateTime.Now;

            // RefreshType runs off the UI thread; its counts come back through the Messenger
            // handlers registered in OnInitiCloud.
            Task.Factory.StartNew(() =>
            {
                NamedPipeiCloudScan.Instance.RefreshType(types);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// 开始扫描
        /// </summary>
        private void OniCloudScan()
        {
            // ScanTypes on the pipe singleton is rebuilt from scratch for each scan. It maps each
            // type to the count last read for it, or 0 when no count arrived.
            NamedPipeiCloudScan.Instance.ScanTypes.Clear();

            foreach (var item in ICloudTypes.Where(p => p.IsSelected))
            {
                // The list holds one item per type, and the key check keeps Add from throwing if a
                // type appeared twice.
                if (!NamedPipeiCloudScan.Instance.ScanTypes.ContainsKey(item.Type))
                {
                    NamedPipeiCloudScan.Instance.ScanTypes.Add(item.Type, item.Number.HasValue ? item.Number.Value : 0);
                }
            }

            // With no type selected nothing changes: no history is deleted and the view stays.
            if (NamedPipeiCloudScan.Instance.ScanTypes.Count == 0)
                return;

            // A new scan replaces the saved history, so the stored record is removed before it
            // starts.
            if (DisplayHistory)
            {
                //清空历史记录
                ICloudHistoryHepler.Instance.Delete();
            }

            // The iCloud account name is shown as the device name on the recovery screens.
            DataRecoverVM.Instance.strDeviceName = NamedPipeiCloudScan.Instance.UserName;

            // A lazy query over ScanTypes keys; both events below enumerate it, and both use
            // "Current" to mark a new scan.
            var items = NamedPipeiCloudScan.Instance.ScanTypes.Keys.Select(p => ICloudType.GetDataManageType(p));
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                , null
                , 0
                , GACategory.DataRecover
                , GAction.ClickScan
                , new Dictionary<string, string>()
                {
                    { "Label1", string.Join(";", items) },
                    { "Label2", "Current" }
                }
                );

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                , null
                , 0
                , GACategory.DataRecover
                , GAction.TriggerScanBegin
                , new Dictionary<string, string>()
                {
                    { "Label1", string.Join(";", items) },
                    { "Label2", "Current" },
                    { "Label3", NamedPipeiCloudScan.Instance.UserName }
                }
                );

            // The flag, the temp folder and ScanTypes are all prepared before the main view
            // switches to iCloudScanView, the last step.
            NamedPipeiCloudScan.IsScanHistory = false;
            DiskSpaceHelper.InitiCloudTempDir();
            MainViewModel.Instance.MainView = new iCloudScanView();
        }

        private void OnImportHistory()
        {
            // A missing record hides the load option and leaves the page unchanged.
            var item = ICloudHistoryHepler.Instance.ReadHistory();
            if (item == null)
            {
                DisplayHistory = false;
                return;
            }
            // The saved type-to-count map replaces the current ScanTypes, so the scan uses the
            // history's types and not the boxes on screen.
            NamedPipeiCloudScan.Instance.ScanTypes.Clear();
            foreach (var key in item.ScanTypes.Keys)
            {
                NamedPipeiCloudScan.Instance.ScanTypes.Add(key, item.ScanTypes[key]);
            }

            // A history with no types does not switch views or send events.
            if (NamedPipeiCloudScan.Instance.ScanTypes.Count == 0)
                return;

            var items = NamedPipeiCloudScan.Instance.ScanTypes.Keys.Select(p => ICloudType.GetDataManageType(p));
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                , null
                , 0
                , GACategory.DataRecover
                , GAction.ClickScan
               , new Dictionary<string, string>()
               {
                    { "Label1", string.Join(";", items) },
                    { "Label2", "History" }
               }
               );

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                , null
                , 0
                , GACategory.DataRecover
                , GAction.TriggerScanBegin
                , new Dictionary<string, string>()
                {
                    { "Label1", string.Join(";", items) },
                    { "Label2", "History" },
                    { "Label3", NamedPipeiCloudScan.Instance.UserName }
                }
                );

            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud
                , null
                , 0
                , GACategory.iCloud
                , GAction.Click_Load
            , new Dictionary<string, string>()
            { }
                );

            // Unlike OniCloudScan, this path keeps the saved history and marks the scan as
            // history-based before the view switches.
            NamedPipeiCloudScan.IsScanHistory = true;
            DiskSpaceHelper.InitiCloudTempDir();
            MainViewModel.Instance.MainView = new iCloudScanView();
        }

        #endregion
    }
}
