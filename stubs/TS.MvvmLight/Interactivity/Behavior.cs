// Stand-in for TS.MvvmLight's behaviour base: the Blend behaviour that ships with MVVM Light.
using System.Windows;

namespace TS.MvvmLight.Interactivity
{
    public abstract class Behavior<T> : System.Windows.Interactivity.Behavior<T> where T : DependencyObject
    {
    }
}
