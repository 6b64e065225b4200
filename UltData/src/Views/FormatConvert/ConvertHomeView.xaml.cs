using System.Windows.Controls;
using AppService.Component;

namespace UltData.Views.FormatConvert
{
    /// <summary>
    /// Format conversion home: choose HEIC to JPG or EPUB to PDF.
    /// </summary>
    public partial class ConvertHomeView : UserControl
    {
        public ConvertHomeView()
        {
            InitializeComponent();
            btn_heic.Content = Components.LanSer.GetString("text1030_heic2jpg");
            btn_epub.Content = Components.LanSer.GetString("text1030_epub2pdf");
        }
    }
}
