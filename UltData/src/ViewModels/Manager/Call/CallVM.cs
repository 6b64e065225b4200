/*
 * Backs the call-history list: one shared instance holds every loaded call in CallFilterList, the
 * rows on screen in Items, the status and number filter choices, and a three-state select-all
 * flag. The filter commands copy the current filter, number filter and search key on the calling
 * thread, clear Items, then start a background task that builds the matching rows. That task sends
 * the new Items and the choice between the call view and the no-result view back to the UI
 * dispatcher. The selection commands flip IsSelected on calls, work out all/part/none over the
 * full list, and copy that state to the CallHistory entry in DataManageVM before refreshing the
 * select-all controls. InitFilterList must have run before any filter command, because those
 * commands read SelectedFilterItem and NumberSelectedFilter, which it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using AppService;
using static AppService.Component.Components;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.Views.Content;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Manager.Call;

namespace UltData.ViewModels.Manager.Call
{
    /// <summary>
    /// View model for the call-history page, reached only through Instance; its filter lists are
    /// filled once when the instance is first created.
    /// </summary>
    public class CallVM : ViewModelBase
    {
        private static CallVM _instance;
        private static readonly object _lockObj = new object();
        public static CallVM Instance
        {
            get
            {
                // Double-checked lazy creation. _instance is assigned before InitFilterList runs,
                // so the Instance reads inside InitFilterList see the new object and do not try to
                // create another.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new CallVM();
                            _instance.InitFilterList();

                        }
                    }
                }

                return _instance;
            }

        }

        /// <summary>
        /// Backup id that _isRegistered was last worked out for; null means the next read of
        /// IsRegistered asks the helper again.
        /// </summary>
        private string uuid;
        private bool _isRegistered;

        /// <summary>
        /// Constant true, so the page always reports that it can hold deleted data.
        /// </summary>
        public bool HasDeleteData
        {
            get { return true; }
        }

        /// <summary>
        /// Constant false, so printing is never offered for calls.
        /// </summary>
        public bool CanPrintData
        {
            get { return false; }
        }

        /// <summary>
        /// Cached per backup id. A read compares uuid with DataSelectVM's current iTunesBackupUUID
        /// and asks RegisterLimitHelper again only when they differ. The getter raises no change
        /// notification.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (this.uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }

                this.uuid = DataSelectVM.Instance.iTunesBackupUUID;
                // The flip leaves _isRegistered equal to the helper result. If it was false and
                // the helper returns true, it becomes true; if they already match, it is left
                // alone.
                if (this._isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    this._isRegistered = !this._isRegistered;
                }

                return this._isRegistered;
            }
            set
            {
                // Clearing uuid makes the next read recompute from the helper for the current
                // backup, so a value set here lasts only until then. The exception is when
                // iTunesBackupUUID is also null, because null equals null and the cached value is
                // returned.
                uuid = null;
                if (this._isRegistered == value)
                {
                    return;
                }
                this._isRegistered = value;
                this.RaisePropertyChanged("IsRegistered");
            }
        }

        /// <summary>
        /// Plain flag with no change notification; nothing in this class reads or writes it.
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }
        /// <summary>
        /// Status filter choices built in InitFilterList, with FilterType "0", "1" and "2".
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }

        private string _searchKey = string.Empty;
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                // Raises a notification but does not run a filter; TextChangeFilterCommand has to
                // be run to apply the new key.
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Number filter choices. InitFilterList adds only the "0" (all phones) entry.
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }

        /// <summary>
        /// Full set of loaded calls. Filtering reads from it and selection counts run over it,
        /// whatever rows are shown.
        /// </summary>
        public List<CallModel> CallFilterList { get; set; } = new List<CallModel>();

        /// <summary>
        /// Tri-state select-all flag (all, part, none) that the page's check box binds to and
        /// DataManageVM mirrors.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        public CallModel SelectedItem { get; set; }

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
        /// Rows currently shown. The filter tasks replace the whole collection on the dispatcher
        /// instead of filling it in place.
        /// </summary>
        public BindableCollection<CallModel> Items { get; set; } = new BindableCollection<CallModel>();

        /// <summary>
        /// Active number filter. A FiterType of "0" means no number restriction; any other type
        /// limits rows to calls whose Data.belong contains FiterStr.
        /// </summary>
        public NumberFilterModel NumberSelectedFilter { get; set; }

        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                return _setDataCheckedCommand
                    ?? (_setDataCheckedCommand = new RelayCommand(SelectItem));
            }
        }

        private RelayCommand _setDataCheckedCommand;

        /// <summary>
        /// Records the clicked row. A parameter that is not a CallModel leaves SelectedItem null.
        /// </summary>
        private void SelectItem(object para)
        {
            var type = (para as CallModel);
            SelectedItem = type;
        }

        #region SelectAllCommand
        /// <summary>
        /// CanExecute needs a non-null parameter. The view passes this view model itself, not a
        /// single row.
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand
                    ?? (_selectAllCommand = new RelayCommand(SelectAll, o => o != null));
            }
        }

        private RelayCommand _selectAllCommand;

        /// <summary>
        /// Cycles the whole list: AllSelect goes to UnSelect, while UnSelect and PartSelect both go
        /// to AllSelect. It changes every entry in CallFilterList, including rows hidden by the
        /// current filter.
        /// </summary>
        private void SelectAll(object para)
        {
            var datas = (para as CallVM);

            if (datas.SelectedType == DataSelectedType.AllSelect)
            {
                datas.SelectedType = DataSelectedType.UnSelect;
                foreach (var call in datas.CallFilterList)
                {
                    if (call != null) call.IsSelected = false;
                }
            }
            else if (datas.SelectedType == DataSelectedType.UnSelect ||
                     datas.SelectedType == DataSelectedType.PartSelect)
            {
                datas.SelectedType = DataSelectedType.AllSelect;
                foreach (var call in datas.CallFilterList)
                {
                    if (call != null) call.IsSelected = true;
                }
            }

            // Copies the new state onto the CallHistory entry of the data-type list. That entry
            // has to exist, or FirstOrDefault returns null and the next line throws.
            var dataViewModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallHistory);
            dataViewModel.SelectedType = datas.SelectedType;

            // Refreshes the shared select-all controls after the state of this list has changed.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region CheckCommand
        public RelayCommand CheckedCommand
        {
            get
            {
                return _checkedCommand
                    ?? (_checkedCommand = new RelayCommand(SelectData));
            }
        }

        private RelayCommand _checkedCommand;

        /// <summary>
        /// Toggles one call, then works out the three-state flag again from scratch over the full
        /// CallFilterList instead of adjusting a running count.
        /// </summary>
        private void SelectData(object para)
        {
            var type = (para as CallModel);
            // The parameter has to be a CallModel; anything else gives null and a
            // NullReferenceException here.
            if (type.IsSelected)
                type.IsSelected = false;
            else
                type.IsSelected = true;
            var dataViewModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallHistory);
            var selectCount = Instance.CallFilterList.Count(x => x.IsSelected);
            var unSelectCount = Instance.CallFilterList.Count(x => !x.IsSelected);
            var dataCount = Instance.CallFilterList.Count;
            // Example: 5 calls with 5 selected gives AllSelect, with 0 selected gives UnSelect,
            // and with 2 selected gives PartSelect. An empty list matches this first branch (0 ==
            // 0) and so counts as AllSelect.
            if (selectCount == dataCount)
            {
                // The local flag and the DataManageVM entry are always set to the same value so
                // the two check boxes agree.
                dataViewModel.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectCount == dataCount)
            {
                dataViewModel.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;

            }
            else
            {
                dataViewModel.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;

            }


            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region SelectionFilterCommand
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                return _selectionFilterCommand
                    ?? (_selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null));
            }
        }

        private RelayCommand _selectionFilterCommand;

        /// <summary>
        /// Handles a change of status filter: it stores the choice, empties the visible rows at
        /// once, and does the filtering off the UI thread.
        /// </summary>
        private void SelectionFilter(object para)
        {
            var filterItemModel = para as FilterModel;
            SelectedFilterItem = filterItemModel;
            Items?.Clear();

            // With no filter or no calls, Items is left empty and the view is not switched.
            if (filterItemModel == null ||
                CallFilterList == null ||
                CallFilterList.Count == 0)
                return;

            // The values are copied here on the calling thread so that the background task works
            // on a fixed snapshot even if the user changes them again.
            var filter = filterItemModel.FilterType;
            // NumberSelectedFilter is set by InitFilterList; if it were null this line would throw
            // before the task starts.
            var filterNumber = NumberSelectedFilter.FiterStr;
            var simFilterType = NumberSelectedFilter.FiterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() => OnSelectionFilter(filter, filterNumber, simFilterType, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this instance, so this method and OnTextChangeFilter run one at a
        /// time when several filter tasks overlap.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string filterNumber, string simFilterType, string searchKey)
        {
            // Chooses rows in three steps: the optional search key, then the number filter when
            // simFilterType is not "0", then the status filter code. Status "0" keeps everything,
            // "1" keeps only IsDeleted calls and "2" keeps only calls that are not deleted.
            try
            {
                int count = 0;
                // An empty or null key skips the text search completely.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            // Show-all with no search and no number filter passes the list itself
                            // to the new collection, with no query in between.
                            count = CallFilterList.Count;
                            // Items is bound to the UI, so it is replaced on the dispatcher. The
                            // count is kept for the choice of view below.
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(CallFilterList));
                        }
                        else if (filter.Equals("1"))
                        {
                            // These queries are deferred: Count() runs them here on the worker
                            // thread, and the BindableCollection constructor runs them again on
                            // the UI thread.
                            var tempItems = CallFilterList.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = CallFilterList.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                    else
                    {
                        // Number restriction: keeps calls whose Data.belong text contains the
                        // chosen FiterStr.
                        var datas = CallFilterList.Where(x => x.Data.belong.Contains(filterNumber));
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(datas));
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));

                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                }
                else
                {
                    // Case-insensitive substring match on Name, Number, CallType, Location and
                    // Duration. DateTime is matched through its ToStr() text, which is not
                    // lowered. For example, the key "Mis" lowers to "mis" and matches a CallType
                    // of "Missed".
                    var datas = CallFilterList.Where(
                           x => x.Name.ToLower().Contains(searchKey.ToLower()) ||
                                x.Number.ToLower().Contains(searchKey.ToLower()) ||
                                x.DateTime.ToStr().Contains(searchKey.ToLower()) ||
                                 x.CallType.ToLower().Contains(searchKey.ToLower()) ||
                                  x.Location.ToLower().Contains(searchKey.ToLower()) ||
                                 x.Duration.ToLower().Contains(searchKey.ToLower())
                           );
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(datas));
                        }

                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }

                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }

                    else
                    {
                        // When search and number filter are both on, the number restriction is
                        // applied to the rows that already match the search.
                        var extentDatas = datas.Where(x => x.Data.belong.Contains(filterNumber));
                        if (filter.Equals("0"))
                        {
                            count = extentDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(extentDatas));
                        }

                        else if (filter.Equals("1"))
                        {
                            var tempItems = extentDatas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }

                        else if (filter.Equals("2"))
                        {
                            var tempItems = extentDatas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                }

                // Queued after the Items assignment on the same dispatcher, so the view swap runs
                // once Items already holds the new rows. A filter code outside "0" to "2" leaves
                // count at 0 and shows the no-result view.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        // The no-result view gets this view model as its DataContext so it can
                        // still bind to the search and filter state.
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new CallView();
                    }
                }); ;
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region SelectNumberFilterCommand
        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                return _selectNumberFilterCommand
                    ?? (_selectNumberFilterCommand = new RelayCommand(SelectNumberFilter));
            }
        }

        private RelayCommand _selectNumberFilterCommand;

        /// <summary>
        /// Handles a change of number filter. It pairs the chosen number filter with the current
        /// status filter and runs the same filtering as SelectionFilter.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            var filterItemModel = para as NumberFilterModel;
            // There is no CanExecute guard on this command, so a null or wrong-type parameter
            // reaches this point, and the check below returns after Items has been cleared.
            Items?.Clear();

            if (filterItemModel == null ||
                CallFilterList == null ||
                CallFilterList.Count == 0)
                return;

            // Reads SelectedFilterItem, which InitFilterList sets to show-all, so there is a
            // status filter even before the user has chosen one.
            var filter = SelectedFilterItem.FilterType;
            // The chosen number filter is used for this run only. It is not written back to
            // NumberSelectedFilter, which the other filter commands read.
            var filterNumber = filterItemModel.FiterStr;
            var simFilterType = filterItemModel.FiterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() => OnSelectionFilter(filter, filterNumber, simFilterType, searchKey), TaskCreationOptions.PreferFairness);
        }


        #endregion

        #region TextChangeFilterCommand

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                return _textChangeFilterCommand
                    ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null));
            }
        }

        private RelayCommand _textChangeFilterCommand;

        /// <summary>
        /// Handles a change of search text. It takes the status filter from the parameter but,
        /// unlike SelectionFilter, does not store it in SelectedFilterItem.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var filterItemModel = para as FilterModel;
            Items?.Clear();

            if (filterItemModel == null ||
                CallFilterList == null ||
                CallFilterList.Count == 0)
                return;

            var filter = filterItemModel.FilterType;
            var filterNumber = NumberSelectedFilter.FiterStr;
            var simFilterType = NumberSelectedFilter.FiterType;
            // Takes SearchKey as it is now, so this command should run after the bound text has
            // updated the property.
            var searchKey = SearchKey;

            Task.Factory.StartNew(() => OnTextChangeFilter(filter, filterNumber, simFilterType, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Does the same filtering as OnSelectionFilter and shares its lock on this instance, so a
        /// search run and a filter-change run never overlap.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string filterNumber, string simFilterType, string searchKey)
        {
            try
            {
                int count = 0;
                // Empty key: the rows are chosen only by the number and status filters, the same
                // as when no search was entered.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = CallFilterList.Count;
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(CallFilterList));
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = CallFilterList.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = CallFilterList.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                    else
                    {
                        var datas = CallFilterList.Where(x => x.Data.belong.Contains(filterNumber));
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(datas));
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));

                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                }
                else
                {
                    // Same field match as the filter-change path: lowered substring search on text
                    // fields, with DateTime compared through ToStr().
                    var datas = CallFilterList.Where(
                           x => x.Name.ToLower().Contains(searchKey.ToLower()) ||
                                x.Number.ToLower().Contains(searchKey.ToLower()) ||
                                x.DateTime.ToStr().Contains(searchKey.ToLower()) ||
                                 x.CallType.ToLower().Contains(searchKey.ToLower()) ||
                                  x.Location.ToLower().Contains(searchKey.ToLower()) ||
                                 x.Duration.ToLower().Contains(searchKey.ToLower())
                           );
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(datas));
                        }

                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }

                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }

                    else
                    {
                        var extentDatas = datas.Where(x => x.Data.belong.Contains(filterNumber));
                        if (filter.Equals("0"))
                        {
                            count = extentDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(extentDatas));
                        }

                        else if (filter.Equals("1"))
                        {
                            var tempItems = extentDatas.Where(x => x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                                Items = new BindableCollection<CallModel>(tempItems));
                        }

                        else if (filter.Equals("2"))
                        {
                            var tempItems = extentDatas.Where(x => !x.IsDeleted);
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() => Items = new BindableCollection<CallModel>(tempItems));
                        }
                    }
                }

                // Chooses the no-result view or a new call view according to the number of rows
                // that matched.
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
                        DataManageVM.Instance.SelectedDataTypeView = new CallView();
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region ClearSearchKeyCommand

        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand
                    ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }

        private RelayCommand _clearSearchKeyCommand;

        /// <summary>
        /// Only empties the key and notifies bindings; the rows are not filtered again here.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        #endregion

       

        /// <summary>
        /// Fills the filter lists and picks their defaults. It reuses existing lists by clearing
        /// them, so objects already bound to them stay valid.
        /// </summary>
        private void InitFilterList()
        {
            #region Device 通用Filter选项
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }

            // Status code "0" shows all calls; the filter tasks branch on these exact strings.
            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "0",
                FilterName = LanSer.GetString("ListView_filter_ShowAll")
            });

            // Code "1" makes the filter tasks keep only calls with IsDeleted set.
            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "1",
                FilterName = LanSer.GetString("ListView_filter_ShowDeleted")
            });

            // Code "2" makes the filter tasks keep only calls that are not deleted.
            Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "2",
                FilterName = LanSer.GetString("ListView_filter_ShowExisted")
            });

            // Defaults the status filter to show-all. It is set to the same entry again at the end
            // of the method.
            Instance.SelectedFilterItem = FiltersItems.First();

            if (Instance.NumberFiltersItems == null)
            {
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            }
            else
            {
                Instance.NumberFiltersItems.Clear();
            }


            // FiterType "0" means no number restriction, so the filter tasks skip the Data.belong
            // match for this entry.
            Instance.NumberFiltersItems.Add(new NumberFilterModel
            {
                FiterType = "0",
                FiterStr = LanSer.GetString("ListView_filter_AllPhone")
            });

            // Defaults the number filter to the all-phones entry so that the filter commands can
            // read it safely.
            Instance.NumberSelectedFilter = NumberFiltersItems.First();
            SelectedFilterItem = FiltersItems.First();



            #endregion
        }
    }
}
