namespace CYSAREX.Preview.Selectors.DataTemplateSelectors
{
    using System.Windows;
    using System.Windows.Controls;

    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;

    /// <summary>
    ///   预览列表项目的模板选择器(按文件类型取 Preview 的列表模板)
    /// </summary>
    public class PreviewListDataTemplateSelector : DataTemplateSelector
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
            // Only the item itself is checked, so a PreviewItem wrapper is not unwrapped here as
            // it is in the content selector.
            switch ((item as IPreview)?.Type)
            {
                case FileType.Image:
                    return _preview.PreviewListImageTemplate;
                case FileType.Audio:
                    return _preview.PreviewListAudioTemplate;
                case FileType.Video:
                    return _preview.PreviewListVideoTemplate;
                case FileType.Document:
                    return _preview.PreviewListDocumentTemplate;
                default:
                    // Non-IPreview items and unlisted types get the base selector's answer.
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
