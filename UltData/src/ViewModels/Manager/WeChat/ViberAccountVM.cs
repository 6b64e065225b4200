/*
 * Keeps one shared view model for the Viber chat view: the chat search, the whole-chat and
 * per-message check boxes, and the list of view filters. A search runs on a worker thread, narrows
 * SelectedChatListVM.FilterItems into SelectedChatListVM.Items, then swaps the shown view on the
 * UI thread. Check state lives in two places that have to agree: the IsSelected flag on loaded
 * messages, and the per-message flag in Common.IMMessageCheckedStateDic[IMType.Viber] for ids read
 * through SqliteDBHelper. Each check change rolls up into a chat state, then into the Viber entry
 * of DataManageVM.Instance.ThreePartDataTypeItems, and then Common.SelectAllSelecteCtlType is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using AppService.Component;
using TS.MvvmLight.Command;
using AppService.VVM;
using System.Windows.Controls.Primitives;
using System.Windows;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Enum;
using UltData.Views.Content;
using UltData.ViewModels.Manager.Photos;
using UltData.Views.Manager.Whatsapp;
using UltData.Views.Manager.Viber;
using UltData.ViewModels.Manager.Message;
using static AppService.Component.Components;

namespace UltData.ViewModels.Manager.WeChat
{
    public class ViberAccountVM : ViewModelBase
    {
        /// <summary>
        /// Static, so one lock guards creation for every caller of Instance.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static ViberAccountVM _instance;
        private string uuid;
        public static ViberAccountVM Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists, and
                // the inner test stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // _instance is assigned before InitFilterList runs, so the Instance
                            // reads inside InitFilterList return this same object instead of
                            // starting another construction.
                            _instance = new ViberAccountVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Fixed answers rather than stored state: this view reports no deleted data, and the next
        /// property allows printing.
        /// </summary>
        public bool HasDeleteData
        {
            get { return false; }
        }
        public bool CanPrintData
        {
            get { return true; }
        }
        /// <summary>
        /// Cached result of RegisterLimitHelper.isRegDeviceLimit for the backup id last stored in
        /// uuid.
        /// </summary>
        private bool _isRegistered = false;
        public bool IsRegistered
        {
            get
            {
                // Re-queries only when the selected backup id differs from the last one seen. For
                // example, switching from backup A to backup B runs the check once, and later
                // reads for B return the cached value. The getter raises no change notice.
                if (uuid != DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    // Flipping when the two differ amounts to assigning the helper's result.
                    if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid)) _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get see a different id and query the helper again,
                // unless the current backup id is also null. A value set here therefore lasts only
                // until that read.
                uuid = null;
                if (_isRegistered == value) return;
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        //是否分析已完成
        public bool IsAnalysisCompleted { get; set; }
        //当前选择的
        public ChatVM SelectedChat { get; set; }
        /// <summary>
        /// Built by InitFilterList, which also points SelectedFilterItem and SelectedFilter at its
        /// first entry.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
        /// <summary>
        /// FilterItems holds the full chat set and Items the chats shown; a search reads the first
        /// and replaces the second.
        /// </summary>
        public ChatListVM SelectedChatListVM { get; set; } = new ChatListVM();
        /// <summary>
        ///数量过滤
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }
        /// <summary>
        /// Starts empty rather than null, so searchKey.ToLower in OnTextChangeFilter has a string
        /// before any typing.
        /// </summary>
        private string _searchKey = string.Empty;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }
        public FilterModel SelectedFilter { get; set; }

        public NumberFilterModel NumberSelectedFilter { get; set; }
        private bool _isShowBusyAnimation = false;
        public bool IsShowBusyAnimation
        {
            get { return _isShowBusyAnimation; }
            set { _isShowBusyAnimation = value; RaisePropertyChanged("IsShowBusyAnimation"); }
        }
        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Runs only with a non-null parameter; TextChangeFilter further needs it to be
                    // a FilterModel.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null);
                }
                return _textChangeFilterCommand;
            }
        }
        private void TextChangeFilter(object para)
        {
            var filterModel = para as FilterModel;
            // The shown list is emptied before the guard, so an early return leaves no chats
            // listed.
            SelectedChatListVM.Items?.Clear();
            if (filterModel == null || SelectedChatListVM.FilterItems == null || SelectedChatListVM.FilterItems.Count == 0) return;
            // Copies the key now, so the worker searches the text as it was at this call even if
            // SearchKey changes while the task waits.
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => { OnTextChangeFilter(searchKey); }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized locks on this instance, so overlapping searches from fast typing run one
        /// after another, and each finished search replaces Items in turn.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string searchKey)
        {
            int count = 0;
            // Ids of chats whose stored Viber messages match the key.
            var chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(ViberMessageModel));
            // Adds chats whose display name contains the key, ignoring case. An id already found
            // in the database does no harm, because the list is only used with Contains.
            var tempchatids = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())).Select(x => x.ChatId).ToList();
            if (tempchatids?.Count > 0)
            {
                chatids.AddRange(tempchatids);
            }
            if (chatids?.Count > 0)
            {
                // A chat is kept if its id was found, or if its last-message time text contains
                // the key (case-sensitive). The time test is reached only when at least one id was
                // found; with none, count stays 0 and the no-result view is shown.
                var items = SelectedChatListVM.FilterItems.Where(x => chatids.Contains(x.ChatId) || TimeHelper.ToStr(x.LastMsgTime).Contains(searchKey));
                // items is a deferred query, so Count and the ObservableCollection constructor
                // each walk FilterItems.
                count = items.Count();
                SelectedChatListVM.Items = new ObservableCollection<ChatVM>(items);
            }
            // The views are created on the UI thread through the dispatcher, and Invoke blocks
            // this worker until the swap is done.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (count == 0)
                {
                    // The no-result view is bound to this same view model instance.
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                }
                else
                {
                    DataManageVM.Instance.SelectedDataTypeView = new ViberView();
                }
            });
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
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        private RelayCommand _leftDownSelectCommand;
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
        private void SelectData(object para)
        {
            var chat = para as ChatVM;
            // AllSelect becomes UnSelect, while PartSelect and UnSelect both become AllSelect, so
            // clicking a partly checked chat checks all of it.
            if (chat.SelectedType == DataSelectedType.AllSelect)
            {
                chat.SelectedType = DataSelectedType.UnSelect;
                // Notify messages are left out here, as they are in the database query below.
                chat.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = false);
            }
            else
            {
                chat.SelectedType = DataSelectedType.AllSelect;
                chat.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = true);
            }
            // Marks every non-notify message of the chat in the shared store, including messages
            // not loaded into chat.Messages. It reads chat.SelectedType, which was already set
            // above.
            Task.Factory.StartNew(() =>
            {
                    var msgids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(ViberMessageModel));
                    foreach (var item in msgids)
                    {
                        if (chat.SelectedType == DataSelectedType.AllSelect)
                        {
                            Common.IMMessageCheckedStateDic[IMType.Viber][item] = true;
                        }
                        else
                        {
                            Common.IMMessageCheckedStateDic[IMType.Viber][item] = false;
                        }
                    }
            });

            // Rolls the chat states up to the Viber entry without waiting for the worker, since
            // only SelectedType values are read. Example with 3 chats: 3 AllSelect gives
            // AllSelect, 3 UnSelect gives UnSelect, and 2 AllSelect plus 1 PartSelect gives
            // PartSelect. An empty FilterItems passes the first test and gives AllSelect.
            var allCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.AllSelect);
            var unCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.UnSelect);
            var count = SelectedChatListVM.FilterItems.Count;
            var dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Viber);
            if (allCheckCount == count)
            {
                dataModel.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unCheckCount == count)
            {
                dataModel.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataModel.SelectedType = DataSelectedType.PartSelect;
            }
            // Called last, once the Viber entry holds its new state.
            Common.SelectAllSelecteCtlType();
        }
        private RelayCommand _selectMsgCommand;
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
        private void SelectMsg(object para)
        {
            // The parameter carries the message under "context1" and its chat under "context2".
            var dic = para as Dictionary<string, object>;
            var msg = dic["context1"] as MsgModel;
            var chat = dic["context2"] as ChatVM;
            if (msg.IsSelected)
            {
                msg.IsSelected = false;
                // The store is keyed by msg.UniqId, the same kind of id the database queries below
                // return, so the recount sees this change.
                Common.IMMessageCheckedStateDic[IMType.Viber][msg.UniqId] = false;
            }
            else
            {
                msg.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.Viber][msg.UniqId] = true;
            }
            // Looked up on the calling thread before the worker starts.
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Viber);
            // Recounts the chat from the database rather than from loaded messages, so unloaded
            // messages count too. Example: with 10 non-notify messages, 4 checked gives
            // PartSelect, 10 gives AllSelect and 0 gives UnSelect.
            Task.Factory.StartNew(() =>
            {
                var msgids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(ViberMessageModel));
                var allcout = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(ViberMessageModel));
                var checkCount = 0;
                foreach (var item in msgids)
                {
                    if (Common.IMMessageCheckedStateDic[IMType.Viber][item]) checkCount++;
                }
                if (checkCount == 0)
                {
                    chat.SelectedType = DataSelectedType.UnSelect;
                }
                else
                {
                    if (checkCount == allcout)
                    {
                        chat.SelectedType = DataSelectedType.AllSelect;
                    }
                    else
                    {
                        chat.SelectedType = DataSelectedType.PartSelect;
                    }
                }
                // The same roll-up as in SelectData, run once the chat state is known. With an
                // empty FilterItems the all-selected test wins and gives AllSelect.
                var allCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.AllSelect);
                var unCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.UnSelect);
                var count = SelectedChatListVM.FilterItems.Count;
                if (allCheckCount == count)
                {
                    datamodel.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    if(unCheckCount == count)
                    {
                        datamodel.SelectedType = DataSelectedType.UnSelect;
                    }
                    else
                    {
                        datamodel.SelectedType = DataSelectedType.PartSelect;
                    }
                }
                Common.SelectAllSelecteCtlType();
            });
        }
        /// <summary>
        /// Can run again, because it clears existing lists instead of replacing them. FilterType
        /// "0", "1" and "2" are paired with the show-all, show-deleted and show-existed text keys.
        /// </summary>
        private void InitFilterList()
        {
            if (Instance.FiltersItems == null)
                Instance.FiltersItems = new List<FilterModel>();
            else
                Instance.FiltersItems.Clear();
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = LanSer.GetString("ListView_filter_ShowExisted") });
            // Both selection properties start on the show-all entry.
            Instance.SelectedFilter = FiltersItems.First();
            SelectedFilterItem = FiltersItems.First();
            // The number filter list is only created or emptied here; nothing is added to it.
            if (Instance.NumberFiltersItems == null)
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            else
                Instance.NumberFiltersItems.Clear();
        }

    }
}
