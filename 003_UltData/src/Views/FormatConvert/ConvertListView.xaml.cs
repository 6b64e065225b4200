using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using UltData.ViewModels.FormatConvert;

namespace UltData.Views.FormatConvert
{
    /// <summary>
    /// Format conversion list: the added files with their progress, and the actions on them.
    /// </summary>
    public partial class ConvertListView : UserControl
    {
        public ConvertListView()
        {
            InitializeComponent();
            btn_back.Content = Components.LanSer.GetString("btn_back");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ConvertListVM)?.LoadPageCommand.Execute(null);
        }
    }
}
