/*
 * Serves the calendar list as a lazily created singleton: CalendarFilterList holds every loaded
 * CalendarModel and Items holds the subset currently shown. Filter and search commands clear Items
 * and capture the chosen filter code and search key. They then rebuild Items on a background task
 * and push the result, a new view and the first selection back through the UI dispatcher.
 * Selection commands flip IsSelected on rows and mirror the overall all, part or none state into
 * this model and into the calendar row of DataManageVM. Filter labels are built on first access,
 * and Items is refreshed when the language changes.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.Views.Content;
using UltData.Views.Manager.Calendar;
using DataManageVM = UltData.ViewModels.RecoverFromDevice.DataManageVM;
using DataSelectVM = UltData.ViewModels.RecoverFromDevice.DataSelectVM;
using TS.MvvmLight.Command;

namespace UltData.ViewModels.Manager.Calendar
{
    /// <summary>
    /// 日历VM
    /// </summary>
    public class CalendarVM : ViewModelBase
    {
        #region 实例
        /// <summary>
        /// Created on first read of Instance; the lock plus a second null check keep concurrent
        /// first reads from building two instances.
        /// </summary>
        private static CalendarVM _instance;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// CalendarModels列表
        /// </summary>
        public List<CalendarModel> CalendarFilterList { get; set; } = new List<CalendarModel>();

        /// <summary>
        /// 当前引用ItemsSource的列表
        /// </summary>
        public BindableCollection<CalendarModel> Items { get; set; } = new BindableCollection<CalendarModel>();

        public static CalendarVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // _instance is assigned before InitFilterList runs, so the Instance
                            // reads inside it return this object instead of entering creation
                            // again.
                            _instance = new CalendarVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Fixed capability flags: deletion is always reported as available and printing never.
        /// </summary>
        public bool HasDeleteData { get => true; }
        public bool CanPrintData { get => false; }
        #endregion

        #region 注册
        /// <summary>
        /// Holds the backup UUID for which the registration state was last computed.
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;

        public bool IsRegistered
        {
            get
            {
                // The limit helper is queried only when the current backup UUID differs from the
                // cached one. Flipping the flag when it disagrees with the helper amounts to
                // copying the helper's answer. Reads raise no change notification.
                if (uuid != DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    if (_isRegistered != Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                    {
                        _isRegistered = !_isRegistered;
                    }
                }
                return _isRegistered;
            }
            set
            {
                // Clearing the cached uuid makes the next read query the helper again, and that
                // answer replaces whatever was set here.
                uuid = null;
                if (_isRegistered == value) { return; }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        #endregion

        public bool IsAnalysisCompleted { get; set; }
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
        private string _searchKey = string.Empty;
        /// <summary>
        /// Setting the key only notifies bindings; filtering happens when a filter command runs and
        /// reads it.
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

        public CalendarModel SelectedItem { get; set; }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        private RelayCommand _selectItemCommand;
        /// <summary>
        /// Each command is created on first read and reused afterwards, so bindings get the same
        /// instance.
        /// </summary>
        public RelayCommand SelectItemCommand
        {
            get
            {
                if (_selectItemCommand == null)
                {
                    _selectItemCommand = new RelayCommand(SelectItem);
                }
                return _selectItemCommand;
            }
        }

        /// <summary>
        /// The parameter is cast with as, so anything other than a CalendarModel sets SelectedItem
        /// to null. SelectedItem raises no notification.
        /// </summary>
        private void SelectItem(object para)
        {
            var item = para as CalendarModel;
            SelectedItem = item;
        }

        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    _selectAllCommand = new RelayCommand(SelectAll, (o) =>
                    {
                        return o != null;
                    });
                }
                return _selectAllCommand;
            }
        }

        /// <summary>
        /// Toggles between selecting all and unselecting all. PartSelect is handled like none, so a
        /// partial selection becomes a full one. The parameter is expected to be this view model;
        /// CanExecute only rejects null.
        /// </summary>
        private void SelectAll(object para)
        {
            var vm = para as CalendarVM;
            if (vm.SelectedType == DataSelectedType.AllSelect)
            {
                vm.SelectedType = DataSelectedType.UnSelect;
                // Only rows currently in Items are changed, so rows hidden by a filter or search
                // keep their previous IsSelected while SelectedType moves to all or none.
                foreach (var temp in vm.Items)
                {
                    if (temp != null)
                    {
                        temp.IsSelected = false;
                    }
                }
            }
            else if (vm.SelectedType == DataSelectedType.None || vm.SelectedType == DataSelectedType.UnSelect || vm.SelectedType == DataSelectedType.PartSelect)
            {
                vm.SelectedType = DataSelectedType.AllSelect;
                foreach (var temp in vm.Items)
                {
                    if (temp != null)
                    {
                        temp.IsSelected = true;
                    }
                }
            }
            // The new state is copied to the calendar entry in DataManageVM's type list before the
            // shared select-control update is called.
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calendars).SelectedType = vm.SelectedType;
            Common.SelectAllSelecteCtlType();
        }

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
        /// Toggles one row, then recomputes the overall state from the full CalendarFilterList, not
        /// only the shown Items. Example: with 5 rows of which 2 end up selected, neither count
        /// equals 5, so PartSelect is set on both this model and the DataManageVM entry.
        /// </summary>
        private void SelectData(object para)
        {
            var item = para as CalendarModel;
            if (item.IsSelected)
            {
                item.IsSelected = false;
            }
            else
            {
                item.IsSelected = true;
            }

            var wclData = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calendars);
            var selectedCount = CalendarVM.Instance.CalendarFilterList.Count(x => x.IsSelected == true);
            var unselectedCount = CalendarVM.Instance.CalendarFilterList.Count(x => x.IsSelected == false);
            var totalCount = CalendarVM.Instance.CalendarFilterList.Count;
            // The all-selected check runs first, so with an empty list both counts equal zero and
            // AllSelect is chosen.
            if (selectedCount == totalCount)
            {
                wclData.SelectedType = DataSelectedType.AllSelect;
                CalendarVM.Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unselectedCount == totalCount)
            {
                wclData.SelectedType = DataSelectedType.UnSelect;
                CalendarVM.Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                wclData.SelectedType = DataSelectedType.PartSelect;
                CalendarVM.Instance.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }
        #region 搜索
        /// <summary>
        /// CanExecute rejects only a null parameter; the method itself also returns early when the
        /// parameter is not a FilterModel.
        /// </summary>
        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (o) =>
                    {
                        return o != null;
                    });
                }
                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// Items is emptied on the calling thread before the guard, so an early return leaves
        /// nothing shown and no view swap happens.
        /// </summary>
        private void SelectionFilter(object para)
        {
            var item = para as FilterModel;
            Items?.Clear();
            if (item == null || CalendarFilterList == null || CalendarFilterList.Count == 0)
            {
                return;
            }
            // The filter code and key are copied into locals, so the background run uses the
            // values from the moment the command fired even if SearchKey changes while it waits.
            var filter = item.FilterType;
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => OnSelectionFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this instance, and the text-change method uses the same lock.
        /// Filter runs from either trigger therefore execute one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Exceptions from filtering are caught and dropped, so a failed run leaves Items as
            // the command cleared it.
            try
            {
                var count = 0;
                // The codes come from InitFilterList: "0" shows all, "1" deleted rows and "2"
                // existing rows. Any other code leaves count at 0, which leads to the no-result
                // view.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = CalendarFilterList.Count;
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            // Items is replaced with a new collection built from the whole list
                            // rather than filled in place.
                            Items = new BindableCollection<CalendarModel>(CalendarFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The Where query is lazy: Count evaluates it on the worker thread, and
                        // the collection constructor evaluates it again on the UI thread.
                        var tempItems = CalendarFilterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = CalendarFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Case-insensitive match across all displayed text fields. The date strings
                    // are not lowered, only the key. A null Title, Location, URL, Calendar,
                    // Invited or Note counts as no match for that field.
                    var datas = CalendarFilterList.Where(x => x.Title?.ToLower().Contains(searchKey.ToLower()) == true
                    || TimeHelper.ToStr(x.StartTime).Contains(searchKey.ToLower())
                    || TimeHelper.ToStr(x.EndTime).Contains(searchKey.ToLower())
                    || x.Location?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.URL?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Calendar?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Invited?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Note?.ToLower().Contains(searchKey.ToLower()) == true
                    );
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The deleted or existing split is applied on top of the search matches,
                        // so a row must meet both conditions.
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                }
                // Dispatcher items queued at the same priority run in order, so this block sees
                // the Items assigned just above. Zero matches swap in the no-result view;
                // otherwise a fresh CalendarView bound to this model picks up the replaced Items.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new CalendarView { DataContext = Instance };
                        // Selects the first shown row, or null when Items is empty.
                        SelectedItem = Items?.FirstOrDefault();
                    }
                });
            }
            catch (Exception ex)
            { }
        }

        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (o) =>
                    {
                        return o != null;
                    });
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Same flow as SelectionFilter for the text-change trigger: clear Items, check the input,
        /// copy the filter and key, then filter on a worker task.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var item = para as FilterModel;
            Items?.Clear();
            if (item == null || CalendarFilterList == null || CalendarFilterList.Count == 0)
            {
                return;
            }
            var filter = item.FilterType;
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// The body matches OnSelectionFilter step for step, so any change to the filter or search
        /// rules has to be made in both methods to keep the two triggers consistent.
        /// </summary>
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
                        count = CalendarFilterList.Count;
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(CalendarFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = CalendarFilterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = CalendarFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Same field-by-field match as OnSelectionFilter: lowered text fields, plus
                    // formatted start and end times checked against the lowered key.
                    var datas = CalendarFilterList.Where(x => x.Title?.ToLower().Contains(searchKey.ToLower()) == true
                     || TimeHelper.ToStr(x.StartTime).Contains(searchKey.ToLower())
                    || TimeHelper.ToStr(x.EndTime).Contains(searchKey.ToLower())
                    || x.Location?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.URL?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Calendar?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Invited?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Note?.ToLower().Contains(searchKey.ToLower()) == true
                    );
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<CalendarModel>(tempItems);
                        });
                    }
                }
                // Queued after the Items assignment, so the first row selected here comes from the
                // new collection.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new CalendarView { DataContext = Instance };
                        SelectedItem = Items?.FirstOrDefault();
                    }
                });
            }
            catch (Exception ex)
            { }
        }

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
        /// Only the key is reset and bindings notified; Items stays as it is until a filter command
        /// runs again.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// Rebuilds the three filter entries, reusing the list if it already exists, and selects
        /// the first, show all. It reads Instance, which during first creation is already this
        /// object.
        /// </summary>
        private void InitFilterList()
        {
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }
            // These FilterType strings are the codes the filter methods compare against, so a
            // change here needs the same change there.
            Instance.FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            Instance.SelectedFilterItem = Instance.FiltersItems.First();
            //添加语言切换监听
            var languageService = IoC.Get<ILanguageService>();
            if (languageService != null)
            {
                // Removing the handler before adding it keeps a single subscription even if this
                // method runs more than once.
                languageService.LanguageChangedEvent -= LanguageChangedEventHandler;
                languageService.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }
        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs e)
        {
            // Refresh is called on whichever collection Items currently holds; CalendarFilterList
            // is not touched.
            Items.Refresh();
        }
    }
}
