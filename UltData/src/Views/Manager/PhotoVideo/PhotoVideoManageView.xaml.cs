/*
 * Code-behind for a photo and video list grouped by creation date. Handlers on group header and
 * body elements find the PhotoModelGroup that matches a group's first item, then bind the header
 * checkbox, the expand toggle and item visibility to it. Each selection change recounts the
 * selected items per date and sets all, part or none states on the affected groups and on the
 * PhotoVideo entry in DataManageVM. A second press within 200 ms runs the preview command, the
 * wheel scrolls in fixed steps, and thumbnails are read from disk only for elements the
 * virtualizing panel arranges, with a fallback image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UltData.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Views.Manager.PhotoVideo
{
    /// <summary>
    /// PhotoVideoManageView.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoVideoManageView : UserControl
    {
        public PhotoVideoManageView()
        {
            InitializeComponent();

            DataContext = PhotoVideoManageVM.Instance;
        }

        /// <summary>
        /// Binds a date group's header to its PhotoModelGroup. It walks up to the enclosing
        /// GroupItem, takes the first item's DateCreated as the group key and finds the first
        /// vm.Groups entry with that date. If any step fails, it returns and the header stays
        /// unbound.
        /// </summary>
        private void DocPanel_Loaded(object sender, RoutedEventArgs e)
        {
            //设置时间节点上的checkbox绑定
            GroupItem groupItem = VisualTreeHelperEx.GetParentObject<GroupItem>(sender as DependencyObject);

            if (groupItem == null)
                return;

            CollectionViewGroup cvg = groupItem.DataContext as CollectionViewGroup;
            if (cvg == null)
                return;

            if (cvg.ItemCount <= 0)
                return;

            PhotoModel objPhoto = cvg.Items[0] as PhotoModel;
            if (objPhoto == null)
                return;
            PhotoVideoManageVM vm = this.DataContext as PhotoVideoManageVM;
            if (vm == null)
                return;

            if (vm.Groups == null)
                return;

            PhotoModelGroup group = vm.Groups.Find(p => p.DateCreated == objPhoto.DateCreated);
            if (group == null)
                return;

            ExCheckBox checkbox = VisualTreeHelperEx.GetChildObject<ExCheckBox>(sender as DependencyObject, "cb");
            if (checkbox != null)
            {
                // Two-way, so clicking the header checkbox writes SelectedType back to the group,
                // and later group changes, such as those made in List_SelectionChanged, show up in
                // the checkbox.
                Binding bind = new Binding("SelectedType");
                bind.Source = group;
                bind.Mode = BindingMode.TwoWay;
                checkbox.SetBinding(ExCheckBox.SelectTypeProperty, bind);
            }

            ToggleButton togg = VisualTreeHelperEx.GetChildObject<ToggleButton>(sender as DependencyObject, "tgBtn");
            if (togg != null)
            {
                // One-way: the toggle only shows GroupItemsVisible and never writes its checked
                // state back to the group.
                Binding isCheckedBinding = new Binding("GroupItemsVisible");
                isCheckedBinding.Source = group;
                isCheckedBinding.Mode = BindingMode.OneWay;
                togg.SetBinding(ToggleButton.IsCheckedProperty, isCheckedBinding);
            }
        }

        /// <summary>
        /// Press counter shared by all thumbnails. A timer tick 200 ms after a press resets it to
        /// 0, and so does a detected double press.
        /// </summary>
        int i = 0;
        private bool hasDoubleClick = false;
        PhotoModel currentModel;
        /// <summary>
        /// Detects a double press by counting. The first press sets i to 1 and starts a new 200 ms
        /// timer whose tick resets i. A second press before that tick makes i 2, which is even, so
        /// the preview opens. Example: presses at 0 ms and 150 ms open the preview, while presses
        /// at 0 ms and 300 ms find i already reset and count as a new first press.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FileImage g = sender as FileImage;
            PhotoVideoManageVM vm = this.DataContext as PhotoVideoManageVM;
            PhotoModel objPhoto = g.DataContext as PhotoModel;
            currentModel = objPhoto;
            i++;

            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += (s, e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = false;
            };
            timer.IsEnabled = true;

            if (i%2 == 0)
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = true;
                // The preview command receives the current grouped list view from the
                // photoVideoView resource, the pressed photo and a source tag, under the keys
                // context1 to context3.
                var listview = this.Resources["photoVideoView"] as CollectionViewSource;
                var view = listview.View as ListCollectionView;
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("context1",view);
                param.Add("context2",objPhoto);
                param.Add("context3","PhotoVideo");
                vm.ScanImageCommand.Execute(param);
            }
        } 
        
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            uint nSelectToalNum = 0;
            uint nToalNum = 0;
            Dictionary<DateTime,uint> groupSelectCount = new Dictionary<DateTime,uint>();
            // Dates of deselected items start at 0, so a group that lost its last selected item is
            // still visited and set to UnSelect. Dates with no removed and no selected items are
            // never visited and keep their state.
            if (e.RemovedItems!= null && e.RemovedItems.Count > 0)
            {
                foreach (var item in e.RemovedItems)
                {
                    PhotoModel reItem = item as PhotoModel;
                    if (!groupSelectCount.ContainsKey(reItem.DateCreated))
                    {
                        groupSelectCount.Add(reItem.DateCreated,0);
                    }
                }
            }

            // The category state compares the selected count with the list's item count: 0 gives
            // UnSelect, equal counts give AllSelect, and anything between gives PartSelect. This
            // update happens only when both the PhotoVideo entry and the list exist.
            DataModel findModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.PhotoVideo);
            if (findModel != null)
            {
                if (this.list != null)
                {
                    nSelectToalNum = (uint)(this.list.SelectedItems == null ? 0 : this.list.SelectedItems.Count);
                    nToalNum = (uint)(this.list.Items == null ? 0 : this.list.Items.Count);
                    if (nSelectToalNum > 0)
                    {
                        foreach (var item in this.list.SelectedItems)
                        {
                            PhotoModel model = item as PhotoModel;
                            if (groupSelectCount.ContainsKey(model.DateCreated))
                            {
                                groupSelectCount[model.DateCreated] += (uint)1;
                            }
                            else
                            {
                                groupSelectCount.Add(model.DateCreated, 1); 
                            }
                        }
                        if (nSelectToalNum == nToalNum)
                        {
                            if (findModel.SelectedType != DataSelectedType.AllSelect)
                                findModel.SelectedType = DataSelectedType.AllSelect;
                        }
                        else
                        {
                            if (findModel.SelectedType != DataSelectedType.PartSelect)
                                findModel.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    else
                    {
                        if (findModel.SelectedType != DataSelectedType.UnSelect)
                            findModel.SelectedType = DataSelectedType.UnSelect;
                    }
                }
            }

            PhotoVideoManageVM vm = this.DataContext as PhotoVideoManageVM;
            if (vm == null)
                return;

            if (groupSelectCount.Count<= 0 || vm.Groups == null || vm.Groups.Count <= 0)
                return;
            foreach (var item in groupSelectCount)
            {
                PhotoModelGroup groupObject = vm.Groups.Find(p => p.DateCreated == item.Key);
                if (groupObject != null)
                {
                    // A count of 0 gives UnSelect, a count at or above the group's Count gives
                    // AllSelect, and anything else gives PartSelect; for example, 3 selected in a
                    // group of 5 gives PartSelect.
                    if (item.Value <= 0)
                    {
                        if (groupObject.SelectedType != DataSelectedType.UnSelect)
                            groupObject.SelectedType = DataSelectedType.UnSelect;
                    }
                    else if (item.Value >= groupObject.Count)
                    {
                        if (groupObject.SelectedType != DataSelectedType.AllSelect)
                            groupObject.SelectedType = DataSelectedType.AllSelect;
                    }
                    else
                    {
                        if (groupObject.SelectedType != DataSelectedType.PartSelect)
                            groupObject.SelectedType = DataSelectedType.PartSelect;
                    }
                }
            }
            // Runs only after the group states above are updated; the early returns skip it when
            // there is no view model or no group to update.
            Common.SelectAllSelecteCtlType();
           
        }

        /// <summary>
        /// Copies the item checkbox state into the photo's IsSelected flag; the sender's
        /// DataContext is expected to be a PhotoModel.
        /// </summary>
        private void ExCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PhotoModel item = (sender as CheckBox).DataContext as PhotoModel;
            item.IsSelected = true;
        }

        private void ExCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            PhotoModel item = (sender as CheckBox).DataContext as PhotoModel;
            item.IsSelected = false;
        }

        /// <summary>
        /// Uses the same group lookup as DocPanel_Loaded but binds the group body. The
        /// ItemsPresenter named ip becomes Visible when GroupItemsVisible is true and Collapsed
        /// when it is false, so the group's state shows or hides its items.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            GroupItem groupItem = VisualTreeHelperEx.GetParentObject<GroupItem>(sender as DependencyObject);

            if (groupItem == null)
                return;

            CollectionViewGroup cvg = groupItem.DataContext as CollectionViewGroup;
            if (cvg == null)
                return;

            if (cvg.ItemCount <= 0)
                return;

            PhotoModel objPhoto = cvg.Items[0] as PhotoModel;
            if (objPhoto == null)
                return;
            PhotoVideoManageVM vm = this.DataContext as PhotoVideoManageVM;
            if (vm == null)
                return;

            if (vm.Groups == null)
                return;

            PhotoModelGroup group = vm.Groups.Find(p => p.DateCreated == objPhoto.DateCreated);
            if (group == null)
                return;

            ItemsPresenter ip = VisualTreeHelperEx.GetChildObject<ItemsPresenter>(sender as DependencyObject, "ip");
            if (ip != null)
            {
                Binding visibilityBinding = new Binding("GroupItemsVisible") { Converter = new BooleanToVisibilityConverter() };
                visibilityBinding.Source = group;
                visibilityBinding.Mode = BindingMode.OneWay;
                ip.SetBinding(ItemsPresenter.VisibilityProperty, visibilityBinding);
            }
        }

        /// <summary>
        /// Replaces default wheel scrolling. Marking the event handled stops the inner ScrollViewer
        /// from scrolling a second time. Each wheel event moves a fixed 250 units, up for a
        /// positive Delta and down otherwise, whatever the Delta's size.
        /// </summary>
        private void List_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var childobj = VisualTreeHelperEx.GetChildObject<ScrollViewer>((sender as FrameworkElement));
            if (childobj != null)
            {
                e.Handled = true;
                if (e.Delta > 0)
                {
                    childobj.ScrollToVerticalOffset(childobj.VerticalOffset - 250);
                }
                else
                {
                    childobj.ScrollToVerticalOffset(childobj.VerticalOffset + 250);
                }
            }
        }

        /// <summary>
        /// Only elements in the panel's Arranged collection get their PhotoItem image set here, so
        /// elements the panel did not arrange cause no disk reads.
        /// </summary>
        private void VirtualizingGroupPanel_Measured(object sender, RoutedEventArgs e)
        {
            VirtualizingGroupPanelMeasuredEventArgs ea = e.OriginalSource as VirtualizingGroupPanelMeasuredEventArgs;
            if (ea != null)
            {
                if (ea.Arranged != null && ea.Arranged.Count > 0)
                {
                    foreach (FrameworkElement item in ea.Arranged)
                    {
                        PhotoModel dataObject = item.DataContext as PhotoModel;
                        if (dataObject != null)
                        {
                            PhotoItem photoItem = VisualTreeHelperEx.GetChildObject<PhotoItem>(item);
                            if (photoItem != null)
                                photoItem.imgPre.Source = GetThumbImage(dataObject.Thumbnail);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the decoded thumbnail, or the application's ImagePreview resource if the file is
        /// missing or cannot be opened or decoded; that fallback is null when no BitmapImage
        /// resource has that key.
        /// </summary>
        private BitmapImage GetThumbImage(string filePath)
        {
         
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    using(var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        try
                        {
                            BitmapImage bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                            // OnLoad reads the whole stream during EndInit, so the image stays
                            // usable after the using block closes the file; Freeze then makes it
                            // read-only and usable from other threads.
                            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = stream;
                            bitmapImage.EndInit();
                            bitmapImage.Freeze();
                            return bitmapImage;
                        }
                        catch (Exception)
                        {
                            return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
                        }
                    }
                }
                catch (Exception)
                {
                    return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
                }
            }

            return Application.Current.TryFindResource("ImagePreview") as BitmapImage;
        }
    }
}
