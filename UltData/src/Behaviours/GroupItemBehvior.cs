/*
 * Tracks loaded GroupItem containers of a grouped collection view in one static map keyed by group
 * name. It keeps each container's three-state IsGroupChecked in step with the IsChecked values of
 * the disk items inside its group. Changing IsEnabled registers a container, stores its
 * CollectionViewGroup in Tag, hooks Unloaded to remove it, and computes its first check state.
 * Callers can then look a group up by name, recompute one group after its items change, set every
 * group for a scan type, or clear the map. All grouped views in the process share this single key
 * space.
 */
using System;
using UltData.Model;
using UltData.Model.iCloud;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TS.Diagnosis;

namespace UltData.Behaviours;
/// <summary>
/// GroupItem附加属性
/// </summary>
public static class GroupItemBehvior
{
    /// <summary>
    /// Keys are CollectionViewGroup.Name values and values are the live containers. Registering a
    /// second container under an existing name replaces the first.
    /// </summary>
    private static readonly SafeDictionary<object, GroupItem> _groupDic = new();//SafeDictionary
    /// <summary>
    /// 是否启用
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(GroupItemBehvior), new PropertyMetadata(false, OnIsEnabledClickCallback));
    /// <summary>
    /// 是否选中
    /// </summary>
    public static readonly DependencyProperty IsGroupCheckedProperty =
        DependencyProperty.RegisterAttached("IsGroupChecked", typeof(bool?), typeof(GroupItemBehvior), new PropertyMetadata(false));

    /// <summary>
    /// 获取是否启用
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }
    /// <summary>
    /// 设置是否启用
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }
    /// <summary>
    /// 获取是否选中
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool? GetIsGroupChecked(DependencyObject obj)
    {
        return (bool?)obj.GetValue(IsGroupCheckedProperty);
    }
    /// <summary>
    /// 设置是否选中
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetIsGroupChecked(DependencyObject obj, bool? value)
    {
        obj.SetValue(IsGroupCheckedProperty, value);
    }
    private static void OnIsEnabledClickCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            if (obj is not GroupItem item) return;

            // The new IsEnabled value is not read, so a change to false also registers the
            // container. Only containers whose DataContext is a CollectionViewGroup are tracked.
            if (item.DataContext is CollectionViewGroup viewGroup)
            {
                // Unhooking first keeps a single Unloaded subscription if the callback runs again
                // for the same container.
                item.Unloaded -= OnItemUnloaded;
                item.Unloaded += OnItemUnloaded;
                item.Tag = viewGroup;

                if (viewGroup.Name is not null)
                {
                    _groupDic[viewGroup.Name] = item;
                    SetGroupItemChecked(item, viewGroup);
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// 组移除
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void OnItemUnloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            if (sender is not GroupItem item) return;
            item.Unloaded -= OnItemUnloaded;
            var group = item.Tag as CollectionViewGroup;
            // Removes the entry only while it still points at this container. If a newer container
            // took over the same name, unloading the old one leaves the newer entry in place.
            if (group is not null && group.Name is not null
            && _groupDic.TryGetValue(group.Name, out var tempitem) && item == tempitem)
            {
                _groupDic.TryRemove(group.Name, out _);
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// 获取CollectionViewGroup
    /// </summary>
    /// <returns></returns>
    public static CollectionViewGroup GetCollectionViewGroup(string groupName)
    {
        if (groupName != null && _groupDic.ContainsKey(groupName))
        {
            return _groupDic[groupName].Tag as CollectionViewGroup;
        }
        return null;
    }
    /// <summary>
    /// 获取GroupItem,GroupName=DiskFileBase.FullPath
    /// </summary>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public static GroupItem GetGroupItem(string groupName)
    {
        if (groupName is not null && _groupDic.ContainsKey(groupName))
        {
            return _groupDic[groupName];
        }
        return null;
    }
    /// <summary>
    /// 全选
    /// </summary>
    /// <param name="isChecked"></param>
    public static void SetAllSelected(bool? isChecked, FileScanType type)
    {
        try
        {
            // Only the first item of the first registered group is sampled to decide whether the
            // map holds groups of the requested scan type. For example, asking for one type while
            // that item has another changes nothing. An empty first group makes Items[0] throw,
            // and the catch swallows it.
            var group = _groupDic.Values.FirstOrDefault()?.Tag as CollectionViewGroup;
            if (group != null)
            {
                if ((group.Items[0] as DiskBaseWrapper)?.DiskData is DiskFile diskFile && diskFile.ScanType == type)
                {
                    var groupNames = _groupDic.Keys;
                    foreach (var groupName in groupNames)
                    {
                        // Changes only each container's IsGroupChecked; the items' own IsChecked
                        // values are not touched here.
                        SetIsGroupChecked(_groupDic[groupName], isChecked);
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// 组内所有DiskFile.IsChecked设置,SetItemSelected属性修改触发
    /// </summary>
    public static void SetItemSelected(string groupName, FileScanType type)
    {
        try
        {
            if (groupName != null && _groupDic.ContainsKey(groupName))
            {
                var item = _groupDic[groupName];
                var group = item.Tag as CollectionViewGroup;
                if (group != null)
                {
                    // The same first-item scan-type check, applied to the named group alone,
                    // before its state is recomputed.
                    if ((group.Items[0] as DiskBaseWrapper)?.DiskData is DiskFile diskFile && diskFile.ScanType == type)
                    {
                        SetGroupItemChecked(item, group);
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }
    }
    /// <summary>
    /// 根据组内容设置组的IsChecked属性，初次加入资源管理器时,IsChecked属性设置
    /// </summary>
    private static void SetGroupItemChecked(GroupItem item, CollectionViewGroup group)
    {
        if (item == null || group == null) return;
        // For example, items checked true, false, true give null (indeterminate), all true gives
        // true, and none gives false. An item that is not a DiskBaseWrapper counts as unchecked,
        // so it blocks a true result.
        if (group.ItemCount > 0)
        {
            if (group.Items.All(p => p is DiskBaseWrapper wrapper && wrapper.DiskData.IsChecked == true))
            {
                SetIsGroupChecked(item, true);
            }
            else if (group.Items.Any(p => p is DiskBaseWrapper wrapper && wrapper.DiskData.IsChecked == true))
            {
                SetIsGroupChecked(item, null);
            }
            else
            {
                SetIsGroupChecked(item, false);
            }
        }
        else
        {
            // An empty group is shown unchecked.
            SetIsGroupChecked(item, false);
        }
    }
    /// <summary>
    /// 清除
    /// </summary>
    public static void Clear()
    {
        try
        {
            // Only the map is cleared. Containers still loaded keep their Unloaded hook, which
            // then finds no matching entry and removes nothing.
            _groupDic?.Clear();
        }
        catch (Exception ex)
        {
        }
    }
}
