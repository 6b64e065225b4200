/*
 * A ListView whose container preparation and cleanup only call the base methods, so it behaves
 * like a plain ListView while giving those two steps a place to override.
 */
using System.Windows;
using System.Windows.Controls;

namespace UltData.Controls
{
    /// <summary>
    /// 选择ListView用
    /// </summary>
    public class SelectionListView : ListView
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
        }
    }
}
