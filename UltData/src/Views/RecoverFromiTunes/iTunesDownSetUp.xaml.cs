/*
 * Code-behind for a user control whose constructor only loads its XAML and adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltData.Views.RecoverFromiTunes
{
    /// <summary>
    /// iTunesDownSetUp.xaml 的交互逻辑
    /// </summary>
    public partial class iTunesDownSetUp : UserControl
    {
        public iTunesDownSetUp()
        {
            InitializeComponent();
        }
    }
}
