/*
 * Manages the photo and video list of the data manager through one lazily created shared instance.
 * ListPhotoVideoFileter holds every parsed item. VideosPhotos holds the subset chosen by a filter
 * type ("0" all, "1" deleted, "2" existing) and by SearchKey, and Groups holds one entry per
 * DateCreated with its item count. Commands from the view change selection per item or per date
 * group, then recompute a three-state value (all, part, none) for the date header and for the
 * PhotoVideo entry of DataManageVM. Filtering runs on a worker task and then, on the dispatcher,
 * switches DataManageVM's view to either the list view or a no-result view.
 */
using AppService.Core;
using AppService.VVM;
using AppService.Component;
using TS.MvvmLight.Command;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using CYSAREX.Preview.Interfaces;
using UltData.Controls;
using UltData.Enum;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Manager.Photo;
using UltData.Views.Manager.PhotoVideo;
using UltData.Views.Content;
using CYSAREX.Preview.Enums;
using System.Runtime.CompilerServices;
using System;
using System.Windows;

namespace UltData.ViewModels.Manager.PhotoVideo
{
    public class PhotoVideoManageVM : ViewModelBase
    {
        /// <summary>
        /// Resolved in InitFilterList and kept so the language handler can be detached before it is
        /// attached again.
        /// </summary>
        ILanguageService LanService;

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops a thread that waited on the lock from building a second instance.
        /// </summary>
        public static PhotoVideoManageVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new PhotoVideoManageVM();
                            // Runs inside the lock right after assignment; InitFilterList reads
                            // Instance, which at this point already returns the new object instead
                            // of constructing another.
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }

        private static readonly object _lockObj = new object();

        private static PhotoVideoManageVM _instance;

        /// <summary>
        /// Only the change matters, not the value: each language change flips it, so every change
        /// raises a PropertyChanged the view can react to.
        /// </summary>
        private bool _isChangedLanguge;
        /// <summary>
        /// 语言是否发生改变
        /// </summary>
        public bool IsChangedLanguge
        {
            get { return _isChangedLanguge; }
            set
            {
                _isChangedLanguge = value;
                RaisePropertyChanged("IsChangedLanguge");
            }
        }

        /// <summary>
        /// 可删除
        /// </summary>
        public bool HasDeleteData
        {
            // Constant true, so deletion is always offered for this data type.
            get { return true; }
        }

        /// <summary>
        /// 可打印
        /// </summary>
        public bool CanPrintData
        {
            // Constant false, so printing is never offered for this data type.
            get { return false; }
        }

        /// <summary>
        /// 过滤类型项
        /// </summary>
        public List<FilterModel> FiltersItems { set; get; }

        /// <summary>
        /// 选择的过滤项
        /// </summary>
        public FilterModel SelectedFilterItem { set; get; }

        /// <summary>
        /// 照片和视频源
        /// </summary>
        public BindableCollection<PhotoModel> VideosPhotos { get; set; } = new BindableCollection<PhotoModel>();

        /// <summary>
        /// 解析照片和视频时，照片和视频源
        /// </summary>
        public List<PhotoModel> ListPhotoVideoFileter { get; set; } = new List<PhotoModel>();

        /// <summary>
        /// 是否分析完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// Starts empty so the filter methods take their no-search branch until the user types.
        /// </summary>
        private string _searchKey = string.Empty;
        /// <summary>
        /// 照片搜索关键字
        /// </summary>
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        #region 命令

