/*
 * Toast window that shows an icon and a message, then closes itself after a given number of
 * seconds using a DispatcherTimer. The timer starts when the window loads. UpdateContent swaps in
 * new content and restarts the countdown. The timer's tick closes the window, and OnClosed stops
 * and releases the timer.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace UltData.Dialogs.Tip
{
    public partial class ToastTipWindow : Window
    {
        private DispatcherTimer _closeTimer = null;

        public ToastTipWindow(Helper.ToastIcon image, string text, int seconds)
        {
            InitializeComponent();
            ToastImage.Source = new BitmapImage(new Uri(GetToastIcon(image), UriKind.RelativeOrAbsolute));
            ToastText.Text = text;

            // Starting the timer on Loaded makes the countdown run from when the window appears,
            // not from when it is constructed.
            Loaded += (s, e) =>
            {
                StartCloseTimer(seconds);//开始定时器
            };
        }

        public void UpdateContent(Helper.ToastIcon image, string text, int seconds)
        {
            ToastImage.Source = new BitmapImage(new Uri(GetToastIcon(image), UriKind.RelativeOrAbsolute));
            ToastText.Text = text;

            // If called before Loaded, there is no timer yet, so nothing is reset. Loaded then
            // starts the timer with the constructor's seconds, not these.
            ResetCloseTimer(seconds);//更新定时器
        }

        private void StartCloseTimer(int seconds)//开始计时
        {
            _closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(seconds) };
            _closeTimer.Tick += (s, e) => CloseToast();
            _closeTimer.Start();
        }
        private void ResetCloseTimer(int seconds)//重置计时
        {
            if (_closeTimer != null)
            {
                // Stopping and starting again makes the countdown run the full new interval. For
                // example, 3 seconds means 3 seconds from this call.
                _closeTimer.Stop();
                _closeTimer.Interval = TimeSpan.FromSeconds(seconds);
                _closeTimer.Start();
            }
        }

        private void CloseToast()//关闭提示框
        {
            // The timer is null only after OnClosed, so a tick that arrives after closing does not
            // call Close again.
            if (_closeTimer != null)
            {
                _closeTimer.Stop();
                Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (_closeTimer != null)
            {
                _closeTimer.Stop();
                _closeTimer = null;
            }
        }

        /// <summary>Returns the specified toast icon resource
        /// </summary>
        private string GetToastIcon(Helper.ToastIcon ti)
        {
            // An icon value not matched below gives an empty path.
            string s = string.Empty;
            switch (ti)
            {
                case Helper.ToastIcon.TI_Execute:
                    s = @"/UltData;component/Themes/Images/FormatConvert/Toast1.png";
                    break;
                case Helper.ToastIcon.TI_Success:
                    s = @"/UltData;component/Themes/Images/FormatConvert/Toast2.png";
                    break;
                case Helper.ToastIcon.TI_Fail:
                    s = @"/UltData;component/Themes/Images/FormatConvert/Toast3.png";
                    break;
            }
            return s;
        }//end GetToastIcon(
    }
}
