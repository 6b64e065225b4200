using System.Windows;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace UltData.Themes.Controls
{
    /// <summary>
    /// Question box with a yes and a no button; closing it any other way answers No. Only one is
    /// open at a time, and CloseDialog closes it.
    /// </summary>
    public partial class YesNoMessageDialogCustom : Window
    {
        private static YesNoMessageDialogCustom _current;
        private MessageBoxResult _result = MessageBoxResult.No;

        private YesNoMessageDialogCustom()
        {
            InitializeComponent();
        }

        /// <summary>
        /// As ShowMessage; the message is shown as plain text.
        /// </summary>
        public static MessageBoxResult ShowMessage_BBCode(string message, string title, string yesText, string noText, MessageBoxImage image, Window owner)
        {
            return ShowMessage(message, title, yesText, noText, image, owner);
        }

        public static void CloseDialog()
        {
            _current?.Close();
        }

        public static MessageBoxResult ShowMessage(string message, string title, string yesText, string noText, MessageBoxImage image, Window owner)
        {
            CloseDialog();
            var dialog = new YesNoMessageDialogCustom { Title = title };
            dialog.tb_message.Text = message;
            dialog.btn_yes.Content = yesText;
            dialog.btn_no.Content = noText;
            dialog.img_icon.Source = MessageIcon.Get(image);
            if (owner != null && owner.IsLoaded)
            {
                dialog.Owner = owner;
            }
            _current = dialog;
            dialog.ShowDialog();
            if (_current == dialog)
            {
                _current = null;
            }
            return dialog._result;
        }

        private void Btn_Yes_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.Yes;
            Close();
        }

        private void Btn_No_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