        private RelayCommand _leftButtonSelectCommand;
        public RelayCommand LeftButtonSelectCommand
        {
            get
            {
                if (_leftButtonSelectCommand == null)
                    _leftButtonSelectCommand = new RelayCommand(LeftButtonSelect);
                return _leftButtonSelectCommand;
            }
        }
        /// <summary>
        /// 选择
        /// </summary>
        private void LeftButtonSelect(object para)
        {
            // Groups the full list by DateCreated; the clicked item's date picks both its header
            // in Groups and the items that decide the header state.
            var q = Instance.ListPhotoVideoFileter.GroupBy(x => x.DateCreated);
            PhotoModel cv = para as PhotoModel;
            PhotoModelGroup group = Instance.Groups.FirstOrDefault(x => x.DateCreated == cv.DateCreated);
            var Value = q.FirstOrDefault(x => x.Key == cv.DateCreated);
            // Counts come from the full list, not from VideosPhotos, so items hidden by a filter
            // still count. Example: 3 items on a date with 2 selected gives 2, 1 and 3, so the
            // header becomes PartSelect.
            int SelectedCount = Value.Count(x => x.IsSelected);
            int UnSelectedCount = Value.Count(x => x.IsSelected == false);
            int AllCount = Value.Count();
            if (SelectedCount == AllCount)
            {
                group.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                if (UnSelectedCount == AllCount)
                {
                    group.SelectedType = DataSelectedType.UnSelect;
                }
                else
                {
                    group.SelectedType = DataSelectedType.PartSelect;
                }
            }
            //更新当前选择的分组
            UpdataCheckStatus();
        }

        /// <summary>
        /// 更新是否全选
        /// </summary>
        private void UpdataCheckStatus()
        {
            // Same three-state rule over every item. With an empty list selectCount and allCount
            // are both 0, so the result is AllSelect.
            var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.PhotoVideo);
            var selectCount = Instance.ListPhotoVideoFileter.Count(x => x.IsSelected);
            var unSelectCount = Instance.ListPhotoVideoFileter.Count(x => x.IsSelected == false);
            var allCount = Instance.ListPhotoVideoFileter.Count;
            if (selectCount == allCount)
            {
                dataType.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                if (unSelectCount == allCount)
                {
                    dataType.SelectedType = DataSelectedType.UnSelect;
                }
                else
                {
                    dataType.SelectedType = DataSelectedType.PartSelect;
                }
            }

            // Called after the PhotoVideo entry has its new state.
            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _rightClickMenuCommand;
        public RelayCommand RightClickMenuCommand
        {
            get
            {
                if (_rightClickMenuCommand == null)
                    _rightClickMenuCommand = new RelayCommand(RightClickMenu);
                return _rightClickMenuCommand;
            }
        }
        /// <summary>
        /// Forwards the clicked item unchanged to DataManageVM, which decides whether to show the
        /// menu.
        /// </summary>
        public void RightClickMenu(object para)
        {
            DataManageVM.Instance.JudgeAndShowMenu(para);
        }

        private RelayCommand _scanImageCommand;
        public RelayCommand ScanImageCommand
        {
            get
            {
                // The can-execute test keeps the command disabled when the view passes no
                // parameter.
                if (_scanImageCommand == null)
                    _scanImageCommand = new RelayCommand(ScanImage, o => o != null);
                return _scanImageCommand;
            }
        }
        /// <summary>
        /// 预览
        /// </summary>
        private void ScanImage(object para)
        {
            // The view passes a dictionary: context1 is the grouped ListCollectionView, context2
            // the clicked PhotoModel, context3 a string naming the grid; only "PhotoVideo" leads
            // to a preview.
            var dic = para as Dictionary<string, object>;
            var datagridtype = (string)dic["context3"];
            var view = (dic["context1"] as ListCollectionView);
            var cureentPhoto = dic["context2"];

            var curImgs = new List<IPreview>();

            if (datagridtype.Equals("PhotoVideo"))
            {
                Logger.Info("开始获取集合里面的图片");
                // Items are collected group by group, in the order the grouped view shows them, so
                // the preview can step through them in that same order.
                foreach (var v in view.Groups)
                {
                    foreach (PhotoModel ctl1 in (v as System.Windows.Data.CollectionViewGroup).Items)
                    {
                        // This list holds the camera roll's videos only (is_video 1), so every
                        // item is marked as Video before it is handed to the preview.
                        ctl1.Type = FileType.Video;
                        curImgs.Add(ctl1);
                    }
                }

                var cp = dic["context2"] as PhotoModel;

                // The preview gets the whole list and starts at the clicked item; checks made
                // inside it feed back through CheckedChanged into the overall selection state.
                PreviewWindow.Show(curImgs, cp).CheckedChanged += (s, arg) =>
                {
                    UpdataCheckStatus();
                };
            }
        }

