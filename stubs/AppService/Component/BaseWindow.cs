// Stand-in for AppService's window base class of the program's windows and dialogs.
using System.Windows;

namespace AppService.Component
{
    public class BaseWindow : Window
    {
    }
}
