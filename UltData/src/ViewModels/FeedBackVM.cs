/*
 * View model for the feedback dialog. It holds the email, the message and the choice to attach
 * logs, checks them, and sends the feedback on a background task. State moves from
 * InputFeedbackInfo to IsSubmit and then to Success or Failed. The Close and Ok commands act on
 * the window found by the type name "FeedbackDialog", and what they do depends on State. One
 * shared instance is reached through Instance, and InitData puts the inputs and State back to
 * their starting values.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.IO;
using System.Windows;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using TSCommon;
using System.Collections.Concurrent;
using UltData;
using TS.Common.Helper;
using UltData.Helper;

namespace UltData.ViewModels
{
    public class FeedBackVM : ViewModelBase
    {
        private static FeedBackVM _instance;
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Double-checked creation of the shared instance. The outer test skips the lock once the
        /// instance exists. The inner test stops a second instance from being built when two
        /// threads both pass the outer test before either one takes the lock.
        /// </summary>
        public static FeedBackVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new FeedBackVM();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 邮箱地址
        /// </summary>
        private string _feedbackEmail = string.Empty;
        public string FeedbackEmail
        {
            get
            {
                return _feedbackEmail;
            }
            set
            {
                _feedbackEmail = value;
                RaisePropertyChanged("FeedbackEmail");
            }
        }

        private string _feedbackContent = string.Empty;
        public string FeedbackContent
        {
            get
            {
                return _feedbackContent;
            }
            set
            {
                _feedbackContent = value;
                RaisePropertyChanged("FeedbackContent");
            }
        }

        private string _emailErrorinfo = string.Empty;
        public string EmailErrorinfo
        {
            get
            {
                return _emailErrorinfo;
            }
            set
            {
                _emailErrorinfo = value;
                RaisePropertyChanged("EmailErrorinfo");
            }
        }

        /// <summary>
        /// Decides what the close and Ok commands do. Submit, SuccessSubmit, Failedubmit, InitData
        /// and the commands are the only places in this class that change it.
        /// </summary>
        private FeebackState _state;
        public FeebackState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// Starts as true and is reset to true by InitData. When true, Submit zips the log folder
        /// and passes the archive path to SendMail. When false, an empty path is sent.
        /// </summary>
        private bool _isCheckedlog = true;
        public bool IsCheckedlog
        {
            get
            {
                return _isCheckedlog;
            }
            set
            {
                _isCheckedlog = value;
                RaisePropertyChanged("IsCheckedlog");
            }
        }

        /// <summary>
        /// Set to true by Submit when the email is missing or malformed. Nothing in this class sets
        /// it back to false.
        /// </summary>
        private bool _isShowEmailError = false;
        public bool IsShowEmailError
        {
            get
            {
                return _isShowEmailError;
            }
            set
            {
                _isShowEmailError = value;
                RaisePropertyChanged("IsShowEmailError");
            }
        }
        /// <summary>
        /// Set to true by Submit when the content is empty. Like the email flag, it is never
        /// cleared here.
        /// </summary>
        private bool _isShowContentError = false;
        public bool IsShowContentError
        {
            get
            {
                return _isShowContentError;
            }
            set
            {
                _isShowContentError = value;
                RaisePropertyChanged("IsShowContentError");
            }
        }
        /// <summary>
        /// WithHightAddAction is raised when a submission starts. WithHightMinusAction is raised
        /// when the Close or Ok command takes a failed submission back to the input state.
        /// </summary>
        public event Action WithHightMinusAction;
        public event Action WithHightAddAction;

        private bool _isSubmitBtnEnable;
        public bool IsSubmitBtnEnable
        {
            get
            {
                return _isSubmitBtnEnable;
            }
            set
            {
                _isSubmitBtnEnable = value;
                RaisePropertyChanged("IsSubmitBtnEnable");
            }
        }

        /// <summary>
        /// Records whether the dialog was hidden rather than closed. The setter raises no change
        /// notification, so bindings do not see updates to it.
        /// </summary>
        private bool isHideWindow;
        public bool IsHideWindow
        {
            get
            {
                return isHideWindow;
            }
            set
            {
                isHideWindow = value;
            }
        }
        #region 命令
        #region Close
        private TS.MvvmLight.Command.RelayCommand _closeCommand;
        public TS.MvvmLight.Command.RelayCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new TS.MvvmLight.Command.RelayCommand(CloseWindialog, null);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// The result depends on State. Input and Success close the dialog. IsSubmit only hides it,
        /// so the running send can show it again later. Failed keeps the window open and goes back
        /// to input.
        /// </summary>
        private void CloseWindialog(object para)
        {
            switch (State)
            {
                case FeebackState.InputFeedbackInfo:
                    var win = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
                    if (win != null)
                    {
                        IsHideWindow = false;
                        win.Close();
                    }
                    break;
                // Hiding instead of closing keeps the window object, so SuccessSubmit or
                // Failedubmit can find it by type name and make it visible again.
                case FeebackState.IsSubmit:
                    var win1 = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
                    if (win1 != null)
                    {
                        IsHideWindow = true;
                        win1.Hide();
                    }
                    break;
                case FeebackState.Success:
                    win = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
                    if (win != null)
                    {
                        IsHideWindow = false;
                        win.Close();
                    }
                    break;
                case FeebackState.Failed:
                    State = FeebackState.InputFeedbackInfo;
                    if (WithHightMinusAction != null) WithHightMinusAction();
                    break;
                default:
                    break;
            }
        }
        #endregion


        #region Ok
        private TS.MvvmLight.Command.RelayCommand _okCommand;
        public TS.MvvmLight.Command.RelayCommand OkCommand
        {
            get
            {

                if (_okCommand == null)
                {
                    _okCommand = new TS.MvvmLight.Command.RelayCommand(Ok,
                        null
                        );
                }
                return _okCommand;
            }
        }

        /// <summary>
        /// Only Success and Failed do anything here. Pressing Ok during input or while a send is
        /// running has no effect.
        /// </summary>
        private void Ok(object para)
        {
            switch (State)
            {
                case FeebackState.Success:
                    var win = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
                    win?.Close();
                    break;
                case FeebackState.Failed:
                    State = FeebackState.InputFeedbackInfo;
                    WithHightMinusAction?.Invoke();
                    break;
                default:
                    break;
            }

        }
        #endregion

        #region Submit
        private TS.MvvmLight.Command.RelayCommand _submitCommand;
        public TS.MvvmLight.Command.RelayCommand SubmitCommand
        {
            get
            {

                if (_submitCommand == null)
                {
                    _submitCommand = new TS.MvvmLight.Command.RelayCommand(Submit,
                        null
                        );
                }
                return _submitCommand;
            }
        }

        private void Submit(object para)
        {
            // Sending needs a well-formed email and non-empty content. If either test fails, the
            // else branch only raises the error flags and nothing is sent.
            if (IsEmail(FeedbackEmail) && !string.IsNullOrEmpty(FeedbackEmail) && !string.IsNullOrEmpty(FeedbackContent))
            {
                var filePath = "";
                bool isSuccess = false;
                // The task is created cold so that the continuation can be attached before Start
                // is called. Otherwise the work could finish before the continuation is
                // registered.
                Task task = new Task(() =>
                {
                    try
                    {
                        // The task runs off the UI thread, so State and the event are changed
                        // through Execute.OnUIThread.
                        Execute.OnUIThread(() =>
                        {
                            State = FeebackState.IsSubmit;
                            FeedBackVM.Instance.WithHightAddAction?.Invoke();
                        });
                        if (IsCheckedlog)
                        {
                            string logFilesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                            string copyLogDir = Path.Combine(logFilesDir, "logFile");
                            // Copies the logs folder into its logFile subfolder, which is then
                            // compressed and deleted. This way the files in logs are not touched
                            // directly.
                            LogFileHelper.CopyFile(logFilesDir, copyLogDir);
                            string flieName = "UltDataFeedbackLog.zip";
                            filePath = Path.Combine(logFilesDir, flieName);
                            try
                            {
                                if (Directory.Exists(flieName))
                                {
                                    Directory.Delete(flieName);
                                }
                            }
                            catch
                            {
                            }
                            LogFileHelper.Compress(flieName, copyLogDir);//压缩为电脑上的一个zip属性文件 
                            // Removes the temporary copy folder and everything in it once the
                            // archive has been made.
                            Directory.Delete(copyLogDir, true);
                        }
                        // The process id from the support agent is sent along with the mail.
                        int pid = AgentSupportImpl.Instance().GetPID();
                        // isSuccess is captured by both lambdas. It stays false if SendMail fails
                        // or any earlier step throws, because the catch below swallows the
                        // exception and the continuation then reports failure.
                        isSuccess = DllWrapper.FeedBack.FeedBack.SendMail(pid, FeedbackEmail, FeedbackContent, filePath);

                        Execute.OnUIThread(() =>
                        {
                            State = FeebackState.IsSubmit;
                        });
                    }
                    catch (Exception)
                    {
                    }
                });
                // The continuation runs after the task ends, whether the work succeeded or not. It
                // chooses the success or failure screen from the captured flag and runs it on the
                // UI thread.
                task.ContinueWith((p) =>
                {
                    if (isSuccess)
                    {
                        Execute.OnUIThread(SuccessSubmit);
                    }
                    else
                    {
                        Execute.OnUIThread(Failedubmit);
                    }
                });
                task.Start();
            }
            else
            {
                // An empty email gets the Feedback_Email_Empty text. Any other email that fails
                // IsEmail, such as "abc", gets Feedback_Email_Invalid. Both problems can be
                // flagged by one call.
                if (string.IsNullOrEmpty(FeedbackEmail) || !IsEmail(FeedbackEmail))
                {
                    IsShowEmailError = true;
                    if (string.IsNullOrEmpty(FeedbackEmail))
                        EmailErrorinfo = Components.LanSer.GetString("Feedback_Email_Empty");
                    else if (!IsEmail(FeedbackEmail))
                        EmailErrorinfo = Components.LanSer.GetString("Feedback_Email_Invalid");
                }

                if (string.IsNullOrEmpty(FeedbackContent))
                {
                    IsShowContentError = true;
                }
            }
        }

        private void startAddHightAnimation()
        {
            State = FeebackState.IsSubmit;
            FeedBackVM.Instance.WithHightAddAction?.Invoke();
        }

        private void startMinusHightAnimation()
        {
            State = FeebackState.IsSubmit;
        }

        /// <summary>
        /// Switches to the success screen. If the dialog was hidden while sending, it is made
        /// visible again so the result is seen.
        /// </summary>
        private void SuccessSubmit()
        {
            State = FeebackState.Success;
            var win = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
            if (win != null && win.Visibility == Visibility.Hidden)
                win.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same as SuccessSubmit, but moves to Failed. From there the Close or Ok command returns
        /// to input.
        /// </summary>
        private void Failedubmit()
        {
            State = FeebackState.Failed;
            var win = WindowsHelper.GetWindowByTypeName("FeedbackDialog");
            if (win != null && win.Visibility == Visibility.Hidden)
                win.Visibility = Visibility.Visible;
        }
        #endregion

        #region checklog
        private TS.MvvmLight.Command.RelayCommand _checklogCommand;
        public TS.MvvmLight.Command.RelayCommand ChecklogCommand
        {
            get
            {

                if (_checklogCommand == null)
                {
                    _checklogCommand = new TS.MvvmLight.Command.RelayCommand(Checklog,
                        null
                        );
                }
                return _checklogCommand;
            }
        }

        /// <summary>
        /// Flips IsCheckedlog. The next Submit then reads the new value.
        /// </summary>
        private void Checklog(object para)
        {

            if (IsCheckedlog == true)
            {
                IsCheckedlog = false;
            }
            else
            {
                IsCheckedlog = true;
            }

        }


        #endregion
        #endregion


        #region Verification Email
        /// <summary>
        /// 检查邮箱格式合法性
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsEmail(string email)
        {
            // Null or empty input fails at once. Trimming comes after this check, so a string of
            // only spaces becomes empty and fails the regex instead.
            if (string.IsNullOrEmpty(email)) return false;
            //Return true if email is in valid e-mail format. 
            email = email.Trim();
            var Expression = @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
            // A new Regex is built on every call, and there are no timeout or option flags.
            Regex regex = new Regex(Expression);


            return regex.IsMatch(email);
        }
        #endregion
        #region Initialization
        /// <summary>
        /// Clears the email and content, turns log attachment back on, and returns to the input
        /// state. The error flags and EmailErrorinfo are left as they are.
        /// </summary>
        public void InitData()
        {
            FeedbackEmail = string.Empty;
            FeedbackContent = string.Empty;
            IsCheckedlog = true;
            State = FeebackState.InputFeedbackInfo;
        }
        #endregion
    }
}
