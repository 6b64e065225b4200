/*
 * Lets a ButtonBase's Click run an ICommand set through attached properties. Setting EnableClick
 * to true hooks the single static OnButtonClick handler, and setting it to false unhooks it. On
 * each click the handler reads ClickCommand and CommandParameter from the clicked button at that
 * moment. Those two properties can therefore be set or rebound in any order relative to
 * EnableClick.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace UltData.Behaviours;

/// <summary>
/// ButtonBase左键点击附加属性
/// </summary>
public static class ButtonBaseClickBehavior
{
    /// <summary>
    /// 依赖属性
    /// </summary>
    public static readonly DependencyProperty EnableClickProperty =
        DependencyProperty.RegisterAttached("EnableClick", typeof(bool), typeof(ButtonBaseClickBehavior), new PropertyMetadata(false, OnIsEnableClickCallback));

    /// <summary>
    /// 依赖属性
    /// </summary>
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.RegisterAttached("ClickCommand", typeof(ICommand), typeof(ButtonBaseClickBehavior), new PropertyMetadata(null));

    /// <summary>
    /// 依赖属性
    /// </summary>
    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(ButtonBaseClickBehavior), new PropertyMetadata(null));

    /// <summary>
    /// 获取依赖属性
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetEnableClick(DependencyObject obj)
    {
        return (bool)obj.GetValue(EnableClickProperty);
    }

    /// <summary>
    /// 设置依赖属性
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetEnableClick(DependencyObject obj, bool value)
    {
        obj.SetValue(EnableClickProperty, value);
    }

    public static ICommand GetClickCommand(DependencyObject obj)
    {
        return (ICommand)obj.GetValue(ClickCommandProperty);
    }

    public static void SetClickCommand(DependencyObject obj, ICommand value)
    {
        obj.SetValue(ClickCommandProperty, value);
    }

    public static object GetCommandParameter(DependencyObject obj)
    {
        return obj.GetValue(CommandParameterProperty);
    }

    public static void SetCommandParameter(DependencyObject obj, object value)
    {
        obj.SetValue(CommandParameterProperty, value);
    }

    private static void OnIsEnableClickCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ButtonBase buttonBase) return;
        if ((bool)e.NewValue)
        {
            // Removing before adding keeps exactly one subscription even when EnableClick is set
            // to true repeatedly; removing a handler that is not attached has no effect.
            buttonBase.Click -= OnButtonClick;
            buttonBase.Click += OnButtonClick;
        }
        else
        {
            buttonBase.Click -= OnButtonClick;
        }
    }

    private static void OnButtonClick(object sender, RoutedEventArgs e)
    {
        if (sender is not ButtonBase buttonBase) return;
        var command = GetClickCommand(buttonBase);
        // With no command set, the click stays unhandled and keeps routing normally.
        if (command == null) return;
        // Execute runs without consulting CanExecute. Marking the event handled then stops Click
        // from bubbling to ancestor elements.
        command.Execute(GetCommandParameter(buttonBase));
        e.Handled = true;
    }
}
