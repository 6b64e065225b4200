// Stand-in for the outside control library TS.ControlLibV2: a check list of items shown by group, with a check per group.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using TS.ControlLibV2.Interfaces;

namespace TS.ControlLibV2.Controls
{
    /// <summary>
    /// Shows the <see cref="IGroupSubItem"/>s of <see cref="Groups"/> under one check box per GroupName, each item
    /// with its own check box showing it through <see cref="SubItemTemplate"/>.
    /// </summary>
    public class GroupControl : ItemsControl
    {
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(nameof(Groups), typeof(IEnumerable), typeof(GroupControl),
            new PropertyMetadata(null, (d, e) => ((GroupControl)d).OnGroupsChanged(e.NewValue, e.OldValue)));

        public static readonly DependencyProperty SubItemTemplateProperty = DependencyProperty.Register(nameof(SubItemTemplate), typeof(DataTemplate), typeof(GroupControl));

        public static readonly DependencyProperty IsAllCheckedProperty = DependencyProperty.Register(nameof(IsAllChecked), typeof(bool?), typeof(GroupControl),
            new PropertyMetadata(false, (d, e) => ((GroupControl)d).OnIsAllCheckedChanged((bool?)e.NewValue)));

        public static readonly RoutedEvent CheckedChangedEvent = EventManager.RegisterRoutedEvent(nameof(CheckedChanged), RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(GroupControl));

        private bool _updating;

        public GroupControl()
        {
            ItemTemplate = GroupTemplate();
            Loaded += (s, e) => OnLoaded();
            Unloaded += (s, e) => OnUnLoaded();
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnCheckClick));
        }

        /// <summary>The items, grouped by their GroupName in the order they come.</summary>
        public IEnumerable Groups
        {
            get { return (IEnumerable)GetValue(GroupsProperty); }
            set { SetValue(GroupsProperty, value); }
        }

        public DataTemplate SubItemTemplate
        {
            get { return (DataTemplate)GetValue(SubItemTemplateProperty); }
            set { SetValue(SubItemTemplateProperty, value); }
        }

        /// <summary>True when every item is checked, false when none is, null between; setting true or false checks every item.</summary>
        public bool? IsAllChecked
        {
            get { return (bool?)GetValue(IsAllCheckedProperty); }
            set { SetValue(IsAllCheckedProperty, value); }
        }

        /// <summary>Raised after the user checks or unchecks an item or a group.</summary>
        public event RoutedEventHandler CheckedChanged
        {
            add { AddHandler(CheckedChangedEvent, value); }
            remove { RemoveHandler(CheckedChangedEvent, value); }
        }

        private IEnumerable<IGroupSubItem> SubItems => (Groups ?? new object[0]).OfType<IGroupSubItem>();

        private IEnumerable<Group> ShownGroups => (ItemsSource ?? new Group[0]).OfType<Group>();

        protected virtual void OnLoaded()
        {
        }

        protected virtual void OnUnLoaded()
        {
        }

        protected virtual void OnGroupsChanged(object newValue, object oldValue)
        {
            if (oldValue is System.Collections.Specialized.INotifyCollectionChanged old)
                old.CollectionChanged -= OnSourceChanged;
            if (newValue is System.Collections.Specialized.INotifyCollectionChanged source)
                source.CollectionChanged += OnSourceChanged;
            Regroup();
        }

        /// <summary>Called after the user checked an item.</summary>
        protected virtual void ExcuteCheckCallback()
        {
            UpdateAllGroupChecked();
            UpdateAllChecked();
            RaiseEvent(new RoutedEventArgs(CheckedChangedEvent, this));
        }

        /// <summary>Called after the user checked a group, which has checked its items.</summary>
        protected virtual void ExcuteCheckGroupCallback()
        {
            UpdateAllChecked();
            RaiseEvent(new RoutedEventArgs(CheckedChangedEvent, this));
        }

        /// <summary>Sets <see cref="IsAllChecked"/> from the items, without touching them.</summary>
        public void UpdateAllChecked()
        {
            _updating = true;
            IsAllChecked = StateOf(SubItems);
            _updating = false;
        }

        /// <summary>Sets each group's check from its items.</summary>
        public void UpdateAllGroupChecked()
        {
            foreach (var group in ShownGroups)
                group.Refresh();
        }

        private void OnSourceChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.Invoke(Regroup);
        }

        private void Regroup()
        {
            ItemsSource = SubItems.GroupBy(x => x.GroupName).Select(g => new Group(g.Key, g.ToList())).ToList();
            UpdateAllChecked();
        }

        private void OnIsAllCheckedChanged(bool? value)
        {
            if (_updating || value == null)
                return;
            foreach (var item in SubItems)
                item.IsSelected = value;
            UpdateAllGroupChecked();
        }

        private void OnCheckClick(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is CheckBox box))
                return;
            if (box.DataContext is Group)
                ExcuteCheckGroupCallback();
            else if (box.DataContext is IGroupSubItem)
                ExcuteCheckCallback();
        }

        private static bool? StateOf(IEnumerable<IGroupSubItem> items)
        {
            var states = items.Select(x => x.IsSelected == true).Distinct().ToList();
            return states.Count == 1 ? states[0] : states.Count == 0 ? (bool?)false : null;
        }

        private DataTemplate GroupTemplate()
        {
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(Group.IsChecked)));
            check.SetBinding(ContentControl.ContentProperty, new Binding(nameof(Group.Name)));

            var subCheck = new FrameworkElementFactory(typeof(CheckBox));
            subCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IGroupSubItem.IsSelected)));
            subCheck.SetBinding(ContentControl.ContentProperty, new Binding());
            subCheck.SetBinding(ContentControl.ContentTemplateProperty, new Binding(nameof(SubItemTemplate)) { Source = this });
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetBinding(ItemsSourceProperty, new Binding(nameof(Group.Items)));
            items.SetValue(ItemTemplateProperty, new DataTemplate { VisualTree = subCheck });

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.AppendChild(check);
            panel.AppendChild(items);
            return new DataTemplate { VisualTree = panel };
        }

        /// <summary>One group: checking it checks its items.</summary>
        public class Group : INotifyPropertyChanged
        {
            internal Group(string name, List<IGroupSubItem> items)
            {
                Name = name;
                Items = items;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name { get; }

            public List<IGroupSubItem> Items { get; }

            public bool? IsChecked
            {
                get { return StateOf(Items); }
                set
                {
                    foreach (var item in Items)
                        item.IsSelected = value == true;
                    Refresh();
                }
            }

            internal void Refresh()
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }
}
