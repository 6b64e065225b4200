/*
 * Creates the calendar view, loads its XAML content and sets the data context to
 * CalendarVM.Instance, which its bindings then read from.
 */
using System.Windows.Controls;
using UltData.ViewModels.Manager.Calendar;

namespace UltData.Views.Manager.Calendar
{
    /// <summary>
    /// CalendarView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarView : UserControl
    {
        public CalendarView()
        {
            InitializeComponent();
            this.DataContext = CalendarVM.Instance;
        }
    }
}
