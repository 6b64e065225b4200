using System.Windows;
using System.Windows.Media;

namespace UltData.Helper
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// First descendant of type T, depth first, and with the given name when one is given;
        /// null when there is none.
        /// </summary>
        public static T GetChildObject<T>(this DependencyObject obj, string name = null) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child is T found && (name == null || (child as FrameworkElement)?.Name == name))
                {
                    return found;
                }
                found = GetChildObject<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Nearest ancestor of type T, with the given name when one is given; null when there is
        /// none.
        /// </summary>
        public static T GetParentObject<T>(this DependencyObject obj, string name = null) where T : DependencyObject
        {
            var parent = ImageProperty.GetParentObject<T>(obj);
            while (parent != null && name != null && (parent as FrameworkElement)?.Name != name)
            {
                parent = ImageProperty.GetParentObject<T>(parent);
            }
            return parent;
        }
    }
}
