/*
 * Starts and stops a Storyboard on the element this behavior is attached to, following the
 * element's load state, its visibility and the EnableAnmaition flag. OnAttached hooks Loaded,
 * Unloaded and IsVisibleChanged. Loaded marks the behavior loaded, aims the Storyboard at the
 * element, and begins it when the flag is on and the element is Visible. Visibility changes and
 * flag changes both go through OnIsVisibleChanged, which ignores everything until the element has
 * loaded. Unloaded clears the loaded mark and stops the animation, and every handler swallows
 * exceptions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using TS.Diagnosis;
using TS.MvvmLight.Interactivity;

namespace UltData.Behaviours;

/// <summary>
/// 动画自动播放停止触发器
/// </summary>
public class AnimationAutoBehavior : Behavior<FrameworkElement>
{
    public static readonly DependencyProperty StoryboardProperty =
        DependencyProperty.Register("Storyboard", typeof(Storyboard), typeof(AnimationAutoBehavior), new PropertyMetadata(null));

    public static readonly DependencyProperty EnableAnmaitionProperty =
        DependencyProperty.Register("EnableAnmaition", typeof(bool), typeof(AnimationAutoBehavior), new PropertyMetadata(false, new PropertyChangedCallback(OnEnableAnmaitionCallback)));
    /// <summary>
    /// Set true in Loaded and false in Unloaded, so visibility or flag changes that arrive before
    /// loading, or after unloading, do nothing.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// 动画属性
    /// </summary>
    public Storyboard Storyboard
    {
        get => (Storyboard)GetValue(StoryboardProperty);
        set => SetValue(StoryboardProperty, value);
    }
    /// <summary>
    /// 是否自动启动，默认 false
    /// </summary>
    public bool EnableAnmaition
    {
        get => (bool)GetValue(EnableAnmaitionProperty);
        set => SetValue(EnableAnmaitionProperty, value);
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
        AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
    }
    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
        AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
        AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
    }
    /// <summary>
    /// 控件加载成功后
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            _isLoaded = true;

            //设置Storyboard的Target
            if (Storyboard != null)
            {
                // Sets the Storyboard.Target attached property on the storyboard itself, so child
                // animations that name no target of their own animate the attached element.
                Storyboard.SetTarget(Storyboard, AssociatedObject);
            }

            //开启动画
            if (EnableAnmaition)
            {
                // A Hidden or Collapsed element does not start here; it starts later through
                // IsVisibleChanged once it becomes visible.
                if (AssociatedObject.Visibility == Visibility.Visible)
                {
                    Storyboard?.Begin();
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// 是否开启自动动画
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnEnableAnmaitionCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (DesignerProperties.GetIsInDesignMode(d))
            return;
        AnimationAutoBehavior behavior = d as AnimationAutoBehavior;
        if (behavior == null) return;
        // Passes the flag's own change arguments, so e.NewValue there is the new EnableAnmaition
        // value: true begins a stopped storyboard and false stops it, without reading the
        // element's actual visibility.
        behavior.OnIsVisibleChanged(null, e);
    }

    /// <summary>
    /// 控件是否可见属性
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (!_isLoaded) return;
        try
        {
            bool isVisible = (bool)e.NewValue;
            if (isVisible)
            {
                //开启动画
                if (this.EnableAnmaition)
                {
                    // Begins only from the Stopped state, so a repeated "visible" event does not
                    // restart an animation that is Active or Filling.
                    if (Storyboard != null && Storyboard.GetCurrentState() == ClockState.Stopped)
                    {
                        Storyboard?.Begin();
                    }
                }
                else
                {
                    // The element is visible but the flag is off, so any running animation is
                    // stopped.
                    Storyboard?.Stop();
                }
            }
            else
            {
                Storyboard?.Stop();
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// 控件不加载时触发
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            _isLoaded = false;
            // Stopping on unload keeps the animation from running on an element that has left the
            // tree. Loaded begins it again if the element returns.
            Storyboard?.Stop();
        }
        catch
        {
        }
    }
}
