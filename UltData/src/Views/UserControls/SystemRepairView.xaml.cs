/*
 * Plain code-behind that only loads the control's XAML-defined content.
 */
namespace UltData.Views.UserControls {
    using System.Windows.Controls;

    public partial class SystemRepairView : UserControl {
        public SystemRepairView() {
            InitializeComponent();
        }
    }
}
