/*
 * Code-behind for a user control with no logic of its own: the constructor loads the XAML and sets
 * no data context, so bindings use an inherited one.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels.RecoverFromiCloud;

namespace UltData.Views.RecoverFromiCloud
{
    /// <summary>
    ///     iCloudLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class iCloudLoginView : UserControl
    {
        #region 构造函数

        /// <summary>
        ///     InitializeComponent.
        /// </summary>
        public iCloudLoginView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
