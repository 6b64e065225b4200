/*
 * Attached property that rounds the corners of an Image by giving it an opacity mask: a
 * VisualBrush drawing a Border whose CornerRadius follows the property and whose size follows the
 * image. GetParentObject walks up the visual tree to the nearest ancestor of a given type, and is
 * used here to borrow a Border's background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UltData.Helper
{
    public class ImageProperty 
    {
        /// <summary>
        /// The default radius is zero, and the change callback runs only when the value actually
        /// changes, so leaving it at 0 adds no mask.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ImageProperty), new PropertyMetadata(new CornerRadius(0), CornerRadiusChanged));

        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }

        private static void CornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Image targets are handled. The mask is built once, on the first change while
            // OpacityMask is still null, and later changes only update that Border's radius. An
            // OpacityMask set elsewhere that is not a VisualBrush over a Border is left untouched.
            if (d is Image img)
            {
                if (img.OpacityMask == null)
                {
                    Border bd = new Border();
                    // An opaque brush is used if the image has no Border ancestor at the time the
                    // property is first set.
                    bd.Background = GetParentObject<Border>(img)?.Background ?? Brushes.Black;
                    VisualBrush brush = new VisualBrush();
                    brush.Visual = bd;
                    img.OpacityMask = brush;
                    // The Border is sized only when the image's size changes; an opacity mask uses
                    // only alpha, so any opaque background gives full opacity inside the rounded
                    // area.
                    img.SizeChanged += (a, b) =>
                    {
                        bd.Width = img.ActualWidth;
                        bd.Height = img.ActualHeight;
                    };
                }
                if (img.OpacityMask is VisualBrush vb)
                {
                    if (vb.Visual is Border bd)
                    {
                        bd.CornerRadius = (CornerRadius)e.NewValue;
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through VisualTreeHelper.GetParent until it finds an ancestor of type T; a null
        /// argument, or reaching the root without a match, gives null, so an image not yet in a
        /// visual tree finds no Border.
        /// </summary>
        public static T GetParentObject<T>(DependencyObject objReference) where T : DependencyObject
        {
            T result = null;
            if (objReference != null)
            {
                DependencyObject objInVisualTree = VisualTreeHelper.GetParent(objReference);
                if (objInVisualTree != null)
                {
                    if (objInVisualTree is T objAsT)
                    {
                        result = objAsT;
                    }
                    else
                    {
                        result = GetParentObject<T>(objInVisualTree);
                    }
                }
            }
            return result;
        }
    }
}
