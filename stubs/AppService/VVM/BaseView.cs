// Stand-in for AppService's base class of the program's views: on load it hands itself to its view model.
using System.Windows;
using System.Windows.Controls;

namespace AppService.VVM
{
    public class BaseView : UserControl, IView
    {
        public BaseView()
        {
            Loaded += (sender, e) => (DataContext as ViewModelBase)?.AttachView(this);
        }
    }
}
