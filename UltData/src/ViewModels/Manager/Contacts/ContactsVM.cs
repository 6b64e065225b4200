/*
 * Backs the contacts page as a lazily created singleton. ContactsFileterList holds the full set of
 * contacts, and Items holds the subset the view shows. The filter and text-change commands take a
 * snapshot of the chosen filter type ("0" all, "1" deleted, "2" existing) and the search key, run
 * the matching on a background task, and post the new collection, the selected contact and the
 * page view back to the UI dispatcher. Selecting a contact in the recovery modes links it to call
 * records from CallVM by phone number, while ticking a contact recomputes the all/part/none state
 * of the Contacts entry in DataManageVM. Objects should come from Instance, because only that path
 * fills the filter list and hooks the language-change event that flips IsChangedLanguge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Views.Manager.Contact;
using UltData.ViewModels.Manager.Call;
using System.Collections.ObjectModel;
using UltData.ViewModels.Manager.Photos;
using AppService.Component;
using System.Windows;
using UltDataLibs.DataAnalysis;
using AppService.Core;
using UltData.Helper;
using UltData.Views.Content;
using UltData.ViewModels.RecoverFromDevice;
using AppService.VVM;
using MVVM = AppService.VVM;
using UltData.ViewModels;
using System.Runtime.CompilerServices;

namespace UltData.ViewModels.Manager.Contacts
{
    /// <summary>
    /// Filter results are assigned to Items only inside Dispatcher callbacks, after the matching
    /// has run on a thread-pool task.
    /// </summary>
    public class ContactsVM : MVVM.ViewModelBase
    {
        /// <summary>
        /// Resolved from IoC in InitFilterList and kept so the handler can be detached before it is
        /// attached again.
        /// </summary>
        ILanguageService _languageService;
        #region Property

        /// <summary>
        /// The full contact set that every filter and the selection counts read from. Only its
        /// elements' IsSelected flags change in this class, never the list itself.
        /// </summary>
        public List<ContactModel> ContactsFileterList { get; set; } = new List<ContactModel>();
        /// <summary>
        /// What the list view shows. The filters replace the whole collection rather than editing
        /// it in place.
        /// </summary>
        public ObservableCollection<ContactModel> Items { get; set; } = new ObservableCollection<ContactModel>();
        /// <summary>
        /// Used only to guard the first creation of the singleton.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static ContactsVM _instance = null;
        /// <summary>
        /// Double-checked creation: the outer check avoids locking once the object exists, and the
        /// inner check stops two threads that both saw null from building two objects.
        /// InitFilterList runs inside the lock after _instance is set, so its own uses of Instance
        /// return this new object instead of recursing.
        /// </summary>
        public static ContactsVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ContactsVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        private bool _isChangedLanguge;
        /// <summary>
        /// Its value only alternates. The language handler flips it on every language change, so
        /// bindings that watch it get a PropertyChanged each time.
        /// </summary>
        public bool IsChangedLanguge
        {
            get { return _isChangedLanguge; }
            set
            {
                _isChangedLanguge = value;
                this.RaisePropertyChanged("IsChangedLanguge");
            }
        }
        /// <summary>
        /// Backup UUID for which _isRegistered was last checked. Null forces a fresh check on the
        /// next get, unless the current UUID is also null.
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        /// <summary>
        /// The getter caches the registration check per backup. While DataSelectVM's
        /// iTunesBackupUUID is unchanged it returns the stored flag; when the UUID changes it
        /// records the new one and asks RegisterLimitHelper again. It raises no PropertyChanged
        /// even when the flag changes.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                else
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                }
                // Flipping the cached flag when it differs from the helper's answer has the same
                // effect as assigning that answer.
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get query the helper again, so a value set here
                // holds only until then if the helper reports otherwise.
                uuid = null;
                // An unchanged value returns without notification, but uuid has already been
                // cleared above.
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
        /// These are fixed answers, not computed: this page always reports deleted data and never
        /// allows printing.
        /// </summary>
        public bool HasDeleteData => true;
        public bool CanPrintData => false;
        /// <summary>
        /// InitFilterList fills this with exactly three entries, and SelectedFilterItem starts on
        /// the first one, type "0".
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
        /// <summary>
        /// Starts empty, so the filters take the no-search path until text is entered.
        /// </summary>
        private string _searchKey = string.Empty;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }
        /// <summary>
        /// Set by SelectContact and, after each filter run that finds results, to the first shown
        /// item.
        /// </summary>
        public ContactModel SelectedContact { get; set; }
        #endregion
        #region Command

        #region SelectContactCommand
        private RelayCommand _selectContactCommand;
        public RelayCommand SelectContactCommand
        {
            get
            {
                if (_selectContactCommand == null)
                    _selectContactCommand = new RelayCommand(SelectContact);
                return _selectContactCommand;
            }
        }

        /// <summary>
        /// Only in the four recovery modes listed below does selecting a contact rebuild its
        /// related calls. In any other mode only SelectedContact changes, and the contact's earlier
        /// RelatedCalls and CanRelateMode stay as they were.
        /// </summary>
        private void SelectContact(object para)
        {
            ContactModel cm = para as ContactModel;
            this.SelectedContact = cm;

            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice ||
            MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes ||
            MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.Backup ||
            MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.History)
            {
                // RelatedCalls is rebuilt from scratch on every selection, so calls from an
                // earlier pass are never kept twice.
                this.SelectedContact.RelatedCalls = new List<AllRelateCalls>();
                foreach (var singlePhone in SelectedContact.ExistPhones)
                {
                    // Numbers match after removing spaces on both sides and ignoring case, so a
                    // call from "+1 555 0100" is linked to a stored phone "+15550100". Other
                    // separators such as dashes or brackets are not removed, so "555-0100" and
                    // "5550100" do not match.
                    var relateCalls = CallVM.Instance.CallFilterList.Where(x => x.Number.Replace(" ", "").Equals(singlePhone.values.Replace(" ", ""), StringComparison.CurrentCultureIgnoreCase));
                    var allRelateCalls = new AllRelateCalls()
                    {
                        phoneNumber = singlePhone.values,
                        details = new List<SingleRelateCall>()
                    };
                    foreach (var relateCall in relateCalls)
                    {
                        // The time is kept as text in a fixed-width, year-first format, and that
                        // is what later lets a plain string sort order the calls by time.
                        SingleRelateCall singleRelateCall = new SingleRelateCall()
                        {
                            dateTime = TimeHelper.ToStr(relateCall.DateTime, "yyyy-MM-dd HH:mm:ss"),
                            callType = relateCall.CallType,
                            duration = relateCall.Duration
                        };
                        allRelateCalls.details.Add(singleRelateCall);
                    }
                    //一个号码无联系号码时不显示
                    if (allRelateCalls.details.Count > 0)
                    {
                        //联系人详情关联通话记录时间显示排序
                        List<SingleRelateCall> sortList = allRelateCalls.details.OrderByDescending(r => r.dateTime).ToList();
                        // Each part of the time string is zero-padded and ordered from year down
                        // to second. Comparing the strings character by character therefore gives
                        // the same order as comparing the times, and descending puts the newest
                        // call first.
                        allRelateCalls.details = sortList;
                        SelectedContact.RelatedCalls.Add(allRelateCalls);
                    }
                }
                // 联系人详情关联通话记录头部展示
                if (SelectedContact.RelatedCalls.Count > 0)
                {
                    // ShowCall lets SwitchRelateMode toggle between the call list and the
                    // overview; None makes that command do nothing for this contact.
                    SelectedContact.CanRelateMode = ContactRelateMode.ShowCall;
                }
                else
                {
                    SelectedContact.CanRelateMode = ContactRelateMode.None;
                }
            }
        }
        #endregion

        #region LeftDownSelectCommand
        private RelayCommand _leftDownSelectCommand;
        /// <summary>
        /// 选择单个联系人
        /// </summary>
        public RelayCommand LeftDownSelectCommand
        {
            get
            {
                if (_leftDownSelectCommand == null)
                {
                    _leftDownSelectCommand = new RelayCommand(SelectData);
                }
                return _leftDownSelectCommand;
            }
        }
        /// <summary>
        /// 选择单个联系人
        /// </summary>
        private void SelectData(object para)
        {
            ContactModel photoModel = para as ContactModel;
            if (photoModel.IsSelected)
            {
                photoModel.IsSelected = false;
            }
            else
            {
                photoModel.IsSelected = true;
            }

            // Finds the Contacts entry among DataManageVM's data types. Its SelectedType holds the
            // category checkbox state.
            var tempdata = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Contacts);
            // Counts come from ContactsFileterList, the full list, not from the filtered Items, so
            // a filter that hides contacts does not change the result. With 3 of 10 ticked the
            // state is PartSelect, and with 10 of 10 it is AllSelect. With an empty list both
            // counts are 0, so the first branch picks AllSelect.
            var tempSelectedCount = Instance.ContactsFileterList.Count(x => x.IsSelected);
            var tempTotalCount = Instance.ContactsFileterList.Count;

            if (tempSelectedCount == tempTotalCount)
            {
                tempdata.SelectedType = DataSelectedType.AllSelect;
            }
            else if (tempSelectedCount > 0 && tempSelectedCount < tempTotalCount)
            {
                tempdata.SelectedType = DataSelectedType.PartSelect;
            }
            else if (tempSelectedCount == 0)
            {
                tempdata.SelectedType = DataSelectedType.UnSelect;
            }
            // Runs after SelectedType is updated, so it sees the new state.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region SwitchRelateModeCommand
        private RelayCommand _switchRelateModeCommand;
        public RelayCommand SwitchRelateModeCommand
        {
            get
            {
                if (_switchRelateModeCommand == null)
                    _switchRelateModeCommand = new RelayCommand(SwitchRelateMode);
                return _switchRelateModeCommand;
            }
        }

        /// <summary>
        /// A contact with no related calls stays at None; any other contact alternates between
        /// ShowCall and OverView on each call.
        /// </summary>
        private void SwitchRelateMode(object para)
        {
            ContactModel cm = para as ContactModel;
            if (cm.CanRelateMode == ContactRelateMode.None)
            {
                return;
            }
            cm.CanRelateMode = (cm.CanRelateMode == ContactRelateMode.ShowCall ? ContactRelateMode.OverView : ContactRelateMode.ShowCall);
        }

        #endregion

        #region SelectionFilterCommand
        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                // The can-execute check disables the command when no filter item is passed.
                if (_selectionFilterCommand == null)
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null);
                return _selectionFilterCommand;
            }
        }
        /// <summary>
        /// Items is emptied at once on the calling thread, before the early return, so a missing
        /// filter or an empty source list leaves the view empty rather than stale. The filter type
        /// and search key are read here and passed by value, so the background task works on the
        /// key as it was at the moment of the call, even if SearchKey changes while it runs.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel filterModel = para as FilterModel;
            Items?.Clear();
            if (filterModel == null || ContactsFileterList == null || ContactsFileterList.Count == 0)
            {
                return;
            }
            var filter = filterModel.FilterType;
            var searchKey = this.SearchKey;
            // The matching runs on a thread-pool task. PreferFairness only hints that the
            // scheduler should run tasks roughly in the order they were queued.
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks on this object for the whole call, so overlapping requests run one
        /// after another. This method also waits on OnTextChangeFilter, since both lock the same
        /// instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            // An exception raised during the matching is swallowed, and the final view switch is
            // skipped for that run. Exceptions raised later inside the queued dispatcher callbacks
            // happen on the UI thread and are not caught here.
            try
            {
                // Stays 0 when the filter is none of "0", "1" or "2", which leads to the no-result
                // view at the end.
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ContactsFileterList.Count;
                        // Items is replaced inside the dispatcher because the collection is bound
                        // to the UI. InvokeAsync queues the work and returns, so this thread goes
                        // on without waiting.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(ContactsFileterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // Where is lazy. The query is enumerated once here for the count and again
                        // on the UI thread when the collection is built, so each pass reads
                        // ContactsFileterList as it is at that moment.
                        IEnumerable<ContactModel> tempItems = ContactsFileterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        // Same pattern as the deleted branch, with the condition inverted so that
                        // only existing contacts are kept.
                        IEnumerable<ContactModel> tempItems = ContactsFileterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // The key is lowered once per field, so matching is case-insensitive only
                    // where the field is lowered too. birthday, dates, AlternateBirthday, Tag1,
                    // Tag2, Nickname and PreviousFamilyName are compared as stored, so "ANN"
                    // matches "Ann" in First but not in Nickname. A null name part or phone value
                    // is treated as empty text; every other field and list must be non-null, or the
                    // exception ends up in the empty catch and the view is left unchanged.
                    var datas = ContactsFileterList.Where
                        (x =>
                        x.Data.birthday.Contains(searchKey.ToLower()) ||
                        (x.Data.Last ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        (x.Data.First ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        (x.Data.Middle ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.Note.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.Organization.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.tag.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.addresses.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.addresses.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.socials.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.socials.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.ims.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.ims.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.emails.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.phones.Any(y => (y.values ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.urls.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.phones.Any(y => (y.values ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.relatenames.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.dates.Any(y => y.values.Contains(searchKey.ToLower())) ||
                        x.Data.AlternateBirthday.Contains(searchKey.ToLower()) ||
                        x.Tag1.Contains(searchKey.ToLower()) ||
                        x.Tag2.Contains(searchKey.ToLower()) ||
                        x.Data.Nickname.Contains(searchKey.ToLower()) ||
                        x.Data.PreviousFamilyName.Contains(searchKey.ToLower())
                        );
                    // Search results are narrowed by the same three filter types. datas is lazy
                    // too, so the full search predicate runs once for the count and again when the
                    // UI builds Items.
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
                        IEnumerable<ContactModel> tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        IEnumerable<ContactModel> tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                }

                // Queued after the Items update at the same dispatcher priority, so it runs once
                // Items already holds the new results and SelectedContact can take its first
                // entry.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        // An empty result, including one from an unknown filter type, switches the
                        // page to the no-result view with the singleton as its DataContext.
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        // A new ContactsView is created on every run that finds results, after the
                        // first shown contact is selected.
                        SelectedContact = Items?.FirstOrDefault();
                        DataManageVM.Instance.SelectedDataTypeView = new ContactsView();
                    }
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region TextChangeFilterCommand
        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter,
                        o => o != null);
                return _textChangeFilterCommand;
            }
        }
        /// <summary>
        /// Same checks, snapshot and hand-off as SelectionFilter, ending in OnTextChangeFilter.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel filterModel = para as FilterModel;
            Items?.Clear();
            if (filterModel == null || ContactsFileterList == null || ContactsFileterList.Count == 0)
            {
                return;
            }
            var filter = filterModel.FilterType;
            var searchKey = this.SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Does the same work as OnSelectionFilter and shares its lock on this object, so a
        /// text-change run and a selection run never interleave.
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
                        count = ContactsFileterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(ContactsFileterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        IEnumerable<ContactModel> tempItems = ContactsFileterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        IEnumerable<ContactModel> tempItems = ContactsFileterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Same predicate as in OnSelectionFilter, except that phones are checked once;
                    // the notes there on case and null fields apply here too.
                    var datas = ContactsFileterList.Where
                        (x =>
                        x.Data.birthday.Contains(searchKey.ToLower()) ||
                        (x.Data.Last ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        (x.Data.First ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        (x.Data.Middle ?? string.Empty).ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.Note.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.Organization.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.tag.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.addresses.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.addresses.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.socials.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.socials.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.ims.Any(y => y.keys.Any(z => z.keyValue.ToLower().Contains(searchKey.ToLower()))) ||
                        x.Data.ims.Any(y => y.deleteStr.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.emails.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.phones.Any(y => (y.values ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.urls.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.relatenames.Any(y => y.values.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.dates.Any(y => y.values.Contains(searchKey.ToLower())) ||
                        x.Data.AlternateBirthday.Contains(searchKey.ToLower()) ||
                        x.Tag1.Contains(searchKey.ToLower()) ||
                        x.Tag2.Contains(searchKey.ToLower()) ||
                        x.Data.Nickname.Contains(searchKey.ToLower()) ||
                        x.Data.PreviousFamilyName.Contains(searchKey.ToLower())
                        );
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
                        IEnumerable<ContactModel> tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        IEnumerable<ContactModel> tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<ContactModel>(tempItems);
                        });
                    }
                }

                // As in OnSelectionFilter, this queued step follows the Items update and picks the
                // page view from count.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        SelectedContact = Items?.FirstOrDefault();
                        DataManageVM.Instance.SelectedDataTypeView = new ContactsView();
                    }
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ClearSearchKeyCommand
        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                return _clearSearchKeyCommand;
            }
        }

        /// <summary>
        /// Only clears the text and raises a notification; it does not run a filter itself.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// Rebuilds the filter list in place when it already exists, so calling it again still
        /// yields three entries, not six. The type strings "0", "1" and "2" are the values the
        /// filter methods compare against.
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
            // Names are looked up once here, and a later language change does not rewrite them.
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // Starts on the first entry, type "0", which shows all contacts.
            SelectedFilterItem = FiltersItems.First();

            _languageService = IoC.Get<ILanguageService>();
            // Detaching before attaching keeps exactly one subscription even if InitFilterList
            // runs more than once.
            _languageService.LanguageChangedEvent -= _languageService_LanguageChangedEvent;
            _languageService.LanguageChangedEvent += _languageService_LanguageChangedEvent;
        }

        private void _languageService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // Invoke waits until the UI thread has flipped the flag, so the PropertyChanged it
            // raises happens on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (IsChangedLanguge)
                {
                    IsChangedLanguge = false;
                }
                else
                {
                    IsChangedLanguge = true;
                }
            });
        }

        /// <summary>
        /// Does no setup. Instance calls InitFilterList after construction, and nothing else in
        /// this class does, so an object made directly with new has no filter list and no language
        /// subscription.
        /// </summary>
        public ContactsVM()
        {
        }
        #endregion
    }
}
