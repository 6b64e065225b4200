using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.WeChat;
using UltDataLibs.DataAnalysis;
using NumberFilterModel = UltData.ViewModels.Manager.Message.NumberFilterModel;

namespace UltData.ViewModels.Manager.WeChat
{
    public class WeChatAccountVM : ViewModelBase
    {
        /// <summary>
        /// Guards the one-time creation in Instance, so two threads that find _instance null at the
        /// same moment still build only one view model.
        /// </summary>
        private static readonly object _lockObj = new object();

        public static WeChatAccountVM Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the object exists,
                // and the inner test stops a second thread that waited on the lock from building
                // another copy.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new WeChatAccountVM();
                            // _instance is assigned before this call, so the Instance read here
                            // returns the new object, and InitFilterList runs once before any
                            // caller gets the singleton.
                            Instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        private static WeChatAccountVM _instance;

        /// <summary>
        /// Cached per backup: the limit check runs again only when the selected iTunes backup UUID
        /// differs from the one last checked, so repeated reads for the same backup cost nothing.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid != UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID;
                    // The cached flag is flipped only when it disagrees with the helper's answer,
                    // so after this block it always equals isRegDeviceLimit for the current UUID.
                    if (_isRegistered != UltData.Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                        _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next read repeat the limit check, so a value set here
                // lasts only until the getter runs again while the backup UUID is non-null.
                uuid = null;
                if (_isRegistered == value)
                    return;
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }

        private string uuid;
        private bool _isRegistered;

        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// Holds the three status filters built by InitFilterList; the filter routines look them up
        /// by FilterType "0", "1" and "2".
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        public FilterModel SelectedFilterItem
        {
            get => _selectedFilterItem;
            set
            {
                _selectedFilterItem = value;
            }
        }

        private FilterModel _selectedFilterItem;

        /// <summary>
        /// Account choices; each SearchCode is matched against ChatListVM.UniqueIdentifyCode to
        /// pick the account whose chats are shown.
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }

        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Empty means no search: both filter routines treat a null or empty key as "show every
        /// chat that passes the status filter".
        /// </summary>
        private string _searchKey = string.Empty;

        public NumberFilterModel NumberSelectedFilter
        {
            get => _numberSelectedFilter;
            set
            {
                _numberSelectedFilter = value;
                RaisePropertyChanged("NumberSelectedFilter");
            }
        }

        private NumberFilterModel _numberSelectedFilter;

        public bool IsShowBusyAnimation
        {
            get => _isShowBusyAnimation;
            set
            {
                _isShowBusyAnimation = value;
                RaisePropertyChanged("IsShowBusyAnimation");
            }
        }

        private bool _isShowBusyAnimation = false;

        /// <summary>
        /// Every loaded account; the filter commands search it by UniqueIdentifyCode to pick
        /// SelectedChatListVM.
        /// </summary>
        public BindableCollection<ChatListVM> AccountItems { get; protected set; } = new BindableCollection<ChatListVM>();
       
        /// <summary>
        /// Account list used for the selection roll-up; its chats' FilterItems are compared against
        /// AllSelect and UnSelect to set the WeChat entry's check state.
        /// </summary>
        public List<ChatListVM> AccountFileterList { get; set; } = new List<ChatListVM>();
        

