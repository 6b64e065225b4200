/*
 * Runs the iCloud two-step verification dialog: digits typed into a row of boxes (tab indexes 1 to
 * 6) are collected in DeviceCode or SMSCode, and once GetCode returns a non-blank code it is sent
 * on a worker task through the shared NamedPipeiCloudScan instance. The task's continuation runs
 * back on the UI thread and either fires Completed(true) or maps the result code to an error state
 * and clears the digits. CodeType decides which flow the handlers work on: Device, Phone (choosing
 * a number) or SMS, with OnPhoneCode, OnContinue and OnBack moving between them. A one-second
 * DispatcherTimer started in the constructor counts down the resend delays until cancel or success
 * stops it.
 */
using TS.MvvmLight.Command;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using AppService.VVM;
using UltData.Helper;
using UltData.Manager;
using UltData.Model.iCloud;

namespace UltData.ViewModels.RecoverFromiCloud
{
    public class iCloudCodeDialogVM : ViewModelBase
    {
        /// <summary>
        /// Not produced by the pipe; the login task returns this itself when NetworkStatus reports
        /// no connection, so the continuation can show a network error.
        /// </summary>
        private const int NetErrorResult = -3;
        private const int AuthTimeoutResult = 33624065;
        /// <summary>
        /// Login results listed here become TimesError in OnCodeTextChanged; OnSendVerify checks
        /// only AuthTimeoutResult.
        /// </summary>
        private static readonly int[] TimeoutResults = { AuthTimeoutResult, 50466818 };
        /// <summary>
        /// Login results listed here become CodeError; any other nonzero result becomes OtherError.
        /// </summary>
        private static readonly int[] CodeErrorResults = { 50462720, 50462721, 50466817, 67239936 };

        /// <summary>
        /// Each getter builds a new DelegateCommand on every read rather than caching one.
        /// </summary>
        public DelegateCommand ExecuteCancel => new DelegateCommand(OnCancel);
        public DelegateCommand<TextChangedEventArgs> ExecuteCodeTextChanged => new DelegateCommand<TextChangedEventArgs>(OnCodeTextChanged);
        public DelegateCommand<KeyEventArgs> ExecuteCodeKeyDown => new DelegateCommand<KeyEventArgs>(OnCodeKeyDown);
        public DelegateCommand ExecutePhoneCode => new DelegateCommand(OnPhoneCode);
        public DelegateCommand ExecuteBack => new DelegateCommand(OnBack);
        public DelegateCommand ExecuteContinue => new DelegateCommand(OnContinue);
        public DelegateCommand ExecuteSendVerify => new DelegateCommand(OnSendVerify);
        public DelegateCommand ExecuteAppleHelp => new DelegateCommand(OnAppleHelp);

        private bool _isSending = false;
        public bool IsSending
        {
            get
            {
                return _isSending;
            }
            set
            {
                if (_isSending != value)
                {
                    _isSending = value;
                    RaisePropertyChanged(nameof(IsSending));
                }
            }
        }


        /// <summary>
        /// Read and written through Interlocked; the setter raises PropertyChanged on every write,
        /// unchanged value or not, so each timer tick refreshes the binding.
        /// </summary>
        private long _deviceCountdown;
        public long DeviceCountdown
        {
            get
            {
                return Interlocked.Read(ref _deviceCountdown);
            }
            set
            {
                Interlocked.Exchange(ref _deviceCountdown, value);
                RaisePropertyChanged(nameof(DeviceCountdown));
            }
        }

        private long _sMSCountdown;
        public long SMSCountdown
        {
            get
            {
                return Interlocked.Read(ref _sMSCountdown);
            }
            set
            {
                Interlocked.Exchange(ref _sMSCountdown, value);
                RaisePropertyChanged(nameof(SMSCountdown));
            }
        }

        /// <summary>
        /// Device, Phone or SMS; OnCodeTextChanged treats every value except SMS as the device
        /// flow, while OnSendVerify treats every value except Device as the SMS flow.
        /// </summary>
        private CloudCodeType _codeType;
        public CloudCodeType CodeType
        {
            get
            {
                return _codeType;
            }
            set
            {
                if (_codeType != value)
                {
                    _codeType = value;
                    RaisePropertyChanged(nameof(CodeType));
                }
            }
        }

        private CodeErrorType _deviceError;
        public CodeErrorType DeviceError
        {
            get
            {
                return _deviceError;
            }
            set
            {
                if (_deviceError != value)
                {
                    _deviceError = value;
                    RaisePropertyChanged(nameof(DeviceError));
                }
            }
        }

