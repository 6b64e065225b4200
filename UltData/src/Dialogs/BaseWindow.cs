namespace UltData.Dialogs
{
    /// <summary>
    /// The themed window (from UltData.Themes) under the name the program's windows use.
    /// </summary>
    public class BaseWindow : Themes.UXThemeControl.BaseWindow
    {
    }
}
