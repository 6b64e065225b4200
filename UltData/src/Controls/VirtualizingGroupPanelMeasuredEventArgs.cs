using System.Collections.Generic;
using System.Windows;

namespace UltData.Controls
{
    /// <summary>
    /// Raised by a group list's panel after a layout pass, with the item containers it arranged.
    /// </summary>
    public class VirtualizingGroupPanelMeasuredEventArgs : RoutedEventArgs
    {
        public IList<UIElement> Arranged { get; set; }
    }
}
