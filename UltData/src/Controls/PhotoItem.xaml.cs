using System.Windows.Controls;

namespace UltData.Controls
{
    /// <summary>
    /// One photo tile of a photo list; imgPre shows its thumbnail.
    /// </summary>
    public partial class PhotoItem : UserControl
    {
        public PhotoItem()
        {
            InitializeComponent();
        }
    }
}
