using System.Linq;
using System.Windows;
using UltData.Dialogs.Tip;

namespace UltData.Helper
{
    public enum ToastIcon
    {
        TI_Execute,
        TI_Success,
        TI_Fail
    }

    public static class ToastHelper
    {
        /// <summary>
        /// Shows a short message that closes itself after the given seconds; a toast already on
        /// screen is updated instead of opening a second one.
        /// </summary>
        public static void ShowToast(ToastIcon icon, string text, int seconds)
        {
            var toast = Application.Current.Windows.OfType<ToastTipWindow>().FirstOrDefault();
            if (toast != null)
            {
                toast.UpdateContent(icon, text, seconds);
                return;
            }
            toast = new ToastTipWindow(icon, text, seconds)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            toast.Show();
        }
    }
}
