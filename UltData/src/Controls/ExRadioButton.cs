/*
 * A RadioButton with the same selection, size, image and count dependency properties as
 * ExCheckBox, minus the second image set. These are for templates and bindings to read, and the
 * class adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TS.ControlLibV2.Enums;
using UltData.Enum;

namespace UltData.Controls
{
    /// <summary>
    /// 扩展RadioButton
    /// </summary>
    public class ExRadioButton : RadioButton
    {
        /// <summary>
        /// ExRadioButton 选择状态
        /// </summary>
        public DataSelectedType SelectType
        {
            // Like every wrapper here, it only forwards to the dependency property, since bindings
            // bypass the CLR property.
            get { return (DataSelectedType)GetValue(SelectTypeProperty); }
            set { SetValue(SelectTypeProperty, value); }
        }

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
        /// <summary>
        /// ExRadioButton 对应的Datas列表数，用于联动标识的改变
        /// </summary>
        public int DatasCount
        {
            get { return (int)GetValue(DatasCountProperty); }
            set { SetValue(DatasCountProperty, value); }
        }
        /// <summary>
        /// Registered with ExRadioButton as owner, separate from the like-named properties of
        /// ExCheckBox, so styles and triggers must name each type's own property.
        /// </summary>
        public static readonly DependencyProperty SelectTypeProperty =
    DependencyProperty.Register("SelectType", typeof(DataSelectedType), typeof(ExRadioButton),
                   new PropertyMetadata(DataSelectedType.UnSelect));
        /// <summary>
        /// Sizes default to (double)0 because a plain 0 literal is an int and would fail the type
        /// check against the registered double.
        /// </summary>
        public static readonly DependencyProperty ExWidthProperty =
            DependencyProperty.Register("ExWidth", typeof(double), typeof(ExRadioButton), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ExHeightProperty =
            DependencyProperty.Register("ExHeight", typeof(double), typeof(ExRadioButton), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgWidthProperty =
            DependencyProperty.Register("ImgWidth", typeof(double), typeof(ExRadioButton), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgHeightProperty =
            DependencyProperty.Register("ImgHeight", typeof(double), typeof(ExRadioButton), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ImgSourceProperty =
            DependencyProperty.Register("ImgSource", typeof(ImageSource), typeof(ExRadioButton), new PropertyMetadata(null));
        /// <summary>
        /// DatasCount defaults to 0 with no callback, so changes here trigger nothing unless a
        /// binding or trigger reacts.
        /// </summary>
        public static readonly DependencyProperty DatasCountProperty =
            DependencyProperty.Register("DatasCount", typeof(int), typeof(ExRadioButton), new PropertyMetadata((int)0));


    }
}
