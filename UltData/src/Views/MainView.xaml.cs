/*
 * Root view bound to the MainViewModel singleton; it shows the home page the first time it loads.
 */
using System.Windows;
using System.Windows.Controls;
using UltData.Enum;
using UltData.ViewModels;

namespace UltData.Views
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
            this.DataContext = MainViewModel.Instance;
        }

        /// <summary>
        /// HomeView is loaded only while PageToken is still None, so later Loaded events keep the
        /// current page.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (object.Equals(DevicePageToken.None, MainViewModel.Instance.PageToken))
            {
                MainViewModel.Instance.SwitchCmd.Execute(DevicePageToken.HomeView);
            }

        }
    }
}
