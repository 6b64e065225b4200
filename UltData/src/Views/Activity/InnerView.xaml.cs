/*
 * Shows a popup with the product name, a site-dependent logo and a picture chosen by the current
 * language, and reports how long it stayed open. The constructor builds both image paths from
 * App.CurrentLang.Name and AppConfig.Site. Any failure there is swallowed, leaving the remaining
 * elements unset. Loaded and Unloaded start and stop a stopwatch and report the popup as shown,
 * then the elapsed whole seconds and a close event. The button records a buy entry for the
 * "ProgramPopup" page and opens the coupon buy link with CoreFunc.Exit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using UltData.ViewModels;
using UltData.Manager;
using UltData.Helper;
using UltData.Enum;

namespace UltData.Views.Activity
{
    /// <summary>
    /// Interaction logic for InnerView.xaml
    /// </summary>
    public partial class InnerView : UserControl
    {
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        public InnerView()
        {
            InitializeComponent();
            try
            {
                string imgname = App.CurrentLang.Name;
                // The "zhcn" language uses the "en" picture; any other name is used as the file
                // name, so "de" loads "/Themes/Images/Activity/de.png".
                if (imgname == "zhcn")
                    imgname = "en";

                // Lower-casing makes the match case-insensitive, so "Galtanix" matches; a null
                // Site throws here, the catch swallows it and the product name and images stay
                // unset.
                var site = AppService.Component.Components.AppConfig.Site.ToLower();
                string siteImg = string.Empty;

                tbProduct.Text = AppService.Component.Components.AppConfig.Name;

                // Both galtanix site names share a square 20 by 20 logo; every other site gets the
                // "ts" logo at 16 by 20.
                if (site.Equals("galtanix") || site.Equals("galtanixnet"))
                {
                    siteImg = "galtanix";
                    imgLogo.Width = imgLogo.Height = 20;
                }
                else
                {
                    siteImg = "ts";
                    imgLogo.Width = 16;
                    imgLogo.Height = 20;
                }
                string logoUri = "/Themes/Images/Activity/" + siteImg + ".png";

                imgLogo.Source = new BitmapImage(new Uri(logoUri, UriKind.RelativeOrAbsolute));
                img.Source = new BitmapImage(new Uri("/Themes/Images/Activity/" + imgname + ".png", UriKind.RelativeOrAbsolute));
            }
            catch
            { }

            // The handlers are attached outside the try block, so the timing reports run even if
            // the image setup failed.
            this.Loaded += InnerView_Loaded;
            this.Unloaded += InnerView_Unloaded;
        }
        private void InnerView_Loaded(object sender, RoutedEventArgs e)
        {
            sw.Start();
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.ProgramPopup);
        }
        private void InnerView_Unloaded(object sender, RoutedEventArgs e)
        {
            sw.Stop();
            // Integer division truncates to whole seconds, so 1500 ms is reported as "1".
            var time = sw.ElapsedMilliseconds / 1000;
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.ProgramPopupCloseTime, time.ToString());
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.ClickProgramPopupClose);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string page = "ProgramPopup";
            WriteReadDataHelper.WriteBuyOrRegisterInfo(page, "BuyInfo");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.Popup, GAction.FromProgramPopuptoBuy);
            MenuCommands.JumpLinkBuy(ClickBuyType.Coupon_ClickBuy_Exit, BuyJumpType.Indirect, BuyIndirectJumpType.ClickBuy_Coupon, CoreFunc.Exit);
        }
    }
}