        private CodeErrorType _sMSError;
        public CodeErrorType SMSError
        {
            get
            {
                return _sMSError;
            }
            set
            {
                if (_sMSError != value)
                {
                    _sMSError = value;
                    RaisePropertyChanged(nameof(SMSError));
                }
            }
        }

        /// <summary>
        /// Digits of the device code; reset after each failed attempt so the user has to retype the
        /// whole code.
        /// </summary>
        private ICloudCodeInfo _deviceCode = new ICloudCodeInfo();
        public ICloudCodeInfo DeviceCode
        {
            get
            {
                return _deviceCode;
            }
            set
            {
                if (_deviceCode != value)
                {
                    _deviceCode = value;
                    RaisePropertyChanged(nameof(DeviceCode));
                }
            }
        }

        private ICloudCodeInfo _sMSCode = new ICloudCodeInfo();
        public ICloudCodeInfo SMSCode
        {
            get
            {
                return _sMSCode;
            }
            set
            {
                if (_sMSCode != value)
                {
                    _sMSCode = value;
                    RaisePropertyChanged(nameof(SMSCode));
                }
            }
        }

        private System.Collections.Generic.List<PhoneInfo> _phoneInfos;
        public System.Collections.Generic.List<PhoneInfo> PhoneInfos
        {
            get
            {
                return _phoneInfos;
            }
            set
            {
                if (_phoneInfos != value)
                {
                    _phoneInfos = value;
                    RaisePropertyChanged(nameof(PhoneInfos));
                }
            }
        }

        /// <summary>
        /// Set by OnContinue to the selected number; its Id is the phone id for SMS login and
        /// resend, while the device flow always passes 1.
        /// </summary>
        private PhoneInfo _currentPhone = new PhoneInfo();
        public PhoneInfo CurrentPhone
        {
            get
            {
                return _currentPhone;
            }
            set
            {
                if (_currentPhone != value)
                {
                    _currentPhone = value;
                    RaisePropertyChanged(nameof(CurrentPhone));
                }
            }
        }

        /// <summary>
        /// Called with true after a login result of 0 and with false from OnCancel.
        /// </summary>
        public Action<bool> Completed { get; set; }

        /// <summary>
        /// The device countdown starts at 30 seconds straight away; the SMS countdown stays 0 until
        /// OnContinue or OnSendVerify sets it.
        /// </summary>
        public iCloudCodeDialogVM()
        {
            LogHelper.WriteLog("start icloud code...");
            DeviceCountdown = 30;
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += OnTimerTick;
            _timer.Start();
        }

        private bool _isCanceled = false;
        /// <summary>
        /// The flag is set first so that a login still in flight finds it in its continuation and
        /// returns without touching state or calling Completed a second time.
        /// </summary>
        private void OnCancel()
        {
            _isCanceled = true;
            IsSending = false;
            _timer?.Stop();
            NamedPipeiCloudScan.Instance.Dispose();
            Completed?.Invoke(false);
        }

