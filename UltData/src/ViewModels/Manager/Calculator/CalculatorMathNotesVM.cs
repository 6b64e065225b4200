/*
 * Keeps one shared view model for the calculator math notes list: the full set of notes, the
 * filtered subset on screen, filter choices, a search key and the checkbox selection state.
 * Checkbox and select-all commands flip each note's IsSelected and work out an overall state (all,
 * part, none). That state is copied onto the matching entry in DataManageVM.Instance.DataTypeItems
 * before Common.SelectAllSelecteCtlType runs. Filter commands clear Items, filter NoteFilterList
 * on a worker task, and post to the UI dispatcher to replace Items and pick the view DataManageVM
 * shows. NoteFilterList must be filled before filtering does anything beyond clearing Items.
 */
using AppService;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using AppService.VVM;
using UltData.ViewModels.Manager.Note;
using System.Linq;
using TS.MvvmLight.Command;
using UltData.ViewModels.Manager.Photos;
using UltData.Views.Manager.Calculator;
using System.Runtime.CompilerServices;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Enum;
using UltData.Views.Content;
using AppService.Component;
using UltData.Helper;

namespace UltData.ViewModels.Manager.Calculator
{
    /// <summary>
    /// Used through the static Instance, so the notes, filters and selection state are shared by
    /// every caller.
    /// </summary>
    public class CalculatorMathNotesVM : ViewModelBase
    {
        private static CalculatorMathNotesVM _instance = null;
        private static readonly object _lockObj = new object();
        public static CalculatorMathNotesVM Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // creating one.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new CalculatorMathNotesVM();
                            // _instance is assigned before this call because InitFilterList reads
                            // Instance. With _instance set, that read returns at the first null
                            // check instead of building another object.
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// Fixed values with no backing state: deleted data is always reported as present and
        /// printing as unavailable.
        /// </summary>
        public bool HasDeleteData
        {
            get { return true; }
        }
        public bool CanPrintData
        {
            get { return false; }
        }

