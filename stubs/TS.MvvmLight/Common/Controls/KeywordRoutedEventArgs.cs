// Stand-in for TS.MvvmLight's routed event data of a keyword control's click.
using System.Windows;

namespace TS.MvvmLight.Common.Controls
{
    public class KeywordRoutedEventArgs : RoutedEventArgs
    {
    }
}
