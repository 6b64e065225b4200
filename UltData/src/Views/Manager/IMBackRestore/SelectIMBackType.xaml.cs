/*
 * Code-behind for a user control that adds nothing beyond loading its XAML layout in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels.Manager.IMBackRestore;

namespace UltData.Views.Manager.IMBackRestore
{
    /// <summary>
    /// SelectIMBackType.xaml 的交互逻辑
    /// </summary>
    public partial class SelectIMBackType : UserControl
    {
        public SelectIMBackType()
        {
            InitializeComponent();
        }
    }
}
