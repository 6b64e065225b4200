/*
 * Runs the iCloud sign-in flow as one shared view model. The private constructor gets an iCloud
 * analysis object from AnalysisFactory and subscribes to its LoginStepChanged event.
 * ICloudLoginCheck stores the credentials and starts Login. The step handler then does one of
 * three things: opens data selection on success, fills Phones and shows a code-entry dialog, or
 * shows an error dialog. After that, once HasLogin is true, it saves or clears the remembered
 * password in the config database. SendNewCode, TwoFactorVerification and LogOut pass
 * second-factor and logout calls to the same iCloud object, while bound properties and commands
 * drive the sign-in views.
 */
using AppService.Component;
using AppService.VVM;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Factorys;
using DeviceProcessor.iCloud.Analyses;
using DeviceProcessor.iCloud.EventArgs;
using DeviceProcessor.iCloud.Models.Underlyings;
using DeviceProcessor.Models.Infos.Interlayers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using UltData.Dialogs;


using TS.ControlLibV2.Commands;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Views;
using UltData.Views.RecoverFromiCloud;
using UltDataLibs.DataAnalysis;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Reminders;
using TS.MvvmLight.Command;
using TSCommon;
using AccountCenterV3.Models;
using AccountCenterV3.Services;

namespace UltData.ViewModels.RecoverFromiCloud
{
    public class SignIniCloudVM : ViewModelBase, IVM
    {
        #region 字段
        /// <summary>
        /// Shared by every thread that reads Instance, so only one caller at a time can run the
        /// creation step.
        /// </summary>
        private static readonly object _lockObj = new object();

        private bool isLoginVisible;//账户及密码登录框是否显示
        private AppleIdCaptchaType _appleIdCaptchaType;//与Tip关联，进行改变提示
        private string _passWord;

        private bool isEnableTextBox = true;
        /// <summary>
        /// Written by ICloudLoginCheck and copied into the UserName of iCloudDataSelectVM and
        /// iCloudListVM when a Completed or VerificationCode step arrives.
        /// </summary>
        public string tempAccount { get; set; }//多次尝试时使用
        /// <summary>
        /// Kept from ICloudLoginCheck so the step handler can protect and store the entered
        /// password after a successful login when IsRememberPassword is set.
        /// </summary>
        private string tempPassword { get; set; }//临时密码，防止重试时无法记录
        private string _userName = string.Empty;

        /// <summary>
        /// Starts with the same localized title that the code-entry step and SelectPhoneBack put
        /// back later.
        /// </summary>
        private string _tip = Components.LanSer.GetString("iCloudVerification_Tips_Title");
        /// <summary>
        /// Cleared and refilled on every code-entry step; when numbers exist, the first entry is
        /// the one marked selected.
        /// </summary>
        private BindableCollection<SignIniCloudPhoneInfo> _phones = new BindableCollection<SignIniCloudPhoneInfo>();//记录电话号码信息
        private bool _isRememberPassword;
        private bool _canLogin;

        /// <summary>
        /// 是否为短信验证码
        /// </summary>
        public bool IsMessageCode { get; set; }
        /// <summary>
        /// Updated by SendNewCode only when the code is sent by message; a device send leaves the
        /// previous value in place.
        /// </summary>
        public int PhoneId { get; set; }//记录使用的电话号码ID

        /// <summary>
        /// Created once in the constructor; every login, code, verification and logout call in this
        /// class goes through this object.
        /// </summary>
        public iCloudAnalysis iCloud;
        private static SignIniCloudVM _instance;
        private RelayCommand _iCloudLogin_Note_Command;
        private RelayCommand _backToHomeCommand;
        private RelayCommand _loginiCloudCommand;
        private RelayCommand _openTwoStepVerifyCommand;
        #endregion

        #region 属性
        /// <summary>
        /// 是否登录过SignIniCloudVM，只有HasLogin==True的时候才能显示登出按钮
        /// </summary>
        public bool HasLogin { get; set; }
        /// <summary>
        /// 用于控制文本框是否可编辑
        /// </summary>
        public bool IsEnableTextBox
        {
            get { return isEnableTextBox; }
            set
            {
                isEnableTextBox = value;
                base.RaisePropertyChanged("IsEnableTextBox");
            }
        }

