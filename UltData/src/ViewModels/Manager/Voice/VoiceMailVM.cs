/*
 * Singleton that holds every loaded voicemail in VoiceMailFilterList and the displayed subset in
 * Items, together with the filter options, the search text and the all/part/none selection state.
 * Checking items or toggling select-all updates each model's IsSelected, then recomputes a
 * tri-state value that is mirrored into DataManageVM's Voicemails entry. The filter and search
 * commands clear Items, copy the filter code and search text, and filter on a background task. The
 * result is posted back to the UI dispatcher, which then shows either VoiceMailView or
 * SearchWithNoResult. The filter list is built once, when the singleton is first created.
 */
using AppService.Component;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Note;
using UltData.Views.Manager.Voice;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TS.MvvmLight.Command;
using AppService.VVM;

namespace UltData.ViewModels.Manager.Voice
{
    public class VoiceMailVM : ViewModelBase
    {
        #region Single case
        /// <summary>
        /// Double-checked locking. _instance is assigned before InitFilterList runs, so the
        /// Instance reads inside InitFilterList return this same object instead of building a
        /// second one.
        /// </summary>
        private static VoiceMailVM _instance;
        private static readonly object _lockObj = new object();

        public static VoiceMailVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new VoiceMailVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Both capability flags are constant false for voicemails.
        /// </summary>
        public bool HasDeleteData => false;

        public bool CanPrintData => false;

        /// <summary>
        /// Caches the backup UUID whose registration status _isRegistered currently reflects.
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        public bool IsRegistered
        {
            get
            {
                // The limit check is queried again only when the current backup UUID differs from
                // the cached one. This getter raises no change notification.
                if (uuid != DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    var res = RegisterLimitHelper.isRegDeviceLimit(uuid);
                    // Flipping the flag when it differs from res has the same effect as assigning
                    // res.
                    if (_isRegistered != res)
                        _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing the cached UUID makes the next read query the check again. When the
                // current backup UUID is non-null, that result replaces the value set here.
                uuid = null;
                if (_isRegistered == value)
                    return;
                _isRegistered = value;
                RaisePropertyChanged(nameof(IsRegistered));
            }
        }

        /// <summary>
        /// Analysis completed
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        #region Filter

        /// <summary>
        /// Filled by InitFilterList with the codes "0" (all), "1" (deleted) and "2" (existing).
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
                RaisePropertyChanged(nameof(SearchKey));
            }
        }
        #endregion

        /// <summary>
        /// Selected item
        /// </summary>
        public VoiceMailModel SelectedItem { get; set; }

        /// <summary>
        /// Starts as UnSelect. SetDataChecked and SelectAll keep it in step with the models'
        /// IsSelected flags.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;

