/*
 * A window whose show and button events are reported under the Exit category through
 * SendMultiCoreFuncLabelGAReportAsyn. On load it sets MainViewModel.Instance.IsOcclusion and takes
 * the current core function from GAHelper, folding the iCloud, iTunes and five chat-app functions
 * into Device_iPhone. That mapped value labels the show, exit and help reports. The Closed event
 * clears IsOcclusion however the window was closed. Exit sets DialogResult to true, while Close
 * leaves it unset; Buy and Help open product links and leave the window open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;

namespace UltData.Views.Activity
{
    /// <summary>
    /// Interaction logic for NewDiscountView.xaml
    /// </summary>
    public partial class NewDiscountView : Window
    {
        private CoreFunc coreFunc;
        public NewDiscountView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.IsOcclusion = true;
            // Stored in a field so the exit and help reports reuse the mapped value from load
            // time.
            coreFunc = GAHelper.GetAllCoreFuncSource();

            /// 当前页面显示iCloud ,iTunes,WhatApp,Line,Instagram,KakaoTalk,WeChat，映射GA核心功能为iPhone
            if (object.Equals(CoreFunc.Device_iCloud, coreFunc) || object.Equals(CoreFunc.Device_iTunes, coreFunc)
                || object.Equals(CoreFunc.Device_APP_WhatsApp, coreFunc) || object.Equals(CoreFunc.Device_APP_Line, coreFunc)
                || object.Equals(CoreFunc.Device_APP_Instagram, coreFunc) || object.Equals(CoreFunc.Device_APP_KakaoTalk, coreFunc)
                || object.Equals(CoreFunc.Device_APP_WeChat, coreFunc))
            {
                // Only these seven values are replaced; any other core function is reported
                // unchanged.
                coreFunc = CoreFunc.Device_iPhone;
            }
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.Exit, GAction.Show_Exit, new Dictionary<string, string>(), null);


        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closed fires on every close path, including Exit, Close and the title bar, so the
            // flag set in Window_Loaded is always cleared.
            MainViewModel.Instance.IsOcclusion = false;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.Exit, GAction.Click_Exit, new Dictionary<string, string>(), null);

            // This is the only handler that sets DialogResult; closing through Close_Click leaves
            // it unset, so ShowDialog returns false.
            this.DialogResult = true;
            this.Close();
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            // Account-center polling is started before the buy link opens.
            ComRegisterHelper.StartAccountCenterPoll();

            // The buy reports read the core function again without the iPhone mapping, so
            // Device_iCloud is reported as Device_iCloud here but as Device_iPhone by Exit and
            // Help.
            var oriCoreFunc = GAHelper.GetAllCoreFuncSource();
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Click_Buy, new Dictionary<string, string>() { { "Label1", GAHelper.Click_Buy_Label1 }, { "Label2", GAHelper.Click_Buy_Label2 } }, null);
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(oriCoreFunc, null, 0, GACategory.Exit, GAction.Click_Buy, new Dictionary<string, string>(), null);

            TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.Buy, "PPCDiscountBuy");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(coreFunc, null, 0, GACategory.Exit, GAction.Click_Help, new Dictionary<string, string>(), null);

            TSCommon.AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.Help, "GetHelper");
        }
    }
}
