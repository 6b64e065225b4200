/*
 * Collects the items of a ListBox by running a WPF geometry hit test with the given rectangle over
 * the list box's visual tree. The work happens in the filter callback, which records the content
 * of every ListBoxItem container the walk reaches.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UltData.Helper
{
    public static class ListBoxHelper
    {
        public static List<T> GetItemAt<T>(this ListBox listbox, Rect areaOfInterest)
        {
            var retList = new List<T>();
            var geometry = new RectangleGeometry(areaOfInterest);
            var hitSettings = new GeometryHitTestParameters(geometry);

            HitTestFilterCallback hitTestFilter = (nextTarget) =>
            {
                if (nextTarget is ListBoxItem)
                {
                    var LBItem = nextTarget as ListBoxItem;
                    // The cast throws InvalidCastException when an item's Content is not a T, and
                    // that exception leaves HitTest.
                    var LBItemContent = (T)LBItem.Content;
                    retList.Add(LBItemContent);
                }
                return HitTestFilterBehavior.Continue;
            };
            HitTestResultCallback heatTestCalllback =
                (HitTestResult result) => HitTestResultBehavior.Continue;
            VisualTreeHelper.HitTest(listbox, hitTestFilter, heatTestCalllback, hitSettings);
            return retList;
        }
    }
}
