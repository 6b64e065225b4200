/*
 * Holds the one shared view-model behind the Instagram account view: the accounts, the
 * show-all/deleted/existing filter choices, the search key and the checked state of chats and
 * messages. Filter commands capture the chosen filter type, account code and search key on the
 * calling thread, then run the filtering on a background task. The filtering builds a new Items
 * collection for the selected account and sends it, plus the choice between the result view and
 * the no-result view, back through the application dispatcher. Selection commands toggle chats or
 * messages and record each message's state in a shared dictionary keyed by message id. They then
 * roll the per-chat states up into the Instagram entry of DataManageVM's type list as all, none or
 * partial.
 */
using AppService.Component;
using AppService.VVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;
using UltData.Views;
using UltData.Views.Content;
using UltData.Views.Manager.Instagram;
using System;
using System.Threading.Tasks;
using UltData.ViewModels.Manager.Message;
using System.Windows;

namespace UltData.ViewModels.Manager.WeChat
{
    public class InstagramAccountVM : ViewModelBase
    {
        /// <summary>
        /// Lock object used only for the double-checked creation of the singleton.
        /// </summary>
        private static readonly object _lockObj = new object();

        private static InstagramAccountVM _instance;
        public static InstagramAccountVM Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test keeps two threads that both saw null from creating two
                // instances.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new InstagramAccountVM();
                            // _instance is already assigned here, so the Instance reads inside
                            // InitFilterList return this same object instead of starting another
                            // creation.
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        private bool _isShowTip;
        public bool IsShowTip
        {
            get { return _isShowTip; }
            set
            {
                // An equal value returns early, so bindings get no change notification.
                if (_isShowTip == value) return;
                _isShowTip = value;
                RaisePropertyChanged("IsShowTip");
            }
        }

        //是否都是可删除
        public bool HasDeleteData
        {
            get { return true; }
        }

        //是否都是可导出
        public bool CanPrintData
        {
            get { return true; }
        }

        //当前设备的appdata整体下载状态(仅单个下载和导出所有)
        private DownloadFileStatus _oneClickDownloadStatus;
        public DownloadFileStatus OneClickDownloadStatus
        {
            get { return _oneClickDownloadStatus; }
            set
            {
                if (_oneClickDownloadStatus == value) return;
                _oneClickDownloadStatus = value;
                RaisePropertyChanged("OneClickDownloadStatus");
            }
        }

        /// <summary>
        /// Backup UUID for which _isRegistered was last checked; null forces a fresh check on the
        /// next read.
        /// </summary>
        private string uuid;
        private bool _isRegistered;
        public bool IsRegistered
        {
            get
            {
                // When the current backup UUID matches the cached one, the cached flag is
                // returned. Otherwise the new UUID is stored and the flag is flipped if it differs
                // from RegisterLimitHelper's answer. No change notification is raised on this
                // path.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                    return _isRegistered;
                else
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                    _isRegistered = !_isRegistered;
                return _isRegistered;
            }
            // Clearing uuid makes the next read query RegisterLimitHelper again, even for an
            // unchanged backup.
            set { uuid = null; if (_isRegistered == value) return; _isRegistered = value; RaisePropertyChanged("IsRegistered"); }
        }

        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// One entry per account. Each is found by matching its UniqueIdentifyCode to the
        /// SearchCode of the chosen account filter.
        /// </summary>
        public ObservableCollection<ChatListVM> AccountItems { get; protected set; } = new ObservableCollection<ChatListVM>();

        //筛选集合
        public List<ChatListVM> AccountFileterList { get; set; } = new List<ChatListVM>();

        //选中的会话
        public ChatListVM SelectedChatListVM { get; set; }

        //选中的聊天数据
        public ChatVM SelectedChat { get; set; }

        //筛选列表
        public List<FilterModel> FiltersItems { get; set; }

        //右侧显示的筛选
        public FilterModel SelectedFilterItem { get; set; }

        //账户筛选列表
        public List<NumberFilterModel> NumberFiltersItems { get; set; }

        //当前搜索关键字
        private string _searchKey = string.Empty;

