/*
 * A Freezable that holds one object in the Data dependency property; being a Freezable lets it sit
 * in resources and take part in bindings, so other elements can reach a bound value through it.
 */
using System.Windows;

namespace UltData.Helper
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return (object)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
