/*
 * Code-behind for DataManageView that only loads its XAML and sets no data context here.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels;

namespace UltData.Views
{
    /// <summary>
    /// DataManageView.xaml 的交互逻辑
    /// </summary>
    public partial class DataManageView : UserControl
    {
        public DataManageView()
        {
            InitializeComponent();
        }
    }
}