        /// <summary>
        /// Runs for every text change in any digit box: it validates the entry, clears the stale
        /// error of the active flow, then either submits the full code or moves focus onward.
        /// </summary>
        private void OnCodeTextChanged(TextChangedEventArgs e)
        {
            try
            {
                if (!(e.Source is TextBox txtBox1))
                {
                    return;
                }

                // Only all-digit text is kept; anything else, such as a letter or a paste with
                // spaces, empties the box.
                if (!string.IsNullOrWhiteSpace(txtBox1.Text) && Regex.IsMatch(txtBox1.Text, "^[0-9]+$"))
                {
                    // Read before the code is checked, so the last box (tab index 6) can stop
                    // forward focus movement when the code is still incomplete.
                    int tabIndex = KeyboardNavigation.GetTabIndex(txtBox1);
                    var isMsg = CodeType == CloudCodeType.SMS;
                    string code = isMsg ? SMSCode.GetCode() : DeviceCode.GetCode();
                    // Device logins use the fixed phone id 1; SMS logins use the number picked in
                    // OnContinue.
                    var phoneId = isMsg ? CurrentPhone.Id : 1;
                    if (isMsg)
                        SMSError = CodeErrorType.None;
                    else
                        DeviceError = CodeErrorType.None;
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        IsSending = true;
                        // LoginCode runs on a pool thread so the pipe round trip does not block
                        // the UI; with no network it is skipped and NetErrorResult is returned
                        // instead.
                        var task = Task.Factory.StartNew<int>(() =>
                        {
                            return NetworkStatus.IsAvailable ? NamedPipeiCloudScan.Instance.LoginCode(code, isMsg, phoneId) : NetErrorResult;
                        }, TaskCreationOptions.PreferFairness);
                        // ConfigureAwait(true) keeps the captured UI context, so the handler can
                        // update the bound properties and the timer on the dispatcher thread.
                        task.ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
                        {
                            try
                            {
                                if (_isCanceled)
                                    return;
                                IsSending = false;
                                // The task has already finished here, so Result does not block; if
                                // LoginCode threw, Result throws and the empty catch leaves the
                                // dialog with IsSending already false.
                                var result = task.Result;
                                // 0 means the code was accepted: the countdown timer stops and the
                                // owner is told of success.
                                if (result == 0)
                                {
                                    _timer?.Stop();
                                    Completed?.Invoke(true);
                                }
                                else if (result == NetErrorResult)
                                {
                                    if (isMsg)
                                    {
                                        SMSError = CodeErrorType.NetError;
                                        SMSCode.Reset();
                                    }
                                    else
                                    {
                                        DeviceError = CodeErrorType.NetError;
                                        DeviceCode.Reset();
                                    }

                                }
                                else if (TimeoutResults.Contains(result))
                                {
                                    if (isMsg)
                                    {
                                        SMSError = CodeErrorType.TimesError;
                                        SMSCode.Reset();
                                    }
                                    else
                                    {
                                        DeviceError = CodeErrorType.TimesError;
                                        DeviceCode.Reset();
                                    }
                                }
                                else if (CodeErrorResults.Contains(result))
                                {
                                    if (isMsg)
                                    {
                                        SMSError = CodeErrorType.CodeError;
                                        SMSCode.Reset();
                                    }
                                    else
                                    {
                                        DeviceError = CodeErrorType.CodeError;
                                        DeviceCode.Reset();
                                    }
                                }
                                else
                                {
                                    if (isMsg)
                                    {
                                        SMSError = CodeErrorType.OtherError;
                                        SMSCode.Reset();
                                    }
                                    else
                                    {
                                        DeviceError = CodeErrorType.OtherError;
                                        DeviceCode.Reset();
                                    }
                                }
                            }
                            catch (Exception)
                            {

                            }
                        });
                    }
                    else
                    {
                        // The code is incomplete, so focus moves to the next box; the last box
                        // keeps focus instead.
                        if (tabIndex == 6)
                        {
                            return;
                        }
                        txtBox1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
                else
                {
                    txtBox1.Text = string.Empty;
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Arrow and Backspace navigation across the digit boxes, going only by tab index and caret
        /// position: the first box (tab index 1) never moves back and the last (tab index 6) never
        /// moves forward.
        /// </summary>
        private void OnCodeKeyDown(KeyEventArgs e)
        {
            try
            {
                var txtBox = e.Source as TextBox;
                // Ignores keys from a box that does not hold keyboard focus, so moving focus here
                // cannot cascade into the next box's handler.
                if (!(txtBox is TextBox txtBox1 && txtBox1.IsKeyboardFocused))
                {
                    return;
                }

                if (e.Key == Key.Back)
                {
                    if (KeyboardNavigation.GetTabIndex(txtBox1) == 1)
                        return;

                    // Backspace in an empty box, or with the caret before the first character,
                    // jumps to the previous box so the user can erase back through the code.
                    if (txtBox1.Text.Length == 0 || txtBox1.CaretIndex == 0)
                    {
                        txtBox1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                }
                else if (e.Key == Key.Left)
                {
                    if (KeyboardNavigation.GetTabIndex(txtBox1) == 1)
                        return;

                    if (txtBox1.CaretIndex == 0)
                    {
                        txtBox1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        // The caret is set on the box focus is leaving, since txtBox1 still refers
                        // to the original box after MoveFocus.
                        txtBox1.CaretIndex = txtBox1.Text.Length;
                    }
                }
                else if (e.Key == Key.Right)
                {
                    if (KeyboardNavigation.GetTabIndex(txtBox1) == 6)
                        return;
                    // Right arrow jumps ahead only when the caret is at index 1, just past the
                    // first character.
                    if (txtBox1.CaretIndex == 1)
                    {
                        txtBox1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        txtBox1.CaretIndex = 0;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private DispatcherTimer _timer;
        /// <summary>
        /// Both counters count down to 0 and stop there; a counter set to 30 reaches 0 after 30
        /// ticks, about 30 seconds.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (DeviceCountdown > 0)
                DeviceCountdown--;
            if (SMSCountdown > 0)
                SMSCountdown--;
        }

        /// <summary>
        /// Parses the pipe's PhoneBuffer into numbers and preselects the first; with exactly one
        /// number the picker is skipped and an SMS is sent at once, with several the Phone picker
        /// is shown, and with none or a null buffer nothing changes.
        /// </summary>
        private void OnPhoneCode()
        {
            try
            {
                var buffer = NamedPipeiCloudScan.Instance.PhoneBuffer;
                PhoneInfos = buffer == null ? null : ICloudDataHelper.ParsePhoneInfo(buffer);
                if (PhoneInfos != null && PhoneInfos.Count > 0)
                {
                    PhoneInfos[0].IsSelected = true;
                    if (PhoneInfos.Count == 1)
                    {
                        OnContinue();
                    }
                    else
                    {
                        CodeType = CloudCodeType.Phone;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// From the picker, or when only one number exists (so no picker was shown), Back returns
        /// to the device flow; otherwise it goes from SMS back to the picker. A null PhoneInfos
        /// throws here and the catch leaves CodeType unchanged.
        /// </summary>
        private void OnBack()
        {
            try
            {
                if (PhoneInfos.Count == 1 || CodeType == CloudCodeType.Phone)
                {
                    CodeType = CloudCodeType.Device;
                }
                else
                {
                    CodeType = CloudCodeType.Phone;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Takes the first selected number; with none selected nothing happens, and a null
        /// PhoneInfos throws into the empty catch.
        /// </summary>
        private void OnContinue()
        {
            try
            {
                CurrentPhone = PhoneInfos.FirstOrDefault(p => p.IsSelected);
                if (CurrentPhone == null)
                    return;
                // The switch to SMS and the 30-second countdown happen before the message is sent,
                // so the UI changes without waiting for the pipe call.
                CodeType = CloudCodeType.SMS;
                SMSCountdown = 30;
                Task.Factory.StartNew(() =>
                {
                    // Runs on a pool thread and its result is not checked.
                    NamedPipeiCloudScan.Instance.SendPhoneMsg(CurrentPhone.Id);
                }, TaskCreationOptions.PreferFairness);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Asks for a new code for the active flow: the countdown is restarted at 30, the error
        /// cleared and the boxes emptied before the request goes out.
        /// </summary>
        private void OnSendVerify()
        {
            bool isMsg = false;
            if (CodeType == CloudCodeType.Device)
            {
                DeviceCountdown = 30;
                DeviceError = CodeErrorType.None;
                DeviceCode.Reset();
            }
            else
            {
                SMSCountdown = 30;
                SMSError = CodeErrorType.None;
                SMSCode.Reset();
                isMsg = true;
            }
            // Captured once here, so the worker sends the phone id chosen at the time of the
            // click.
            var phoneId = isMsg ? CurrentPhone.Id : 1;
            var task = Task.Factory.StartNew<int>(() =>
            {
                var result = NamedPipeiCloudScan.Instance.SendVerify(isMsg, phoneId);
                return result;
            }, TaskCreationOptions.PreferFairness);
            // Runs on the UI thread like the login continuation: AuthTimeoutResult becomes
            // TimesError, any other nonzero result becomes OtherError with the code reset, and 0
            // just clears the error.
            task.ConfigureAwait(true).GetAwaiter().OnCompleted(() =>
            {
                if (task.Result == AuthTimeoutResult)
                {
                    if (isMsg)
                    {
                        SMSError = CodeErrorType.TimesError;
                        SMSCode.Reset();
                    }
                    else
                    {
                        DeviceError = CodeErrorType.TimesError;
                        DeviceCode.Reset();
                    }
                }
                else if (task.Result != 0)
                {
                    if (isMsg)
                    {
                        SMSError = CodeErrorType.OtherError;
                        SMSCode.Reset();
                    }
                    else
                    {
                        DeviceError = CodeErrorType.OtherError;
                        DeviceCode.Reset();
                    }
                }
                else
                {
                    if (isMsg)
                    {
                        SMSError = CodeErrorType.None;
                    }
                    else
                    {
                        DeviceError = CodeErrorType.None;
                    }
                }
            });
        }

        /// <summary>
        /// Reports the help click to analytics first, then opens the FAQ link through the TSCommon
        /// support agent.
        /// </summary>
        private void OnAppleHelp()
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud,
               GAction.Two_FactorAuthentication,
               "HelpFromApple");
            var agent = new TSCommon.AgentSupportImpl();
            agent.JumpLink(TSCommon.ProductLinkType.FAQ, "HelpFromApple");
        }
    }
}
