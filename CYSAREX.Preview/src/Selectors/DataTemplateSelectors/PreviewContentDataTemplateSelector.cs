namespace CYSAREX.Preview.Selectors.DataTemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using CYSAREX.Preview.Controls;
    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;

    /// <summary>
    ///   预览内容的模板选择器(内容是项目或它的 PreviewItem, 按文件类型取 Preview 的内容模板)
    /// </summary>
    public class PreviewContentDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        ///   模板所属的预览控件
        /// </summary>
        internal Controls.Preview _preview;

        /// <summary>
        /// _preview must be set before WPF asks for a template, or the matching cases throw.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item may be a PreviewItem that holds the project in its DataContext, or the
            // project itself. Anything that is not an IPreview gets a null type and goes to the
            // default case.
            switch ((((item as PreviewItem)?.DataContext ?? item) as IPreview)?.Type)
            {
                case FileType.Image:
                    return _preview.PreviewContentImageTemplate;
                case FileType.Audio:
                    return _preview.PreviewContentAudioTemplate;
                case FileType.Video:
                    return _preview.PreviewContentVideoTemplate;
                case FileType.Document:
                    return _preview.PreviewContentDocumentTemplate;
                default:
                    // Unlisted file types, and items without a type, get the base selector's
                    // answer.
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
