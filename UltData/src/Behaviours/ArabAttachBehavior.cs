/*
 * Sets a FrameworkElement's FlowDirection from the current UI language when the attached
 * AttachArab property changes to true. The direction is right-to-left when the culture name from
 * ILanguageService starts with "ar" (case-insensitive) and left-to-right otherwise. It is set once
 * at that change and not updated afterwards. Setting the property to false does nothing, and
 * design mode is skipped.
 */
using AppService.Component;
using AppService.Core;
using System;
using System.ComponentModel;
using System.Windows;
using TS.Diagnosis;

namespace UltData.Behaviours;

public static class ArabAttachBehavior
{
    /// <summary>
    /// 依赖属性
    /// </summary>
    public static readonly DependencyProperty AttachArabProperty =
        DependencyProperty.RegisterAttached("AttachArab", typeof(bool), typeof(ArabAttachBehavior), new PropertyMetadata(false, OnAttachArabCallback));

    /// <summary>
    /// 获取依赖属性
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetAttachArab(DependencyObject obj)
    {
        return (bool)obj.GetValue(AttachArabProperty);
    }

    /// <summary>
    /// 设置依赖属性
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetAttachArab(DependencyObject obj, bool value)
    {
        obj.SetValue(AttachArabProperty, value);
    }

    private static void OnAttachArabCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            if (DesignerProperties.GetIsInDesignMode(obj)) return;
            // Only a boxed true passes this pattern. For example, "ar-SA" gives RightToLeft and
            // "en-US" gives LeftToRight. If obj is not a FrameworkElement, the null cast throws
            // and the catch swallows the error.
            if (e.NewValue is true)
            {
                (obj as FrameworkElement).FlowDirection = IoC.Get<ILanguageService>().CurrentInfo.Culture.Name.StartsWith("ar", StringComparison.OrdinalIgnoreCase) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
        }
        catch (Exception ex)
        {
        }
    }
}
