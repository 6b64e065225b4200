/*
 * Fills an about window with version, build date, home link and site-specific branding. Each text
 * block sets its own text in its Loaded handler. The window's Loaded handler applies the branding
 * from the configured site and current language, read through the shared Components services. A
 * hyperlink click goes to the helper in imp, and the bound close command shuts the window.
 */
using AppService.Component;
using AppService.Core;

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using TSCommon;


namespace UltData.Dialogs
{
    /// <summary>
    /// /AboutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Helper that supplies the fallback home link and opens a link when the hyperlink is
        /// clicked.
        /// </summary>
        private AgentSupportImpl imp = new AgentSupportImpl();
        private ILanguageService lanService = null;
        public AboutDialog()
        {
            InitializeComponent();
            this.lanService = IoC.Get<ILanguageService>();
        }
        private void Tb_version_Loaded(object sender, RoutedEventArgs e)
        {
            this.tb_version.Text = Assembly.GetEntryAssembly().GetName().Version.ToString(3);
        }
        private void Tb_date_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the last write time of the assembly file that contains this dialog, in the
            // current culture's short date format.
            this.tb_date.Text = File.GetLastWriteTime(this.GetType().Assembly.Location).ToShortDateString();
        }

        private void Link_home_Loaded(object sender, RoutedEventArgs e)
        {
            // Both values are lower-cased first, so "TS" and "ts" match alike; only site "ts" with
            // language "ar" or "it" gets a fixed link, and every other pairing uses the helper's
            // address.
            if (Components.AppConfig.Site.ToLower().Equals("ts") && Components.LanSer.CurrentInfo.Name.ToLower().Equals("ar"))
            {
                tb_homeLink.Text = "https://ar.peldabex.example/";
            }
            else if (Components.AppConfig.Site.ToLower().Equals("ts") && Components.LanSer.CurrentInfo.Name.ToLower().Equals("it"))
            {
                tb_homeLink.Text = "https://it.peldabex.example/";
            }
            else
            {
                tb_homeLink.Text = imp.GetHomeAddressForAboutShow();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Passes the link type as a raw enum value with an empty second argument; the helper
            // decides what opens.
            imp.JumpLink((TSCommon.ProductLinkType)2, "");
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Lower-casing lets the case labels match any capitalisation; an unlisted site hits
            // default and keeps the texts set in XAML.
            string site = AppService.Component.Components.AppConfig.Site.ToLower();
            switch (site)
            {
                case "galtanix":
                case "galtanixnet":
                    tb_siteName.Text = "GaltaNix";
                    tb_appName.Text = "iOS Data Recovery";
                    // The localized declaration is a format string whose {0} receives the brand
                    // name.
                    string strGaltaNix = string.Format(AppService.Component.Components.LanSer.GetString("about_declaration"), "GaltaNix");
                    this.txt_declaration.Text = strGaltaNix;
                    text_Copyright.Text = "Copyright © 2026 GaltaNix All Rights Reserved.";
                    break;
                case "4ddignet":
                    tb_siteName.Text = "telriRel";
                    tb_appName.Text = "iOS Data Recovery";
                    string strDDiG = string.Format(AppService.Component.Components.LanSer.GetString("about_declaration"), "telriRel");
                    this.txt_declaration.Text = strDDiG;
                    text_Copyright.Text = "Copyright\u00A0©\u00A02026 PELDABEX(HONGKONG)LIMITED All Rights Reserved.";
                    break;
                case "ts":
                case "tsnet":
                case "bing":
                    tb_siteName.Text = "Peldabex";
                    tb_appName.Text = "UltData";
                    string strTs = string.Format(AppService.Component.Components.LanSer.GetString("about_declaration"), "Peldabex");
                    this.txt_declaration.Text = strTs;
                    text_Copyright.Text = "Copyright\u00A0©\u00A02026 PELDABEX(HONGKONG)LIMITED All Rights Reserved.";
                    break;
                case "tscn":
                case "nxzsw":
                    // Only the exact "zh-CN" culture gets velnono in the declaration; every other
                    // culture gets velnetec.
                    if (IoC.Get<ILanguageService>().CurrentInfo.Culture.Name == "zh-CN")
                    {
                        string strTscn = string.Format(AppService.Component.Components.LanSer.GetString("about_declaration"), "velnono");
                        this.txt_declaration.Text = strTscn;
                    }
                    else
                    {
                        string strNxzsw = string.Format(AppService.Component.Components.LanSer.GetString("about_declaration"), "velnetec");
                        this.txt_declaration.Text = strNxzsw;
                    }

                    tb_siteName.Text = "velnono";
                    tb_appName.Text = "苹果数据恢复工具";
                    text_Copyright.Text = "Copyright ©\u00A02026 ixrorel";
                    break;
                default:
                    break;
            }

        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs when the bound command fires and closes this window through SystemCommands.
            SystemCommands.CloseWindow(this);
        }
    }
}
