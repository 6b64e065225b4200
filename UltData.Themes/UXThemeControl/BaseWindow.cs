using System.Windows;
using System.Windows.Input;

namespace UltData.Themes.UXThemeControl
{
    /// <summary>
    /// Window base of the program's windows and dialogs; a window drawn without the system frame
    /// is moved by dragging its background.
    /// </summary>
    public class BaseWindow : AppService.Component.BaseWindow
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (WindowStyle == WindowStyle.None && e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
