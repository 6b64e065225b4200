/*
 * WPF helpers: one runs an action synchronously on the application's UI dispatcher, the other maps
 * a point inside an ItemsControl to the data item whose container lies under it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UltData.Helper
{
    public static class DispacherHelper
    {
        /// <summary>
        /// 在 UI 线程上执行委托
        /// </summary>
        /// <param name="action"></param>
        public static void DispatcherInvoke(Action action)
        {
            // A null action is ignored; Dispatcher.Invoke blocks the caller until the action has
            // run on the UI thread.
            if (action != null)
            {
                Application.Current.Dispatcher.Invoke(action);
            }
        }

        public static object GetElementFromPoint(ItemsControl itemsControl, System.Windows.Point point)
        {
            UIElement element = null;
            var obj = itemsControl.InputHitTest(point) as DependencyObject;
            // A Run is a text element, not a UIElement, so the walk starts from its logical parent
            // instead.
            if (obj is System.Windows.Documents.Run)
            {
                element = LogicalTreeHelper.GetParent(obj) as UIElement;
            }
            else 
            { 
                element = itemsControl.InputHitTest(point) as UIElement; 
            }
            // Walks up the visual tree until it reaches an item container, where ItemFromContainer
            // returns something other than UnsetValue. Reaching the ItemsControl itself, or the
            // top of the tree, means the point lies on no item and yields null.
            while (element != null)
            {
                if (element == itemsControl)
                {
                    return null;
                }

                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                if (!item.Equals(DependencyProperty.UnsetValue))
                {
                    return item;
                }

                element = (UIElement)VisualTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
