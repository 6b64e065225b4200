using System.Windows;
using System.Windows.Documents;

namespace UltData.Controls
{
    /// <summary>
    /// Adorner drawn over a photo list.
    /// </summary>
    public class ListBoxAdorner : Adorner
    {
        public ListBoxAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }
    }
}
