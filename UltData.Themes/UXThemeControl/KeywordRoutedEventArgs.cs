using System.Windows;

namespace UltData.Themes.UXThemeControl
{
    /// <summary>
    /// Click of a link inside a text that carries keywords.
    /// </summary>
    public class KeywordRoutedEventArgs : RoutedEventArgs
    {
    }
}
