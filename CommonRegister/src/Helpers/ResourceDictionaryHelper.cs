// Stand-in for the maker's register library (outside code): the look of the register window. The
// window does not open here, so the settings are taken and not shown.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using CommonRegister.Models;

namespace CommonRegister.Helpers
{
    public static class ResourceDictionaryHelper
    {
        /// <summary>Takes the program's logger (TS.Base.ILogBase); the stand-in logs nothing.</summary>
        public static void InitLogger(object logger, bool isDebug)
        {
        }

        public static void InitProductInfo(ProductInfo info)
        {
        }

        public static void InitLanguageResource(CultureInfo culture)
        {
        }

        public static void SetSuccessImagePath(string path)
        {
        }

        public static void SetCheckBoxAndAddImageColor(Brush brush)
        {
        }

        public static void SetLinkBrush(Brush brush)
        {
        }

        public static void SetFocusBorderBrush(Brush brush)
        {
        }

        public static void SetLogonBanner(FrameworkElement banner)
        {
        }

        public static void SetLogonSuccess(bool showAccount, Action showAccountAction)
        {
        }
    }
}