        #region  Binding

        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (object o) => o != null);
                return _selectionFilterCommand;
            }
        }

        private RelayCommand _selectionFilterCommand;

        private void SelectionFilter(object para)
        {
            // While a scan is running the filter change is dropped, and no list or view is
            // touched.
            if (Equals(ScanResultType.Scanning, UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.ScanResult))
            {
                return;
            }
            if (!(para is UltData.ViewModels.Manager.Photos.FilterModel filterModel)) return;

            var filter = filterModel.FilterType;
            // The account comes from the current account selection, and only the status filter
            // comes from the clicked item.
            var filterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();
            // The search text is copied now, so typing that happens while the background task runs
            // does not change this pass.
            var searchKey = SearchKey;
            // The filtering runs off the UI thread, and OnSelectionFilter hands each collection
            // swap back to the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter,searchKey);
            }, System.Threading.Tasks.TaskCreationOptions.PreferFairness);
        }
        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                if (_selectNumberFilterCommand == null)
                    _selectNumberFilterCommand = new RelayCommand(SelectNumberFilter);
                return _selectNumberFilterCommand;
            }
        }

        private RelayCommand _selectNumberFilterCommand;

        private void SelectNumberFilter(object para)
        {
            if (Equals(ScanResultType.Scanning, UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.ScanResult))
            {
                return;
            }
            if (!(para is NumberFilterModel filterModel)) return;

            // Mirror of SelectionFilter: here the clicked item supplies the account and the
            // current status filter is kept.
            var filter = SelectedFilterItem.FilterType;
            var filterNumber = filterModel.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();
            var searchKey = SearchKey;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, System.Threading.Tasks.TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks the instance, so filter passes started by quick repeated clicks run
        /// one after another and do not interleave their updates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                // A shared switch in Common can turn off all filtering; when it is off nothing
                // changes, not even the counts.
                if (!Common.IsNeedExecuteSearch)
                {
                    return;
                }
                if (SelectedChatListVM == null)
                {
                    return;
                }

                // The counts shown on the filter buttons always cover the whole account and ignore
                // the search text; with 10 chats of which 3 are deleted they read 10, 3 and 7.
                Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount =
               SelectedChatListVM.FilterItems.Count;
                Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount =
                    SelectedChatListVM.FilterItems.Where(x => x.IsDeleted).Count();
                Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount =
                    SelectedChatListVM.FilterItems.Where(x => !x.IsDeleted).Count();
                // The WeChat entry in the data-type list shows the chat total of the selected
                // account.
                var wechatdata = UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.WeChat);
                if (wechatdata != null)
                {
                    wechatdata.TypeDataCount = SelectedChatListVM.FilterItems.Count;
                }

                // count decides the final view; a filter value other than "0", "1" or "2" leaves
                // it at 0 and shows the no-result view.
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = SelectedChatListVM.FilterItems.Count;
                        // Items is replaced on the UI thread because it is bound to the chat list;
                        // the count is worked out first on this background thread.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // This query is lazy: it is enumerated once for the count here and again
                        // on the UI thread when the collection is built.
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }
                else
                {
                    // Search is case-insensitive on names and message fields; the last clause
                    // matches the formatted time against the search text as typed. A missing
                    // field or a data_time that cannot be parsed simply does not match.
                    var datas = SelectedChatListVM.FilterItems
                    .Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower()) ||
                          x.Data.messages.Any(y => (y.data_time ?? string.Empty).Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.contact_name ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.data_time ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.media_backup ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.sub_title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.text ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => (y.title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                          x.Data.messages.Any(y => Helper.TimeHelper.FormattedTimeContains(y.data_time, searchKey))
                          );

                    // datas is lazy as well, so the whole search predicate runs again for each
                    // Count call and again when the dispatcher builds the collection.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }

                // The view switch is queued after the Items swaps, so the dispatcher runs it after
                // them; the no-result view gets this view model as its DataContext.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new WeChatView();
                    }
                });
            }
            catch (Exception)
            {

            }
        }

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (object o) => o != null);
                return _textChangeFilterCommand;
            }
        }

        private RelayCommand _textChangeFilterCommand;

        /// <summary>
        /// Unlike SelectionFilter, this path does not check for a running scan, and it passes the
        /// account code on to the worker.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            if (!(para is UltData.ViewModels.Manager.Photos.FilterModel filterModel)) return;
            var filter = filterModel.FilterType;
            var filterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();
            var searchKey = SearchKey;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, filterNumber, searchKey);
            }, System.Threading.Tasks.TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized, so a fast run of keystrokes runs its searches one at a time against
        /// SelectedChatListVM.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string filterNumber, string searchKey)
        {
            int count = 0;
            // No account matched the selected code, so the no-result view is shown at once and
            // nothing is filtered.
            if (SelectedChatListVM == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult();
                });
                return;
            }
            if (string.IsNullOrEmpty(searchKey))
            {
                if (filter.Equals("0"))
                {
                    count = SelectedChatListVM.FilterItems.Count;
                    // In this case Items is assigned on the background thread itself, while the
                    // other cases go through the dispatcher.
                    SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                }
                else if (filter.Equals("1"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                    });
                }
                else if (filter.Equals("2"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => !x.IsDeleted);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                    });
                }
            }
            else
            {
                // Message-level matching is done by the SQLite helper, which returns the chat ids
                // whose WeChat messages match the key.
                List<string> chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(WeChatMessageModel));
                // Chats whose display name contains the key, compared without case, are added to
                // the database hits; an id may then appear twice, which does not change the
                // Contains test below.
                var displaynames = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())).Select(x => x.ChatId).ToList();
                if (displaynames?.Count > 0)
                {
                    chatids.AddRange(displaynames);
                }
                // When neither the database nor the names give an id, count stays 0 and the
                // no-result view is shown, even if a chat's last-message time would have matched.
                if (chatids?.Count > 0)
                {
                    // A chat is kept if its id was hit or if its last-message time, formatted by
                    // TimeHelper.ToStr, contains the key as typed, with case kept.
                    var datas = SelectedChatListVM.FilterItems
                                            .Where(x => chatids.Contains(x.ChatId) || Helper.TimeHelper.ToStr(x.LastMsgTime).Contains(searchKey));

                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }

            }
            // Invoke blocks until the view is switched, so the synchronized lock is held until
            // then; unlike OnSelectionFilter, no DataContext is set on the no-result view.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (count == 0)
                {
                    UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult();
                }
                else
                {
                    UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new WeChatView();
                }
            });
        }

        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                return _clearSearchKeyCommand;
            }
        }

        private RelayCommand _clearSearchKeyCommand;

        /// <summary>
        /// Only clears the text and notifies the binding; running the filter again is left to the
        /// text-change command.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
        /// <summary>
        /// Set by each filter command before its worker starts; the workers read this property and
        /// not the account code, so a later command can replace it while an earlier pass runs.
        /// </summary>
        public ChatListVM SelectedChatListVM { get; set; }
        public ChatVM SelectedChat { get; set; }
        public RelayCommand LeftDownSelectCommand
        {
            get
            {
                if (_leftDownSelectCommand == null)
                    _leftDownSelectCommand = new RelayCommand(SelectData);
                return _leftDownSelectCommand;
            }
        }

        private RelayCommand _leftDownSelectCommand;

        /// <summary>
        /// Toggles the whole chat: a chat that is AllSelect becomes UnSelect, and one that is
        /// UnSelect or PartSelect becomes AllSelect.
        /// </summary>
        private void SelectData(object para)
        {
            var model = para as ChatVM;
            if (model.SelectedType == DataSelectedType.AllSelect)
            {
                model.SelectedType = DataSelectedType.UnSelect;
                // Notify messages are left alone in both directions, so they never count towards a
                // chat's selection.
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = false);
            }
            else
            {
                model.SelectedType = DataSelectedType.AllSelect;
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = true);
            }
            // The shared checked-state map is updated from the database ids, which covers every
            // non-notify message of the chat, loaded or not.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var messagelist =  SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(model.ChatId, typeof(WeChatMessageModel));
                foreach (var id in messagelist)
                {

                    // The chat's state is read again on each pass of the loop, so a second toggle
                    // made before this task finishes changes the value written for the remaining
                    // ids.
                    if (model.SelectedType == DataSelectedType.AllSelect)
                    {
                        Common.IMMessageCheckedStateDic[IMType.WeChat][id] = true;
                    }
                    else
                    {
                        Common.IMMessageCheckedStateDic[IMType.WeChat][id] = false;
                    }
                }

            });
            //所有类型
            var selectedchat = Instance.AccountFileterList.Count(x =>
                    x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
            // An account counts as fully selected or fully unselected when all its chats have that
            // state; an account with no chats matches both tests, because 0 equals 0.
            var unselectedchat = Instance.AccountFileterList.Count(x =>
                 x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
            var sum = Instance.AccountFileterList.Count;
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.WeChat);
            // Roll-up order matters: "all unselected" is tested first, then "all selected", then
            // partial. With 3 accounts, 2 fully selected and 1 fully unselected, neither test
            // matches, giving PartSelect.
            if (sum == unselectedchat)
            {
                datamodel.SelectedType = DataSelectedType.UnSelect;
            }
            else if (sum == selectedchat)
            {
                datamodel.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                datamodel.SelectedType = DataSelectedType.PartSelect;
            }
            // This runs at once on the calling thread, using the chat state set above and not
            // waiting for the background update of the checked-state map.
            UltData.ViewModels.Common.SelectAllSelecteCtlType();
        }

        public RelayCommand SelectMsgCommand
        {
            get
            {
                if (_selectMsgCommand == null)
                    _selectMsgCommand = new RelayCommand(SelectMsg, (object o) => o != null);
                return _selectMsgCommand;
            }
        }

        private RelayCommand _selectMsgCommand;

        /// <summary>
        /// The parameter is a dictionary: key "context1" holds the clicked message and key
        /// "context2" holds its chat.
        /// </summary>
        private void SelectMsg(object para)
        {
            Dictionary<string, object> dirContext = para as Dictionary<string, object>;

            var contextMessage = dirContext["context1"] as MsgModel;
            var chat = dirContext["context2"] as ChatVM;
            // The message's flag and its entry in the shared map, keyed by UniqId, are flipped
            // together so that later counts read the new state.
            if (contextMessage.IsSelected)
            {
                contextMessage.IsSelected = false;
                Common.IMMessageCheckedStateDic[IMType.WeChat][contextMessage.UniqId] = false;
            }
            else
            {
                contextMessage.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.WeChat][contextMessage.UniqId] = true;
            }

            // The WeChat data-type entry is looked up here and captured by the task.
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.WeChat);
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {

                // The chat's state is rebuilt from the database ids and the shared map, not from
                // the loaded Messages, so it reflects messages that are not on screen.
                var alllist = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(WeChatMessageModel));
                var allcount = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(WeChatMessageModel));
                var selectedcount = 0;
                foreach (var id in alllist)
                {
                    if (Common.IMMessageCheckedStateDic[IMType.WeChat][id])
                    {
                        selectedcount++;
                    }
                }
                //chat选中状态
                if (selectedcount == 0)
                {
                    chat.SelectedType = DataSelectedType.UnSelect;
                }
                else if (selectedcount == allcount)
                {
                    chat.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    chat.SelectedType = DataSelectedType.PartSelect;
                }
                //二级子界面选中状态
                var seletedallcount = Instance.AccountFileterList.Count(x =>
                    x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
                var seletedUnallcount = Instance.AccountFileterList.Count(x =>
                  x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
                var sum = Instance.AccountFileterList.Count;
                if (seletedUnallcount == sum)
                {
                    datamodel.SelectedType = DataSelectedType.UnSelect;
                }
                else if (seletedallcount == sum)
                {
                    datamodel.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    datamodel.SelectedType = DataSelectedType.PartSelect;
                }
                UltData.ViewModels.Common.SelectAllSelecteCtlType();
            });
        }

        #endregion


        /// <summary>
        /// Builds the status filters once at creation. Their codes "0", "1" and "2" are the values
        /// the filter routines switch on, and the names come from the language service.
        /// </summary>
        private void InitFilterList()
        {
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<UltData.ViewModels.Manager.Photos.FilterModel>();
            }
            else
            {
                // On a second call the list is cleared and refilled, so the three entries are
                // never duplicated.
                Instance.FiltersItems.Clear();
            }
            Instance.FiltersItems.Add(new UltData.ViewModels.Manager.Photos.FilterModel()
            {
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            Instance.FiltersItems.Add(new UltData.ViewModels.Manager.Photos.FilterModel()
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });
            Instance.FiltersItems.Add(new UltData.ViewModels.Manager.Photos.FilterModel()
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });
            // The default is "show all", and it is set through the property without a change
            // notification.
            SelectedFilterItem = FiltersItems.First();

            // The account list starts out empty here.
            if (Instance.NumberFiltersItems == null)
            {
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            }
            else
            {
                Instance.NumberFiltersItems.Clear();
            }
        }
    }
}
