/*
 * Backs a list of FaceTime call records on a data-management screen. It holds the full record
 * list, the filtered collection that is shown, and the state of the filter, number filter, search
 * text and three-state selection. Commands read the current filter code, number filter and search
 * key on the UI thread, then pass them to a background task that builds and counts the filtered
 * sequence and posts the new Items and the view choice back through the dispatcher. Selection
 * commands toggle IsSelected on records in FaceTimeFilterList and copy the resulting all, part or
 * none state into the FaceTime row of DataManageVM. The shared object should be obtained through
 * Instance, which also fills the filter choices that the filter commands read.
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.Views.Content;
using UltData.Views.Manager.Call;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using static AppService.Component.Components;

namespace UltData.ViewModels.Manager.Call
{
    /// <summary>
    /// Exposed as a process-wide singleton through Instance. The filter methods use Instance and
    /// this interchangeably, and these are the same object when the view model was obtained through
    /// Instance.
    /// </summary>
    public class FaceTimeVM : ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Instance and null until then.
        /// </summary>
        private static FaceTimeVM _instance;
        /// <summary>
        /// Guards the double-checked creation in Instance. It is separate from the lock the
        /// Synchronized filter methods take, which is the instance itself.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Backup UUID for which _isRegistered was last checked. Setting it to null forces the next
        /// IsRegistered read to ask the helper again.
        /// </summary>
        private string uuid;
        /// <summary>
        /// Cached registration result for the backup stored in uuid.
        /// </summary>
        private bool _isRegistered = false;
        /// <summary>
        /// Starts empty, so the filter methods skip the search branch until a key is entered.
        /// </summary>
        private string _searchKey = string.Empty;
        /// <summary>
        /// Full set of records. Every filter, search and selection count runs over this list, and
        /// Items is built from it.
        /// </summary>
        public List<CallModel> FaceTimeFilterList { get; set; } = new List<CallModel>();

        /// <summary>
        /// Records currently shown. The filter methods replace this collection with a new one on
        /// the dispatcher rather than editing it, and the commands clear the current one before a
        /// run starts.
        /// </summary>
        public ObservableCollection<CallModel> Items { get; set; } = new ObservableCollection<CallModel>();

        public static FaceTimeVM Instance
        {
            get
            {
                // This first check avoids taking the lock once the instance exists.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // This second check, made under the lock, stops two threads that both saw
                        // null from each creating an instance.
                        if (_instance == null)
                        {
                            _instance = new FaceTimeVM();

                            // Runs after _instance is assigned, so the reads of Instance inside
                            // InitFilterList return this object instead of starting creation
                            // again.
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 是否有删除数据
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                // Constant: this data type always reports that it has deleted data.
                return true;
            }
        }
        /// <summary>
        /// 是否可以打印
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                // Constant: printing is never offered for this data type.
                return false;
            }
        }

        public bool IsRegistered
        {
            get
            {
                // The cached value is reused while the current backup UUID matches the one it was
                // computed for.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                // On a new UUID, the getter stores it and flips the cached flag only when the flag
                // differs from the helper's result, so afterwards the flag equals that result. The
                // getter raises no change notification.
                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                if (_isRegistered != Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                    _isRegistered = !_isRegistered;
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next read query the helper for the current backup. A
                // value set here therefore lasts only until that read, unless the helper gives the
                // same answer or the current backup UUID is also null.
                uuid = null;
                // No notification is raised when the value does not change.
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                this.RaisePropertyChanged("IsRegistered");
            }
        }

        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// 过滤项目
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        /// <summary>
        /// Current show-all, deleted or existing choice. SelectNumberFilter reads its FilterType,
        /// so it must be set before that command runs; InitFilterList sets it.
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }

        /// <summary>
        /// Changing the key does not refilter by itself. The filter and text-change commands read
        /// it when they start.
        /// </summary>
        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Number filter choices. InitFilterList adds only one entry, with FiterType "0", which the
        /// filter methods treat as no number filter.
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }

        /// <summary>
        /// Last record passed to SetDataCheckedCommand.
        /// </summary>
        public CallModel SelectedItem { get; set; }

        /// <summary>
        /// 全选全不选
        /// </summary>
        DataSelectedType _selectedType = DataSelectedType.UnSelect;
        /// <summary>
        /// State of the header check box: AllSelect, PartSelect or UnSelect. SelectAll and
        /// SelectData keep it in step with the FaceTime row of DataManageVM.
        /// </summary>
        public DataSelectedType SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                this.RaisePropertyChanged("SelectedType");
            }
        }

        public NumberFilterModel NumberSelectedFilter { get; set; }

        #region 获取当前点击项目
        private RelayCommand _setDataCheckedCommand;

        /// <summary>
        /// Each command is created on first read and then reused, so every binding receives the
        /// same instance.
        /// </summary>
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
        /// Only records the clicked row. A parameter that is not a CallModel sets SelectedItem to
        /// null.
        /// </summary>
        private void SelectItem(object para)
        {
            var list = para as CallModel;
            SelectedItem = list;
        }
        #endregion

        #region 全选、全不选
        private RelayCommand _selectAllCommand;

        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // The can-execute test blocks only a null parameter. SelectAll expects that
                    // parameter to be this view model.
                    _selectAllCommand = new RelayCommand(
                    SelectAll, o => o != null);
                }
                return _selectAllCommand;
            }
        }

        /// <summary>
        /// Toggles between all and none. AllSelect clears every record, while PartSelect or
        /// UnSelect selects every record.
        /// </summary>
        private void SelectAll(object para)
        {
            var obj = para as FaceTimeVM;
            if (obj.SelectedType == DataSelectedType.AllSelect)
            {
                obj.SelectedType = DataSelectedType.UnSelect;
                // Works on FaceTimeFilterList rather than Items, so records hidden by the current
                // filter or search change as well.
                foreach (var list in obj.FaceTimeFilterList)
                {
                    if (list != null)
                        list.IsSelected = false;
                }
            }
            else if (obj.SelectedType == DataSelectedType.PartSelect || obj.SelectedType == DataSelectedType.UnSelect)
            {
                obj.SelectedType = DataSelectedType.AllSelect;
                foreach (var list in obj.FaceTimeFilterList)
                {
                    if (list != null)
                        list.IsSelected = true;
                }
            }
            // Copies the new state into the FaceTime row of the data-type list. DataManageVM is
            // expected to hold a row of that type.
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.FaceTime).SelectedType = obj.SelectedType;
            // Called after the row has been updated, so it sees the new state.
            Common.SelectAllSelecteCtlType();
        }
        #endregion


        #region 复选框操作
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
        /// Toggles one record, then works out the header state by counting over the whole
        /// FaceTimeFilterList, not only the records shown.
        /// </summary>
        private void SelectData(object para)
        {
            var list = para as CallModel;
            if (list.IsSelected)
            {
                list.IsSelected = false;
            }
            else
            {
                list.IsSelected = true;
            }

            // The FaceTime row is expected to exist, because every branch below writes to it.
            DataModel row = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.FaceTime);
            var selectCount = Instance.FaceTimeFilterList.Count(x => x.IsSelected == true);
            var unSelectCount = Instance.FaceTimeFilterList.Count(x => x.IsSelected == false);
            var totalCount = Instance.FaceTimeFilterList.Count;
            // Example: with 5 records of which 2 are selected, selectCount is 2 and unSelectCount
            // is 3, neither equals 5, and the state becomes PartSelect. An empty list matches this
            // first test (0 == 0) and becomes AllSelect.
            if (selectCount == totalCount)
            {
                row.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectCount == totalCount)
            {
                row.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                row.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;
            }
            // Runs after both this view model and the row hold the new state.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 过滤项目操作
        private RelayCommand _selectionFilterCommand;

        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    _selectionFilterCommand = new RelayCommand(
                    SelectionFilter, o => o != null);
                }
                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// Stores the chosen filter, clears what is shown, and starts a background run with values
        /// read now. Later changes to the selections or to SearchKey do not affect a run that has
        /// already started.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel model = para as FilterModel;
            SelectedFilterItem = model;

            // Items is cleared before the guard, so a null model or an empty source list leaves
            // the view empty.
            Items?.Clear();

            if (model == null || FaceTimeFilterList == null || FaceTimeFilterList.Count == 0)
            {
                return;
            }
            string filter = model.FilterType;
            // NumberSelectedFilter must be set; InitFilterList does this.
            string filterNumber = NumberSelectedFilter.FiterStr;
            string simFilterType = NumberSelectedFilter.FiterType;
            var searchKey = SearchKey;

            // PreferFairness only hints at the scheduling order. The filtering itself runs off the
            // UI thread.
            Task.Factory.StartNew(() => { OnSelectionFilter(filter, filterNumber, simFilterType, searchKey); }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on the instance, so this method and OnTextChangeFilter never run at
        /// the same time on one object. The dispatcher work each run posts still executes later on
        /// the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string filterNumber, string simFilterType, string searchKey)
        {
            try
            {
                // Number of matches, computed on the worker thread and used at the end to choose
                // the view. It stays 0 when filter is not "0", "1" or "2".
                int count = 0;
                //只搜索运营商筛选的结果
                if (string.IsNullOrEmpty(searchKey))
                {
                    // A simFilterType of "0" means no number filter. The filter codes "0", "1" and
                    // "2" mean all, deleted only and existing only, matching the codes
                    // InitFilterList creates.
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = FaceTimeFilterList.Count;
                            // Assigned through the dispatcher so the new collection is created and
                            // set on the UI thread.
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(FaceTimeFilterList);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            // Where is deferred. tempItems.Count() enumerates here, and the
                            // dispatcher callback enumerates again when it builds the collection,
                            // so each reads FaceTimeFilterList at its own moment.
                            var tempItems = FaceTimeFilterList.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = FaceTimeFilterList.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // Number filter: keeps records whose Data.belong contains the chosen
                        // filter string. The deleted or existing choice is then applied to that
                        // result.
                        var datas = FaceTimeFilterList.Where(x =>
                        {
                            if (x.Data.belong.Contains(filterNumber))
                                return true;
                            return false;
                        });
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }

                }
                else
                {
                    var datas = FaceTimeFilterList.Where(x =>
                    {
                        // Case-insensitive substring match on name, number, call type, location
                        // and duration. The formatted date is not lowered; only the key is. A null
                        // field throws here, and the catch below ends the run with no view change.
                        if (x.Name.ToLower().Contains(searchKey.ToLower()) || x.Number.ToLower().Contains(searchKey.ToLower())
                        || TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) || x.CallType.ToLower().Contains(searchKey.ToLower())
                        || x.Location.ToLower().Contains(searchKey.ToLower()) || x.Duration.ToLower().Contains(searchKey.ToLower()))
                            return true;
                        return false;
                    });

                    // After the search, the same number filter and then the deleted or existing
                    // filter are applied as in the branch without a search.
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // Both narrowing steps are applied: a record must match the search key and
                        // its Data.belong must contain filterNumber.
                        var extentDatas = datas.Where(x =>
                        {
                            if (x.Data.belong.Contains(filterNumber))
                                return true;
                            return false;
                        });

                        if (filter.Equals("0"))
                        {
                            count = extentDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(extentDatas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = extentDatas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = extentDatas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                }
                // Posted after the Items update at the same dispatcher priority, so it runs after
                // that update. Zero matches shows SearchWithNoResult bound to this view model;
                // otherwise a new FaceTimeView is shown.
                Application.Current.Dispatcher.InvokeAsync(delegate ()
                {
                    if (count == 0)
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    else
                        DataManageVM.Instance.SelectedDataTypeView = new FaceTimeView();
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 手机号过滤项目操作
        private RelayCommand _selectNumberFilterCommand;

        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                if (_selectNumberFilterCommand == null)
                    _selectNumberFilterCommand = new RelayCommand(SelectNumberFilter);
                return _selectNumberFilterCommand;
            }
        }
        #endregion

        /// <summary>
        /// Runs the same background filter with the chosen number filter and the current deleted or
        /// existing filter and search key. Unlike SelectionFilter, it does not clear Items first
        /// and does not store the model in NumberSelectedFilter, so later SelectionFilter or
        /// TextChangeFilter runs use whatever NumberSelectedFilter already holds.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            NumberFilterModel model = para as NumberFilterModel;

            if (model == null || FaceTimeFilterList == null || FaceTimeFilterList.Count == 0)
            {
                return;
            }
            // SelectedFilterItem must be set; InitFilterList does this.
            string filter = SelectedFilterItem.FilterType;
            string filterNumber = model.FiterStr;
            string simFilterType = model.FiterType;
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => { OnSelectionFilter(filter, filterNumber, simFilterType, searchKey); }, TaskCreationOptions.PreferFairness);
        }

        #region 搜索框操作
        private RelayCommand _textChangeFilterCommand;

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    _textChangeFilterCommand = new RelayCommand(
                    TextChangeFilter, o => o != null);
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Same steps as SelectionFilter, except that SelectedFilterItem is not updated. It reruns
        /// with the passed filter model and the current SearchKey.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel model = para as FilterModel;

            Items?.Clear();

            if (model == null || FaceTimeFilterList == null || FaceTimeFilterList.Count == 0)
            {
                return;
            }
            string filter = model.FilterType;
            // Reads the stored number filter, which SelectNumberFilter does not update.
            string filterNumber = NumberSelectedFilter.FiterStr;
            string simFilterType = NumberSelectedFilter.FiterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() => { OnTextChangeFilter(filter, filterNumber, simFilterType, searchKey); }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Same branch table and view choice as OnSelectionFilter. Because both share the instance
        /// lock, runs started by either command execute one after another.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string filterNumber, string simFilterType, string searchKey)
        {
            try
            {
                int count = 0;
                //只搜索运营商筛选的结果
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            // Show-all, with no number filter and no search, takes every record,
                            // so count is the full list size.
                            count = FaceTimeFilterList.Count;
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(FaceTimeFilterList);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = FaceTimeFilterList.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = FaceTimeFilterList.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // Keeps only records whose Data.belong contains filterNumber before the
                        // deleted or existing choice is applied.
                        var datas = FaceTimeFilterList.Where(x =>
                        {
                            if (x.Data.belong.Contains(filterNumber))
                                return true;
                            return false;
                        });
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                }
                else
                {
                    // Same fields and case handling as the search in OnSelectionFilter.
                    var datas = FaceTimeFilterList.Where(x =>
                    {
                        if (x.Name.ToLower().Contains(searchKey.ToLower()) || x.Number.ToLower().Contains(searchKey.ToLower())
                        || TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) || x.CallType.ToLower().Contains(searchKey.ToLower())
                        || x.Location.ToLower().Contains(searchKey.ToLower()) || x.Duration.ToLower().Contains(searchKey.ToLower()))
                            return true;
                        return false;
                    });

                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            count = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // Search results are narrowed further by the number filter before the
                        // deleted or existing choice is applied.
                        var extentDatas = datas.Where(x =>
                        {
                            if (x.Data.belong.Contains(filterNumber))
                                return true;
                            return false;
                        });

                        if (filter.Equals("0"))
                        {
                            count = extentDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(extentDatas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = extentDatas.Where(x =>
                            {
                                return x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = extentDatas.Where(x =>
                            {
                                return !x.IsDeleted;
                            });
                            count = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(delegate ()
                            {
                                Items = new ObservableCollection<CallModel>(tempItems);
                            });
                        }
                    }
                }
                // Zero matches shows the no-result view bound to this view model; any match shows
                // a new FaceTimeView. Queued after the Items update.
                Application.Current.Dispatcher.InvokeAsync(delegate ()
                {
                    if (count == 0)
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    else
                        DataManageVM.Instance.SelectedDataTypeView = new FaceTimeView();
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 点击清空关键词搜索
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
        /// Only resets the key and raises the change notification. It does not start a refilter.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// Fills the choices the filter commands read. It can run again, because existing lists are
        /// cleared rather than replaced.
        /// </summary>
        private void InitFilterList()
        {
            if (Instance.FiltersItems == null)
                Instance.FiltersItems = new List<FilterModel>();
            else
                Instance.FiltersItems.Clear();

            // These FilterType codes are the ones OnSelectionFilter and OnTextChangeFilter branch
            // on. The display names come from localized strings.
            Instance.FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = LanSer.GetString("ListView_filter_ShowExisted") });
            Instance.SelectedFilterItem = FiltersItems.First();

            if (Instance.NumberFiltersItems == null)
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            else
                Instance.NumberFiltersItems.Clear();

            // The only number filter. Its FiterType "0" skips the Data.belong match, and FiterStr
            // here holds a localized label.
            Instance.NumberFiltersItems.Add(new NumberFilterModel { FiterType = "0", FiterStr = LanSer.GetString("ListView_filter_AllPhone") });
            Instance.NumberSelectedFilter = NumberFiltersItems.First();

            // Makes show-all the selected filter again; this repeats the assignment above.
            Instance.SelectedFilterItem = FiltersItems.First();
        }
    }
}
