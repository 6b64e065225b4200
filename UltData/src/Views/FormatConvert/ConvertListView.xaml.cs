using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using TS.ControlLibV2.Interfaces;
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
            // The finish text is stored as a resource under its own key, so XAML can look it up by
            // that key.
            Resources["text1030_convertfinish"] = Components.LanSer.GetString("text1030_convertfinish");
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ConvertListVM)?.LoadPageCommand.Execute(null);
        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            // Same drop handling as the add page: only file drops reach the view model, along with
            // this view's Name.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                (DataContext as IDragDropFiles)?.DropFiles(Name, (string[])e.Data.GetData(DataFormats.FileDrop));
            }
        }
    }
}
