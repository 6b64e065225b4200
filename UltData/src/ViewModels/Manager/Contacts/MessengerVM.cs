/*
 * Holds the messenger contact list as a single shared view model: ContactsFileterList is the full
 * source, and Items is what the view shows. The filter and text-change commands capture the chosen
 * filter type and the current search key, then filter on a background task. Each filter run posts
 * its results to the UI dispatcher and switches DataManageVM's current view to either the contacts
 * view or the no-results view. Toggling a contact's selection recomputes the all, part or none
 * state of the Messenger entry in DataManageVM. The first Instance access builds the three filter
 * options and subscribes to language changes, which flip IsChangedLanguge.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager;
using UltData.Views.Manager.Contact;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Contacts
{
    public class MessengerVM : ViewModelBase
    {
        #region global var

        private string _searchKey = string.Empty;
        private ILanguageService _languageService;
        /// <summary>
        /// Set only through the Instance getter's compare-exchange, so only the first instance
        /// stored is ever used.
        /// </summary>
        private static MessengerVM _instance;
        private bool _isChangedLanguge;
        #endregion 

        #region property
        public static MessengerVM Instance
        {
            get
            {
                // Only the call that stores the instance sees null returned, so InitFilterList
                // runs once on that instance; later calls return the stored one.
                if (Interlocked.CompareExchange(ref _instance, new MessengerVM(), null) == null)
                { _instance.InitFilterList(); }
                return _instance;
            }

        }

        /// <summary>
        /// Flips on every language change; bindings can watch the change rather than the value.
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
        /// Always false here, as is CanPrintData below.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return false;
            }
        }

        public bool CanPrintData
        {
            get { return false; }
        }

        /// <summary>
        /// 有缓存
        /// </summary>
        private string uuid;
        /// <summary>
        /// Cached result of the registration check, valid while uuid matches the current backup
        /// UUID.
        /// </summary>
        private bool _isRegistered = false;
        public bool IsRegistered
        {
            get
            {
                // While the backup UUID is unchanged, the cached value is returned without running
                // the check again.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)//uuid不变并IsRegistered没有改变,否则重复读取
                    return _isRegistered;

                uuid = DataSelectVM.Instance.iTunesBackupUUID;

                /*变化*/
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))//需要变化并变化
                    _isRegistered = !_isRegistered;
                // When the UUID has changed, the cached value has been brought in line with
                // isRegDeviceLimit's result for the new UUID, by toggling only when the two
                // differ.
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get run the registration check again, so a value
                // set here can be replaced by that result.
                uuid = null;
                if (_isRegistered == value)
                    return;
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        public bool IsAnalysisCompleted { get; set; } = false;
        /// <summary>
        /// Source list for every filter run; Items is rebuilt from it each time.
        /// </summary>
        public List<ContactModel> ContactsFileterList { get; set; } = new List<ContactModel>();
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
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
        /// Replaced wholesale by each filter run, on the UI thread, rather than edited item by
        /// item.
        /// </summary>
        public ObservableCollection<ContactModel> Items { get; set; } = new ObservableCollection<ContactModel>();



        public ContactModel SelectedContact { get; set; }

        private RelayCommand _selectContactCommand;
        public RelayCommand SelectContactCommand => _selectContactCommand ?? (_selectContactCommand = new RelayCommand(SelectContact));


        /// <summary>
        /// A parameter that is not a ContactModel leaves SelectedContact null.
        /// </summary>
        private void SelectContact(object para)
        {
            ContactModel selectedC = para as ContactModel;
            this.SelectedContact = selectedC;
        }

        private RelayCommand _leftDownSelectCommand;
        public RelayCommand LeftDownSelectCommand => _leftDownSelectCommand ?? (_leftDownSelectCommand = new RelayCommand(SelectData));


        /// <summary>
        /// Toggles the clicked contact, then derives the Messenger entry's tri-state from the whole
        /// source list, not just the visible Items.
        /// </summary>
        private void SelectData(object para)
        {
            ContactModel message = para as ContactModel;
            if (message.IsSelected)
            {
                message.IsSelected = false;
            }
            else
            {
                message.IsSelected = true;
            }

            // The Messenger entry in DataManageVM, whose SelectedType drives that entry's
            // selection state.
            var curDataModelItem = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messenger);
            int countSelected = Instance.ContactsFileterList.Count(x => x.IsSelected);
            int countUnSelected = Instance.ContactsFileterList.Count(x => !x.IsSelected);
            int sum = Instance.ContactsFileterList.Count;

            // With 3 contacts, 3 selected gives AllSelect, 0 gives UnSelect and 1 gives
            // PartSelect. An empty list matches the first test (0 == 0) and counts as AllSelect.
            if (countSelected == sum)
            {
                curDataModelItem.SelectedType = DataSelectedType.AllSelect;
            }
            else if (countUnSelected == sum)
            {
                curDataModelItem.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                curDataModelItem.SelectedType = DataSelectedType.PartSelect;
            }

            // Runs after the entry's state is set, so it sees the new SelectedType.
            Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _selectionFilterCommand;
        /// <summary>
        /// The command can run only with a non-null parameter.
        /// </summary>
        public RelayCommand SelectionFilterCommand =>
                   _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(
                       SelectionFilter, o => o != null));

        /// <summary>
        /// Items is cleared before validation, so an invalid call still empties the visible list.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel info = para as FilterModel;
            Items?.Clear();
            if (info == null || ContactsFileterList == null || ContactsFileterList.Count == 0) return;
            var select = info.FilterType;
            // FilterType and SearchKey are copied before the task starts, so later edits to
            // SearchKey do not affect this run.
            var key = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(select, key);
            }, TaskCreationOptions.PreferFairness);



        }
        /// <summary>
        /// Synchronized locks on this instance, so this method and OnTextChangeFilter run one at a
        /// time and cannot interleave their dispatcher posts.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {

            try
            {
                var count = 0;
                //仅过滤类别
                if (string.IsNullOrEmpty(searchKey))
                {
                    /*清空*/
                    if (filter.Equals("0"))
                    {
                        // Filter "0" shows all contacts, "1" only deleted ones and "2" only
                        // existing ones, matching the options built in InitFilterList. Any other
                        // value leaves count at 0 and shows the no-results view.
                        count = ContactsFileterList.Count;
                        // Items is assigned on the UI thread because bound collections are read
                        // there.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(ContactsFileterList);
                        });

                    }//全部
                    else if (filter.Equals("1"))
                    {
                        // tempItems is a deferred query: it is counted here on the background
                        // thread and enumerated again when the dispatcher builds the collection.
                        var tempItems = ContactsFileterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//已删除
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ContactsFileterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//未删除
                }
                //过滤类别和searchKey
                else
                {
                    // Case-insensitive substring match on last, first or middle name, or any phone
                    // value. A null name part or phone value is treated as empty text.
                    var datas = ContactsFileterList.Where(x =>
                    {
                        //过滤条件：姓名，姓名，中名，任一电话
                        return (x.Data.Last ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || (x.Data.First ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || (x.Data.Middle ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || x.Data.phones.Any(y => (y.values ?? string.Empty).ToLower().Contains(searchKey.ToLower()));
                    });
                    // The search filter is applied first, then the deletion filter. For example,
                    // key "an" matches a First value of "Anna" because both sides are lowercased.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//已删除
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//未删除                   
                }

                // Posted after the Items assignment, so the dispatcher runs it later and the
                // chosen view sees the new Items. count comes from the background count, not from
                // Items.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // DataContext is set to the shared instance so the no-results view binds to
                    // this view model.
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new ContactsView();
                    }
                });
            }
            catch (Exception ex)
            {

            }
        }

        private RelayCommand _textChangeFilterCommand;
        /// <summary>
        /// Same guard as SelectionFilterCommand: a null parameter disables the command.
        /// </summary>
        public RelayCommand TextChangeFilterCommand =>
                    _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(
                        TextChangeFilter, o => o != null));

        /// <summary>
        /// Same flow as SelectionFilter: Items is cleared, the guard returns early, and the filter
        /// type and key are snapshotted for the background run.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel info = para as FilterModel;
            Items?.Clear();
            if (info == null || ContactsFileterList == null || ContactsFileterList.Count == 0) return;
            var select = info.FilterType;
            var key = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(select, key);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Same filtering as OnSelectionFilter under the same instance lock, so both handlers
        /// produce the same Items for the same filter type and key.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {

            try
            {
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    /*清空*/
                    if (filter.Equals("0"))
                    {
                        count = ContactsFileterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(ContactsFileterList);
                        });

                    }//全部
                    else if (filter.Equals("1"))
                    {
                        var tempItems = ContactsFileterList.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//已删除
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ContactsFileterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//未删除
                }
                else
                {
                    // Matches when the key appears, ignoring case, in the last, first or middle
                    // name or in any phone value. Null parts count as empty text.
                    var datas = ContactsFileterList.Where(x =>
                    {

                        //姓名，姓名，中名，任一电话
                        return (x.Data.Last ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || (x.Data.First ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || (x.Data.Middle ?? string.Empty).ToLower().Contains(searchKey.ToLower())
                         || x.Data.phones.Any(y => (y.values ?? string.Empty).ToLower().Contains(searchKey.ToLower()));
                    });
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//已删除
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }//未删除                  
                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new ContactsView();
                    }
                });
            }
            catch (Exception ex)
            {

            }
        }




        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand => _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));

        /// <summary>
        /// Changes only the key; Items is not refiltered here.
        /// </summary>
        private void ClearSearchKey(object para) { SearchKey = string.Empty; }


        #endregion

        #region Contructor
        /// <summary>
        /// Public, so other instances can be created; only the one stored through Instance gets
        /// InitFilterList.
        /// </summary>
        public MessengerVM()
        {

        }
        #endregion

        #region method



        /// <summary>
        /// 初始化筛选list
        /// </summary>
        private void InitFilterList()
        {
            // Reuses the existing list when one is present, so a repeated call still leaves
            // exactly three options.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll"), });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted"), });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted"), });
            // The first option, "0" (show all), is the default selection.
            Instance.SelectedFilterItem = Instance.FiltersItems.First();
            _languageService = IoC.Get<ILanguageService>();
            // Removing the handler before adding it keeps exactly one subscription when this runs
            // more than once.
            _languageService.LanguageChangedEvent -= _languageService_LanguageChangedEvent;
            _languageService.LanguageChangedEvent += _languageService_LanguageChangedEvent;
        }

        /// <summary>
        /// Invoke blocks the raising thread until the flag has flipped on the UI thread.
        /// </summary>
        private void _languageService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (IsChangedLanguge == true)
                {
                    IsChangedLanguge = false;
                }
                else
                {
                    IsChangedLanguge = true;
                }

            });
        }
        #endregion

    }
}
