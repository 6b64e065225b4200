/*
 * Chooses a DataTemplate from the shared MainViewModel.DataTemplateStrKey and ignores the item
 * being templated.
 */
using AppService.VVM;
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels;

namespace UltData.Views
{
    public class ContentControlTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item,
            DependencyObject container)
        {
            // The base selector's result is the fallback. It is used when there is no container,
            // or when the cast or lookup throws, for example because the container is not a
            // ContentPresenter or the key is null.
            var selectstr = base.SelectTemplate(MainViewModel.Instance.DataTemplateStrKey, container);
            if (container != null)
            {
                ContentPresenter ContentPresenterForTemplate = container as ContentPresenter;
                try
                {
                    // The key is looked up by its string form in the container's resource scope. A
                    // key with no matching resource returns null, not the fallback.
                    return ContentPresenterForTemplate.TryFindResource(MainViewModel.Instance.DataTemplateStrKey.ToString()) as DataTemplate;
                }
                catch
                {
                    return selectstr;
                }
            }
            else
            {
                return selectstr;
            }
        }
    }
}
