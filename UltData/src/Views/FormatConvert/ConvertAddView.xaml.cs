using System.Windows;
using System.Windows.Controls;
using AppService.Component;
using TS.ControlLibV2.Interfaces;
using UltData.ViewModels.FormatConvert;

namespace UltData.Views.FormatConvert
{
    /// <summary>
    /// Format conversion start page: add the files to convert.
    /// </summary>
    public partial class ConvertAddView : UserControl
    {
        public ConvertAddView()
        {
            InitializeComponent();
            btn_back.Content = Components.LanSer.GetString("btn_back");
        }

        /// <summary>
        /// LoadPageCommand runs on every load. A DataContext that is not a ConvertAddVM skips it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as ConvertAddVM)?.LoadPageCommand.Execute(null);
        }

        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are forwarded, together with this view's Name. Other drag formats
            // are ignored, and so is a DataContext that does not implement IDragDropFiles.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                (DataContext as IDragDropFiles)?.DropFiles(Name, (string[])e.Data.GetData(DataFormats.FileDrop));
            }
        }
    }
}