        private RelayCommand _selectGroupCommand;
        public RelayCommand SelectGroupCommand
        {
            get
            {
                if (_selectGroupCommand == null)
                    _selectGroupCommand = new RelayCommand(SelectGroup, o => o != null);
                return _selectGroupCommand;
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        private void SelectGroup(object para)
        {
            // context1 is the date group the header belongs to and context2 is that header's
            // checkbox, whose state is both read and set here.
            var dic = para as Dictionary<string, object>;
            var cv = dic["context1"] as CollectionViewGroup;
            var ck = dic["context2"] as ExCheckBox;

            // An empty group has no item to take a date from, so nothing happens.
            var item = cv.Items.FirstOrDefault() as PhotoModel;
            if (item == null)
            {
                return;
            }

            // Looks up the same date in the full list to learn how many items that date really
            // has, including those hidden by the current filter or search.
            var q = Instance.ListPhotoVideoFileter.GroupBy(x => x.DateCreated).FirstOrDefault(x => x != null && x.Key == item.DateCreated);
            if (q == null)
            {
                return;
            }

            var selectCount = q.Count(x => x.IsSelected);
            var allCount = q.Count();

            // Fewer visible items than the date has means a filter hides some, so a click can only
            // toggle between PartSelect and UnSelect. Example: 5 items on the date with 3 visible;
            // the first click selects the 3 and shows PartSelect, the next clears them.
            if (cv.ItemCount < allCount)
            {
                if (ck.SelectType == DataSelectedType.UnSelect)
                {
                    ck.SelectType = DataSelectedType.PartSelect;
                    foreach (var ctl in cv.Items)
                    {
                        (ctl as PhotoModel).IsSelected = true;
                    }
                }
                else if (ck.SelectType == DataSelectedType.PartSelect)
                {
                    ck.SelectType = DataSelectedType.UnSelect;
                    foreach (var ctl in cv.Items)
                    {
                        (ctl as PhotoModel).IsSelected = false;
                    }
                }
            }
            else if (cv.ItemCount == allCount)
            {
                // All of the date's items are visible: any state other than AllSelect, including
                // PartSelect, becomes AllSelect with every item selected; AllSelect becomes
                // UnSelect with every item cleared.
                if (ck.SelectType != DataSelectedType.AllSelect)
                {
                    ck.SelectType = DataSelectedType.AllSelect;
                    foreach (var ctl in cv.Items)
                    {
                        (ctl as PhotoModel).IsSelected = true;
                    }
                }
                else
                {
                    ck.SelectType = DataSelectedType.UnSelect;
                    foreach (var ctl in cv.Items)
                    {
                        (ctl as PhotoModel).IsSelected = false;
                    }
                }
            }

            // Same three-state rule as UpdataCheckStatus, applied to the PhotoVideo entry after
            // the group's items changed.
            var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.PhotoVideo);
            var selectCount1 = Instance.ListPhotoVideoFileter.Count(x => x.IsSelected);
            var unSelectCount1 = Instance.ListPhotoVideoFileter.Count(x => x.IsSelected == false);
            var allCount1 = Instance.ListPhotoVideoFileter.Count;
            if (selectCount1 == allCount1)
            {
                dataType.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                if (unSelectCount1 == allCount1)
                {
                    dataType.SelectedType = DataSelectedType.UnSelect;
                }
                else
                {
                    dataType.SelectedType = DataSelectedType.PartSelect;
                }
            }

            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _hideorShowGroupCommand;
        public RelayCommand HideorShowGroupCommand
        {
            get
            {
                if (_hideorShowGroupCommand == null)
                    _hideorShowGroupCommand = new RelayCommand(HideorShowGroup);
                return _hideorShowGroupCommand;
            }
        }
        /// <summary>
        /// 显示分组下的照片
        /// </summary>
        private void HideorShowGroup(object para)
        {
            // The parameter is the header's DateTime; the matching group in Groups has its
            // GroupItemsVisible value flipped.
            DateTime datetime = (DateTime)para;
            PhotoModelGroup group = Instance.Groups.FirstOrDefault(x => x.DateCreated == datetime);
            if (group.GroupItemsVisible)
            {
                group.GroupItemsVisible = false;
            }
            else
            {
                group.GroupItemsVisible = true;
            }
        }

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (o) => o != null);
                return _selectionFilterCommand;
            }
        }
        /// <summary>
        /// 下拉款搜索过滤
        /// </summary>
        /// <param name="para"></param>
        private void SelectionFilter(object para)
        {
            // The list is cleared on the calling thread before any check, so a null filter or an
            // empty source leaves an empty list shown.
            var fileModelFilter = para as FilterModel;
            //清除原有的Source源
            VideosPhotos?.Clear();

            if (fileModelFilter == null || ListPhotoVideoFileter == null || ListPhotoVideoFileter.Count == 0)
            {
                return;
            }

            // Filter type and search key are copied before the task starts, so edits to SearchKey
            // after this point do not change the running filter.
            var filter = fileModelFilter.FilterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this instance, the same lock OnTextChangeFilter takes, so two
        /// filter runs never rebuild VideosPhotos at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Any exception while filtering is caught and dropped, and then the shown view is not
            // switched.
            try
            {
                var count = 0;
                // Without a search key only the deletion state filters. Example: 10 items with 4
                // deleted gives count 4 for "1" and 6 for "2".
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ListPhotoVideoFileter.Count;
                        // VideosPhotos is replaced by a new collection rather than refilled. A
                        // filter string other than "0", "1" or "2" leaves count at 0, so the
                        // no-result view is shown.
                        VideosPhotos = new BindableCollection<PhotoModel>(ListPhotoVideoFileter);
                    }
                    else if (filter.Equals("1"))
                    {
                        var result = ListPhotoVideoFileter.Where(x => x.IsDeleted);
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = ListPhotoVideoFileter.Where(x => x.IsDeleted == false);
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                }
                else
                {
                    // Matches when the date text contains the key exactly as typed, or the name
                    // contains it ignoring case; for example key "IMG" matches the name
                    // "img_0001.mov". The query is lazy, so both Count and the collection
                    // constructor enumerate it.
                    var result = ListPhotoVideoFileter.Where(x => x.Data.date.Contains(searchKey) || x.Data.name.ToLower().Contains(searchKey.ToLower()));

                    if (filter.Equals("0"))
                    {
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                    else if (filter.Equals("1"))
                    {
                        var Deleted = result.Where(x => x.IsDeleted);
                        count = Deleted.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(Deleted);
                    }
                    else if (filter.Equals("2"))
                    {
                        var Deleted = result.Where(x => x.IsDeleted == false);
                        count = Deleted.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(Deleted);
                    }
                }

                // This code runs on a worker thread, so the view switch goes through the
                // dispatcher. A new view object is created on each run, and the no-result view
                // gets this instance as its DataContext.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new PhotoVideoManageView();
                    }
                });
            }
            catch (Exception)
            {
                
            }
        }

        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (o) => o != null);
                return _textChangeFilterCommand;
            }
        }
        /// <summary>
        /// 搜索框 分类搜索类型
        /// </summary>
        /// <param name="para"></param>
        private void TextChangeFilter(object para)
        {
            // Same steps as SelectionFilter, but invoked from the search box; each change of the
            // text starts a new background run.
            var fileModelFilter = para as FilterModel;
            //清除原有的Source源
            VideosPhotos?.Clear();

            if (fileModelFilter == null || ListPhotoVideoFileter == null || ListPhotoVideoFileter.Count == 0)
            {
                return;
            }

            var filter = fileModelFilter.FilterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ListPhotoVideoFileter.Count;
                        VideosPhotos = new BindableCollection<PhotoModel>(ListPhotoVideoFileter);
                    }
                    else if (filter.Equals("1"))
                    {
                        var result = ListPhotoVideoFileter.Where(x => x.IsDeleted);
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = ListPhotoVideoFileter.Where(x => x.IsDeleted == false);
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                }
                else
                {
                    var result = ListPhotoVideoFileter.Where(x => x.Data.date.Contains(searchKey) || x.Data.name.ToLower().Contains(searchKey.ToLower()));

                    if (filter.Equals("0"))
                    {
                        count = result.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(result);
                    }
                    else if (filter.Equals("1"))
                    {
                        var Deleted = result.Where(x => x.IsDeleted);
                        count = Deleted.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(Deleted);
                    }
                    else if (filter.Equals("2"))
                    {
                        var Deleted = result.Where(x => x.IsDeleted == false);
                        count = Deleted.Count();
                        VideosPhotos = new BindableCollection<PhotoModel>(Deleted);
                    }
                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new PhotoVideoManageView();
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                return _clearSearchKeyCommand;
            }
        }
        /// <summary>
        /// 清空搜索栏
        /// </summary>
        private void ClearSearchKey(object para)
        {
            // Only resets the key; no filter is run from here.
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// 初始化过滤项
        /// </summary>
        private void InitFilterList()
        {
            // Runs once from the Instance getter; clearing an existing list instead of replacing
            // it keeps the object the view is bound to.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }

            // These FilterType strings are the values the filter methods compare against, and the
            // display names come from the language service.
            Instance.FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });

            // The first entry, "0" (show all), is the default selection.
            SelectedFilterItem = FiltersItems.First();

            LanService = IoC.Get<ILanguageService>();
            // Removing the handler before adding it leaves exactly one subscription, however often
            // this runs.
            LanService.LanguageChangedEvent -= LanService_LanguageChangedEvent;
            LanService.LanguageChangedEvent += LanService_LanguageChangedEvent;
        }

        private void LanService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // The flag is flipped on the UI thread; Invoke blocks the thread that raised the event
            // until that is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (IsChangedLanguge)
                {
                    IsChangedLanguge = false;
                }
                else
                {
                    IsChangedLanguge = true;
                }
            });
        }

        /// <summary>
        /// Rebuilds Groups from VideosPhotos, the filtered subset, so group counts follow the
        /// current filter; it has to run after VideosPhotos is replaced.
        /// </summary>
        public void UpdateGroupInfo()
        {
            if (Instance.Groups != null)
            {
                Instance.Groups.Clear();
            }
            else
            {
                Instance.Groups = new List<PhotoModelGroup>();
            }

            // Groups always ends up as a new list, so anything holding the previous list keeps an
            // emptied copy.
            Instance.Groups = new List<PhotoModelGroup>();

            // Groups by DateCreated in order of first appearance. Example: 3 items on one date and
            // 1 on another give two groups with Count 3 and 1.
            var itemsByYear1 = from p in VideosPhotos group p by p.DateCreated into YearGroup select YearGroup;

            foreach (var item in itemsByYear1)
            {
                // Each group is built from its date alone; Count is the only other value set on it
                // here.
                PhotoModelGroup group = new PhotoModelGroup(item.Key);
                group.Count = item.Count();
                Instance.Groups.Add(group);
            }
        }

        /// <summary>
        /// 分组信息
        /// </summary>
        public List<PhotoModelGroup> Groups { get; set; } = new List<PhotoModelGroup>();
    }
}
