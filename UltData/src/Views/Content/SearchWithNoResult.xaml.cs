/*
 * Only initializes the component defined in the matching XAML; the view holds no behaviour of its
 * own.
 */
namespace UltData.Views.Content
{
    using System.Windows.Controls;

    /// <summary>
    /// SearchWithNoResult.xaml 的交互逻辑
    /// </summary>
    public partial class SearchWithNoResult : UserControl
    {
        public SearchWithNoResult()
        {
            InitializeComponent();
        }
    }
}
