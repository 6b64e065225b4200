/*
 * Shows StartMark, a full-width colon and Content as three Runs, rebuilt only when Content
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UltData.Controls
{
    /// <summary>
    /// 带开头的textblock
    /// </summary>
    public class TextBlockWithStartText : TextBlock
    {

        public TextBlockWithStartText()
        {

        }

        public static readonly DependencyProperty StartMarkProperty =
             DependencyProperty.Register("StartMark", typeof(string), typeof(TextBlockWithStartText),
             new PropertyMetadata(null));

        public string StartMark
        {
            get { return (string)GetValue(StartMarkProperty); }
            set { SetValue(StartMarkProperty, value); }
        }

        /// <summary>
        /// The default is the empty string, so assigning an empty Content raises no change and
        /// builds no Runs.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
             DependencyProperty.Register("Content", typeof(string), typeof(TextBlockWithStartText),
             new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnContentChanged)));
        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // StartMark is read only here, so a StartMark set after Content does not appear until
            // Content changes again.
            TextBlockWithStartText text = d as TextBlockWithStartText;
            text.Inlines.Clear();
            text.Inlines.Add(new Run() { Text = text.StartMark });
            text.Inlines.Add(new Run() { Text = "：" });
            text.Inlines.Add(new Run() { Text = (string)e.NewValue });
        }
    }
}
