/*
 * Code-behind for a user control whose constructor is empty and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltData.Views.RecoverFromiTunes
{
    /// <summary>
    /// BackupTargetView.xaml 的交互逻辑
    /// </summary>
    public partial class BackupTargetView : UserControl
    {
        public BackupTargetView()
        {
        }
    }
}
