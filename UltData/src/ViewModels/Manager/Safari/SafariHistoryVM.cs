/*
 * Singleton view model behind the Safari history list. It holds the full record list
 * (SafariHistoryFilterList), the displayed subset (Items), three filter choices, the search text
 * and a tri-state select-all state. Selection commands flip IsSelected on records and recompute
 * SelectedType. They mirror that state onto the SafariHistory entry of
 * DataManageVM.Instance.DataTypeItems, then call Common.SelectAllSelecteCtlType. Filter commands
 * copy the filter type and search key, match records on a background task, and queue both the new
 * Items collection and the choice between a result view and a no-result view on the dispatcher.
 */
using AppService.VVM;
using AppService.Component;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TS.MvvmLight.Command;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using UltData.ViewModels.RecoverFromDevice;
using System.Windows;
using UltData.ViewModels.Manager.Photos;
using UltData.Helper;
using UltData.Enum;
using UltData.Views.Manager.Safari;
using UltData.Views.Content;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Safari
{
    public class SafariHistoryVM : ViewModelBase
    {
        #region 实例化
        private static SafariHistoryVM _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Double-checked locking creates the instance once. InitFilterList runs inside the lock
        /// right after the assignment because it writes through _instance, so the first caller
        /// already sees the three filters.
        /// </summary>
        public static SafariHistoryVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new SafariHistoryVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// Always reports true, whatever records are loaded.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return true;
            }
        }

        public bool CanPrintData { get; } = false;

        private string uuid = null;
        private bool _isRegistered = false;
        /// <summary>
        /// The getter caches per backup UUID. While DataSelectVM.Instance.iTunesBackupUUID equals
        /// the cached uuid, it returns the stored flag. Otherwise it records the new UUID and syncs
        /// the flag with RegisterLimitHelper.isRegDeviceLimit, without raising PropertyChanged.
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
                // Flipping a bool only when it differs is the same as assigning the helper's
                // result.
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next read compare against the current backup UUID again.
                // Unless that UUID is null, the next read re-queries the helper and can replace
                // the value set here.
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
        /// Safari数据列表
        /// </summary>
        public List<SafariHistoryModel> SafariHistoryFilterList { get; set; } = new List<SafariHistoryModel>();

        /// <summary>
        /// The filter methods assign a new collection instead of editing this one, and this
        /// property raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<SafariHistoryModel> Items { get; set; } = new ObservableCollection<SafariHistoryModel>();

        /// <summary>
        /// Filled by InitFilterList with type codes "0" (all), "1" (deleted) and "2" (existing);
        /// the filter methods branch on these same strings.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        public FilterModel SelectedFilterItem { get; set; }

        private string _searchKey = string.Empty;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        public SafariHistoryModel SelectedItem { get; set; }

        /// <summary>
        /// Tri-state: AllSelect when every record in SafariHistoryFilterList is checked, UnSelect
        /// when none is, PartSelect otherwise.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        public DataSelectedType SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        private RelayCommand _setDataCheckedCommand;

        /// <summary>
        /// 记录当前选中项的命令
        /// </summary>
        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                if (_setDataCheckedCommand == null)
                {
                    // Stores the clicked row; a parameter that is not a SafariHistoryModel sets
                    // SelectedItem to null.
                    _setDataCheckedCommand = new RelayCommand(( para) => SelectItem(para), null);
                }
                return _setDataCheckedCommand;
            }
        }

        private void SelectItem(object para)
        {
            SafariHistoryModel tempModel = para as SafariHistoryModel;
            SelectedItem = tempModel;
        }

        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // Runs only with a non-null parameter; SelectAll casts that parameter to
                    // SafariHistoryVM and reads its state from there.
                    _selectAllCommand = new RelayCommand( new Action<object>(SelectAll),  (o) =>
                     {
                         return o != null;
                     });
                }
                return _selectAllCommand;
            }
        }
        private void SelectAll(object para)
        {
            SafariHistoryVM model = para as SafariHistoryVM;
            // AllSelect turns into UnSelect and clears every record; PartSelect or UnSelect turns
            // into AllSelect and checks every record. The loop walks the full
            // SafariHistoryFilterList, so rows hidden by the current filter or search change too.
            if (model.SelectedType == DataSelectedType.AllSelect)
            {
                model.SelectedType = DataSelectedType.UnSelect;
                foreach (SafariHistoryModel item in model.SafariHistoryFilterList)
                {
                    SafariHistoryModel systemApp = item as SafariHistoryModel;
                    if (systemApp != null)
                    {
                        systemApp.IsSelected = false;
                    }
                }
            }
            else if (model.SelectedType == DataSelectedType.PartSelect || model.SelectedType == DataSelectedType.UnSelect)
            {
                model.SelectedType = DataSelectedType.AllSelect;
                foreach (SafariHistoryModel item in model.SafariHistoryFilterList)
                {
                    SafariHistoryModel systemApp = item as SafariHistoryModel;
                    if (systemApp != null)
                    {
                        systemApp.IsSelected = true;
                    }
                }
            }
            // Once the toggle has run, the state is never partial, so only AllSelect or UnSelect
            // is copied to the SafariHistory category entry.
            DataModel dataTypeModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.SafariHistory);
            if (model.SelectedType == DataSelectedType.AllSelect)
            {
                dataTypeModel.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                dataTypeModel.SelectedType = DataSelectedType.UnSelect;
            }
            // Runs last, after both this list's state and the category entry have been updated.
            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _checkedCommand;
        public RelayCommand CheckedCommand
        {
            get
            {
                if (_checkedCommand == null)
                {
                    _checkedCommand = new RelayCommand( (para) => SelectData(para), null);
                }
                return _checkedCommand;
            }
        }
        private void SelectData(object para)
        {

            // Toggles the clicked row, then derives the tri-state by counting over the whole
            // SafariHistoryFilterList, not just the visible Items.
            SafariHistoryModel model = para as SafariHistoryModel;
            if (model.IsSelected)
            {
                model.IsSelected = false;
            }
            else
            {
                model.IsSelected = true;
            }
            DataModel dataTypeModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.SafariHistory);

            int checkedNum = SafariHistoryVM.Instance.SafariHistoryFilterList.Where(x => x.IsSelected == true).Count();
            int unCheckNum = SafariHistoryVM.Instance.SafariHistoryFilterList.Where(x => x.IsSelected == false).Count();
            int totalNum = SafariHistoryVM.Instance.SafariHistoryFilterList.Count;
            // Example: with 10 records, 10 checked gives AllSelect, 0 checked gives UnSelect, and
            // 3 checked gives PartSelect. With an empty list, checkedNum and totalNum are both 0,
            // so AllSelect wins because it is tested first.
            if (checkedNum == totalNum)
            {
                dataTypeModel.SelectedType = DataSelectedType.AllSelect;
                SafariHistoryVM.Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unCheckNum == totalNum)
            {
                dataTypeModel.SelectedType = DataSelectedType.UnSelect;
                SafariHistoryVM.Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataTypeModel.SelectedType = DataSelectedType.PartSelect;
                SafariHistoryVM.Instance.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    _selectionFilterCommand = new RelayCommand(new Action<object>(SelectionFilter),(o) =>
                    {
                        return o != null;
                    });
                }
                return _selectionFilterCommand;
            }
        }
        private void SelectionFilter(object para)
        {
            FilterModel model = para as FilterModel;
            // Items is cleared before the parameter is checked, so even a call that returns early
            // leaves the list empty.
            Items?.Clear();
            if (model == null || SafariHistoryFilterList == null || SafariHistoryFilterList.Count == 0)
            {
                return;
            }
            // The filter type and search key are copied before the task starts, so typing during
            // the run does not change what this run matches.
            string filter = model.FilterType;
            string searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks on this instance, so OnSelectionFilter and OnTextChangeFilter runs
        /// execute one at a time. The lock covers only the matching; the queued dispatcher actions
        /// run afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Exceptions thrown while matching are swallowed, leaving Items as cleared by the
            // caller and the current view in place. Exceptions inside the dispatcher actions are
            // outside this try.
            try
            {
                int count = 0;
                // A filter code other than "0", "1" or "2" leaves count at 0 and Items unassigned,
                // which leads to the no-result view.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = SafariHistoryFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(SafariHistoryFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // tempItems is a deferred query: Count() enumerates it here, and the
                        // dispatcher action enumerates it again when it runs, so it sees the
                        // IsDeleted values at that later time.
                        var tempItems = SafariHistoryFilterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SafariHistoryFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Case-insensitive match on title or URL. Example: the key "News" matches a
                    // record titled "daily news" because both sides are lowercased before
                    // Contains.
                    var datas = SafariHistoryFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower())
                         || x.URL.ToLower().Contains(searchKey.ToLower()));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                }
                // Queued after the Items assignment at the same default priority, so it runs after
                // Items is replaced. A count of 0 shows SearchWithNoResult bound to the singleton;
                // any other count creates a fresh SafariHistoryView.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult(){ DataContext = Instance };
                        return;
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SafariHistoryView();
                        return;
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
                {
                    _textChangeFilterCommand = new RelayCommand(new Action<object>(TextChangeFilter), (o) =>
                    {
                        return o != null;
                    });
                }
                return _textChangeFilterCommand;
            }
        }
        /// <summary>
        /// Unlike SelectionFilter, this validates before clearing, so an invalid call keeps the
        /// current Items.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel model = para as FilterModel;
            if (model == null || SafariHistoryFilterList == null || SafariHistoryFilterList.Count == 0)
            {
                return;
            }
            Items?.Clear();
            string filter = model.FilterType;
            string searchKey = SearchKey;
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
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = SafariHistoryFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(SafariHistoryFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = SafariHistoryFilterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SafariHistoryFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                }
                else
                {
                    var datas = SafariHistoryFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower())
                         || x.URL.ToLower().Contains(searchKey.ToLower()));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<SafariHistoryModel>(tempItems);
                        });
                    }
                }
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult(){ DataContext = Instance };
                        return;
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SafariHistoryView();
                        return;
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
                {
                    _clearSearchKeyCommand = new RelayCommand(new Action<object>(ClearSearchKey), null);
                }
                return _clearSearchKeyCommand;
            }
        }
        /// <summary>
        /// Only resets the text; no filter is re-run from here.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// Rebuilds the filter list in place, clearing any existing entries. Display names come
        /// from Components.LanSer, and the type codes must match the strings tested in the filter
        /// methods.
        /// </summary>
        private void InitFilterList()
        {

            if (_instance.FiltersItems == null)
                _instance.FiltersItems = new List<FilterModel>();
            else
                _instance.FiltersItems.Clear();
            _instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            _instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            _instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // Defaults to the first entry, code "0", which shows all records.
            SelectedFilterItem = FiltersItems.First();
        }
    }
}
