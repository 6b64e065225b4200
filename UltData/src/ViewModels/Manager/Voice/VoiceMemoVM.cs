/*
 * Holds the voice memo list for the data manager screen as a lazily created singleton.
 * VoiceMemoFilterList is the full set of memos and Items is what the view shows; the filter
 * commands clear Items, then run a background task that builds the matching subset and queues both
 * the new Items and a view swap onto the UI dispatcher. The check commands keep each memo's
 * IsSelected flag, this object's SelectedType and the VoiceMemos entry in
 * DataManageVM.DataTypeItems in step, then call Common.SelectAllSelecteCtlType. InitFilterList
 * supplies the three filter codes the filter methods switch on.
 */
using AppService.VVM;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Views.Content;
using UltData.Views.Manager.Voice;

namespace UltData.ViewModels.Manager.Voice
{
    public class VoiceMemoVM : ViewModelBase
    {
        /// <summary>
        /// Guards creation of the single instance in Instance; the outer null check skips the lock
        /// once the instance exists.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static VoiceMemoVM _instance;
        /// <summary>
        /// Full list of memos; selection, select-all and every filter or search read from this
        /// list, not from Items.
        /// </summary>
        public List<VoiceMemoModel> VoiceMemoFilterList { get; set; } = new List<VoiceMemoModel>();

        /// <summary>
        /// Cleared in place when a filter starts, then replaced by a new collection on the UI
        /// thread once the background filter finishes.
        /// </summary>
        public ObservableCollection<VoiceMemoModel> Items { get; set; } = new ObservableCollection<VoiceMemoModel>();

        public bool HasDeleteData => true;
        public bool CanPrintData => false;
        /// <summary>
        /// Backup UUID for which _isRegistered was last checked; null forces a recheck on the next
        /// read.
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        public bool IsRegistered
        {
            get
            {
                // Returns the cached value while the backup UUID is unchanged. On a new UUID it
                // asks RegisterLimitHelper again and flips the flag if the answer differs, which
                // leaves it equal to that answer; no change notification is raised from the
                // getter.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid means a value set here lasts only until the next read with a
                // non-null backup UUID: the getter then rechecks, so setting true while the helper
                // answers false reads back as false.
                uuid = null;
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        public static VoiceMemoVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new VoiceMemoVM();
                            // Runs inside the lock after _instance is assigned, so the Instance
                            // reads inside InitFilterList return this object instead of creating
                            // another.
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        public bool IsAnalysisCompleted { get; set; }
        public List<Photos.FilterModel> FiltersItems { get; set; }
        public Photos.FilterModel SelectedFilterItem { get; set; }
        private string _searchKey = string.Empty;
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
        public VoiceMemoModel SelectedItem { get; set; }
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

        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                return _setDataCheckedCommand ?? (_setDataCheckedCommand = new RelayCommand(SelectItem));
            }
        }

        private void SelectItem(object para)
        {
            // Only records the memo as SelectedItem; check states and the overall selection state
            // stay unchanged, and a parameter that is not a VoiceMemoModel sets SelectedItem to
            // null.
            VoiceMemoModel model = para as VoiceMemoModel;
            SelectedItem = model;
        }

        private RelayCommand _selectAllCommand;