        /// <summary>
        /// Selection state
        /// </summary>
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged(nameof(SelectedType));
            }
        }

        RelayCommand _setDataCheckedCommand;

        public RelayCommand SetDataCheckedCommand =>
            _setDataCheckedCommand ?? (_setDataCheckedCommand = new RelayCommand(
                                           (para) =>
                                           {
                                               SelectItem(para as VoiceMailModel);
                                           }));

        /// <summary>
        /// Only records the focused item. It changes neither IsSelected nor the tri-state
        /// selection.
        /// </summary>
        private void SelectItem(VoiceMailModel para)
        {
            SelectedItem = para;
        }


        RelayCommand _selectAllCommand;

        /// <summary>
        /// Can run only with a non-null parameter, which SelectAll expects to be a VoiceMailVM.
        /// </summary>
        public RelayCommand SelectAllCommand =>
            _selectAllCommand
            ?? (_selectAllCommand = new RelayCommand(
                (para) =>
                {
                    SelectAll(para);
                }, o => o != null));

        /// <summary>
        /// Select all
        /// </summary>
        /// <param name="para"></param>
        void SelectAll(object para)
        {
            var vm = para as VoiceMailVM;
            // Select-all works as a toggle. All selected clears everything, while none selected,
            // a partial selection or the enum default selects everything.
            if (vm.SelectedType == DataSelectedType.AllSelect)
            {
                //Now all the selections become non-selections
                vm.SelectedType = DataSelectedType.UnSelect;
                // This loops over the full VoiceMailFilterList, not Items, so records hidden by
                // the current filter are deselected as well.
                foreach (VoiceMailModel item in vm.VoiceMailFilterList)
                {
                    if (item != null)
                        item.IsSelected = false;
                }
            }
            else if (vm.SelectedType == default(DataSelectedType) || vm.SelectedType == DataSelectedType.UnSelect || vm.SelectedType == DataSelectedType.PartSelect)
            {
                //Now all the deselect becomes select
                vm.SelectedType = DataSelectedType.AllSelect;
                foreach (VoiceMailModel item in vm.VoiceMailFilterList)
                {
                    if (item != null)
                        item.IsSelected = true;
                }
            }
            // The Voicemails entry in DataManageVM's type list is given the same tri-state value,
            // so the category checkbox matches the list.
            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Voicemails);
            model.SelectedType = vm.SelectedType;
            Common.SelectAllSelecteCtlType();
        }

        RelayCommand _checkedCommand;

        public RelayCommand CheckedCommand =>
            _checkedCommand ?? (_checkedCommand = new RelayCommand(
                                    (para) =>
                                    {
                                        SelectData(para);
                                    }));

        /// <summary>
        /// Toggles the clicked model. SelectedItem follows the last item checked and becomes null
        /// on an uncheck, even if other items remain checked.
        /// </summary>
        private void SelectData(object para)
        {
            var model = para as VoiceMailModel;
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
            SetDataChecked();
        }

        /// <summary>
        /// Derives the tri-state value by counting IsSelected over the full list. Example: 5
        /// records, 2 checked gives PartSelect. With an empty list, 0 selected equals the total of
        /// 0, so the first branch wins and the result is AllSelect.
        /// </summary>
        public void SetDataChecked()
        {
            var dataType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Voicemails);
            var result = Instance.VoiceMailFilterList.Count(x => x.IsSelected);
            var resultNotSelect = Instance.VoiceMailFilterList.Count(x => x.IsSelected == false);
            var total = Instance.VoiceMailFilterList.Count;
            if (result == total)
            {
                dataType.SelectedType = DataSelectedType.AllSelect;
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (resultNotSelect == total)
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

        RelayCommand _selectionFilterCommand;

        public RelayCommand SelectionFilterCommand =>
            _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(
                                            (para) =>
                                            {
                                                SelectionFilter(para);
                                            }, o => o != null));

        /// <summary>
        /// Items is cleared synchronously on the calling thread. The filter code and search text
        /// are copied before the task starts, so edits made while it runs don't change this pass.
        /// </summary>
        private void SelectionFilter(object para)
        {
            var filterModel = para as FilterModel;
            Items?.Clear();
            if (filterModel == null || VoiceMailFilterList == null || VoiceMailFilterList.Count == 0)
            {
                return;
            }

            var filter = filterModel.FilterType;
            var searchKey = SearchKey;

            // The filtering runs off the UI thread. Every change to Items or to the view is posted
            // back through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Screening method
        /// </summary>
        /// <param name="filter">Filter Type</param>
        /// <param name="searchKey">Search Content</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // Synchronized locks on this instance, so overlapping filter runs execute one after
            // another. Their dispatched updates still land in queue order. A filter code other
            // than "0", "1" or "2" leaves count at 0 and leads to the no-result view. Any
            // exception ends the run silently, without posting a view change.
            try
            {
                var count = 0;

                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = VoiceMailFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(VoiceMailFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = VoiceMailFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = VoiceMailFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Matches the search text case-insensitively against the sender, the
                    // DateTime's default ToString form and the duration. A record matches if any
                    // one of them contains it.
                    var datas = VoiceMailFilterList.Where(x =>
                     x.Sender.ToLower().Contains(searchKey.ToLower()) ||
                     x.DateTime.ToString().ToLower().Contains(searchKey.ToLower()) ||
                     x.Duration.ToLower().Contains(searchKey.ToLower()));

                    if (filter.Equals("0"))
                    {
                        // The query is deferred. Count() enumerates it here on the worker thread,
                        // and the ObservableCollection constructor enumerates it again on the UI
                        // thread.
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                }
                // Posted after the Items assignment, so the view is chosen from the count computed
                // on the worker. The no-result view takes this singleton as its DataContext so the
                // search box stays bound.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new VoiceMailView();
                    }
                });
            }
            catch (Exception)
            {
                return;
            }
        }

        RelayCommand _textChangeFilterCommand;

        public RelayCommand TextChangeFilterCommand =>
            _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(
                                             (para) =>
                                             {
                                                 TextChangeFilter(para);
                                             }, o => o != null));

        /// <summary>
        /// Same preparation as SelectionFilter, for changes to the search text.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var filterModel = para as FilterModel;
            Items?.Clear();
            if (filterModel == null || VoiceMailFilterList == null || VoiceMailFilterList.Count == 0)
            {
                return;
            }

            var filter = filterModel.FilterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Search box input real-time screening method
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            // Follows OnSelectionFilter except for the search branch. Dates there are matched
            // through TimeHelper.ToStr instead of ToString, and the text compared is read from the
            // SearchKey property, while the empty check uses the searchKey argument.
            try
            {
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = VoiceMailFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(VoiceMailFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = VoiceMailFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = VoiceMailFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // SearchKey is read inside the lambda, so each comparison uses the property's
                    // value at the time the query is enumerated.
                    var datas = VoiceMailFilterList.Where(x =>
                     x.Sender.ToLower().Contains(SearchKey.ToLower()) ||
                     TimeHelper.ToStr(x.DateTime, null).ToLower().Contains(SearchKey.ToLower()) ||
                     x.Duration.ToLower().Contains(SearchKey.ToLower()));

                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<VoiceMailModel>(tempItems);
                        });
                    }
                }
                // Chooses the result view the same way as the selection filter, based on the match
                // count.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new VoiceMailView();
                    }
                });
            }
            catch (Exception)
            {
                return;
            }
        }

        RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand =>
            _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(
                                           ClearSearchKey));

        /// <summary>
        /// Clear content in the search box
        /// </summary>
        /// <param name="para"></param>
        private void ClearSearchKey(object para)
        {
            // Only resets the text. This method does not filter again.
            SearchKey = string.Empty;
        }

        /// <summary>
        /// The source list that every filter pass and selection count reads. Items is rebuilt from
        /// it.
        /// </summary>
        public List<VoiceMailModel> VoiceMailFilterList
        {
            get;
            set;
        } = new List<VoiceMailModel>();

        /// <summary>
        /// Each filter pass replaces this collection with a new one rather than editing it in
        /// place.
        /// </summary>
        public ObservableCollection<VoiceMailModel> Items { get; set; } =
            new ObservableCollection<VoiceMailModel>();

        /// <summary>
        /// Filter initialization
        /// </summary>
        private void InitFilterList()
        {
            // Reuses and clears an existing list, so calling this again leaves exactly the three
            // filter entries without duplicates. The labels come from the language service.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "0",
                FilterName = Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "1",
                FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "2",
                FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted")
            });

            // The initial filter is "0", which shows all records.
            SelectedFilterItem = FiltersItems.First();
        }
    }
}
