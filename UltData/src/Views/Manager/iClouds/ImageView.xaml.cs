/*
 * User control code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltData.Views.Manager.iClouds
{
    /// <summary>
    /// ImageView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageView : UserControl
    {
        public ImageView()
        {
            InitializeComponent();
        }
    }
}
