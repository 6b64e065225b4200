/*
 * Holds the state and commands of the Safari bookmark list screen as one shared view model: the
 * full bookmark list, the visible subset, the filter choices, the search text and a tri-state
 * select-all flag. Filter and search commands read SafariBookmarkFilterList on a background task.
 * They choose rows by deleted state and by a case-insensitive text match. Then, on the UI
 * dispatcher, they replace Items and switch DataManageVM's current view between the bookmark view
 * and a no-result view. Check commands flip IsSelected on SafariBookmarkModel rows and push the
 * combined selection state to the Bookmarks entry of DataManageVM.DataTypeItems.
 * SafariBookmarkModel wraps one StructSafariBookmarkData record and fills its display text through
 * the dispatcher.
 */
using AppService.Component;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Safari;
using UltData.Helper;
using UltDataLibs.DataAnalysis;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace UltData.ViewModels.Manager.Safari
{
    public class SafariBookmarkVM : AppService.VVM.ViewModelBase
    {
        private static readonly object _lockObj = new object();//加锁模式，只能一个线程访问里面的代码

        /// <summary>
        /// The single shared instance, created on the first read of Instance. SelectData and the
        /// filter methods reach it through Instance, so they all act on this object.
        /// </summary>
        private static SafariBookmarkVM _instance;

        /// <summary>
        /// Backup UUID that _isRegistered was last computed for. A null here makes the next
        /// IsRegistered read recompute whenever the current backup UUID is not null.
        /// </summary>
        private string uuid;

        private bool _isRegistered = false;
        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists. The
        /// inner test stops a thread that waited on the lock from building a second instance.
        /// InitFilterList runs once, right after construction, on the creating thread.
        /// </summary>
        public static SafariBookmarkVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SafariBookmarkVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }

        }

        /// <summary>
        /// Always true; nothing in this class changes it.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Always false, whatever data is loaded.
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Caches the registration result per backup. When DataSelectVM's iTunesBackupUUID equals
        /// the cached uuid, the stored flag is returned. Otherwise the UUID is remembered and the
        /// flag is brought in line with RegisterLimitHelper.isRegDeviceLimit for it. The getter
        /// raises no change notification when the recomputed value differs.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                // Flipping only on a mismatch leaves _isRegistered equal to the helper's result in
                // both cases.
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid means a later read recomputes from RegisterLimitHelper whenever
                // the current backup UUID is not null, and that can replace the value set here. If
                // that UUID is null, the set value is kept.
                uuid = null;
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }


        public bool IsAnalysisCompleted { get; set; }
        /// <summary>
        /// 过滤器数据源
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        /// <summary>
        /// 记录当前下拉列表选择的项目
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }
        /// <summary>
        /// 记录书签过滤器数据源
        /// </summary>
        public List<SafariBookmarkModel> SafariBookmarkFilterList { get; set; } = new List<SafariBookmarkModel>();
        /// <summary>
        /// 记录书签界面展示数据源
        /// </summary> 
        public ObservableCollection<SafariBookmarkModel> Items { get; set; } = new ObservableCollection<SafariBookmarkModel>();
        /// <summary>
        /// 关键字搜索
        /// </summary>
        private string _searchKey = string.Empty;
        /// <summary>
        /// Setting raises a SearchKey change but does not re-run the filter. The text is read only
        /// when SelectionFilter or TextChangeFilter starts a run.
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }
        /// <summary>
        /// 存储当前选在的书签数据
        /// </summary>
        public SafariBookmarkModel SelectedItem { get; set; }

        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        /// <summary>
        /// Tri-state for the select-all box: AllSelect, PartSelect or UnSelect. SelectAll and
        /// SelectData keep it in step with the Bookmarks entry of DataManageVM.DataTypeItems.
        /// </summary>
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set { _selectedType = value; RaisePropertyChanged("SelectedType"); }
        }


        #region 选择数据
        private RelayCommand _setDataCheckedCommand;
        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                if (_setDataCheckedCommand == null)
                {
                    _setDataCheckedCommand = new RelayCommand(SelectItem);
                }
                return _setDataCheckedCommand;
            }
        }
        /// <summary>
        /// Records the clicked row as SelectedItem without changing any IsSelected flag.
        /// </summary>
        private void SelectItem(object para)
        {
            // A parameter that is not a SafariBookmarkModel becomes null here, which clears
            // SelectedItem.
            SafariBookmarkModel item = para as SafariBookmarkModel;
            SelectedItem = item;
        }

        /// <summary>
        /// 书签全选按钮
        /// </summary>
        private RelayCommand _selectAllCommand;
        /// <summary>
        /// CanExecute is false for a null parameter, so SelectAll never runs without an argument.
        /// SelectAll casts that argument to SafariBookmarkVM.
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new RelayCommand(SelectAll, (o) =>
                    {
                        if (o == null)
                        {
                            return false;
                        }
                        return true;
                    });
                }
                return _selectAllCommand;
            }
        }

        /// <summary>
        /// Toggles between all and none. From AllSelect every row is unchecked; from PartSelect or
        /// UnSelect every row is checked. For example, with 3 of 5 rows checked (PartSelect), one
        /// click checks all 5 and sets AllSelect, and a second click unchecks all 5.
        /// </summary>
        private void SelectAll(object para)
        {
            var instance = para as SafariBookmarkVM;

            if (instance.SelectedType == DataSelectedType.AllSelect)
            {
                instance.SelectedType = DataSelectedType.UnSelect;
                // Walks SafariBookmarkFilterList rather than Items, so rows hidden by the current
                // filter or search change too.
                foreach (SafariBookmarkModel item in instance.SafariBookmarkFilterList)
                {
                    if (item != null)
                    {
                        item.IsSelected = false;
                    }
                }
            }
            else if (instance.SelectedType == DataSelectedType.PartSelect || instance.SelectedType == DataSelectedType.UnSelect)
            {
                instance.SelectedType = DataSelectedType.AllSelect;
                foreach (SafariBookmarkModel item in instance.SafariBookmarkFilterList)
                {
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                }
            }
            // Copies the new state to the Bookmarks entry of the data-type list so the two check
            // boxes agree. Common then updates the overall select-all control.
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Bookmarks).SelectedType = instance.SelectedType;

            Common.SelectAllSelecteCtlType();
        }


        /// <summary>
        /// 选择书签
        /// </summary>
        private RelayCommand _checkedCommand;
        public RelayCommand CheckedCommand
        {
            get
            {
                if (_checkedCommand == null)
                {
                    _checkedCommand = new RelayCommand(SelectData);
                }
                return _checkedCommand;
            }
        }

        /// <summary>
        /// Flips one row, then derives the tri-state from counts over the whole
        /// SafariBookmarkFilterList, including rows not currently shown.
        /// </summary>
        private void SelectData(object para)
        {
            SafariBookmarkModel item = para as SafariBookmarkModel;
            if (item.IsSelected)
            {
                item.IsSelected = false;
            }
            else
            {
                item.IsSelected = true;
            }
            var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Bookmarks);
            int totalNum = Instance.SafariBookmarkFilterList.Count;
            int checkedNum = Instance.SafariBookmarkFilterList.Count(x => x.IsSelected);
            int unCheckedNum = Instance.SafariBookmarkFilterList.Count(x => !x.IsSelected);

            // Example with 4 rows: 4 checked gives AllSelect, 0 checked gives UnSelect, and 1 to 3
            // gives PartSelect. An empty list has 0 of 0 checked, so the first branch wins and
            // gives AllSelect.
            if (checkedNum == totalNum)
            {
                dataType.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unCheckedNum == totalNum)
            {
                dataType.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataType.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 过滤器

        /// <summary>
        /// 选择过滤器
        /// </summary>
        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // Null parameters are rejected here. A non-null parameter that is not a
                    // FilterModel still reaches SelectionFilter and becomes null there.
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (o) =>
                    {
                        if (o == null)
                        {
                            return false;
                        }
                        return true;
                    });
                }
                return _selectionFilterCommand;
            }
        }
        /// <summary>
        /// Clears the shown rows at once on the calling thread, then hands the actual filtering to
        /// a background task.
        /// </summary>
        private void SelectionFilter(object para)
        {
            var filterModel = para as FilterModel;
            if (Items?.Count > 0)
            {
                Items.Clear();
            }
            // With no filter or no bookmarks, Items stays empty and the view is not switched.
            if (filterModel == null || SafariBookmarkFilterList == null || SafariBookmarkFilterList.Count == 0)
            {
                return;
            }
            // The filter code and search text are copied now, so the task uses the values from the
            // moment of the call even if SearchKey changes before it runs.
            string filter = filterModel.FilterType;
            string searchKey = SearchKey;

            // The task is not awaited; OnSelectionFilter reports back only through the dispatcher.
            Task task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks on this instance, so runs started by quick repeated clicks execute
        /// one after another instead of together. OnTextChangeFilter shares the same lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    // Filter codes match InitFilterList: "0" shows all rows, "1" only deleted ones
                    // and "2" only existing ones. Any other code leaves count at 0 and Items
                    // untouched, so the no-result view is shown.
                    if (filter.Equals("0"))
                    {
                        count = SafariBookmarkFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            // Items is replaced rather than refilled, and the assignment runs on
                            // the UI thread through the dispatcher.
                            Items = new ObservableCollection<SafariBookmarkModel>(SafariBookmarkFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // tempItems is a lazy query. It is counted here on the background thread
                        // and enumerated again when the dispatcher callback builds the collection.
                        var tempItems = SafariBookmarkFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SafariBookmarkFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // The match is case-insensitive across title, folder and address. A null
                    // Title, Folder or URL simply does not match.
                    var datas = SafariBookmarkFilterList.Where(x => (x.Title?.ToLower().Contains(searchKey.ToLower()) ?? false) || (x.Folder?.ToLower().Contains(searchKey.ToLower()) ?? false) || (x.URL?.ToLower().Contains(searchKey.ToLower()) ?? false));

                    // The same three codes are applied after the text match. Example: search
                    // "news" with filter "1" keeps only deleted rows whose title, folder or URL
                    // contains "news" in any letter case.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                }
                // Queued after the Items update above, and count was set on this thread before
                // queuing. A count of 0 shows SearchWithNoResult bound to this view model; any
                // other count shows a new SafariBookmarkView.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SafariBookmarkView();
                    }
                });
            }
            catch (Exception)
            {
            }

        }

        #endregion

        #region 关键字搜索

        /// <summary>
        /// 关键字搜索
        /// </summary>
        private RelayCommand _textChangeFilterCommand;
        /// <summary>
        /// Like SelectionFilterCommand, it needs a non-null FilterModel. The search text comes from
        /// SearchKey, not from the parameter.
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (o) =>
                    {
                        if (o == null)
                        {
                            return false;
                        }
                        return true;
                    });
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Same flow as SelectionFilter: clear Items, stop on a missing filter or an empty list,
        /// copy the filter code and search text, then filter on a background task.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var filterModel = para as FilterModel;
            if (Items?.Count > 0)
            {
                Items.Clear();
            }
            if (filterModel == null || SafariBookmarkFilterList == null || SafariBookmarkFilterList.Count == 0)
            {
                return;
            }
            string filter = filterModel.FilterType;
            string searchKey = SearchKey;
            Task task = Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Same body and same instance lock as OnSelectionFilter, so a text-change run and a filter
        /// run never overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            int count = 0;
            try
            {
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = SafariBookmarkFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(SafariBookmarkFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = SafariBookmarkFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SafariBookmarkFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Same case-insensitive match over Title, Folder and URL. Rows whose text the
                    // dispatcher has not filled in yet do not match.
                    var datas = SafariBookmarkFilterList.Where(x => (x.Title?.ToLower().Contains(searchKey.ToLower()) ?? false) || (x.Folder?.ToLower().Contains(searchKey.ToLower()) ?? false) || (x.URL?.ToLower().Contains(searchKey.ToLower()) ?? false));

                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariBookmarkModel>(tempItems);
                        });
                    }
                }

                // Same view switch as the filter path: no rows brings up the no-result view.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SafariBookmarkView();
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region 清空关键字搜索框

        /// <summary>
        /// 清空搜索框
        /// </summary>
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
        /// Only empties SearchKey. Items and the view keep their current filtered content until
        /// another filter or search command runs.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        #endregion
        /// <summary>
        /// Rebuilds the three filter entries in place when the list already exists, so repeated
        /// calls never duplicate them. Their FilterType codes are the strings OnSelectionFilter and
        /// OnTextChangeFilter compare against; their names come from the language service.
        /// </summary>
        private void InitFilterList()
        {
            if (FiltersItems == null)
            {
                FiltersItems = new List<FilterModel>();
            }
            else
            {
                FiltersItems.Clear();
            }
            FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // Show-all is the default selection.
            SelectedFilterItem = FiltersItems.First();
        }
    }

    /// <summary>
    /// Wraps one StructSafariBookmarkData record for display and selection in the bookmark list.
    /// </summary>
    public class SafariBookmarkModel : AppService.VVM.ViewModelBase
    {
        /// <summary>
        /// 选择状态
        /// </summary>
        private bool _isSelected;
        public SafariBookmarkModel(StructSafariBookmarkData data)
        {
            Data = data;
            // Title, Folder and URL are filled in a later dispatcher pass, not in the constructor.
            // Until that runs they are null, and the search in OnSelectionFilter does not match
            // them. IsDeleted and SortStr are set right away.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
           System.Windows.Threading.DispatcherPriority.Normal,
           (Action)(() =>
           {
               Title = data.utf_Title;

               // Two folder keys get localized names, the bookmarks bar and the reading list; any
               // other folder text is shown as stored.
               if (data.folder == "BookmarksBar")
               {
                   Folder = Components.LanSer.GetString("Text_SuppleMent_Favorites");
               }
               else if (data.folder == "com.apple.ReadingList")
               {
                   Folder = Components.LanSer.GetString("Text_SuppleMent_ReadingList");
               }
               else
               {
                   Folder = data.folder;
               }

               URL = data.Url;
           }
           ));
            // SortStr is "a" for rows tagged "deleted" and "b" for all others, so an ascending
            // sort on it lists deleted rows first.
            this.SortStr = data.tag == "deleted" ? "a" : "b";
            this.IsDeleted = data.tag == "deleted";
        }

        /// <summary>
        /// The raw record, kept alongside the display fields derived from it.
        /// </summary>
        public StructSafariBookmarkData Data { get; set; }

        public string SortStr { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Raises the IsSelected change on every set, even when the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Title, Folder and URL are plain properties that raise no change notification. They are
        /// assigned by the dispatcher callback queued in the constructor.
        /// </summary>
        public string Title { get; set; }

        public string Folder { get; set; }

        public string URL { get; set; }
    }
}
