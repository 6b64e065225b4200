/*
 * Drives the photo page of the data manager through one lazily created shared instance that holds
 * three lists: every loaded photo (ListPhotoFileter), the subset currently shown (Photos), and one
 * header per day (Groups). Filter and search commands rebuild Photos on a worker task from
 * ListPhotoFileter, using filter type "0", "1" or "2" and the search key, then swap the data
 * manager's view on the UI dispatcher. Selection commands set IsSelected on photos and then
 * recompute tri-state selection for the day group and for the Photos entry in DataManageVM.
 * PhotoModel turns each StructPhotoData record into a list item, choosing a file path and a day
 * key.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using DeviceProcessor.Utils;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Threading.Tasks;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using TS.MvvmLight.Command;
using UltData.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.Views.Content;
using UltData.Views.Manager.Photo;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Photos
{
    /// <summary>
    /// Members read and write the lists through Instance rather than this, so any PhotoModelGroup
    /// lookup or selection count always works on the shared instance's data.
    /// </summary>
    public class PhotoManagerVM : ViewModelBase
    {
        private string _searchKey = string.Empty;

        /// <summary>
        /// Guards only the first creation of the shared instance.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Filled from IoC in InitFilterList and used there to hook language change events.
        /// </summary>
        AppService.Component.ILanguageService LanService;

        private static PhotoManagerVM _instance;

        public static PhotoManagerVM Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a second thread that waited on the lock from creating
                // another instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // Must be assigned before InitFilterList runs, because InitFilterList
                            // reads Instance; with _instance still null that read would re-enter
                            // this getter on the same thread, pass the reentrant lock and create
                            // instances without end.
                            _instance = new PhotoManagerVM();
                            _instance.InitFilterList();
                        }
                    }

                }

                return _instance;
            }
        }

        /// <summary>
        /// Shown subset. Filter commands clear it on the calling thread and then assign a new
        /// collection from the worker task.
        /// </summary>
        public BindableCollection<PhotoModel> Photos { get; set; } = new BindableCollection<PhotoModel>();

        /// <summary>
        /// 数据源
        /// </summary>
        public List<PhotoModel> ListPhotoFileter { get; set; } = new List<PhotoModel>();


        /// <summary>
        /// One entry per distinct DateCreated, rebuilt by UpdateGroupInfo; LeftButtonSelect and
        /// HideorShowGroup find entries here by date.
        /// </summary>
        public List<PhotoModelGroup> Groups { get; set; } = new List<PhotoModelGroup>();

        /// <summary>
        /// Fixed capability flags: deleting is always offered and printing never is.
        /// </summary>
        public bool HasDeleteData => true;

        public bool CanPrintData => false;

        /// <summary>
        /// Filled by InitFilterList with three entries whose FilterType values "0", "1" and "2" are
        /// the keys the filter methods compare.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        public FilterModel SelectedFilterItem { get; set; }

        public bool IsAnalysisCompleted { get; set; } = false;

        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// The language handler flips this on every change, so its value alternates and each
        /// language change raises IsChangedLanguge.
        /// </summary>
        private bool _isChangedLanguge = false;
        public bool IsChangedLanguge
        {
            get { return _isChangedLanguge; }
            set
            {
                _isChangedLanguge = value;
                RaisePropertyChanged("IsChangedLanguge");
            }
        }

        #region 左键选中事件

        private RelayCommand _leftButtonSelectCommand;

        public RelayCommand LeftButtonSelectCommand
        {
            get
            {
                if (_leftButtonSelectCommand == null)
                {
                    _leftButtonSelectCommand = new RelayCommand(LeftButtonSelect);
                }

                return _leftButtonSelectCommand;
            }
        }

        /// <summary>
        /// Runs after a single photo's checkbox changes; para must be a PhotoModel whose
        /// DateCreated has entries in both Groups and ListPhotoFileter. It counts selection across
        /// every loaded photo of that day, not only the shown ones, and sets the day header to
        /// match.
        /// </summary>
        private void LeftButtonSelect(object para)
        {
            //如果是PhotoModel，根据datetime获取组里面所有的photo判断：
            //全选中 全部取消 部分选中
            var allData = Instance.ListPhotoFileter.GroupBy(x => x.DateCreated);
            PhotoModel photo = para as PhotoModel;
            var group = Instance.Groups.FirstOrDefault(x => x.DateCreated == photo.DateCreated);
            var data = allData.FirstOrDefault(x => x.Key == photo.DateCreated);
            // Example: a day with 3 photos gives AllSelect for 3 selected, UnSelect for 0 and
            // PartSelect for 1 or 2.
            var selectCount = data.Count(x => x.IsSelected);
            var unSelectCount = data.Count(x => x.IsSelected == false);
            var allCount = data.Count();
            if (selectCount == allCount)
            {
                group.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectCount == allCount)
            {
                group.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                group.SelectedType = DataSelectedType.PartSelect;
            }
            // Carries the change up to the type-level checkbox after the day header is set.
            UpdataCheckStatus();
        }

        /// <summary>
        /// Applies the same tri-state rule to the whole of ListPhotoFileter and writes it to the
        /// Photos entry of DataManageVM.DataTypeItems. On an empty list selectCount and allCount
        /// are both 0, so the first test matches and the entry becomes AllSelect.
        /// </summary>
        public void UpdataCheckStatus()
        {
            var dataItem = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Photos);
            var selectCount = Instance.ListPhotoFileter.Count(x => x.IsSelected);
            var unSelectCount = Instance.ListPhotoFileter.Count(x => x.IsSelected == false);
            var allCount = Instance.ListPhotoFileter.Count;
            if (selectCount == allCount)
            {
                dataItem.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectCount == allCount)
            {
                dataItem.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataItem.SelectedType = DataSelectedType.PartSelect;
            }
            //刷新左侧类型树的选择状态
            Common.SelectAllSelecteCtlType();
        }

        #endregion

        #region 右键菜单

        private RelayCommand _rightClickMenuCommand;

        public RelayCommand RightClickMenuCommand
        {
            get
            {
                if (_rightClickMenuCommand == null)
                {
                    _rightClickMenuCommand = new RelayCommand(RightClickMenu);
                }

                return _rightClickMenuCommand;

            }
        }

        /// <summary>
        /// Forwards the clicked item to DataManageVM, which decides whether to show the menu; the
        /// second argument is passed as an empty string.
        /// </summary>
        public void RightClickMenu(object para)
        {
            DataManageVM.Instance.JudgeAndShowMenu(para, "");
        }

        #endregion

        #region ScanImage

        private RelayCommand _scanImageCommand;
        public RelayCommand ScanImageCommand
        {
            get
            {
                // The command can execute only when the binding supplies a parameter.
                return _scanImageCommand ?? (_scanImageCommand = new RelayCommand(ScanImage, o => (o != null)));
            }
        }

        /// <summary>
        /// para is a dictionary: "context1" holds the grouped ListCollectionView, "context2" the
        /// clicked PhotoModel and "context3" a model name; only the name "Photo" does anything. The
        /// photos are flattened in the view's group and item order, so the preview pages through
        /// them in the order shown.
        /// </summary>
        private void ScanImage(object para)
        {
            Dictionary<string, object> data = para as Dictionary<string, object>;
            string modelName = data["context3"] as string;
            ListCollectionView mgr = data["context1"] as ListCollectionView;
            List<IPreview> allPhotoModels = new List<IPreview>();
            if (modelName.Equals("Photo"))
            {
                Logger.Info("开始获取集合里面的图片");
                // Needs a grouped view, since ListCollectionView.Groups is null when no grouping
                // is set.
                foreach (var group in mgr.Groups)
                {
                    foreach (PhotoModel itemSource in (group as CollectionViewGroup).Items)
                    {
                        allPhotoModels.Add(itemSource);
                    }
                }

                PhotoModel context = data["context2"] as PhotoModel;
                // Checking or unchecking inside the preview refreshes only the type-level state
                // through UpdataCheckStatus; day headers are not recomputed here.
                PreviewWindow.Show(allPhotoModels, context, false).CheckedChanged += (object s, System.Windows.RoutedEventArgs arg) => {
                        UpdataCheckStatus(); };
            }
        }

        #endregion

        #region  按组选择事件

        private RelayCommand _selectGroupCommand;

        public RelayCommand SelectGroupCommand
        {
            get
            {
                return _selectGroupCommand ?? (_selectGroupCommand = new RelayCommand(SelectGroup, o => (o != null)));
            }
        }

        /// <summary>
        /// Handles a click on a day header's checkbox. "context1" is the view group and "context2"
        /// the ExCheckBox. The group's visible item count is compared with the number of loaded
        /// photos of the same day to decide which states the checkbox may cycle through.
        /// </summary>
        private void SelectGroup(object para)
        {
            Dictionary<string, object> data = para as Dictionary<string, object>;
            CollectionViewGroup collectionView = data["context1"] as CollectionViewGroup;
            ExCheckBox chk = data["context2"] as ExCheckBox;
            PhotoModel context = collectionView.Items.FirstOrDefault() as PhotoModel;
            // An empty group has no first item to take the day from, so nothing changes.
            if (context == null)
            {
                return;
            }
            var allFilePath = Instance.ListPhotoFileter.GroupBy(x => x.DateCreated);
            var data2 = allFilePath.FirstOrDefault((x) => x != null && x.Key == context.DateCreated);
            if (data2 == null)
            {
                return;
            }
            int count = data2.Count();
            // Fewer visible than loaded (a filter or search hides some): selecting every visible
            // photo still leaves the day partly selected, so the box toggles between UnSelect and
            // PartSelect. Example: 5 loaded, 3 shown; the first click selects the 3 and shows
            // PartSelect, the next clears them. From AllSelect neither inner branch runs and the
            // photos stay unchanged. If ItemCount is larger than count, neither outer branch runs.
            if (collectionView.ItemCount < count)
            {
                if (chk.SelectType == DataSelectedType.UnSelect)
                {
                    chk.SelectType = DataSelectedType.PartSelect;
                    foreach (object item in collectionView.Items)
                    {
                        (item as PhotoModel).IsSelected = true;
                    }
                }
                else
                {
                    if (chk.SelectType == DataSelectedType.PartSelect)
                    {
                        chk.SelectType = DataSelectedType.UnSelect;
                        foreach (object item3 in collectionView.Items)
                        {
                            (item3 as PhotoModel).IsSelected = false;
                        }
                    }
                }
            }
            else if (collectionView.ItemCount == count)
            {
                // All of the day's photos are visible: any state other than AllSelect selects them
                // all, and AllSelect clears them all.
                if (chk.SelectType != DataSelectedType.AllSelect)
                {
                    chk.SelectType = DataSelectedType.AllSelect;
                    foreach (object item2 in collectionView.Items)
                    {
                        (item2 as PhotoModel).IsSelected = true;
                    }
                }
                else
                {
                    chk.SelectType = DataSelectedType.UnSelect;
                    foreach (object item4 in collectionView.Items)
                    {
                        (item4 as PhotoModel).IsSelected = false;
                    }
                }
            }

            // Same tri-state computation as UpdataCheckStatus, done inline for the Photos entry
            // after the group change.
            var dataItem = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Photos);
            var selectCount = Instance.ListPhotoFileter.Count(x => x.IsSelected);
            var unSelectCount = Instance.ListPhotoFileter.Count(x => x.IsSelected == false);
            var allCount = Instance.ListPhotoFileter.Count;
            if (selectCount == allCount)
            {
                dataItem.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectCount == allCount)
            {
                dataItem.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataItem.SelectedType = DataSelectedType.PartSelect;
            }
            //刷新左侧类型树的选择状态
            Common.SelectAllSelecteCtlType();
            return;
        }


        #endregion

        #region 按组收缩和展开
        private RelayCommand _hideorShowGroupCommand;

        public RelayCommand HideorShowGroupCommand
        {
            get
            {
                if (_hideorShowGroupCommand == null)
                {
                    _hideorShowGroupCommand = new RelayCommand(HideorShowGroup);
                }

                return _hideorShowGroupCommand;

            }
        }

        /// <summary>
        /// para is the day's DateTime boxed; the matching group's GroupItemsVisible flips,
        /// collapsing or expanding that day.
        /// </summary>
        private void HideorShowGroup(object para)
        {
            DateTime dateTime = (DateTime)para;
            var group = Instance.Groups.FirstOrDefault(x => x.DateCreated == dateTime);
            if (group.GroupItemsVisible)
                group.GroupItemsVisible = false;
            else
                group.GroupItemsVisible = true;
        }

        #endregion


        #region 筛选事件

        private RelayCommand _selectionFilterCommand;

        public RelayCommand SelectionFilterCommand
        {
            get
            {
                return _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(SelectionFilter, o => (o != null)));
            }
        }

        /// <summary>
        /// Clears Photos at once, then copies the filter type and current SearchKey into locals so
        /// the worker uses the values from the moment of the click. With no filter or no loaded
        /// photos it returns after clearing, leaving the current view in place.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel currentFileter = para as FilterModel;
            Photos?.Clear();
            if (currentFileter == null || ListPhotoFileter == null || ListPhotoFileter.Count == 0)
            {
                return;
            }

            string filter = currentFileter.FilterType;
            string searchKey = SearchKey;

            // Filtering runs off the UI thread; PreferFairness asks the scheduler to run earlier
            // tasks first.
            Task.Factory.StartNew(() =>
            {
                this.OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on the instance for the whole call, so runs of this method and of
        /// OnTextChangeFilter, which locks the same object, never overlap while assigning Photos.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]//同一时间只允许一个线程访问修改 Photos集合
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                // Without a search key the filter alone decides: "0" keeps all, "1" only deleted,
                // "2" only not deleted. Any other value leaves count at 0 and Photos as cleared,
                // so the no-result view is shown.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ListPhotoFileter.Count;
                        Photos = new BindableCollection<PhotoModel>(ListPhotoFileter);
                    }
                    else if (filter.Equals("1"))
                    {
                        var listfile = ListPhotoFileter.Where(x => x.IsDeleted == true);
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                    else if (filter.Equals("2"))
                    {
                        var listfile = ListPhotoFileter.Where(x => x.IsDeleted == false);
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                }
                else
                {
                    // A photo matches when its raw date text contains the key as typed
                    // (case-sensitive) or its name contains it ignoring case; for example the key
                    // "img" matches a name "IMG_01.JPG".
                    var listfile = ListPhotoFileter.Where(x => x.Data.date.Contains(searchKey) || x.Data.name.ToLower().Contains(searchKey.ToLower()));
                    if (filter.Equals("0"))
                    {
                        // Count enumerates the query once and the new collection enumerates it
                        // again.
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                    else if (filter.Equals("1"))
                    {
                        var list = listfile.Where(x => x.IsDeleted == true);
                        count = list.Count();
                        Photos = new BindableCollection<PhotoModel>(list);
                    }
                    else if (filter.Equals("2"))
                    {
                        var list = listfile.Where(x => x.IsDeleted == false);
                        count = list.Count();
                        Photos = new BindableCollection<PhotoModel>(list);
                    }
                }
                // The views are built on the UI thread through the dispatcher. Zero matches shows
                // SearchWithNoResult bound to this instance, otherwise a new PhotoManagerView.
                // InvokeAsync is not awaited, so the lock is released before the view changes.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new PhotoManagerView
                        {
                            
                        };
                    }
                });

            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region 搜索

        private RelayCommand _textChangeFilterCommand;

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => (o != null)));
            }
        }

        /// <summary>
        /// Same flow as SelectionFilter, bound to search text changes. The parameter is the current
        /// FilterModel, and the text itself is read from SearchKey.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel currentFileter = para as FilterModel;
            Photos?.Clear();
            if (currentFileter == null || ListPhotoFileter == null || ListPhotoFileter.Count == 0)
            {
                return;
            }

            string filter = currentFileter.FilterType;
            string searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                this.OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Same filtering rules as OnSelectionFilter, and it shares that method's lock on the
        /// instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]//同一时间只允许一个线程访问修改 Photos集合
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ListPhotoFileter.Count;
                        Photos = new BindableCollection<PhotoModel>(ListPhotoFileter);
                    }
                    else if (filter.Equals("1"))
                    {
                        var listfile = ListPhotoFileter.Where(x => x.IsDeleted == true);
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                    else if (filter.Equals("2"))
                    {
                        var listfile = ListPhotoFileter.Where(x => x.IsDeleted == false);
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                }
                else
                {
                    // Search matching is the same as in OnSelectionFilter: date text
                    // case-sensitive, name case-insensitive.
                    var listfile = ListPhotoFileter.Where(x => x.Data.date.Contains(searchKey) || x.Data.name.ToLower().Contains(searchKey.ToLower()));
                    if (filter.Equals("0"))
                    {
                        count = listfile.Count();
                        Photos = new BindableCollection<PhotoModel>(listfile);
                    }
                    else if (filter.Equals("1"))
                    {
                        var list = listfile.Where(x => x.IsDeleted == true);
                        count = list.Count();
                        Photos = new BindableCollection<PhotoModel>(list);
                    }
                    else if (filter.Equals("2"))
                    {
                        var list = listfile.Where(x => x.IsDeleted == false);
                        count = list.Count();
                        Photos = new BindableCollection<PhotoModel>(list);
                    }
                }
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new PhotoManagerView
                        {
                           
                        };
                    }
                });

            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region 搜索后点击清空X

        private RelayCommand _clearSearchKeyCommand;


        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                {
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                }

                return _clearSearchKeyCommand;
            }
        }

        /// <summary>
        /// Only resets the key and raises SearchKey; Photos is rebuilt when a filter or search
        /// command runs next.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        #endregion

        #region private functions

        /// <summary>
        /// 初始化Filter列表
        /// </summary>
        private void InitFilterList()
        {
            // Clearing an existing list keeps repeated calls from adding the three entries twice.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }

            // Labels are read from the language service when the entry is created; the language
            // handler here does not rewrite FilterName.
            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });

            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });

            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });

            // Defaults to the first entry, type "0", which shows all photos.
            SelectedFilterItem = FiltersItems.First();
            LanService = IoC.Get<ILanguageService>();
            // Removing before adding leaves exactly one subscription, however often this runs.
            LanService.LanguageChangedEvent -= LanService_LanguageChangedEvent;
            LanService.LanguageChangedEvent += LanService_LanguageChangedEvent;
        }

        private void LanService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // Invoke runs the flip on the UI thread and blocks the raising thread until it
            // finishes, so the bound property changes on the dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.IsChangedLanguge)
                {
                    this.IsChangedLanguge = false;
                }
                else
                {
                    this.IsChangedLanguge = true;
                }
            });
        }

        #endregion
        /// <summary>
        /// Rebuilds Groups from Photos, the shown subset, not from every loaded photo. Each new
        /// group starts UnSelect and expanded, so earlier header states are lost. Example: Photos
        /// holding 3 photos of one day and 2 of another gives two groups with Count 3 and 2.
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
            Instance.Groups = new List<PhotoModelGroup>();
            var allDatas = Photos.GroupBy(p => p.DateCreated);
            foreach (var data in allDatas)
            {
                PhotoModelGroup pmg = new PhotoModelGroup(data.Key)
                {
                    Count = data.Count()
                };
                Instance.Groups.Add(pmg);
            }
        }
    }


    /// <summary>
    /// Entry of the filter list: FilterType is the key the filter methods compare, and FilterName
    /// is the localized label, which raises change notification.
    /// </summary>
    public class FilterModel : ViewModelBaseOld
    {
        public string FilterType
        {
            get; set;
        }

        private string _filterName;
        public string FilterName
        {
            get { return _filterName; }
            set
            {
                _filterName = value;
                RaisePropertyChanged("FilterName");
            }
        }

        private int _filterCount;
        public int FilterCount
        {
            get { return _filterCount; }
            set
            {
                _filterCount = value;
                RaisePropertyChanged("FilterCount");
            }
        }
    }

    /// <summary>
    /// Header state for one day of photos; DateCreated is fixed when the group is made and is the
    /// key for lookups in Groups.
    /// </summary>
    public class PhotoModelGroup : ViewModelBase
    {
        public PhotoModelGroup(DateTime dt)
        {
            this.DateCreated = dt;
        }


        public DateTime DateCreated { get; private set; }

        /// <summary>
        /// New groups start unselected.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        /// <summary>
        /// New groups start expanded.
        /// </summary>
        private bool _groupItemsVisible = true;
        public bool GroupItemsVisible
        {
            get { return _groupItemsVisible; }
            set
            {
                _groupItemsVisible = value;
                RaisePropertyChanged("GroupItemsVisible");
            }
        }

        public int Count { get; set; }
    }

    /// <summary>
    /// List item and preview item for one photo record; IsSelected raises change notification so
    /// checkboxes follow it.
    /// </summary>
    public class PhotoModel : ViewModelBase, IPreview
    {
        public PhotoModel()
        {
        }

        /// <summary>
        /// Fills the item from a photo record. Steps inside try stop at the first exception,
        /// leaving later fields at their defaults; the deleted flag below the catch is set in every
        /// case.
        /// </summary>
        public PhotoModel(StructPhotoData info)
        {
            this.Data = info;
            try
            {
                this.Thumbnail = info.thumb_file_path;

                // Path prefers the original file if it exists, then a non-blank existing
                // thumbnail, and otherwise falls back to the original path even though that file
                // is absent.
                if (File.Exists(info.origin_file_path))
                {
                    this.Path = info.origin_file_path;
                }
                else if (!string.IsNullOrWhiteSpace(info.thumb_file_path) && File.Exists(info.thumb_file_path))
                {
                    this.Path = info.thumb_file_path;
                }
                else
                {
                    this.Path = info.origin_file_path;
                }

                this.FileName = info.name;
                this.FileSize = info.filesize;
                // PreviewImage is empty when the thumbnail file does not exist.
                this.PreviewImage = File.Exists(info.thumb_file_path) ? info.thumb_file_path : string.Empty;
                // The record's duration is multiplied by 1000 and rounded to a whole number by
                // Convert.ToInt64, so 2.5 becomes 2500.
                AnalysisUtil.SetFileSizeAndDuration(Path, FileSize, Convert.ToInt64(Data.duration * 1000f));
                // Each constructed photo adds its size to the data manager's running total.
                DataManageVM.Instance._findFileSizeTmp += this.FileSize;

                // The date is parsed with invariant culture. DateCreated keeps only the day, so
                // all photos of one day share a group key, while DateForSort keeps the full time
                // for ordering.
                if (!string.IsNullOrWhiteSpace(info.date))
                {
                    DateTime dt = DateTime.Parse(info.date, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    this.DateCreated = new DateTime(dt.Year, dt.Month, dt.Day);
                    this.DateForSort = dt;
                }
            }
            catch (Exception e)
            {
            }

            //图片删除标识
            this.IsDeleted = ((info.is_deleted == 1) ? 1 : ((info.tag.Equals("deleted")) ? 1 : 0)) != 0;
            // A photo counts as deleted when is_deleted is 1 or its tag equals "deleted". Deleted
            // photos get one fixed far-future day in place of the parsed date, so they all fall
            // into a single group.
            if (IsDeleted)
            {
                this.DateCreated = new DateTime(2200, 1, 1);
                this.DateForSort = DateCreated;
            }
        }

        /// <summary>
        /// Creates the save folder under the UltData save path if it is missing, then sets
        /// Thumbnail to the record's thumb_file_path on both branches.
        /// </summary>
        private void SetThumbImage(StructPhotoData info)
        {
            string str = System.IO.Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "Peldabex", "SaveImage");
            if (!Directory.Exists(str))
            {
                Directory.CreateDirectory(str);
            }
            System.IO.Path.Combine(str, info.origin_file_id + ".jpg");
            string text = info.thumb_file_path;
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                this.Thumbnail = text;
                return;
            }
            this.Thumbnail = text;
        }

        /// <summary>
        /// Raw record; search reads Data.date and Data.name from it.
        /// </summary>
        public StructPhotoData Data { get; set; }

        public string Thumbnail { get; set; }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }


        public bool IsDeleted { get; set; }

        /// <summary>
        /// Day-only key used for grouping and for group lookups.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Full timestamp used for ordering within the list.
        /// </summary>
        public DateTime DateForSort { get; set; }

        public uint AlbumOptions { get; set; }

        /// <summary>
        /// Read through AnalysisUtil by Path on every access, with no cached value.
        /// </summary>
        public long Duration
        {
            get
            {
                return AnalysisUtil.GetDuration(Path, null);
            }
        }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public string Path { get; set; }

        public string PreviewImage { get; set; }

        public FileType Type { get; set; }

        /// <summary>
        /// Explicit IPreview implementation: reads return FileSize, and writes through the
        /// interface are ignored.
        /// </summary>
        long IPreview.FileSize
        {
            get { return FileSize; }
            set { }
        }
    }
}