        /// <summary>
        /// 账户密码登录框是否可见
        /// </summary>
        public bool IsLoginVisible
        {
            get { return isLoginVisible; }
            set
            {
                isLoginVisible = value;
                this.RaisePropertyChanged("IsLoginVisible");
            }
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        /// <summary>
        /// 验证码界面类型
        /// </summary>
        public AppleIdCaptchaType AppleIdCaptchaType
        {
            get { return _appleIdCaptchaType; }
            set
            {
                _appleIdCaptchaType = value;
                RaisePropertyChanged("AppleIdCaptchaType");
            }
        }

        /// <summary>
        /// 三个登录相关界面的title
        /// </summary>
        public string Tip
        {
            get { return _tip; }
            set
            {
                _tip = value;
                RaisePropertyChanged("Tip");
            }
        }

        /// <summary>
        /// 手机列表
        /// </summary>
        public BindableCollection<SignIniCloudPhoneInfo> Phones
        {
            get { return _phones; }
            set
            {
                _phones = value;
                RaisePropertyChanged("Phones");
            }
        }

        public string PassWord
        {
            get
            {
                return _passWord;
            }

            set
            {
                _passWord = value;
                RaisePropertyChanged("PassWord");
            }
        }

        /// <summary>
        /// 记住密码
        /// </summary>
        public bool IsRememberPassword
        {
            get
            {
                return _isRememberPassword;
            }

            set
            {
                _isRememberPassword = value;
                RaisePropertyChanged("IsRememberPassword");
            }
        }

        /// <summary>
        /// 登录按钮是否可点击
        /// </summary>
        public bool CanLogin
        {
            get
            {
                return _canLogin;
            }

            set
            {
                _canLogin = value;
                RaisePropertyChanged("CanLogin");
            }
        }

        /// <summary>
        /// 取消操作Action
        /// </summary>
        public Action Cancel { get; set; }

        /// <summary>
        /// 关闭操作Action
        /// </summary>
        public Action Close { get; set; }
        /// <summary>
        /// 确定操作Action
        /// </summary>
        public Action OK { get; set; }
        /// <summary>
        /// Uses double-checked locking: the outer null test skips the lock once the instance
        /// exists, and the inner test stops a second thread that also saw null from building
        /// another instance with its own iCloud object and event subscription.
        /// </summary>
        public static SignIniCloudVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                            _instance = new SignIniCloudVM();
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so Instance is the only way to get an object. The cast throws
        /// InvalidCastException if the factory returns something other than iCloudAnalysis for
        /// DeviceType.iCloud. Because there is one instance, the step handler is attached once.
        /// </summary>
        private SignIniCloudVM()
        {
            DeviceProcessor.Models.Infos.Interlayers.AnalysisInitInfo analysisInfo = new DeviceProcessor.Models.Infos.Interlayers.AnalysisInitInfo();
            this.iCloud = (DeviceProcessor.iCloud.Analyses.iCloudAnalysis)DeviceProcessor.Factorys.AnalysisFactory.Create(DeviceProcessor.Enums.Interlayers.DeviceType.iCloud, analysisInfo);

            this.iCloud.LoginStepChanged += ICloud_LoginStepChanged;
        }
        #endregion

        /// <summary>
        /// Handles each login step the iCloud object reports. Dispatcher.Invoke runs its block
        /// synchronously on the UI thread, so work done inside it, such as setting HasLogin or
        /// closing a modal dialog, finishes before the code after the switch runs. Step values with
        /// no case still reach the code after the switch.
        /// </summary>
        private void ICloud_LoginStepChanged(object sender, iCloudLoginStepEventArgs e)
        {
            switch (e.InnerCurrentStep)
            {
                //登录成功
                case iCloudLoginStepType.Completed:
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "LoginSuccessfully");
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.LoginSuccess, "General");
                    // Set before JumpWindow runs, because JumpWindow reads
                    // iCloudDataSelectVM.Instance.UserName for the account limit check.
                    iCloudDataSelectVM.Instance.UserName = this.tempAccount;
                    iCloudListVM.Instance.UserName = this.tempAccount;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Instance.JumpWindow();
                        // This is the only place in this class that sets HasLogin to true, and the
                        // class never sets it back, so the password-saving block below also runs
                        // for every later step that reaches it.
                        Instance.HasLogin = true;
                        SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.ResultLogin, new Dictionary<string, string>() { { "Label1", "Success" }, { "Label2", "" } });
                    });
                    break;
                //需要短信验证
                case iCloudLoginStepType.VerificationCode:
                    iCloudDataSelectVM.Instance.UserName = this.tempAccount;
                    iCloudListVM.Instance.UserName = this.tempAccount;
                    // While MainViewModel reports IsOcclusion, the handler stops here and skips
                    // the phone list, the dialog, hiding the login box and the password saving
                    // below.
                    if (MainViewModel.Instance.IsOcclusion)
                    {
                        return;
                    }
                    // The list is built in a temporary list and added in one call. For example,
                    // two numbers give two entries whose DisplayName is the localized prefix
                    // followed by the number, and only the first has IsSelected true; with no
                    // numbers, Phones stays empty.
                    Phones.Clear();
                    var tmpList = new List<SignIniCloudPhoneInfo>();
                    foreach (PhoneNumberInfo phone in e.PhoneNumbers)
                    {
                        tmpList.Add(new SignIniCloudPhoneInfo
                        {
                            Phone = phone.NumberWithDialCode,
                            PhoneId = phone.Id,
                            DisplayName = Components.LanSer.GetString("SendCodeTo") + phone.NumberWithDialCode
                        });
                    }
                    if (tmpList.Any())
                    {
                        tmpList.First().IsSelected = true;
                        Phones.AddRange(tmpList);
                    }
                    // Puts the screen type and title in their code-entry state before the dialog
                    // opens.
                    AppleIdCaptchaType = AppleIdCaptchaType.InputCaptcha; ;
                    Tip = Components.LanSer.GetString("iCloudVerification_Tips_Title");
                    // ShowDialog is modal and Invoke waits for it, so the handler does not go on
                    // until the user closes the verification dialog.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var AuthenticationCodeDialog = new InputTwoVerificationDialog();
                        AuthenticationCodeDialog.Owner = Application.Current.MainWindow;
                        AuthenticationCodeDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        AuthenticationCodeDialog.ShowDialog();
                    });
                    break;
                //登录出错
                case iCloudLoginStepType.Error:
                    // Each error branch sends a click report, shows a dialog on the UI thread,
                    // then sends a result report with Label1 "Fail" and a Label2 reason.
                    switch (e.InnerError)
                    {
                        case iCloudLoginErrorType.AccountOrPasswordError://账号密码错误
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "Incorrect");
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // BackupTip gets the OK button text and a template key, and uses
                                // MainViewModel as its data context.
                                var views = new BackupTip(Components.LanSer.GetString("btn_ok"), "dt_ForgetApplePassword_Template");
                                views.DataContext = MainViewModel.Instance;
                                ShowWindowHelper.ShowDialogWin(views, string.Empty, true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true),
                                owner: Application.Current.MainWindow);
                            });
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.ResultLogin, new Dictionary<string, string>() { { "Label1", "Fail" }, { "Label2", "account or password error" } });
                            break;
                        case iCloudLoginErrorType.AccountLocked://账号锁住
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "Locked");
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                var views = new BackupTip(Components.LanSer.GetString("btn_ok"), "dt_UnlockAppleID_Template");
                                views.DataContext = MainViewModel.Instance;
                                ShowWindowHelper.ShowDialogWin(views, string.Empty, true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true),
                                owner: Application.Current.MainWindow);
                            });
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.ResultLogin, new Dictionary<string, string>() { { "Label1", "Fail" }, { "Label2", "account lock" } });
                            break;
                        // Covers every error type other than a wrong password or a locked account.
                        default://其他登录错误
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.ClickLogin, "LoginFailed");
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ShowWindowHelper.ShowDialogWin(new OtherLogExcept(), string.Empty, true, null, new Tuple<string, bool>(Components.LanSer.GetString("btn_ok"), true),
                                owner: Application.Current.MainWindow);
                            });
                            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(CoreFunc.Device_iCloud, null, 0, GACategory.iCloud, GAction.ResultLogin, new Dictionary<string, string>() { { "Label1", "Fail" }, { "Label2", "other error" } });
                            break;
                    }
                    break;
            }

            // Reached by every step except a code-entry step that returned early, so the login box
            // is hidden after success, code entry and errors alike.
            Instance.IsLoginVisible = false;

            //登录成功后，根据记住密码的设置保存用户输入的密码
            if (Instance.HasLogin == true)
            {
                if (Instance.IsRememberPassword == true)
                {
                    // When remembering is on, the flag is stored as "True" and the password is
                    // stored only in the form returned by SignIniCloudView.ProtectPassword.
                    SqliteHelperBase<ConfigSqliteHelper>.Instance.UpdateConfig(ConfigKey.iCloudRememberPassword, "True");
                    SqliteHelperBase<ConfigSqliteHelper>.Instance.UpdateConfig(ConfigKey.iCloudPassword, SignIniCloudView.ProtectPassword(this.tempPassword));
                }
                else
                {
                    // When remembering is off, the flag is stored as "False" and the stored
                    // password is overwritten with an empty string.
                    SqliteHelperBase<ConfigSqliteHelper>.Instance.UpdateConfig(ConfigKey.iCloudRememberPassword, "False");
                    SqliteHelperBase<ConfigSqliteHelper>.Instance.UpdateConfig(ConfigKey.iCloudPassword, "");
                }
                // After the settings are saved, starts a refresh of the data selection view with
                // the "Auto" argument.
                iCloudDataSelectVM.Instance.RefreshCmd.Execute("Auto");
            }

        }

        /// <summary>
        /// Logs the operation and its error code in hex with at least two digits, so 5 logs as
        /// "0x05" and 255 as "0xFF". It then marks the matching manager view model as done. Both
        /// reminder operation names go to RemindersVM, "Album" marks two photo view models, and any
        /// other name is only logged.
        /// </summary>
        private void Wrapper_eventAnalysisEnd(string operation, int iError)
        {
            Logger.Info($"{operation} End: 0x{iError.ToString("X2")}");
            switch (operation)
            {
                case "Calendar":
                    CalendarVM.Instance.IsAnalysisCompleted = true;
                    break;
                case "Contact":
                    ContactsVM.Instance.IsAnalysisCompleted = true;
                    break;
                case "NoteAttach":
                    NoteVM.Instance.IsAnalysisCompleted = true;
                    break;
                case "ReminderList":
                case "ReminderCollect":
                    RemindersVM.Instance.IsAnalysisCompleted = true;
                    break;
                case "Album":
                    PhotoManagerVM.Instance.IsAnalysisCompleted = true;
                    PhotoVideoManageVM.Instance.IsAnalysisCompleted = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the phone list from StructLoginPhone number and id and opens the code dialog, the
        /// same way as the code-entry step. It does not set usernames, hide the login box or touch
        /// the saved password.
        /// </summary>
        private void Wrapper_eventQueryLoginPhoneFinish(object sender, List<StructLoginPhone> phones)
        {
            if (MainViewModel.Instance.IsOcclusion)
            {
                return;
            }
            Phones.Clear();
            var tmpList = new List<SignIniCloudPhoneInfo>();
            foreach (StructLoginPhone phone in phones)
            {
                tmpList.Add(new SignIniCloudPhoneInfo
                {
                    Phone = phone.number,
                    PhoneId = phone.id,
                    DisplayName = Components.LanSer.GetString("SendCodeTo") + phone.number
                });
            }
            if (tmpList.Any())
            {
                tmpList.First().IsSelected = true;
                Phones.AddRange(tmpList);
            }
            AppleIdCaptchaType = AppleIdCaptchaType.InputCaptcha; ;
            Tip = Components.LanSer.GetString("iCloudVerification_Tips_Title");
            Application.Current.Dispatcher.Invoke(() =>
            {
                var AuthenticationCodeDialog = new InputTwoVerificationDialog();
                AuthenticationCodeDialog.Owner = Application.Current.MainWindow;
                AuthenticationCodeDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                AuthenticationCodeDialog.ShowDialog();
            });
        }
        /// <summary>
        /// 账密登录界面
        /// 忘记AppleID密码
        /// </summary>
        public RelayCommand iCloudLogin_Note_Command
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command object.
                if (_iCloudLogin_Note_Command == null)
                {
                    _iCloudLogin_Note_Command = new RelayCommand(iCloudLoginNoteOpenWeb);
                }
                return _iCloudLogin_Note_Command;
            }
        }
        private void iCloudLoginNoteOpenWeb(object para)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BeforeLogin, "ClickForgetPassword");
            // Sends a click report, then opens the FAQ link for the given key through
            // AgentSupportImpl.
            new AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.FAQ, "ForgetApple");
        }

        /// <summary>
        /// 账密登录界面
        /// 回到恢复界面
        /// </summary>
        public RelayCommand BackToHomeCommand
        {
            get
            {
                if (_backToHomeCommand == null)
                {
                    _backToHomeCommand = new RelayCommand(BackToHome);
                }
                return _backToHomeCommand;
            }
        }

        /// <summary>
        /// 回到主页
        /// </summary>
        /// <param name="para"></param>
        private void BackToHome(object para)
        {
            // Switches the main view model to the home page.
            MainViewModel.Instance.Switch(DevicePageToken.HomeView);
        }

        /// <summary>
        /// 登录到iCloud
        /// </summary>
        public RelayCommand LoginiCloudCommand
        {
            get
            {
                if (_loginiCloudCommand == null)
                {
                    _loginiCloudCommand = new RelayCommand(LoginiCloud);
                }
                return _loginiCloudCommand;
            }
        }

        private void LoginiCloud(object para)
        {
        }
        /// <summary>
        /// 双重验证页面，开启双重验证
        /// </summary>
        public RelayCommand OpenTwoStepVerifyCommand
        {
            get
            {
                if (_openTwoStepVerifyCommand == null)
                {
                    _openTwoStepVerifyCommand = new RelayCommand(OpenTwoStepVerify);
                }
                return _openTwoStepVerifyCommand;
            }
        }
        /// <summary>
        /// Opens the FAQ link for two-step verification through AgentSupportImpl, without a report.
        /// </summary>
        private void OpenTwoStepVerify(object para)
        {
            new AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.FAQ, "TwoStepVerify");
        }

        /// <summary>
        /// 密码变化记录
        /// </summary>
        public RelayCommand PasswordChangedCmd
        {
            // Unlike the cached commands above, this builds a new RelayCommand each time the
            // property is read.
            get
            {
                return new RelayCommand(PasswordChanged);
            }
        }

        /// <summary>
        /// CanLogin is false only when UserName or the new password text is exactly the empty
        /// string. For example, UserName "a" with text "b" gives true, and clearing the text gives
        /// false. Only a password change triggers this check.
        /// </summary>
        private void PasswordChanged(object para)
        {
            PassWord = (para?.ToString());
            if (UserName == "" || PassWord == "")
            {
                CanLogin = false;
            }
            else
            {
                CanLogin = true;
            }
        }


        /// <summary>
        /// 用于切换选择登录选项的界面
        /// </summary>
        public RelayCommand SelectPhoneBackCmd
        {
            get
            {
                return new RelayCommand(SelectPhoneBack);
            }
        }

        private void SelectPhoneBack(object para)
        {
            // Switches between the phone-selection and code-entry screens. Any current value other
            // than SelectPhone, including InputCaptcha, leads to SelectPhone with the "SendCodeTo"
            // title.
            if (AppleIdCaptchaType.Equals(AppleIdCaptchaType.SelectPhone))
            {
                AppleIdCaptchaType = AppleIdCaptchaType.InputCaptcha;
                Tip = Components.LanSer.GetString("iCloudVerification_Tips_Title");
            }
            else
            {
                AppleIdCaptchaType = AppleIdCaptchaType.SelectPhone;
                Tip = Components.LanSer.GetString("SendCodeTo");
            }
        }

        /// <summary>
        /// 手机号码选择
        /// </summary>
        public RelayCommand<SignIniCloudPhoneInfo> SelectPhoneCmd
        {
            get
            {
                return new RelayCommand<SignIniCloudPhoneInfo>(SelectPhone);
            }
        }
        /// <summary>
        /// Clears IsSelected on every entry in Phones, then sets it on the given item, so at most
        /// one listed entry stays selected. A null item throws NullReferenceException after the
        /// clearing loop.
        /// </summary>
        private void SelectPhone(SignIniCloudPhoneInfo item)
        {
            foreach (var phone in Phones)
            {
                phone.IsSelected = false;
            }
            item.IsSelected = true;
        }

        ////第一步：登录   账户进行检测合法性
        public void ICloudLoginCheck(string account, string password)
        {
            // Stores the credentials before calling Login, because the step handler reads
            // tempAccount and tempPassword. IsMessageCode is set to false after Login returns.
            this.tempAccount = account;
            this.tempPassword = password;
            this.iCloud.Login(account, password);
            this.IsMessageCode = false;
        }

        /// <summary>
        /// 发送验证码
        /// <param name="isMsg">是否以短信的形式发送</param>
        /// <param name="phoneId">电话ID</param>
        /// </summary>
        public int SendNewCode(bool isMsg = false, int phoneId = 0)
        {
            int result = 0;
            if (isMsg)
            {
                this.IsMessageCode = true;
                this.PhoneId = phoneId;
                result = this.iCloud.SendCodeMessage(phoneId);
            }
            else
            {
                this.IsMessageCode = false;
                result = this.iCloud.SendCodeDevice();
            }
            return result;
        }

        /// <summary>
        /// Only isMsg equal to exactly 1 selects codeMessage; 0, 2 or -1 all select codeDevice.
        /// phoneId is passed on in both cases and the return value of LoginVerify is returned
        /// unchanged.
        /// </summary>
        public int TwoFactorVerification(string password, int isMsg, int phoneId)
        {
            return this.iCloud.LoginVerify(password, isMsg == 1 ? iCloudLoginCodeType.codeMessage : iCloudLoginCodeType.codeDevice, phoneId);

        }
        /// <summary>
        /// Called from the Completed step on the UI thread. It sends a success report, runs the
        /// account limit check only when CanUseFeatureAccountCenterV3 returns true, and then always
        /// resets the data type selection.
        /// </summary>
        public void JumpWindow()
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.LoginSuccess, "");
            if (UltData.Helper.ComRegisterHelper.CanUseFeatureAccountCenterV3(out string busUserId))
            {
                RegisterLimitHelper.iCloudAccountCheckLimit(iCloudDataSelectVM.Instance.UserName);
            }
            iCloudDataSelectVM.Instance.InitAllTypeSelected();
        }

        /// <summary>
        /// Only forwards to the iCloud object's LoginOut; HasLogin, the stored credentials and
        /// Phones stay as they are.
        /// </summary>
        public void LogOut()
        {
            this.iCloud.LoginOut();
        }
    }


    /// <summary>
    /// One verification phone entry: the number and id from the login step, the localized text
    /// shown for it, and whether it is the chosen entry.
    /// </summary>
    public class SignIniCloudPhoneInfo
    {
        public bool IsSelected { get; set; }
        public int PhoneId { get; set; }
        public string Phone { get; set; }
        public string DisplayName { get; set; }
    }

}
