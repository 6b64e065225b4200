/*
 * Holds the state and commands behind the Line chat view of the data manager, as one shared
 * instance. It keeps per-account chat lists (AccountItems for lookup, AccountFileterList for
 * selection roll-up), a status filter whose codes are "0", "1" and "2", an account filter
 * (NumberSelectedFilter) and a search key. The filter commands find the account's ChatListVM,
 * clear its Items, and then on a background task rebuild Items from FilterItems, either in memory
 * or through a database search. The results are posted to the UI dispatcher, and the page switches
 * to LineView or to a no-result view depending on the match count. The selection commands toggle
 * chats or messages, record each message's checked state in Common.IMMessageCheckedStateDic under
 * IMType.Line, and roll that state up to the chat and to the Line entry of DataManageVM.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;
using System.Collections.Concurrent;
using UltData.Views.Content;
using UltData.Views.Manager.WeChat;
using System.Globalization;
using UltData.Views.Manager.Line;

namespace UltData.ViewModels.Manager.WeChat
{
    public class LineAccountVM : AppService.VVM.ViewModelBase
    {
        #region Public Variables
        /// <summary>
        /// Backing field for Instance; stays null until the first read of Instance.
        /// </summary>
        private static LineAccountVM _instance;

        /// <summary>
        /// Lazily creates the shared view model under _lockObj, with a second null check so that
        /// two threads entering together create only one object. The public constructor does not
        /// fill the filter lists, so only the object created here gets them.
        /// </summary>
        public static LineAccountVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if(_instance == null)
                        {
                            _instance = new LineAccountVM();
                            // _instance is already assigned at this point, so the reads of
                            // Instance inside InitFilterList return this object instead of
                            // entering construction again.
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }

        #region 是否可以删除
        /// <summary>
        /// 是否可以删除
        /// </summary>
        public bool HasDeleteData { get { return false; } }
        #endregion
        #region 是否可以打印
        /// <summary>
        /// 是否可以打印
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                return true;
            }
        }
        #endregion
        #region 是否回复数量
        /// <summary>
        /// 是否回复数量
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        public bool IsRegistered
        {
            // Caches the registration result for the current iTunes backup UUID. The helper is
            // queried again only when the backup UUID differs from the stored uuid.
            get
            {
                // Same backup as the last read: the cached value is returned without another
                // helper call.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                else
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                }

                // Flipping the flag when it differs has the same effect as assigning the helper's
                // result. Note that this getter raises no change notification when the value
                // changes.
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }

                return _isRegistered;
            }
            set
            {
                // Clearing uuid forces the next read to ask RegisterLimitHelper again. A value set
                // here therefore lasts only until that read; for example, after setting true, the
                // next get with backup "A" replaces it with isRegDeviceLimit("A"). If the backup
                // UUID is itself null, the next read matches the cleared uuid and returns the
                // value set here.
                uuid = null;
                if (_isRegistered == value) { return; }
                _isRegistered = value;
                RaisePropertyChanged(nameof(IsRegistered));
            }
        }
        #endregion

        #region 分析结果
        /// <summary>
        /// 分析是否已完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }
        #endregion

        #region 选中的会话列表,当前选中的会话
        /// <summary>
        /// 选中的会话列表,当前选中的会话
        /// </summary>
        public ChatListVM SelectedChatListVM { get; set; }
        #endregion

        #region 选中的会话
        /// <summary>
        /// 选中的会话
        /// </summary>
        public ChatVM SelectedChat { get; set; }
        #endregion

        #region 状态过滤列表
        /// <summary>
        /// 过滤列表
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        #endregion
        #region 选定的过滤类型
        /// <summary>
        /// 选定的过滤类型
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }
        #endregion

        #region 过滤类型类型
        /// <summary>
        /// 过滤类型
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }
        #endregion

        #region 搜索关键词
        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            // Raises PropertyChanged on every assignment, even when the key is unchanged.
            set
            {
                _searchKey = value;
                RaisePropertyChanged(nameof(SearchKey));
            }
        }
        /// <summary>
        /// 当前选中的过滤器类型
        /// </summary>
        public FilterModel SelectedFilter { get; set; }
        /// <summary>
        /// 当前选中的过滤器类型
        /// </summary>
        public NumberFilterModel NumberSelectedFilter { get; set; }
        #endregion
        #endregion

        #region Private Variables

        /// <summary>
        /// Shared lock object used only by the Instance getter to guard construction of the
        /// singleton.
        /// </summary>
        private static readonly object _lockObj = new object();
        private bool _isShowBusyAnimation;
        #endregion

        #region Commands
        private RelayCommand _selectionFilterCommand;
        private RelayCommand _selectNumberFilterCommand;
        private RelayCommand _textChangeFilterCommand;
        private RelayCommand _clearSearchKeyCommand;
        private RelayCommand _leftDownSelectCommand;
        private RelayCommand _selectMsgCommand;

        #region 按类型过滤
        /// <summary>
        /// 按类型过滤
        /// </summary>
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // The command is disabled for a null parameter, so SelectionFilter normally
                    // receives a FilterModel.
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null);
                }

                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// Applies a status filter (all, deleted or existing) to the currently selected account. It
        /// runs the database-backed OnTextChangeFilter path and does nothing while a scan is in
        /// progress.
        /// </summary>
        private void SelectionFilter(object para)
        {
            if (Enum.ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult))
            {
                return;
            }

            FilterModel filter = para as FilterModel;
            // SelectedFilter is assigned before the null check, so a null argument would clear the
            // current status filter.
            Instance.SelectedFilter = filter;
            if (filter == null)
            {
                return;
            }
            string Filter = filter.FilterType;
            // Reads NumberSelectedFilter.SearchCode, so an account must already be chosen before
            // this runs.
            string FilterNumber = NumberSelectedFilter.SearchCode;
            // Picks the account's chat list by matching its UniqueIdentifyCode to the account's
            // SearchCode. If no account matches, the result is null, and OnTextChangeFilter then
            // shows the no-result view.
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(FilterNumber));
            if (SelectedChatListVM?.Items != null)
            {
                SelectedChatListVM?.Items.Clear();
            }
            // The key is captured here on the calling thread so the background task works on a
            // fixed snapshot, even if SearchKey changes meanwhile.
            string searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(Filter, FilterNumber, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        #endregion
        #region 按账号过滤
        /// <summary>
        /// 按账号过滤
        /// </summary>
        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                if (_selectNumberFilterCommand == null)
                {
                    _selectNumberFilterCommand = new RelayCommand(SelectNumberFilter);
                }

                return _selectNumberFilterCommand;
            }
        }

        /// <summary>
        /// Switches to another account while keeping the current status filter and search key, and
        /// runs the in-memory OnSelectionFilter. It is ignored while a scan is running.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            if (Enum.ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult))
            {
                return;
            }
            var filter = para as NumberFilterModel;
            // The previous account's visible list is emptied before SelectedChatListVM is
            // replaced.
            if (SelectedChatListVM?.Items != null)
            {
                SelectedChatListVM.Items.Clear();
            }

            if (filter == null)
            {
                return;
            }
            // Uses the status filter already chosen; InitFilterList sets it to the "0" (show all)
            // entry.
            string filterType = SelectedFilter.FilterType;
            string FilterNumber = filter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(FilterNumber));
            string searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filterType, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this object, and OnTextChangeFilter is marked the same way. Filter
        /// tasks started in quick succession therefore run one at a time, in whatever order they
        /// take the lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                // Common.IsNeedExecuteSearch gates the whole search; when it is false, Items stays
                // as the caller left it (cleared).
                if (!Common.IsNeedExecuteSearch)
                {
                    return;
                }

                if (SelectedChatListVM == null)
                {
                    return;
                }
                // The Line entry's TypeDataCount is set to the account's full FilterItems count,
                // whatever the status filter or search key.
                DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType.Equals(DataManageType.Line));
                if (dataModel != null)
                {
                    dataModel.TypeDataCount = SelectedChatListVM.FilterItems.Count;
                }
                // Computed on this background thread and then captured by the dispatcher callback
                // that picks the view. Any filter code other than "0", "1" or "2" leaves it at 0,
                // which leads to the no-result view.
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        //显示所有数据
                        count = SelectedChatListVM.FilterItems.Count;
                        // Items is replaced on the UI thread, because the collection is bound to
                        // the view.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        //显示已删除数据
                        IEnumerable<ChatVM> tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == true);
                        // tempItems is a deferred query. Count() runs it here, and the
                        // ObservableCollection constructor runs it again later on the UI thread.
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        //显示现有数据
                        IEnumerable<ChatVM> tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }
                else
                {
                    // A chat matches if its display name matches, or if any of its messages
                    // matches in any of the listed text fields. The comparison is case-insensitive
                    // through ToLower. The last test formats data_time, parsed with the invariant
                    // culture, through TimeHelper and compares it to the key as typed. A missing
                    // field or a data_time that cannot be parsed simply does not match.
                    var datas = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())
                    || x.Data.messages.Any(y => (y.data_time ?? string.Empty).Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.contact_name ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.data_time ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.media_backup ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.sub_title ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.text ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => (y.title ?? string.Empty).ToLower().Contains(searchKey.ToLower()))
                    || x.Data.messages.Any(y => TimeHelper.FormattedTimeContains(y.data_time, searchKey)));
                    // The same three status codes are now applied to the search matches instead of
                    // to all of FilterItems.
                    if (filter.Equals("0"))
                    {
                        //显示所有数据

                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        //显示已删除数据
                        IEnumerable<ChatVM> tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        //显示现有数据
                        IEnumerable<ChatVM> tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }

                // Picks the page after the Items updates are queued. The no-result view gets this
                // view model as its DataContext.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult()
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new LineView();
                    }
                });
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region 更改文本过滤数据
        /// <summary>
        /// 按文本过滤
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Disabled for a null parameter, like SelectionFilterCommand.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null);
                }

                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Re-runs the status filter after the search text changes. Unlike SelectionFilter, it does
        /// not check for a running scan and does not change SelectedFilter.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel filter = para as FilterModel;
            if (filter == null)
            {
                return;
            }
            string Filter = filter.FilterType;
            // Reads NumberSelectedFilter.SearchCode without a check, so an account filter must be
            // selected.
            string FilterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(FilterNumber));
            if (SelectedChatListVM?.Items != null)
            {
                SelectedChatListVM?.Items.Clear();
            }
            string searchKey = SearchKey;
            // Hands off to OnTextChangeFilter with the snapshot of the key taken above.
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(Filter, FilterNumber, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// 文本过滤操作
        /// </summary>
        /// <param name="Filter"></param>
        /// <param name="searchKey"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void OnTextChangeFilter(string Filter, string FilterNumber, string searchKey)
        {
            int count = 0;
            // No account list was found for the chosen account: the no-result view is shown
            // synchronously, and nothing else runs.
            if (SelectedChatListVM == null)
            {
                Application.Current.Dispatcher.Invoke(() => { DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance }; });
                return;
            }
            if (string.IsNullOrEmpty(searchKey))
            {
                if (Filter.Equals("0"))
                {
                    //显示所有数据
                    count = SelectedChatListVM.FilterItems.Count;
                    // Show-all with no key uses every chat of the account, so count equals
                    // FilterItems.Count.
                    SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                }
                else if (Filter.Equals("1"))
                {
                    //显示已删除数据
                    IEnumerable<ChatVM> tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == true);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                    });
                }
                else if (Filter.Equals("2"))
                {
                    //显示现有数据
                    IEnumerable<ChatVM> tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == false);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                    });
                }
            }
            else
            {
                // With a key, the candidate chats come from the database: the ids of chats with
                // Line messages matching the key.
                var chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(LineMessageModel));
                // Chats whose display name contains the key (case-insensitive) are added to the
                // database hits. An id found by both sources appears twice, which does not matter,
                // since the list is only used for Contains.
                var onlyKongKong = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())).Select(x => x.ChatId).ToList();
                if (onlyKongKong?.Count > 0)
                {
                    chatids.AddRange(onlyKongKong);
                }
                // When neither source yields an id, the LastMsgTime test below is never reached.
                // Count stays 0 and the no-result view is shown.
                if (chatids?.Count > 0)
                {
                    // A chat matches if its id was collected, or if its LastMsgTime, formatted by
                    // TimeHelper.ToStr with a null format, contains the key exactly as typed,
                    // case-sensitive.
                    var datas = SelectedChatListVM.FilterItems.Where(x => chatids.Contains(x.ChatId) || TimeHelper.ToStr(x.LastMsgTime, null).Contains(searchKey));
                    if (Filter.Equals("0"))
                    {
                        //显示所有数据
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas);
                        });
                    }
                    else if (Filter.Equals("1"))
                    {
                        //显示已删除数据
                        IEnumerable<ChatVM> tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                    else if (Filter.Equals("2"))
                    {
                        //显示现有数据
                        IEnumerable<ChatVM> tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems);
                        });
                    }
                }
            }

            // Invoke (not InvokeAsync) makes this task wait until the page has been switched
            // before it releases the method lock.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (count == 0)
                {
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult()
                    {
                        DataContext = Instance
                    };
                }
                else
                {
                    DataManageVM.Instance.SelectedDataTypeView = new LineView();
                }
            });
        }
        #endregion
        #region 清空搜索条件,返回全部
        /// <summary>
        /// 清空搜索条件,返回全部
        /// </summary>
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
        /// Only resets the key to empty, raising the change notification through SearchKey. This
        /// method does not re-filter the list.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }


        #endregion

        #region 选择消息本级以下的所有消息
        /// <summary>
        /// 选择消息本级以下的所有消息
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
        /// Toggles selection of a whole chat. A fully selected chat becomes unselected; an
        /// unselected or partly selected chat becomes fully selected. The parameter is expected to
        /// be a ChatVM.
        /// </summary>
        private void SelectData(object para)
        {
            ChatVM chatModel = para as ChatVM;
            if (chatModel.SelectedType == DataSelectedType.AllSelect)
            {
                chatModel.SelectedType = DataSelectedType.UnSelect;
                // Notify messages are never selected. ToList is needed because ForEach is a List
                // method.
                chatModel.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x =>
                {
                    x.IsSelected = false;
                });
            }
            else
            {
                chatModel.SelectedType = DataSelectedType.AllSelect;
                chatModel.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x =>
                {
                    x.IsSelected = true;
                });
            }

            // The loaded Messages may not cover the whole chat, so the checked-state dictionary is
            // updated for every non-notify message id stored in the database. The loop reads
            // SelectedType when it runs, and the roll-up below does not wait for this task to
            // finish.
            Task.Factory.StartNew(() =>
            {
                foreach (var item in SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chatModel.ChatId, typeof(LineMessageModel)))
                {
                    if (chatModel.SelectedType == DataSelectedType.AllSelect)
                    {
                        // The indexer assignment adds the id or overwrites its earlier state.
                        Common.IMMessageCheckedStateDic[IMType.Line][item] = true;
                    }
                    else
                    {
                        Common.IMMessageCheckedStateDic[IMType.Line][item] = false;
                    }
                }
            });
            // An account counts as fully selected when every one of its chats is AllSelect, and as
            // unselected when every one is UnSelect. An account with no chats counts as both.
            var acountCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count ==
            x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));

            var unselectedAccountCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count ==
            x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
            var allAcountCount = Instance.AccountFileterList.Count;
            var dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType.Equals(DataManageType.Line));
            // Unselected is tested first. Example with 3 accounts: 3 unselected gives UnSelect, 3
            // fully selected gives AllSelect, and 1 fully selected plus 2 unselected gives
            // PartSelect. If all accounts are empty, the result is UnSelect.
            if (allAcountCount == unselectedAccountCount)
            {
                dataModel.SelectedType = DataSelectedType.UnSelect;
            }
            else if (allAcountCount == acountCount)
            {
                dataModel.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                dataModel.SelectedType = DataSelectedType.PartSelect;
            }
            // Called after the Line entry's state is updated, so it works with the new value.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 选择消息
        /// <summary>
        /// 选择消息
        /// </summary>
        public RelayCommand SelectMsgCommand
        {
            get
            {
                if (_selectMsgCommand == null)
                {
                    _selectMsgCommand = new RelayCommand(SelectMsg, o => o != null);
                }

                return _selectMsgCommand;
            }
        }

        /// <summary>
        /// Toggles one message. The parameter must be a dictionary holding the MsgModel under
        /// "context1" and its ChatVM under "context2".
        /// </summary>
        private void SelectMsg(object para)
        {
            Dictionary<string, object> dic = para as Dictionary<string, object>;
            var messagemodel = dic["context1"] as MsgModel;
            var chat = dic["context2"] as ChatVM;
            if (messagemodel.IsSelected)
            {
                messagemodel.IsSelected = false;
                // The checked state is keyed by the message's UniqId, the same kind of id that
                // GetMsgIdsIgnorNotifyByChatId returns for the count below.
                Common.IMMessageCheckedStateDic[IMType.Line][messagemodel.UniqId] = false;
            }
            else
            {
                messagemodel.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.Line][messagemodel.UniqId] = true;
            }
            // Looked up on the calling thread and then used inside the background task.
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType.Equals(DataManageType.Line));
            Task.Factory.StartNew(() =>
            {
                // Recounts the chat's state from the dictionary rather than from the loaded
                // messages, so messages not in memory still count.
                var ids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(LineMessageModel));
                var countChat = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(LineMessageModel));
                int index = 0;
                foreach (var item in ids)
                {
                    if (Common.IMMessageCheckedStateDic[IMType.Line][item])
                    {
                        index++;
                    }
                }
                // Example: with 10 non-notify messages in the database, 0 checked gives UnSelect,
                // 10 gives AllSelect, and 3 gives PartSelect.
                if (index == 0)
                {
                    chat.SelectedType = DataSelectedType.UnSelect;
                }
                else if (index == countChat)
                {
                    chat.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    chat.SelectedType = DataSelectedType.PartSelect;
                }
                // Same account roll-up as in SelectData, but run on the background task after the
                // chat's state has been updated.
                var acountCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count ==
                x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));

                var unselectedAccountCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count ==
                x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
                var allAcountCount = Instance.AccountFileterList.Count;
                if (allAcountCount == unselectedAccountCount)
                {
                    datamodel.SelectedType = DataSelectedType.UnSelect;
                }
                else if (allAcountCount == acountCount)
                {
                    datamodel.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    datamodel.SelectedType = DataSelectedType.PartSelect;
                }
                Common.SelectAllSelecteCtlType();
            });
        }
        #endregion

        #endregion

        /// <summary>
        /// Chat lists per account, searched by UniqueIdentifyCode when the account or status filter
        /// changes.
        /// </summary>
        public BindableCollection<ChatListVM> AccountItems { get; protected set; } = new BindableCollection<ChatListVM>();
        /// <summary>
        /// Chat lists used only to roll up the Line selection state. A chat's SelectedType is read
        /// from each list's FilterItems.
        /// </summary>
        public List<ChatListVM> AccountFileterList { get; set; } = new List<ChatListVM>();
        public bool IsShowBusyAnimation
        {
            get { return _isShowBusyAnimation; }
            set
            {
                _isShowBusyAnimation = value;
                RaisePropertyChanged(nameof(IsShowBusyAnimation));
            }
        }
        /// <summary>
        /// Starts empty, so the first filter runs take the no-key branches.
        /// </summary>
        private string _searchKey = string.Empty;

        public LineAccountVM()
        {

        }

        /// <summary>
        /// Builds the three status filters whose codes "0" (all), "1" (deleted) and "2" (existing)
        /// are the values the filter methods compare. Labels come from LanSer.GetString by resource
        /// key.
        /// </summary>
        private void InitFilterList()
        {
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                // An existing list is cleared rather than replaced, so anything holding the old
                // list reference sees the new entries.
                Instance.FiltersItems.Clear();
            }


            Instance.FiltersItems.Add(new FilterModel(){
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });

            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });

            // Both SelectedFilter and SelectedFilterItem default to "show all". SelectNumberFilter
            // reads SelectedFilter.FilterType, so it relies on this default.
            Instance.SelectedFilter = FiltersItems.First();
            SelectedFilterItem = FiltersItems.First();
            // The account filter list is only created or emptied here; its entries are not added
            // in this code.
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