        private string uuid;
        private bool _isRegistered = false;
        /// <summary>
        /// Caches the registration result per backup UUID. The getter calls
        /// RegisterLimitHelper.isRegDeviceLimit again only when
        /// DataSelectVM.Instance.iTunesBackupUUID differs from the UUID it last saw. The getter
        /// never raises a change notification.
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
                // Flipping only when the two values differ leaves _isRegistered equal to the
                // helper's result, the same as assigning it.
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                    _isRegistered = !_isRegistered;
                return _isRegistered;
            }
            set
            {
                // Clearing the cached UUID makes the next get query the helper again, unless the
                // current backup UUID is also null. A value set here lasts only until that read;
                // for example, setting true and then reading with a UUID the helper rejects yields
                // false.
                uuid = null;
                if (_isRegistered == value)
                    return;
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        /// <summary>
        /// Auto-properties: assigning these raises no change notification from this class.
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }
        /// <summary>
        /// The full unfiltered note set. The filter methods read it, and SelectData counts
        /// selection over it rather than over Items.
        /// </summary>
        public List<NoteModel> NoteFilterList { get; set; } = new List<NoteModel>();
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
        string _searchKey = string.Empty;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }
        public NoteModel SelectedItem { get; set; }
        /// <summary>
        /// The notes on screen. The filter methods replace this with a new collection on the UI
        /// thread rather than changing it in place.
        /// </summary>
        public BindableCollection<NoteModel> Items { get; set; } = new BindableCollection<NoteModel>();
        DataSelectedType _selectedType = DataSelectedType.UnSelect;
        /// <summary>
        /// Overall checkbox state for the list, kept in step with the matching DataManageVM entry
        /// by SelectAll and SelectData.
        /// </summary>
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                this.RaisePropertyChanged("SelectedType");
            }
        }

        private RelayCommand _selectItemCommand;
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
        /// A parameter that is not a NoteModel sets SelectedItem to null.
        /// </summary>
        private void SelectItem(object para)
        {
            NoteModel item = para as NoteModel;
            SelectedItem = item;
        }

        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // CanExecute needs a non-null parameter, and SelectAll expects that parameter
                    // to be this view model itself.
                    _selectAllCommand = new RelayCommand(SelectAll, (o) => { return o != null; });
                }
                return _selectAllCommand;
            }
        }
        private void SelectAll(object para)
        {
            CalculatorMathNotesVM vm = para as CalculatorMathNotesVM;
            // Toggles by current state: AllSelect unchecks everything, while UnSelect or
            // PartSelect checks everything. The loops go over Items, so only notes matching the
            // current filter change; hidden notes keep their flags.
            if (vm.SelectedType == DataSelectedType.AllSelect)
            {
                vm.SelectedType = DataSelectedType.UnSelect;
                foreach (var item in vm.Items)
                {
                    NoteModel data = item as NoteModel;
                    if (data != null)
                    {
                        data.IsSelected = false;
                    }
                }
            }
            else if (vm.SelectedType == DataSelectedType.UnSelect ||
                     vm.SelectedType == DataSelectedType.PartSelect)
            {
                vm.SelectedType = DataSelectedType.AllSelect;
                foreach (var item in vm.Items)
                {
                    NoteModel data = item as NoteModel;
                    if (data != null)
                    {
                        data.IsSelected = true;
                    }
                }
            }
            // Expects DataTypeItems to hold an entry whose SwitchType is CalculatorMathNotes; the
            // next line writes to that entry without a null check.
            var modelNote = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalculatorMathNotes);
            modelNote.SelectedType = vm.SelectedType;
            // Runs only after the entry's SelectedType is updated, so it sees the new state.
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
        /// Toggles one note, then recounts over the whole NoteFilterList to set the overall state.
        /// Example: 5 notes with 2 checked gives PartSelect, 5 gives AllSelect, 0 gives UnSelect.
        /// An empty list gives AllSelect, because 0 selected equals 0 total.
        /// </summary>
        private void SelectData(object para)
        {
            NoteModel model = para as NoteModel;
            if (model.IsSelected)
                model.IsSelected = false;
            else
                model.IsSelected = true;
            var vm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalculatorMathNotes);
            // Instance and this are the same object, since the class is used as a singleton.
            var SelectCount = Instance.NoteFilterList.Count(x => x.IsSelected);
            var UnSelectCount = Instance.NoteFilterList.Count(x => !x.IsSelected);
            var AllCount = Instance.NoteFilterList.Count;
            if (SelectCount == AllCount)
            {
                vm.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (UnSelectCount == AllCount)
            {
                vm.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                vm.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;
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
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (o) => { return o != null; });
                }
                return _selectionFilterCommand;
            }
        }
        /// <summary>
        /// Items is cleared at once on the calling thread. If there is no filter or no notes, the
        /// method returns with Items empty and the current view unchanged.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel model = para as FilterModel;
            Items?.Clear();
            if (model == null || NoteFilterList == null || NoteFilterList.Count == 0) return;
            // The filter code and search key are copied before the task starts, so later edits to
            // SearchKey do not change this run.
            var filter = model.FilterType;
            var searchKey = SearchKey;
            // The filtering runs off the UI thread. Each change to Items or to the view goes
            // through the dispatcher.
            Task.Factory.StartNew(() => { this.OnSelectionFilter(filter, searchKey); }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks on this instance for the whole method, so overlapping filter runs
        /// execute one at a time. Their dispatcher posts still run later, in the order they were
        /// queued.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Exceptions thrown while filtering are swallowed and leave the view as it was. Errors
            // inside the dispatcher callbacks happen later and are not caught here.
            try
            {
                int count = 0;
                // With no search key, filter codes "0", "1" and "2" (set up in InitFilterList)
                // show all, deleted-only or existing-only notes. Any other code leaves count at 0
                // and Items untouched, so the no-result view is shown.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = NoteFilterList.Count;
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(NoteFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The Where query is lazy. It runs once here for the count and again on
                        // the UI thread when the collection is built.
                        var tempItems = NoteFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });

                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = NoteFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }

                }
                else
                {
                    // A note matches if its title or any note item's content contains the key,
                    // ignoring case. It also matches if its TimeHelper.ToStr date text contains
                    // the lowercased key; that text is not lowercased. Example: key "Sum" matches
                    // a title "Daily sum".
                    var datas = NoteFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || TimeHelper.ToStr(x.DateTime, null).Contains(searchKey.ToLower()) || x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                       {
                           Items = new BindableCollection<NoteModel>(datas);
                       });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });

                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }

                }
                // Posted after the Items update, so the view switches once the new collection is
                // in place. A count of 0 shows SearchWithNoResult bound to this instance; any
                // other count shows a new CalculatorMathNotesView.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new CalculatorMathNotesView();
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
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (o) => { return o != null; });
                }
                return _textChangeFilterCommand;
            }
        }
        /// <summary>
        /// Runs the same clear-then-filter steps as SelectionFilter, but is bound to a separate
        /// command.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel model = para as FilterModel;
            Items?.Clear();
            if (model == null || NoteFilterList == null || NoteFilterList.Count == 0) return;
            var filter = model.FilterType;
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => { this.OnTextChangeFilter(filter, searchKey); }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Same body as OnSelectionFilter: the same filter codes, search matching, count and view
        /// choice.
        /// </summary>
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
                        count = NoteFilterList.Count;
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(NoteFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = NoteFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });

                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = NoteFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }

                }
                else
                {
                    // Same matching rule as in OnSelectionFilter: title and item content compared
                    // in lower case, date text compared as produced.
                    var datas = NoteFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || TimeHelper.ToStr(x.DateTime, null).Contains(searchKey.ToLower()) || x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });

                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                }
                // A count of 0 here, including an unknown filter code, shows the no-result view.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new CalculatorMathNotesView();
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
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                }
                return _clearSearchKeyCommand;
            }
        }
        /// <summary>
        /// Only resets the key and raises its change notification; it does not rerun a filter.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        //过滤下拉菜单初始化
        private void InitFilterList()
        {
            // Reuses an existing list by clearing it, so repeated calls leave exactly three
            // options.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
                Instance.FiltersItems.Clear();

            // These FilterType strings are the codes the filter methods match against.
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // The default selection is the first option, the show-all code "0".
            SelectedFilterItem = FiltersItems.First();

        }

    }
}
