/*
 * Resets a DataGrid's column sort indicators. Every column's SortDirection is cleared, then the
 * column whose SortMemberPath matches the behavior's SortMemberPath receives the behavior's
 * SortDirection. This runs on the grid's Loaded event and again whenever IsReset changes value
 * after the behavior is attached. Only the columns' SortDirection values are set here; the grid's
 * item sorting itself is not touched.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TS.MvvmLight.Interactivity;

namespace UltData.Behaviours;

/// <summary>
/// dataGrid 排序重置
/// </summary>
public class DataGridSortResetBehavior : Behavior<DataGrid>
{
    /// <summary>
    /// The callback fires on any change of IsReset, including true back to false. Each toggle
    /// therefore resets the grid, but setting the value it already has does not.
    /// </summary>
    public static readonly DependencyProperty IsResetProperty =
        DependencyProperty.Register("IsReset", typeof(bool), typeof(DataGridSortResetBehavior), new PropertyMetadata(false, OnPropertyChangedCallback));
    public static readonly DependencyProperty SortMemberPathProperty =
        DependencyProperty.Register("SortMemberPath", typeof(string), typeof(DataGridSortResetBehavior), new PropertyMetadata(null));
    public static readonly DependencyProperty SortDirectionProperty =
        DependencyProperty.Register("SortDirection", typeof(ListSortDirection?), typeof(DataGridSortResetBehavior), new PropertyMetadata(null));
    /// <summary>
    /// 是否重置
    /// </summary>
    public bool IsReset
    {
        get { return (bool)GetValue(IsResetProperty); }
        set { SetValue(IsResetProperty, value); }
    }
    /// <summary>
    /// 排序附加属性
    /// </summary>
    public string SortMemberPath
    {
        get { return (string)GetValue(SortMemberPathProperty); }
        set { SetValue(SortMemberPathProperty, value); }
    }
    /// <summary>
    /// 排序升序降序
    /// </summary>
    public ListSortDirection? SortDirection
    {
        get { return (ListSortDirection?)(GetValue(SortDirectionProperty)); }
        set { SetValue(SortDirectionProperty, value); }
    }

    protected override void OnAttached()
    {
        AssociatedObject.Loaded += OnAssociatedObjectLoaded;
    }
    protected override void OnDetaching()
    {
        AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
    }
    private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            foreach (var item in AssociatedObject.Columns)
            {
                // Clearing every column first leaves at most one column showing a sort direction.
                item.SortDirection = null;
            }
            if (!string.IsNullOrWhiteSpace(SortMemberPath))
            {
                // Only the first matching column is used. For example, SortMemberPath "Size" with
                // Descending marks that column descending. No match, or a null SortDirection,
                // leaves every column cleared.
                var sortColumn = AssociatedObject.Columns.FirstOrDefault(p => p.SortMemberPath == SortMemberPath);
                if (sortColumn != null)
                {
                    sortColumn.SortDirection = this.SortDirection;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// 属性值改变//IsReset=true
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            var behavior = d as DataGridSortResetBehavior;
            // AssociatedObject is null until attachment, so an IsReset change made before
            // attaching is skipped; the Loaded handler applies the state later.
            if (behavior == null || behavior.AssociatedObject == null) return;
            if (e.Property == IsResetProperty)
            {
                // Reuses the Loaded handler directly; it never reads its sender or args, so null
                // is acceptable.
                behavior.OnAssociatedObjectLoaded(null, null);
            }
        }
        catch (Exception ex)
        {
        }
    }
}
