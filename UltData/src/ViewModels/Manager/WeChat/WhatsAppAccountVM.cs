/*
 * Keeps one shared view model for the WhatsApp chat view: chat search, the whole-chat and
 * per-message check boxes, and the view filter list. A search runs on a worker thread, fills
 * SelectedChatListVM.Items from the matching SelectedChatListVM.FilterItems, then changes the
 * shown view through the UI dispatcher. A message's checked state is held both on loaded MsgModel
 * objects and in Common.IMMessageCheckedStateDic[IMType.WhatsApp], keyed by message ids from
 * SqliteDBHelper. Every check change feeds a chat tri-state, then the WhatsApp entry in
 * DataManageVM.Instance.ThreePartDataTypeItems, and then Common.SelectAllSelecteCtlType.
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
using UltData.ViewModels.Manager.Message;
using static AppService.Component.Components;

namespace UltData.ViewModels.Manager.WeChat
{
    public class WhatsAppAccountVM : ViewModelBase
    {
        /// <summary>
        /// Static lock object used only by Instance to create the single instance.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static WhatsAppAccountVM _instance;
        private string uuid;
        public static WhatsAppAccountVM Instance
        {
            get
            {
                // The first test avoids the lock once created, and the second, inside the lock,
                // stops a racing thread from making a second instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // Assigned before InitFilterList, so the Instance reads inside it see
                            // this object and do not re-enter creation.
                            _instance = new WhatsAppAccountVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Constant flags for bindings: no deleted data is reported, and printing is allowed.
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
        /// Holds the last RegisterLimitHelper.isRegDeviceLimit result, valid for the id stored in
        /// uuid.
        /// </summary>
        private bool _isRegistered = false;
        public bool IsRegistered
        {
            get
            {
                // The helper is asked again only when DataSelectVM's backup id changes. For
                // example, reading twice for the same backup calls it once. No change notice is
                // raised from here.
                if (uuid != DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    // Equivalent to taking the helper's answer as the new value.
                    if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid)) _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Forgets the cached id, so the next get queries the helper again (unless the
                // current id is null) and may replace the value set here.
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
        /// Filled by InitFilterList with three entries; the first becomes the initial selection.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }
        /// <summary>
        /// Search reads the complete chat set in FilterItems and writes the visible subset to
        /// Items.
        /// </summary>
        public ChatListVM SelectedChatListVM { get; set; } = new ChatListVM();
        /// <summary>
        ///数量过滤
        /// </summary>
        public List<NumberFilterModel> NumberFiltersItems { get; set; }
        /// <summary>
        /// Initialised to empty so the worker's searchKey.ToLower call has a string even before the
        /// user types.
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
                    // The command is enabled only for a non-null parameter; TextChangeFilter then
                    // returns unless it is a FilterModel.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null);
                }
                return _textChangeFilterCommand;
            }
        }
        private void TextChangeFilter(object para)
        {
            var filterModel = para as FilterModel;
            // Cleared first, so even when the guard returns, the visible chat list ends up empty.
            SelectedChatListVM.Items?.Clear();
            if (filterModel == null || SelectedChatListVM.FilterItems == null || SelectedChatListVM.FilterItems.Count == 0) return;
            // Captured into a local so the background search uses this exact text, unaffected by
            // later edits to SearchKey.
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => { OnTextChangeFilter(searchKey); }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// The method locks this instance, so searches queued by quick typing run one at a time,
        /// and the last to finish sets Items.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string searchKey)
        {
            int count = 0;
            // Chat ids whose stored WhatsApp messages match the key.
            var chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(WhatsAppMessageModel));
            // Chats whose display name contains the key in any letter case are added; repeated ids
            // are harmless because the list is only probed with Contains.
            var tempchatids = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())).Select(x => x.ChatId).ToList();
            if (tempchatids?.Count > 0)
            {
                chatids.AddRange(tempchatids);
            }
            if (chatids?.Count > 0)
            {
                // Keeps chats whose id was found, or whose last-message time string contains the
                // key with exact case. If no ids were found at all, this step is skipped and the
                // no-result view appears.
                var items = SelectedChatListVM.FilterItems.Where(x => chatids.Contains(x.ChatId) || TimeHelper.ToStr(x.LastMsgTime).Contains(searchKey));
                // The query is deferred and is walked twice, once by Count and once by the
                // ObservableCollection constructor.
                count = items.Count();
                SelectedChatListVM.Items = new ObservableCollection<ChatVM>(items);
            }
            // Invoke runs the view swap on the UI thread and waits for it, so this worker ends
            // only after the view changes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (count == 0)
                {
                    // This view model instance becomes the no-result view's data context.
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = Instance };
                }
                else
                {
                    DataManageVM.Instance.SelectedDataTypeView = new WhatsAppView();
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
            // A fully checked chat becomes unchecked; a partly checked or unchecked chat becomes
            // fully checked.
            if (chat.SelectedType == DataSelectedType.AllSelect)
            {
                chat.SelectedType = DataSelectedType.UnSelect;
                // Notify messages are not toggled, in line with the database query below that
                // skips them.
                chat.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = false);
            }
            else
            {
                chat.SelectedType = DataSelectedType.AllSelect;
                chat.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = true);
            }
            // Updates the shared store for every non-notify message in the chat, loaded or not,
            // using the chat state set above.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var msgids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId,typeof(WhatsAppMessageModel));
                    foreach (var item in msgids)
                    {
                        if (chat.SelectedType == DataSelectedType.AllSelect)
                        {
                            // A write happens only when the id is below the store's Count; larger
                            // ids are passed over.
                            if (Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count > item )
                            Common.IMMessageCheckedStateDic[IMType.WhatsApp][item] = true;
                        }
                        else
                        {
                            if (Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count > item )
                            Common.IMMessageCheckedStateDic[IMType.WhatsApp][item] = false;
                        }
                    }
                }
                catch (Exception )
                {
                }
            });
            // Rolled up at once on the calling thread, since only chat SelectedType values are
            // read. Example with 4 chats: 4 AllSelect gives AllSelect, 4 UnSelect gives UnSelect,
            // and 1 UnSelect plus 3 AllSelect gives PartSelect. With no chats, count is 0 and the
            // first test gives AllSelect.
            var allCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.AllSelect);
            var unCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.UnSelect);
            var count = SelectedChatListVM.FilterItems.Count;
            var dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WhatsApp);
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
            // Called once the WhatsApp entry holds its new state.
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
            // Expects the message under "context1" and the chat that owns it under "context2".
            var dic = para as Dictionary<string, object>;
            var msg = dic["context1"] as MsgModel;
            var chat = dic["context2"] as ChatVM;
            if (msg.IsSelected)
            {
                msg.IsSelected = false;
                // Keyed by UniqId, matching the ids the recount below reads back from the
                // database.
                Common.IMMessageCheckedStateDic[IMType.WhatsApp][msg.UniqId] = false;
            }
            else
            {
                msg.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.WhatsApp][msg.UniqId] = true;
            }

            // Found on the calling thread so the worker only writes to it.
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WhatsApp);
            // Counts checked ids from the database against the database message count, so messages
            // not loaded still count. Example: 8 messages with 8 checked gives AllSelect, 3
            // checked gives PartSelect, and 0 gives UnSelect.
            Task.Factory.StartNew(() =>
            {
                var msgids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(WhatsAppMessageModel));
                var allcout = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(WhatsAppMessageModel));
                var checkCount = 0;
                foreach (var item in msgids)
                {
                    if (Common.IMMessageCheckedStateDic[IMType.WhatsApp][item]) checkCount++;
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
                var allCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.AllSelect);
                var unCheckCount = SelectedChatListVM.FilterItems.Count(x => x.SelectedType == DataSelectedType.UnSelect);
                var count = SelectedChatListVM.FilterItems.Count;
                // The unchecked test comes first here, so an empty FilterItems gives UnSelect;
                // otherwise all AllSelect gives AllSelect and any mix gives PartSelect.
                if (unCheckCount == count)
                {
                    datamodel.SelectedType = DataSelectedType.UnSelect;
                }
                else
                {
                    if (allCheckCount == count)
                    {
                        datamodel.SelectedType = DataSelectedType.AllSelect;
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
        /// Safe to call again, since it empties existing lists instead of creating new ones. The
        /// three filters use FilterType "0", "1" and "2" with the show-all, show-deleted and
        /// show-existed text keys.
        /// </summary>
        private  void InitFilterList()
        {
            if (Instance.FiltersItems == null)
                Instance.FiltersItems = new List<FilterModel>();
            else
                Instance.FiltersItems.Clear();
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = LanSer.GetString("ListView_filter_ShowExisted") });
            // The show-all entry starts as the selection for both filter properties.
            Instance.SelectedFilter = FiltersItems.First();
            SelectedFilterItem = FiltersItems.First();
            // Only created or emptied here; no number filters are added.
            if (Instance.NumberFiltersItems == null)
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            else
                Instance.NumberFiltersItems.Clear();
        }

    }
}