        //当前搜索关键字
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                // Notifies on every assignment, including an unchanged value.
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }

        }

        //筛选框 是否删除/已删除 筛选
        public FilterModel SelectedFilter { get; set; }

        //账户筛选
        public NumberFilterModel NumberSelectedFilter { get; set; }

        private bool _isShowBusyAnimation;
        public bool IsShowBusyAnimation
        {
            get { return _isShowBusyAnimation; }
            set
            {
                // Also notifies on every assignment, with no equality check.
                _isShowBusyAnimation = value;
                RaisePropertyChanged("IsShowBusyAnimation");
            }
        }

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                // Created once on first read; CanExecute is false for a null parameter.
                return _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(
                    SelectionFilter, o => o != null));
            }
        }
        /// <summary>
        /// Ignored while a scan is running. It applies a new deleted/existing filter to the account
        /// named by NumberSelectedFilter, which must already be set because it is read without a
        /// null check.
        /// </summary>
        private void SelectionFilter(object para)
        {
            if (Enum.ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult)) return;
            FilterModel model = para as FilterModel;
            // The filter is stored before the null test, so a null parameter clears
            // SelectedFilter.
            Instance.SelectedFilter = model;
            if (model == null) return;

            string filter = model.FilterType;
            string filterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            // Emptying the account's current items clears the list at once while the background
            // search runs.
            SelectedChatListVM?.Items?.Clear();

            string searchKey = SearchKey;
            // The filter, account code and key are passed as locals, so later edits in the view do
            // not change a run already started. This path uses the database-backed search.
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, filterNumber, searchKey), TaskCreationOptions.PreferFairness);
        }

        private RelayCommand _selectNumberFilterCommand;
        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                return _selectNumberFilterCommand ?? (_selectNumberFilterCommand = new RelayCommand(
                    SelectNumberFilter, null));
            }
        }
        /// <summary>
        /// Ignored while a scan is running. It switches to another account, keeps the current
        /// deleted/existing filter and runs the in-memory search.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            if (Enum.ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult)) return;

            var model = para as NumberFilterModel;
            // This clears the items of the account being left, before SelectedChatListVM is
            // replaced; it happens even when the parameter is null.
            SelectedChatListVM?.Items?.Clear();
            if (model == null) return;
            string filter = SelectedFilter.FilterType;
            string filterNumber = model.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            string searchKey = SearchKey;
            Task.Factory.StartNew(() => OnSelectionFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks this instance for the whole call. Because OnTextChangeFilter is
        /// synchronized on the same instance, the two filter runs never overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private  void OnSelectionFilter(string filter, string searchKey)
        {
            // Any exception raised while filtering ends the run silently and leaves the current
            // view unchanged.
            try
            {
                // Nothing runs when Common.IsNeedExecuteSearch is false or no account matched the
                // chosen code.
                if (!Common.IsNeedExecuteSearch || SelectedChatListVM == null) return;
                var dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Instagram);
                // The Instagram type entry shows the account's total chat count, not the filtered
                // count.
                if (dataModel != null)
                    dataModel.TypeDataCount = SelectedChatListVM.FilterItems.Count;
                // The filter codes match InitFilterList: "0" is all chats, "1" deleted only and
                // "2" existing only. Any other code leaves count at 0, which selects the no-result
                // view.
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = SelectedChatListVM.FilterItems.Count;
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems); });
                    }
                    else if (filter.Equals("1"))
                    {
                        // tempItems is a deferred query. Count() walks it here, and the
                        // ObservableCollection constructor walks it again later on the UI thread.
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }
                else
                {
                    // Matching is case-insensitive on the chat name and each message's fields.
                    // Dates match either the raw stored time text or the same time reformatted
                    // after parsing with invariant culture, so a key typed in the displayed format
                    // also finds the chat. A missing field or a time that cannot be parsed simply
                    // does not match.
                    var datas = SelectedChatListVM.FilterItems.Where(
                                x => x.DisplayName.ToLower().Contains(searchKey.ToLower()) ||//昵称
                                x.Data.messages.Any(y => (y.data_time ?? string.Empty).Contains(searchKey.ToLower())) ||//时间
                                x.Data.messages.Any(y => (y.contact_name ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||//发送人
                                x.Data.messages.Any(y => (y.data_time ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||//时间
                                x.Data.messages.Any(y => (y.media_backup ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                                x.Data.messages.Any(y => (y.sub_title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||//链接兼附件名称
                                x.Data.messages.Any(y => (y.text ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                                x.Data.messages.Any(y => (y.title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||//分享主题
                                x.Data.messages.Any(y => TimeHelper.FormattedTimeContains(y.data_time, searchKey))//日期
                            );//搜索框内容
                    // datas is deferred too, so the match test runs once for Count() and again
                    // when the dispatcher builds the collection. Example: 3 chats where 2 match
                    // the key, and 1 of those 2 is deleted. Filter "1" then gives count 1.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas); });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }


                // Queued after the Items assignments, so the view is swapped after the new list is
                // in place. With count 0 the no-result view is shown.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        // The no-result view gets this singleton as its DataContext.
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new InstagramView();
                    }
                });
            }
            catch (Exception ) { }
        }

        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(
                    TextChangeFilter, o => o != null));
            }
        }
        /// <summary>
        /// Same steps as SelectionFilter, but without the scanning check, and always through the
        /// database-backed search.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel model = para as FilterModel;
            if (model == null) return;

            string filter = model.FilterType;
            string filterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();

            string searchKey = SearchKey;
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, filterNumber, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// With no account selected, the no-result view is set synchronously and the method ends.
        /// An empty key filters only by the deleted flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string filterNumber, string searchKey)
        {
            int count = 0;
            if (SelectedChatListVM == null)
            {
                Application.Current.Dispatcher.Invoke(() => { DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance }; });
                return;
            }
            if (string.IsNullOrEmpty(searchKey))
            {
                if (filter.Equals("0"))
                {
                    count = SelectedChatListVM.FilterItems.Count;
                    SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                }
                else if (filter.Equals("1"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                }
                else if (filter.Equals("2"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => !x.IsDeleted);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                }
            }
            else
            {
                // The matching chat ids come from two sources: SQLite message matches for the key,
                // and chats whose display name contains the key ignoring case. The merged list may
                // hold duplicates, which Contains tolerates.
                var chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(InstagramMessageModel));
                var temp = SelectedChatListVM.FilterItems.Where(
                           x => x.DisplayName.ToLower().Contains(searchKey.ToLower()))
                           .Select(x => x.ChatId).ToList();
                if (temp?.Count > 0)
                {
                    chatids.AddRange(temp);
                }
                if (chatids?.Count > 0)
                {
                    // A chat also matches when its last message time, as formatted by
                    // TimeHelper.ToStr, contains the key exactly as typed. This test only runs
                    // when at least one chat id was found above.
                    var datas = SelectedChatListVM.FilterItems.Where(
                                x => chatids.Contains(x.ChatId) || TimeHelper.ToStr(x.LastMsgTime, null).Contains(searchKey)
                                );
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas); });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }
            }

            // Invoke blocks this background thread until the view is chosen, and runs after the
            // InvokeAsync calls already queued above.
            Application.Current.Dispatcher.Invoke(() => {
                if (count == 0)
                {
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                }
                else
                {
                    DataManageVM.Instance.SelectedDataTypeView = new InstagramView();
                }
            });
        }

        private RelayCommand _clearSearchKeyCommand;
        /// <summary>
        /// 清空搜索关键字
        /// </summary>
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(
                    ClearSearchKey, null));
            }
        }
        /// <summary>
        /// This only empties the key; no filter run is started from here.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        //是否是按账户展开的第一次显示数据 
        public bool _isFirst = true;

        private RelayCommand _leftDownSelectCommand;
        /// <summary>
        /// 选择数据
        /// </summary>
        public RelayCommand LeftDownSelectCommand
        {
            get
            {
                return _leftDownSelectCommand ?? (_leftDownSelectCommand = new RelayCommand(
                    SelectData, null));
            }
        }
        /// <summary>
        /// Toggles a whole chat. AllSelect becomes UnSelect, and UnSelect or PartSelect becomes
        /// AllSelect. Only loaded messages that are not notifications are flipped in the view.
        /// </summary>
        private void SelectData(object para)
        {
            var model = para as ChatVM;
            if (model.SelectedType == DataSelectedType.AllSelect)
            {
                model.SelectedType = DataSelectedType.UnSelect;
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => { x.IsSelected = false; });
            }
            else
            {
                model.SelectedType = DataSelectedType.AllSelect;
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => { x.IsSelected = true; });
            }

            // The background task marks every non-notification message id of the chat stored in
            // the database, including ones not loaded into Messages. It reads the chat's state at
            // the moment the task runs.
            Task.Factory.StartNew(() =>
            {
                var wechatMessageCount = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(model.ChatId, typeof(InstagramMessageModel));
                foreach (var item in wechatMessageCount)
                {
                    if (model.SelectedType == DataSelectedType.AllSelect)
                        Common.IMMessageCheckedStateDic[IMType.Instagram][item] = true;
                    else
                        Common.IMMessageCheckedStateDic[IMType.Instagram][item] = false;
                }
            });


            // An account counts as all-selected when every chat in it is AllSelect, and as
            // unselected when every chat is UnSelect. Example: with 2 accounts, one fully selected
            // and one mixed, the counts are 1 and 0 against 2, so the result is PartSelect.
            int allSelectCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
            int unSelectCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
            var accountCount = Instance.AccountFileterList.Count;

            var dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Instagram);
            // UnSelect is tested first. An empty account list (0 == 0) and accounts with no chats,
            // which count as both, therefore resolve to UnSelect.
            if (accountCount == unSelectCount)
            {
                dataModel.SelectedType = DataSelectedType.UnSelect;
            }
            else
            if (accountCount == allSelectCount)
            {
                dataModel.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                dataModel.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }


        private RelayCommand _selectMsgCommand;
        public RelayCommand SelectMsgCommand
        {
            get
            {
                return _selectMsgCommand ?? (_selectMsgCommand = new RelayCommand(
                    SelectMsg, o => o != null));
            }
        }
        /// <summary>
        /// The parameter is a dictionary whose "context1" entry is the message and "context2" entry
        /// is its chat. The message state and its dictionary entry keyed by UniqId are toggled at
        /// once on the calling thread.
        /// </summary>
        private void SelectMsg(object para)
        {
            var paralist = para as Dictionary<string, object>;
            MsgModel model = paralist["context1"] as MsgModel;
            ChatVM chat = paralist["context2"] as ChatVM;
            if (model.IsSelected)
            {
                model.IsSelected = false;
                Common.IMMessageCheckedStateDic[IMType.Instagram][model.UniqId] = false;
            }
            else
            {
                model.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.Instagram][model.UniqId] = true;
            }

            // The Instagram type entry is looked up before the task starts. The chat and account
            // roll-up then runs in the background.
            DataModel datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Instagram);
            Task.Factory.StartNew(() =>
            {
                var wechatMessageCount = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(InstagramMessageModel));
                var wechatMessageAllCount = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(InstagramMessageModel));
                int messageCount = 0;
                // Counts the chat's non-notification message ids that are checked. Example: 5 such
                // messages with 2 checked gives PartSelect, 0 gives UnSelect and 5 gives
                // AllSelect.
                foreach (var item in wechatMessageCount)
                {
                    if(Common.IMMessageCheckedStateDic[IMType.Instagram][item])
                    {
                        messageCount++;
                    }
                }
                if (messageCount == 0)
                {
                    chat.SelectedType = DataSelectedType.UnSelect;
                }
                else if (messageCount == wechatMessageAllCount)
                {
                    chat.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    chat.SelectedType = DataSelectedType.PartSelect;
                }
                // Same account roll-up as in SelectData, and UnSelect again takes priority.
                var allSelectCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
                var unSelectCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
                var accountCount = Instance.AccountFileterList.Count;
                if (accountCount == unSelectCount)
                {
                    datamodel.SelectedType = DataSelectedType.UnSelect;
                }
                else
                if (accountCount == allSelectCount)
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

        /// <summary>
        /// Existing lists are cleared and refilled rather than replaced, so any binding holding
        /// them keeps the same list objects.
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
            // These filter codes are the strings the filter methods compare against, and the names
            // come from the language service.
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // Both the active filter and the filter shown on the right start at "show all".
            Instance.SelectedFilter = FiltersItems.First();
            SelectedFilterItem = FiltersItems.First();

            // The account filter list is left empty here.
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