        public RelayCommand SelectAllCommand
        {
            get
            {
                // Disabled while the parameter is null; SelectAll expects the view model itself as
                // its parameter.
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, (o) =>
                {
                    return o != null;
                }));
            }
        }

        private void SelectAll(object para)
        {
            VoiceMemoVM VM = para as VoiceMemoVM;
            // Acts as a toggle. A fully selected list becomes fully unselected, and a list that is
            // unselected, partly selected or None becomes fully selected. The resulting state is
            // then pushed to the data-type entry below.
            if (VM.SelectedType == DataSelectedType.AllSelect)
            {
                VM.SelectedType = DataSelectedType.UnSelect;
                // Works on the full list, so memos hidden by the current filter or search are
                // unchecked too.
                foreach (VoiceMemoModel model in VM.VoiceMemoFilterList)
                {
                    if (model != null)
                    {
                        model.IsSelected = false;
                    }
                }
            }
            else if (VM.SelectedType == DataSelectedType.None || VM.SelectedType == DataSelectedType.UnSelect || VM.SelectedType == DataSelectedType.PartSelect)
            {
                VM.SelectedType = DataSelectedType.AllSelect;
                // Works on the full list, so memos hidden by the current filter or search are
                // checked too.
                foreach (VoiceMemoModel model in VM.VoiceMemoFilterList)
                {
                    if (model != null)
                    {
                        model.IsSelected = true;
                    }
                }
            }
            // FirstOrDefault is dereferenced directly, so DataTypeItems must already contain a
            // VoiceMemos entry.
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.VoiceMemos).SelectedType = VM.SelectedType;
            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _checkedCommand;

        public RelayCommand CheckedCommand
        {
            get
            {
                return _checkedCommand ?? (_checkedCommand = new RelayCommand(SelectData));
            }
        }


        private void SelectData(object para)
        {
            // Toggles one memo. SelectedItem follows the memo just checked and becomes null
            // whenever a memo is unchecked, even if others stay checked; with no CanExecute check,
            // the parameter must be a VoiceMemoModel.
            VoiceMemoModel model = para as VoiceMemoModel;
            if (model.IsSelected)
            {
                model.IsSelected = false;
                SelectedItem = null;
            }
            else
            {
                model.IsSelected = true;
                SelectedItem = model;
            }
            // Recomputes the overall state from every flag after this single change.
            SetDataChecked();
        }

        public void SetDataChecked()
        {
            // The entry gets the same state as this instance and its FirstOrDefault result is used
            // without a null check, so it must exist.
            DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.VoiceMemos);

            // Counts run over the full list, not the filtered Items; for example 5 memos with 2
            // checked give PartSelect and 5 of 5 give AllSelect.
            int selectedCnt = Instance.VoiceMemoFilterList.Where(x => x.IsSelected == true).Count();
            int unSelectedCnt = Instance.VoiceMemoFilterList.Where(x => x.IsSelected == false).Count();
            int total = Instance.VoiceMemoFilterList.Count;

            // An empty list makes selectedCnt and total both 0, so it reports AllSelect.
            if (selectedCnt == total)
            {
                dataModel.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else
            if (unSelectedCnt == total)
            {
                dataModel.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataModel.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;
            }

            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _selectionFilterCommand;

        public RelayCommand SelectionFilterCommand
        {
            get
            {
                return _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand((o) => SelectionFilter(o), (o) =>
                {
                    return o != null;
                }));
            }
        }

        private void SelectionFilter(object para)
        {
            Photos.FilterModel model = para as Photos.FilterModel;
            // Items is emptied at once on the calling thread; with no filter model or no memos the
            // method returns here, leaving Items empty and the current view in place.
            Items?.Clear();
            if (model == null || VoiceMemoFilterList == null || VoiceMemoFilterList.Count == 0)
            {
                return;
            }
            // The filter code and search text are copied before the task starts, so later edits to
            // SearchKey do not affect this run.
            string filter = model.FilterType;
            string searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks this instance for the whole call, so overlapping runs, including
        /// OnTextChangeFilter which takes the same lock, execute one after another; the lock is
        /// released once the dispatcher calls are queued, not when they run.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Only exceptions on this worker thread are swallowed; the lambdas passed to
            // InvokeAsync run later on the UI thread, outside this try.
            try
            {
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    // Codes come from InitFilterList: "0" shows all, "1" only deleted memos, "2"
                    // only existing ones; any other code leaves count at 0 and Items unset, so the
                    // no-result view is shown.
                    if (filter.Equals("0"))
                    {
                        count = (from o in VoiceMemoFilterList select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(VoiceMemoFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // result is a deferred query: Count enumerates it here on the worker
                        // thread and the collection constructor enumerates it again later on the
                        // UI thread.
                        var result = from o in VoiceMemoFilterList where o.IsDeleted == true select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = from o in VoiceMemoFilterList where o.IsDeleted == false select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                }
                else
                {
                    // Case-insensitive substring search over name, DateTime.ToString() in the
                    // current culture's default format, duration text and size text; the key
                    // "MEMO" matches the name "Memo 1.m4a". A null Name, Duration or Size throws
                    // when the query is enumerated.
                    var data = from o in VoiceMemoFilterList
                               where (o.Name.ToLower().Contains(searchKey.ToLower())
                                           || o.DateTime.ToString().ToLower().Contains(searchKey.ToLower()) ||
                                           o.Duration.ToLower().Contains(searchKey.ToLower()) ||
                                           o.Size.ToLower().Contains(searchKey.ToLower()))
                               select o;

                    if (filter.Equals("0"))
                    {
                        count = (from o in data select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(data);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var result = from o in data where o.IsDeleted == true select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = from o in data where o.IsDeleted == false select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                }
                // Dispatcher operations at the same priority run in order, so the Items assignment
                // queued above is processed before this view swap; a count of 0 shows the
                // no-result view bound to this instance, otherwise a new VoiceMemoView.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Content.SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new VoiceMemoView();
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
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand((o) => TextChangeFilter(o), (o) =>
                {
                    return o != null;
                }));
            }
        }

        private void TextChangeFilter(object para)
        {
            Photos.FilterModel model = para as Photos.FilterModel;
            // Same early exit as SelectionFilter: Items is already cleared when a missing model or
            // empty list stops the method.
            Items?.Clear();
            if (model == null || VoiceMemoFilterList == null || VoiceMemoFilterList.Count == 0)
            {
                return;
            }
            string filter = model.FilterType;
            string searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Same flow as OnSelectionFilter except that the date is matched against
        /// TimeHelper.ToStr(o.DateTime) rather than DateTime.ToString(), so the date text a search
        /// key must contain can differ between the two.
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
                        count = (from o in VoiceMemoFilterList select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(VoiceMemoFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var result = from o in VoiceMemoFilterList where o.IsDeleted == true select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = from o in VoiceMemoFilterList where o.IsDeleted == false select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                }
                else
                {
                    var data = from o in VoiceMemoFilterList
                               where (o.Name.ToLower().Contains(searchKey.ToLower())
                                           || TimeHelper.ToStr(o.DateTime).ToLower().Contains(searchKey.ToLower()) ||
                                           o.Duration.ToLower().Contains(searchKey.ToLower()) ||
                                           o.Size.ToLower().Contains(searchKey.ToLower()))
                               select o;

                    // With a search key, the deleted or existing filter is applied on top of the
                    // search matches.
                    if (filter.Equals("0"))
                    {
                        count = (from o in data select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(data);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var result = from o in data where o.IsDeleted == true select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var result = from o in data where o.IsDeleted == false select o;
                        count = (from o in result select o).Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMemoModel>(result);
                        });
                    }
                }
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Content.SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new VoiceMemoView();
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
                return _clearSearchKeyCommand ??
                       (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }

        private void ClearSearchKey(object para)
        {
            // Only empties the text and raises SearchKey; no filter is re-run from here.
            SearchKey = string.Empty;
        }

        private void InitFilterList()
        {
            // Rebuilds the list on each call, so entries never accumulate.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<Photos.FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }
            // FilterType strings are the codes the filter methods compare with Equals; the display
            // names come from language resources.
            Instance.FiltersItems.Add(new Photos.FilterModel
            {
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            Instance.FiltersItems.Add(new Photos.FilterModel
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });
            Instance.FiltersItems.Add(new Photos.FilterModel
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });
            // The show-all entry is the default choice.
            SelectedFilterItem = FiltersItems.First();
        }
    }
}
