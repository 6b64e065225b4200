/*
 * A CheckBox that carries extra layout, image and selection values as dependency properties for
 * its templates and bindings to use. The class itself reads none of them and adds no behavior.
 * Alongside the checked state it holds a DataSelectedType selection state and a DatasCount. It
 * also holds a main image with its own size, and a second set (IsNewAppFlag, the ImgNew properties
 * and VisibilityNewImag) whose visibility starts collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UltData.Enum;

namespace UltData.Controls
{
    /// <summary>
    /// 扩展CheckBox
    /// </summary>
    public class ExCheckBox : CheckBox
    {
        /// <summary>
        /// ExCheckBox 选择状态
        /// </summary>
        public DataSelectedType SelectType
        {
            // The wrappers only forward to GetValue and SetValue because XAML and bindings set the
            // dependency property directly. Logic added here would not run for those changes.
            get { return (DataSelectedType)GetValue(SelectTypeProperty); }
            set { SetValue(SelectTypeProperty, value); }
        }

        /// <summary>
        /// Defaults to 0 like the other size properties, and nothing in this class applies it to
        /// layout.
        /// </summary>
        public double ExWidth
        {
            get { return (double)GetValue(ExWidthProperty); }
            set { SetValue(ExWidthProperty, value); }
        }
        public double ExHeight
        {
            get { return (double)GetValue(ExHeightProperty); }
            set { SetValue(ExHeightProperty, value); }
        }
        public double ImgWidth
        {
            get { return (double)GetValue(ImgWidthProperty); }
            set { SetValue(ImgWidthProperty, value); }
        }
        public double ImgHeight
        {
            get { return (double)GetValue(ImgHeightProperty); }
            set { SetValue(ImgHeightProperty, value); }
        }
        public ImageSource ImgSource
        {
            get { return (ImageSource)GetValue(ImgSourceProperty); }
            set { SetValue(ImgSourceProperty, value); }
        }
        public bool IsNewAppFlag
        {
            get { return (bool)GetValue(IsNewAppFlagProperty); }
            set { SetValue(IsNewAppFlagProperty, value); }
        }
        public double ImgNewWidth
        {
            get { return (double)GetValue(ImgNewWidthProperty); }
            set { SetValue(ImgNewWidthProperty, value); }
        }
        public double ImgNewHeight
        {
            get { return (double)GetValue(ImgNewHeightProperty); }
            set { SetValue(ImgNewHeightProperty, value); }
        }
        public ImageSource ImgNewSource
        {
            get { return (ImageSource)GetValue(ImgNewSourceProperty); }
            set { SetValue(ImgNewSourceProperty, value); }
        }
        public Visibility VisibilityNewImag
        {
            get { return (Visibility)GetValue(VisibilityNewImagProperty); }
            set { SetValue(VisibilityNewImagProperty, value); }
        }
        /// <summary>
        /// ExCheckBox 对应的Datas列表数，用于联动标识的改变
        /// </summary>
        public int DatasCount
        {
            // A plain int defaulting to 0. No callback or coercion reacts to its changes here, so
            // any linked update has to come from bindings or triggers.
            get { return (int)GetValue(DatasCountProperty); }
            set { SetValue(DatasCountProperty, value); }
        }
        /// <summary>
        /// SelectType starts as UnSelect and has no change callback, so setting it changes nothing
        /// until a template or binding reacts.
        /// </summary>
        public static readonly DependencyProperty SelectTypeProperty =
    DependencyProperty.Register("SelectType", typeof(DataSelectedType), typeof(ExCheckBox),
                   new PropertyMetadata(DataSelectedType.UnSelect));
        /// <summary>
        /// The default is written as (double)0 because the metadata default must match the
        /// registered type exactly. A plain 0 is an int, and the registration would throw when the
        /// type is initialized.
        /// </summary>
        public static readonly DependencyProperty ExWidthProperty =
            DependencyProperty.Register("ExWidth", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ExHeightProperty =
            DependencyProperty.Register("ExHeight", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgWidthProperty =
            DependencyProperty.Register("ImgWidth", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgHeightProperty =
            DependencyProperty.Register("ImgHeight", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgSourceProperty =
            DependencyProperty.Register("ImgSource", typeof(ImageSource), typeof(ExCheckBox), new PropertyMetadata(null));
        public static readonly DependencyProperty IsNewAppFlagProperty =
            DependencyProperty.Register("IsNewAppFlag", typeof(bool), typeof(ExCheckBox), new PropertyMetadata(false));
        public static readonly DependencyProperty ImgNewWidthProperty =
            DependencyProperty.Register("ImgNewWidth", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgNewHeightProperty =
            DependencyProperty.Register("ImgNewHeight", typeof(double), typeof(ExCheckBox), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgNewSourceProperty =
            DependencyProperty.Register("ImgNewSource", typeof(ImageSource), typeof(ExCheckBox), new PropertyMetadata(null));
        /// <summary>
        /// Starts as Collapsed instead of the usual Visible default for a Visibility value.
        /// </summary>
        public static readonly DependencyProperty VisibilityNewImagProperty =
            DependencyProperty.Register("VisibilityNewImag", typeof(Visibility), typeof(ExCheckBox), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty DatasCountProperty =
            DependencyProperty.Register("DatasCount", typeof(int), typeof(ExCheckBox), new PropertyMetadata((int)0));


    }
}
