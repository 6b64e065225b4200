/*
 * Hosts the Messenger view and selects the first entry of li_exist once that list loads.
 */
using System.Windows.Controls;

namespace UltData.Views.Manager.Messenger
{
    /// <summary>
    /// MessengerView.xaml 的交互逻辑
    /// </summary>
    public partial class MessengerView : UserControl
    {
        public MessengerView()
        {
            InitializeComponent();
        }

        private void Li_exist_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Index 0 selects the first entry by default.
            li_exist.SelectedIndex = 0;
        }
    }
}
