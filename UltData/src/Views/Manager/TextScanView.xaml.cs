/*
 * Fills the flow document with the bound MsgModel's Tag text when the document loads, replacing
 * any earlier content; a data context that is not a MsgModel leaves the document untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using UltData.ViewModels.Manager.WeChat;
namespace UltData.Views.Manager
{
    /// <summary>
    /// TextScanView.xaml 的交互逻辑
    /// </summary>
    public partial class TextScanView : UserControl
    {
        public TextScanView()
        {
            InitializeComponent();
        }

        private void OnDocumentLoaded(object sender, RoutedEventArgs e)
        {
            var t = DataContext as MsgModel;
            if (t == null) { return; }
            // A zero margin and zero orphan and widow minimums let the single paragraph break
            // anywhere. The Tag goes in as a plain Run, so it is shown as literal text.
            Paragraph p = new Paragraph();
            p.Margin = new Thickness(0);
            p.MinOrphanLines = 0;
            p.MinWidowLines = 0;
            p.Inlines.Clear();
            p.Inlines.Add(new Run(t.Tag));
            this.showInfo.Document.Blocks.Clear();
            this.showInfo.Document.Blocks.Add(p);
        }
    }
}
