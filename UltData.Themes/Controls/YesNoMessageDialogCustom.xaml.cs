using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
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

        public static MessageBoxResult ShowMessage(string message, string title, string yesText, string noText, MessageBoxImage image, Window owner)
        {
            return Show(message, title, yesText, noText, image, owner, false);
        }

        /// <summary>
        /// As ShowMessage, with [b], [i] and [u] tags in the message shown as bold, italic and
        /// underlined text.
        /// </summary>
        public static MessageBoxResult ShowMessage_BBCode(string message, string title, string yesText, string noText, MessageBoxImage image, Window owner)
        {
            return Show(message, title, yesText, noText, image, owner, true);
        }

        public static void CloseDialog()
        {
            _current?.Close();
        }

        private static MessageBoxResult Show(string message, string title, string yesText, string noText, MessageBoxImage image, Window owner, bool bbCode)
        {
            CloseDialog();
            var dialog = new YesNoMessageDialogCustom { Title = title };
            if (bbCode)
            {
                AddBBCode(dialog.tb_message.Inlines, message ?? "");
            }
            else
            {
                dialog.tb_message.Text = message;
            }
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

        private static void AddBBCode(InlineCollection inlines, string text)
        {
            bool bold = false, italic = false, underline = false;
            foreach (var part in Regex.Split(text, @"(\[/?[biu]\])"))
            {
                switch (part)
                {
                    case "[b]": bold = true; continue;
                    case "[/b]": bold = false; continue;
                    case "[i]": italic = true; continue;
                    case "[/i]": italic = false; continue;
                    case "[u]": underline = true; continue;
                    case "[/u]": underline = false; continue;
                }
                if (part.Length == 0)
                {
                    continue;
                }
                var run = new Run(part);
                if (bold) run.FontWeight = FontWeights.Bold;
                if (italic) run.FontStyle = FontStyles.Italic;
                if (underline) run.TextDecorations = TextDecorations.Underline;
                inlines.Add(run);
            }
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
