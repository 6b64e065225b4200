namespace CYSAREX.Preview.Controls
{
    using System.Windows.Controls;

    /// <summary>
    ///   预览列表的项目容器
    /// </summary>
    public class PreviewItem : ListBoxItem
    {
    }
}
