/*
 * Shows a popup with a caller-supplied image and a live countdown, and reports how long the popup
 * stayed open. Loading subscribes ShowRemaingTime to
 * ActivityViewModel.Instance.ActionRemainingTime, starts the stopwatch and reports the popup as
 * shown. Unloading unsubscribes, stops the stopwatch and reports the elapsed whole seconds and a
 * close event. The button records a buy entry for the "CloudPopup" page and opens the coupon buy
 * link.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UltData.ViewModels;
using UltData.Manager;
using UltData.Helper;
using UltData.Enum;

namespace UltData.Views.Activity
{
    /// <summary>
    /// Interaction logic for CloudView.xaml
    /// </summary>
    public partial class CloudView : UserControl
    {
        /// <summary>
        /// The stopwatch runs from Loaded to Unloaded and is never reset, so if the control is
        /// loaded again the reported time includes earlier sessions.
        /// </summary>
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        public CloudView(ImageSource imgsource)
        {
            InitializeComponent();
            try
            {
                this.Loaded += CloudView_Loaded;
                this.Unloaded += CloudView_Unloaded;
                img.Source = imgsource;
            }
            catch
            {
            }
        }

        private void CloudView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing the handler before adding it keeps a single subscription even if Loaded
                // fires more than once.
                ActivityViewModel.Instance.ActionRemainingTime -= ShowRemaingTime;
                ActivityViewModel.Instance.ActionRemainingTime += ShowRemaingTime;
                sw.Start();
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.CloudPopup);
            }
            catch { }
        }
        private void CloudView_Unloaded(object sender, RoutedEventArgs e)
        {
            ActivityViewModel.Instance.ActionRemainingTime -= ShowRemaingTime;
            sw.Stop();
            // Integer division truncates to whole seconds: 2999 ms is reported as "2".
            var time = sw.ElapsedMilliseconds / 1000;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.CloudPopupCloseTime, time.ToString());
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.ClickCloudPopupClose);
        }

        private void ShowRemaingTime(int days, int hours, int minutes, int seconds)
        {
            // Invoke runs the label updates on the control's dispatcher thread, so the handler can
            // be raised from any thread, and the caller waits until the labels are set.
            this.Dispatcher.Invoke(() =>
            {
                // The "00" format pads to two digits, so 5 becomes "05"; values of 100 or more
                // keep all their digits.
                lbdays.Content = days.ToString("00");
                lbHours.Content = hours.ToString("00");
                lbMinutes.Content = minutes.ToString("00");
                lbSeconds.Content = seconds.ToString("00");
            }
            );
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string page = "CloudPopup";
            WriteReadDataHelper.WriteBuyOrRegisterInfo(page, "BuyInfo");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.FromCloudPopuptoBuy);
            ShowWindowHelper.JumpBuyLink(ClickBuyType.Coupon_ClickBuy_Exit, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Coupon);

        }
    }
}
