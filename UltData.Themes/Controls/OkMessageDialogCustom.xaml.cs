using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;

namespace UltData.Themes.Controls
{
    /// <summary>
    /// Message box with one button; it answers OK when the button is pressed and None when the
    /// window is closed otherwise.
    /// </summary>
    public partial class OkMessageDialogCustom : Window
    {
        private MessageBoxResult _result = MessageBoxResult.None;

        private OkMessageDialogCustom()
        {
            InitializeComponent();
        }

        public static MessageBoxResult ShowMessage(string message, string title, string okText, MessageBoxImage image, Window owner)
        {
            OkMessageDialogCustom dialog = null;
            return ShowMessage(message, title, okText, image, ref dialog, owner);
        }

        /// <summary>
        /// As above; <paramref name="dialog"/> holds the box while it is open, so that its holder
        /// can close it.
        /// </summary>
        public static MessageBoxResult ShowMessage(string message, string title, string okText, MessageBoxImage image, ref OkMessageDialogCustom dialog, Window owner)
        {
            var box = new OkMessageDialogCustom { Title = title };
            box.tb_message.Text = message;
            box.btn_ok.Content = okText;
            box.img_icon.Source = MessageIcon.Get(image);
            if (owner != null && owner.IsLoaded)
            {
                box.Owner = owner;
            }
            dialog = box;
            box.ShowDialog();
            return box._result;
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.OK;
            Close();
        }
    }

    /// <summary>
    /// The system icon for a message box image kind; null for none.
    /// </summary>
    internal static class MessageIcon
    {
        public static BitmapSource Get(MessageBoxImage image)
        {
            System.Drawing.Icon icon;
            switch (image)
            {
                case MessageBoxImage.Error: icon = System.Drawing.SystemIcons.Error; break;
                case MessageBoxImage.Question: icon = System.Drawing.SystemIcons.Question; break;
                case MessageBoxImage.Warning: icon = System.Drawing.SystemIcons.Warning; break;
                case MessageBoxImage.Information: icon = System.Drawing.SystemIcons.Information; break;
                default: return null;
            }
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
