/*
 * Drives a photo manager view whose photos are grouped by creation date, keeping the selection
 * state of each date group and of the whole photo category in step with what the user picks.
 * Because a CollectionViewGroup header cannot reach its matching group view model, loaded handlers
 * find that model by the first photo's DateCreated and bind header controls to it in code. Mouse
 * handlers tell a double-click, which opens the image preview command, from a single click, which
 * `SelectFileDirectory` reports as a selection through `hasDoubleClick`. Thumbnails are decoded
 * only for items the virtualizing group panel has just arranged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using UltData.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Views.Manager.Photo
{
    /// <summary>
    /// PhotoManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoManagerView : UserControl
    {
        #region 私有属性
        /// <summary>
        /// Counts presses in the current click window; an even value marks a double-click, and each
        /// window's timer sets it back to 0.
        /// </summary>
        int i = 0;
        ListBoxAdorner myAdorner { get; set; }
        Point? myDragStartPoint { get; set; }
        // 是否有双击事件
        bool hasDoubleClick = false;
        /// <summary>
        /// Photo under the most recent left-button press, shared by the double-click command and
        /// `SelectFileDirectory`.
        /// </summary>
        PhotoModel currentModel;
        #endregion

        public PhotoManagerView()
        {
            InitializeComponent();

            // DataContext is assigned in a later dispatcher pass, not in the constructor, so the
            // handlers below check its type and return while it is still unset.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                //加载数据
                DataContext = PhotoManagerVM.Instance;
            });
        }

        private void Photo_Measured(object sender, RoutedEventArgs e)
        {
            if (DataContext is PhotoManagerVM context)
            {
                VirtualizingGroupPanelMeasuredEventArgs args = e.OriginalSource as VirtualizingGroupPanelMeasuredEventArgs;

                if (args != null && args.Arranged != null)
                {
                    if (args.Arranged.Count > 0)
                    {
                        List<PhotoModel> needLoadModels = new List<PhotoModel>(); 

                        foreach (UIElement ui in args.Arranged)
                        {
                            if (ui is FrameworkElement element)
                            {
                                if (element.DataContext is PhotoModel model)
                                {
                                    needLoadModels.Add(model);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DocPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // A group header's DataContext is the CollectionViewGroup, not the date group view
            // model, so the view model is found through the group's first photo.
            var groupItem = (sender as DependencyObject).GetParentObject<GroupItem>();
            if (groupItem == null) return;

            var groupData = groupItem.DataContext as System.Windows.Data.CollectionViewGroup;
            if (groupData == null) return;
            if (groupData.ItemCount <= 0) return;

            var objPhoto = groupData.Items[0] as PhotoModel;
            if (objPhoto == null) return;

            if (!(DataContext is PhotoManagerVM VMod)) return;

            if (VMod.Groups == null) return;

            // Groups are matched on DateCreated alone, so this assumes the collection view groups
            // photos by exactly that value.
            var group = VMod.Groups.Find(p => p.DateCreated == objPhoto.DateCreated);
            if (group == null) return;

            var objCheckBox = (sender as DependencyObject).GetChildObject<ExCheckBox>("cb");
            if (objCheckBox != null)
            {
                // TwoWay, so clicking the header check box writes the group's SelectedType back as
                // well as showing it.
                Binding binding = new Binding("SelectedType");
                binding.Source = group;
                binding.Mode = BindingMode.TwoWay;
                objCheckBox.SetBinding(ExCheckBox.SelectTypeProperty, binding);
            }

            var toggleButton = (sender as DependencyObject).GetChildObject<ToggleButton>("tgBtn");
            if (toggleButton != null)
            {
                // OneWay: the toggle only shows whether the group is expanded; GroupItemsVisible
                // is never written from here.
                Binding binding = new Binding("GroupItemsVisible");
                binding.Source = group;
                binding.Mode = BindingMode.OneWay;
                toggleButton.SetBinding(ToggleButton.IsCheckedProperty, binding);
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // sender is taken to be a FileImage whose DataContext is the pressed PhotoModel.
            FileImage fileImage = sender as FileImage;
            var VModel = DataContext as PhotoManagerVM;
            var currentModel = (fileImage as FrameworkElement).DataContext as PhotoModel;
            this.currentModel = currentModel;
            i++;
            // A new 200 ms timer is made on every press; its tick closes the click window by
            // resetting the counter and the double-click flag.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += (object s, EventArgs e1) =>
            {
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = false;
            };
            timer.IsEnabled = true;
            // Example: the first press sets i to 1 and starts timer A; a second press within 200
            // ms sets i to 2, so it counts as a double-click. If the second press comes after 200
            // ms, timer A has already reset i to 0, so the press makes i 1 and starts a fresh
            // window.
            if (i % 2 == 0)
            {
                // Stops only this press's timer; the first press's timer still fires and clears
                // `hasDoubleClick` 200 ms after that first press.
                timer.IsEnabled = false;
                i = 0;
                hasDoubleClick = true;
                // The preview command gets the whole grouped view ("context1"), the clicked photo
                // ("context2") and the media kind "Photo" ("context3"), so it can page through the
                // other photos.
                var currentGrounp = (this.Resources["photoView"] as System.Windows.Data.CollectionViewSource).View as System.Windows.Data.ListCollectionView;
                var paramout = new Dictionary<string, object>();
                paramout.Add("context1", currentGrounp);
                paramout.Add("context2", currentModel);
                paramout.Add("context3", "Photo");
                VModel.ScanImageCommand.Execute(paramout);
            }
        }

        void SelectFileDirectory()
        {
            // Skipped while a double-click is flagged, so the same press does not also count as a
            // single selection; it passes the last pressed photo and the list box.
            if (!hasDoubleClick)
            {
                var vModel = DataContext as PhotoManagerVM;
                var dict = new Dictionary<string, object>();
                dict.Add("context1", currentModel);
                dict.Add("context2", this.list);
                vModel.LeftButtonSelectCommand.Execute(dict);
            }
        }

        /// <summary>
        /// 选中状态改变
        /// 选中的时候修改父节点选中状态 
        /// </summary>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            uint selectedCount = 0;
            uint totalCount = 0;

            // Maps each affected date group to how many of its photos are selected now; only
            // groups in this map have their state recomputed.
            Dictionary<DateTime, uint> dirtyGropsWithSelectedCount = new Dictionary<DateTime, uint>();

            //先处理取消选择的
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                foreach (PhotoModel item in e.RemovedItems)
                {
                    if (!dirtyGropsWithSelectedCount.ContainsKey(item.DateCreated))
                    {
                        // Groups that only lost items are added with 0, so a group whose last
                        // selected photo was cleared still falls back to UnSelect even though no
                        // selected item names it.
                        dirtyGropsWithSelectedCount.Add(item.DateCreated, 0);
                    }
                }
            }

            #region 主要代码
            //另外标记一个不管有没有取消的就进行处理
            var DMViewModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Photos);

            // Sets the category-wide state from the list as a whole: none selected is UnSelect,
            // all is AllSelect, anything in between is PartSelect.
            selectedCount = (uint)(this.list.SelectedItems == null ? 0 : this.list.SelectedItems.Count);
            totalCount = (uint)(this.list.Items == null ? 0 : this.list.Items.Count);
            if (selectedCount <= 0)
            {
                // Each state is assigned only when it differs, so unchanged values are not written
                // back.
                if (DMViewModel.SelectedType != DataSelectedType.UnSelect)
                    DMViewModel.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                // Counts every currently selected photo per date, not just the ones added in this
                // event.
                foreach (PhotoModel item in this.list.SelectedItems)
                {
                    if (dirtyGropsWithSelectedCount.ContainsKey(item.DateCreated))
                    {
                        dirtyGropsWithSelectedCount[item.DateCreated] = dirtyGropsWithSelectedCount[item.DateCreated] + 1;
                    }
                    else
                    {
                        dirtyGropsWithSelectedCount.Add(item.DateCreated, 1);
                    }
                }
                // Example: 12 photos with 12 selected gives AllSelect for the category; 5 of 12
                // gives PartSelect.
                if (selectedCount == totalCount)
                {
                    if (DMViewModel.SelectedType != DataSelectedType.AllSelect)
                        DMViewModel.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    if (DMViewModel.SelectedType != DataSelectedType.PartSelect)
                        DMViewModel.SelectedType = DataSelectedType.PartSelect;
                }
            }

            var vModel = DataContext as PhotoManagerVM;
            if (vModel == null) return;

            //解决：崩 当删除文件的时候，当前grouop已经不存在
            if (dirtyGropsWithSelectedCount.Count > 0 &&
                vModel.Groups != null &&
                vModel.Groups.Count > 0)
            {
                // Example: a group of 4 photos with a count of 4 becomes AllSelect, with 2
                // PartSelect, with 0 UnSelect; `>=` also puts any count above the group's Count at
                // AllSelect.
                foreach (var item in dirtyGropsWithSelectedCount)
                {
                    var g = vModel.Groups.Find(p => p.DateCreated == item.Key);
                    // A date whose group no longer exists, such as after its photos were deleted,
                    // is skipped instead of being dereferenced.
                    if (g != null)
                    {
                        if (item.Value <= 0)
                        {
                            if (g.SelectedType != DataSelectedType.UnSelect)
                                g.SelectedType = DataSelectedType.UnSelect;
                        }
                        else if (item.Value >= g.Count)
                        {
                            if (g.SelectedType != DataSelectedType.AllSelect)
                                g.SelectedType = DataSelectedType.AllSelect;
                        }
                        else
                        {
                            if (g.SelectedType != DataSelectedType.PartSelect)
                                g.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                }
            }

            // Called after the group and category states above are set.
            Common.SelectAllSelecteCtlType();
            #endregion
        }

        private void Cb_Click(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click does not also reach the list item beneath the header
            // check box.
            e.Handled = true;

            var cb = sender as ExCheckBox;

            if (cb == null) return;

            var listViewItem = cb.GetParentObject<GroupItem>();

            if (listViewItem == null) return;

            var cgroup = listViewItem.DataContext as System.Windows.Data.CollectionViewGroup;

            if (cgroup == null) return;

            if (cgroup.Items == null || cgroup.Items.Count <= 0) return;

            List<object> lstremove = new List<object>();
            foreach (var item in cgroup.Items)
            {
                lstremove.Add(item);
            }

            //多选就多选，全都选择，按理说就不会有反选。仅仅改变CollectionViewGroup就好 UI绑定已经CollectionViewGroup就可以

            var vModel = DataContext as PhotoManagerVM;

            // Only groups named by a DateTime are acted on; any other group name is left
            // unchanged.
            switch (cgroup.Name)
            {
                case DateTime dt:
                    {
                        //如果是选择了全选，那么把COllectionViewGroup改为全选就可以。而SelectionList要手动清除
                        //SelectAll就是grouopvm SelectType属性修改为全选。其他的都不做来
                        {
                            var group = vModel.Groups.Find(p => p.DateCreated == dt);
                            if (group != null)
                            {
                                // The header toggles between all and none: UnSelect and PartSelect
                                // both become AllSelect, and only AllSelect becomes UnSelect.
                                if (group.SelectedType != DataSelectedType.AllSelect)
                                {
                                    // Only the group view model's SelectedType is changed; the
                                    // list box's own SelectedItems are not updated here.
                                    group.SelectedType = DataSelectedType.AllSelect;
                                }
                                else
                                {
                                    group.SelectedType = DataSelectedType.UnSelect;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            // Called once the group state has changed, matching the end of the selection-changed
            // path.
            Common.SelectAllSelecteCtlType();
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            var groupItem = (sender as DependencyObject).GetParentObject<GroupItem>();

            if (groupItem == null) return;

            var groupData = groupItem.DataContext as System.Windows.Data.CollectionViewGroup;

            if (groupData == null) return;

            // Empty groups are skipped, since the lookup needs a first photo to get the date.
            if (groupData.ItemCount <= 0) return;

            var objPhoto = groupData.Items[0] as PhotoModel;

            if (objPhoto == null) return;

            var vM = DataContext as PhotoManagerVM;

            if (vM == null) return;

            if (vM.Groups == null) return;

            var group = vM.Groups.Find(p => p.DateCreated == objPhoto.DateCreated);

            if (group == null) return;

            var itemp = (sender as DependencyObject).GetChildObject<ItemsPresenter>("ip");

            if (itemp != null)
            {
                Binding binding = new Binding("GroupItemsVisible");
                // False hides the group's items as Collapsed, so a closed group takes no layout
                // space instead of leaving a blank gap.
                binding.Converter = new System.Windows.Controls.BooleanToVisibilityConverter();
                binding.Source = group;
                binding.Mode = BindingMode.OneWay;
                itemp.SetBinding(ItemsPresenter.VisibilityProperty, binding);
            }
        }

        private void List_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var vcontentiSR = (sender as FrameworkElement).GetChildObject<ScrollViewer>();
            if (vcontentiSR != null)
            {
                // Handling the wheel stops the default scroll, so each wheel event moves the list
                // by exactly 250 pixels, whatever the size of Delta; only its sign picks the
                // direction.
                e.Handled = true;

                if (e.Delta > 0)
                {
                    vcontentiSR.ScrollToVerticalOffset(vcontentiSR.VerticalOffset - 250);
                }
                else
                {
                    vcontentiSR.ScrollToVerticalOffset(vcontentiSR.VerticalOffset + 250);
                }
            }
        }
        /// <summary>
        /// The panel reports the elements it has just arranged, so thumbnails are loaded only for
        /// visible photos and not for the whole collection.
        /// </summary>
        private void VirtualizingGroupPanel_Measured(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PhotoManagerVM context)
            {
                VirtualizingGroupPanelMeasuredEventArgs args = e.OriginalSource as VirtualizingGroupPanelMeasuredEventArgs;

                if (args != null && args.Arranged != null)
                {
                    if (args.Arranged.Count > 0)
                    {
                        foreach (FrameworkElement ui in args.Arranged)
                        {
                            if (ui.DataContext is PhotoModel model)
                            {
                                var objControl = ui.GetChildObject<PhotoItem>();
                                if (objControl != null)
                                {
                                    // The image is read from disk on the UI thread every time the
                                    // panel is measured.
                                    objControl.imgPre.Source = GetThumbImage(model.Thumbnail);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the application resource "ImagePreview" when the file is missing, cannot be
        /// opened or cannot be decoded; that is null if the resource is absent or is not a
        /// BitmapImage.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GetThumbImage(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    // FileShare.Read allows other readers to keep the thumbnail file open while it
                    // is decoded.
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        try
                        {
                            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreColorProfile;
                            // OnLoad decodes the whole image during EndInit, so the image stays
                            // valid after the stream is closed at the end of the using block.
                            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            bitmapImage.StreamSource = fileStream;
                            bitmapImage.EndInit();
                            // Freezing makes the bitmap read-only and usable from threads other
                            // than the one that made it.
                            bitmapImage.Freeze();
                            return bitmapImage;
                        }
                        catch (Exception ex)
                        {
                            return Application.Current.TryFindResource("ImagePreview") as System.Windows.Media.Imaging.BitmapImage;
                        }
                    }
                }
                catch (Exception ex)
                {
                    return Application.Current.TryFindResource("ImagePreview") as System.Windows.Media.Imaging.BitmapImage;
                }
            }
            else
            {
                return Application.Current.TryFindResource("ImagePreview") as System.Windows.Media.Imaging.BitmapImage;
            }
        }
    }
}
