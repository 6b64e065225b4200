/*
 * Dialog window that shows a discount code, lets the user copy it and buy, and reports through its
 * DialogResult which close path was taken. On load it finds the code text, buttons and check image
 * by name in the visual tree, subscribes to DiscountDialogVM.ShowDiscountChangedEvent, puts the
 * code on the clipboard and sets visibility from DiscountDialogVM.AllShowDiscount. The copy button
 * swaps itself for a check image for two seconds. The close button returns false, or the flag set
 * through SetNeedExitProgram in PPCNewMode, and the link-close button returns true.
 */
using AppService;
using AppService.Core;
using log4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;
using UltData.ViewModels.Activity;

namespace UltData.Views.Activity
{
    /// <summary>
    /// Interaction logic for DiscountDialogView.xaml
    /// </summary>
    public partial class DiscountDialogView : Window
    {
        ILog _logger = LogManager.GetLogger("DiscountDialogView");
        public DiscountDialogView()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Btn_close_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DiscountPopup, GAction.Close_DiscountPopup);
            // In PPCNewMode the result is needExitProgram, which stays false unless
            // SetNeedExitProgram(true) was called before the click.
            if (DiscountDialogVM.DisType == DiscountType.PPCNewMode)
            {
                this.DialogResult = needExitProgram;
                this.Close();
                return;
            }
            this.DialogResult = false;
            this.Close();

        }

        /// <summary>
        /// These fields are filled by name lookup in Window_Loaded and each is checked for null
        /// before use, so handlers still run when an element is not found.
        /// </summary>
        TextBlock run_code;
        Button btn_linkclose;
        Button btn_copy;
        Image img_copyOK;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _logger.Info("DiscountDialogView.Loaded: GetChildObject");
                run_code = VisualTreeHelperEx.GetChildObject<TextBlock>(this, "run_code");
                btn_linkclose = VisualTreeHelperEx.GetChildObject<Button>(this, "btn_linkclose");
                btn_copy = VisualTreeHelperEx.GetChildObject<Button>(this, "btn_copy");
                img_copyOK = VisualTreeHelperEx.GetChildObject<Image>(this, "img_copyOK");

                _logger.Info("DiscountDialogView.Loaded: AddEvent");
                // Removing before adding leaves one handler even if Loaded fires more than once.
                DiscountDialogVM.ShowDiscountChangedEvent -= DiscountsHelper_ShowDiscountChangedEvent;
                DiscountDialogVM.ShowDiscountChangedEvent += DiscountsHelper_ShowDiscountChangedEvent;

                if (run_code != null)
                {
                    _logger.Info("DEBUG: btn_copy start");
                    try
                    {
                        // With copy set to true the data stays on the clipboard after the
                        // application exits, and the call retries 3 times at 200 ms intervals; a
                        // failure is only logged.
                        System.Windows.Forms.Clipboard.SetDataObject(run_code?.Text, true, 3, 200);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Collapsed btn_copy:" + ex.Message);
                    }
                    _logger.Info("DEBUG: btn_copy success");
                }
                if (btn_linkclose != null)
                    btn_linkclose.Visibility = (DiscountDialogVM.AllShowDiscount) ? Visibility.Visible : Visibility.Collapsed;
                if (btn_copy != null)
                    btn_copy.Visibility = Visibility.Visible;
                if (img_copyOK != null)
                    img_copyOK.Visibility = Visibility.Collapsed;

                // A buy trigger labelled "Coupon" is reported on every load of the window.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Buy, GAction.TriggerBuy, "Coupon");
            }
            catch (Exception ex)
            {
                _logger.Error("DiscountDialogView.Loaded:" + ex.Message, ex);
            }
        }

        private void DiscountsHelper_ShowDiscountChangedEvent(object sender, bool e)
        {
            // Applies the same visibility rules as Window_Loaded, so a change of AllShowDiscount
            // shows or hides the link-close button and any pending copy confirmation is cleared.
            Execute.OnUIThread(() =>
            {
                if (btn_linkclose != null)
                    btn_linkclose.Visibility = (DiscountDialogVM.AllShowDiscount) ? Visibility.Visible : Visibility.Collapsed;
                if (btn_copy != null)
                    btn_copy.Visibility = Visibility.Visible;
                if (img_copyOK != null)
                    img_copyOK.Visibility = Visibility.Collapsed;
            });
        }

        private void Btn_linkclose_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers, this report goes through SendGAReport with string
            // arguments and is issued before the dialog closes.
            SendGAManager.GetInstance().SendGAReport(GACategory.DiscountPopup.ToString(), GAction.CloseApp_DiscountPopup.ToString(), "", true);

            // Outside PPCNewMode this is the only way the dialog returns true.
            this.DialogResult = true;
            this.Close();
        }

        private void Btn_buy_Click(object sender, RoutedEventArgs e)
        {
            // The discount value from CurrentDiscountInfo is sent as the report label; the dialog
            // stays open after the buy link is opened.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DiscountPopup, GAction.BuyNow_DiscountPopup, DiscountDialogVM.CurrentDiscountInfo.Discount);
            MenuCommands.JumpLinkBuy(ClickBuyType.Coupon_ClickBuy_Exit, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Coupon, CoreFunc.Exit);
        }

        private void Btn_copy_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.DiscountPopup, GAction.Copy_DiscountPopup, "");

            // The button is hidden and the check image shown before the copy, so the confirmation
            // appears even if the clipboard call fails.
            if (btn_copy != null)
                btn_copy.Visibility = Visibility.Collapsed;
            if (img_copyOK != null)
                img_copyOK.Visibility = Visibility.Visible;
            try
            {
                System.Windows.Forms.Clipboard.SetDataObject(run_code?.Text, true, 3, 200);
            }
            catch (Exception ex)
            {
                _logger.Error("Collapsed btn_copy:" + ex.Message);
            }
            _logger.Info("DEBUG:Collapsed btn_copy");
            // The 2000 ms wait runs on a thread-pool thread so the UI stays responsive; the
            // restore is then posted back to the UI thread without waiting.
            Task.Run(() =>
            {
                Thread.Sleep(2000);
                Execute.UIThreadBeginInvoke(() =>
                {
                    _logger.Info("DEBUG:Show btn_copy");
                    if (btn_copy != null)
                        btn_copy.Visibility = Visibility.Visible;
                    if (img_copyOK != null)
                        img_copyOK.Visibility = Visibility.Collapsed;
                });

            });
        }

        /// <summary>
        /// Read only by Btn_close_Click in PPCNewMode; defaults to false.
        /// </summary>
        bool needExitProgram = false;
        public void SetNeedExitProgram(bool exit)
        {
            needExitProgram = exit;
        }
    }
}
