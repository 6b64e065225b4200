/*
 * Holds the single shared view-model behind the Kik chat view: the account's chat lists, the
 * show-all/deleted/existing filter, the account-number filter, the search key, and the selection
 * state of chats and messages. Filter and search commands read the filter code and key on the
 * calling thread, clear the shown chats, then start a synchronized filtering method on a
 * background task. That method rebuilds SelectedChatListVM.Items through the dispatcher and, by
 * result count, switches DataManageVM's view to a Kik view or a no-result view. Selection commands
 * toggle chats or messages, record each choice in Common.IMMessageCheckedStateDic by message id
 * from SqliteDBHelper, and roll the result up to the chat and to the Kik entry of
 * DataManageVM.ThreePartDataTypeItems.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using AppService;
using AppService.Component;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Kik;

namespace UltData.ViewModels.Manager.WeChat
{
    public class KikAccountVM : ViewModelBase
    {
        /// <summary>
        /// Lock for the double-checked creation of the instance; it is static because it guards a
        /// static field.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static KikAccountVM _instance;
        /// <summary>
        /// Backup UUID that _isRegistered was last checked against; null means the next read of
        /// IsRegistered checks again.
        /// </summary>
        private string uuid;
        public static KikAccountVM Instance
        {
            get
            {
                // The outer null test avoids taking the lock on every read once the instance
                // exists; the inner test stops two threads that both passed the outer test from
                // each creating an instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // _instance is assigned before InitFilterList runs because
                            // InitFilterList reads Instance. The outer null test then returns this
                            // object instead of recursing into the getter again.
                            _instance = new KikAccountVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        public bool HasDeleteData
        {
            get { return false; }
        }

        public bool CanPrintData
        {
            get { return true; }
        }

        /// <summary>
        /// Caches the registration result per iTunes backup UUID. The check runs again only when
        /// DataSelectVM reports a different UUID than the one cached.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                // When the UUID matches the cached one, the stored flag is returned without
                // calling RegisterLimitHelper.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }

                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                // The flag is flipped only when it differs from the helper's answer, so it ends
                // equal to that answer. Example: cached true for UUID "A"; the backup changes to
                // "B" and the helper returns false for "B"; the flag becomes false and "B" is
                // cached.
                if (_isRegistered != Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }

                return _isRegistered;
            }
            set
            {
                // Clearing the cached UUID makes the next read call RegisterLimitHelper again, and
                // that call can replace the value set here. The exception is a null backup UUID:
                // it compares equal to the cleared field, so the set value is kept.
                uuid = null;
                if (_isRegistered == value) return;
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }


        private bool _isRegistered;


        public bool IsAnalysisCompleted { get; set; }
        /// <summary>
        /// Every chat list of the account. Filters find the one to show by matching
        /// UniqueIdentifyCode against the selected number filter's SearchCode.
        /// </summary>
        public ObservableCollection<ChatListVM> AccountItems { get; protected set; } = new ObservableCollection<ChatListVM>();



        /// <summary>
        /// Chat lists used to roll the chat selection up to the Kik data type in SelectData and
        /// SelectMsg.
        /// </summary>
        public List<ChatListVM> AccountFileterList { get; set; } = new List<ChatListVM>();

        public ChatListVM SelectedChatListVM { get; set; }

        public ChatVM SelectedChat { get; set; }

        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }

        public List<Message.NumberFilterModel> NumberFiltersItems { get; set; }

        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged. Filter commands copy
        /// this value before they start their background task.
        /// </summary>
        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        private string _searchKey = string.Empty;

        public FilterModel SelectedFilter { get; set; }
        public Message.NumberFilterModel NumberSelectedFilter { get; set; }

        private bool _isShowBusyAnimation;
        public bool IsShowBusyAnimation
        {
            get => _isShowBusyAnimation;
            set
            {
                _isShowBusyAnimation = value;
                RaisePropertyChanged("IsShowBusyAnimation");
            }
        }

        #region 筛选类的Command

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                // Created once on first read. It can run only with a non-null parameter.
                return _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null));
            }
        }

        private void SelectionFilter(object para)
        {
            // Filtering is ignored while DataManageVM reports a scan in progress.
            if (Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
            {
                return;
            }

            var filterModel = para as FilterModel;
            // SelectedFilter is assigned before the null test, so a parameter that is not a
            // FilterModel leaves it null.
            Instance.SelectedFilter = filterModel;
            if (filterModel == null) return;
            var filter = filterModel.FilterType;
            // NumberSelectedFilter must already be set, or this read throws.
            var filterNumber = NumberSelectedFilter.SearchCode;
            // With no chat list matching the number, SelectedChatListVM becomes null, and the
            // background method then shows the no-result view.
            SelectedChatListVM = this.AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();
            var searchKey = SearchKey;

            // The filter code, number and key are copied into locals so that typing after this
            // point does not change the search already started. This command reuses the same
            // search path as the text-change command.
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, filterNumber, searchKey), TaskCreationOptions.PreferFairness);
        }

        private RelayCommand _selectNumberFilterCommand;
        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                // No can-execute test here, so SelectNumberFilter must handle a null or
                // wrong-typed parameter itself.
                return _selectNumberFilterCommand ?? (_selectNumberFilterCommand = new RelayCommand(SelectNumberFilter));
            }
        }

        /// <summary>
        /// Handles a change of account. SelectedFilter must already be set.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            if (Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
            {
                return;
            }

            var filterModel = para as Message.NumberFilterModel;
            // The previously selected chat list is cleared before the switch, even when the
            // parameter is not a NumberFilterModel.
            SelectedChatListVM?.Items?.Clear();
            if (filterModel == null) return;
            var filter = SelectedFilter.FilterType;
            var filterNumber = filterModel.SearchCode;
            SelectedChatListVM = this.AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            var searchKey = SearchKey;
            // The new chat list is filtered with the current filter code and key on a background
            // task.
            Task.Factory.StartNew(() => OnSelectionFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized takes a lock on this instance, so background runs of this method and
        /// OnTextChangeFilter run one at a time rather than overlapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                // Nothing is shown or changed when Common.IsNeedExecuteSearch is false or no chat
                // list is selected.
                if (!Common.IsNeedExecuteSearch || SelectedChatListVM == null)
                {
                    return;
                }
                var designDataModel = DataManageVM.Instance.ThreePartDataTypeItems
                    .FirstOrDefault(x => x.SwitchType == DataManageType.Kik);
                // The Kik entry's count is the full unfiltered number of chats in the list,
                // whatever filter or key follows.
                if (designDataModel != null) designDataModel.TypeDataCount = SelectedChatListVM.FilterItems.Count;
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    // Filter codes come from InitFilterList: "0" shows every chat, "1" shows
                    // deleted chats, "2" shows existing chats. Any other code leaves count at 0,
                    // so the no-result view is shown.
                    if (filter.Equals("0"))
                    {
                        count = SelectedChatListVM.FilterItems.Count;
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems); });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The query is lazy. It is counted here on the background thread and
                        // enumerated again on the UI thread when the collection is built.
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }
                else
                {
                    // A chat matches when its name or any field of any of its messages contains
                    // the key. Every field except the raw data_time is compared
                    // case-insensitively. The last clause matches the key against the time as
                    // TimeHelper formats it. A missing field or a time that cannot be parsed
                    // simply does not match.
                    var datas = SelectedChatListVM.FilterItems.Where(x =>
                            x.DisplayName.ToLower().Contains(searchKey.ToLower()) ||
                            x.Data.messages.Any(y => (y.data_time ?? string.Empty).Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.contact_name ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.data_time ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.media_backup ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.sub_title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.text ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => (y.title ?? string.Empty).ToLower().Contains(searchKey.ToLower())) ||
                            x.Data.messages.Any(y => Helper.TimeHelper.FormattedTimeContains(y.data_time, searchKey)));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas); });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }

                // The view switch is queued after the Items updates on the same dispatcher, so it
                // runs after them.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        // The no-result view gets the singleton as DataContext so it can bind this
                        // view-model's members.
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new KikView();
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
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null));
            }
        }
        private void TextChangeFilter(object para)
        {
            var filterModel = para as FilterModel;
            if (filterModel == null) return;
            var filter = filterModel.FilterType;
            // Like SelectionFilter, this depends on NumberSelectedFilter being set.
            var filterNumber = NumberSelectedFilter.SearchCode;
            SelectedChatListVM = AccountItems.FirstOrDefault(x => x.UniqueIdentifyCode.Equals(filterNumber));
            SelectedChatListVM?.Items?.Clear();
            var searchKey = SearchKey;
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, filterNumber, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Shares this instance's lock with OnSelectionFilter. The filterNumber argument is not
        /// read in the body.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string filterNumber, string searchKey)
        {
            var count = 0;
            // Invoke blocks until the no-result view is set; then the method ends.
            if (SelectedChatListVM == null)
            {
                Application.Current.Dispatcher.Invoke(() => { DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance }; });
                return;
            }
            if (string.IsNullOrEmpty(searchKey))
            {
                if (filter.Equals("0"))
                {
                    count = SelectedChatListVM.FilterItems.Count;
                    // In the show-all case without a key, Items is assigned directly on this
                    // background thread. The other cases go through the dispatcher.
                    SelectedChatListVM.Items = new ObservableCollection<ChatVM>(SelectedChatListVM.FilterItems);
                }
                else if (filter.Equals("1"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == true);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                }
                else if (filter.Equals("2"))
                {
                    var tempItems = SelectedChatListVM.FilterItems.Where(x => x.IsDeleted == false);
                    count = tempItems.Count();
                    Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                }
            }
            else
            {
                // Chat ids whose stored Kik messages match the key come from SqliteDBHelper. Chats
                // whose display name contains the key, compared case-insensitively, are added to
                // them. An id can appear twice; Contains is unaffected.
                var chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(KikMessageModel));
                var temp = SelectedChatListVM.FilterItems.Where(x => x.DisplayName.ToLower().Contains(searchKey.ToLower())).Select(x => x.ChatId).ToList();
                if (temp?.Count > 0) chatids.AddRange(temp);
                // When no id matched, count stays 0, Items stays as cleared by the command, and
                // the no-result view is shown.
                if (chatids?.Count > 0)
                {
                    // Inside this branch a chat also matches when its last message time, formatted
                    // by TimeHelper.ToStr, contains the key. That time test is case-sensitive and
                    // runs only when at least one id matched.
                    var datas = SelectedChatListVM.FilterItems.Where(x => chatids.Contains(x.ChatId) || Helper.TimeHelper.ToStr(x.LastMsgTime).Contains(searchKey));
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(datas); });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() => { SelectedChatListVM.Items = new ObservableCollection<ChatVM>(tempItems); });
                    }
                }
            }


            // Invoke, not InvokeAsync, so the method holds its lock until the view switch has run
            // on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (count == 0)
                {
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = Instance };
                }
                else
                {
                    DataManageVM.Instance.SelectedDataTypeView = new KikView();
                }
            });
        }



        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }

        private void ClearSearchKey(object para)
        {
            // Goes through the property so PropertyChanged is raised. Nothing is filtered again
            // here.
            SearchKey = string.Empty;
        }

        #endregion

        private RelayCommand _leftDownSelectCommand;
        public RelayCommand LeftDownSelectCommand
        {
            get
            {
                return _leftDownSelectCommand ?? (_leftDownSelectCommand = new RelayCommand(SelectData));
            }
        }
        /// <summary>
        /// Toggles a whole chat. AllSelect becomes UnSelect; UnSelect and PartSelect both become
        /// AllSelect. Notify messages are never marked.
        /// </summary>
        private void SelectData(object para)
        {
            var model = para as ChatVM;
            if (model.SelectedType == DataSelectedType.AllSelect)
            {
                model.SelectedType = DataSelectedType.UnSelect;
                // Only messages already loaded into model.Messages change here. The background
                // task below records every stored message.
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = false);
            }
            else
            {
                model.SelectedType = DataSelectedType.AllSelect;
                model.Messages.Where(x => x.MessageType != MsgType.Notify).ToList().ForEach(x => x.IsSelected = true);
            }
            Task.Factory.StartNew(() =>
            {
                // Ids are read from the database, so messages not loaded into the chat are also
                // recorded. SelectedType is read inside the loop, so a later toggle that lands
                // before the loop ends changes the value written for the ids still ahead.
                var ids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(model.ChatId, typeof(KikMessageModel));
                foreach (var id in ids)
                {
                    if (model.SelectedType == DataSelectedType.AllSelect)
                    {
                        Common.IMMessageCheckedStateDic[IMType.Kik][id] = true;
                    }
                    else
                    {
                        Common.IMMessageCheckedStateDic[IMType.Kik][id] = false;
                    }
                }
            });

            // A chat list counts as selected when all of its chats are AllSelect, and as
            // unselected when all are UnSelect. A list with no chats counts as both.
            int selectedCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
            int unSelectedCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
            int allCount = Instance.AccountFileterList.Count;
            var designDataModel = DataManageVM.Instance.ThreePartDataTypeItems
                .FirstOrDefault(x => x.SwitchType == DataManageType.Kik);
            // Unselected is tested first. Example: two lists, one all selected and one all
            // unselected, give selected 1, unselected 1 and all 2, so the Kik entry becomes
            // PartSelect. With no lists at all, 0 equals 0 and the entry becomes UnSelect.
            if (allCount == unSelectedCount)
            {
                designDataModel.SelectedType= DataSelectedType.UnSelect;
            }
            else if (allCount == selectedCount)
            {
                designDataModel.SelectedType= DataSelectedType.AllSelect;
            }
            else
            {
                designDataModel.SelectedType = DataSelectedType.PartSelect;
            }
            // Called after the Kik entry's state has been set, so it sees the new state.
            Common.SelectAllSelecteCtlType();

        }

        private RelayCommand _selectMsgCommand;
        public RelayCommand SelectMsgCommand
        {
            get
            {
                return _selectMsgCommand ?? (_selectMsgCommand = new RelayCommand(SelectMsg, o => o != null));
            }
        }

        /// <summary>
        /// The parameter is a dictionary with the message under "context1" and its chat under
        /// "context2".
        /// </summary>
        private void SelectMsg(object para)
        {
            var dic = para as Dictionary<string, object>;
            var model = dic["context1"] as MsgModel;
            var chat = dic["context2"] as ChatVM;

            if (model.IsSelected)
            {
                model.IsSelected = false;
                // The checked state is stored by the message's UniqId, the same key the chat-level
                // toggle uses for its ids.
                Common.IMMessageCheckedStateDic[IMType.Kik][model.UniqId] = false;
            }
            else
            {
                model.IsSelected = true;
                Common.IMMessageCheckedStateDic[IMType.Kik][model.UniqId] = true;
            }

            // The Kik entry is looked up on the calling thread and captured by the task below.
            var datamodel = DataManageVM.Instance.ThreePartDataTypeItems
                .FirstOrDefault(x => x.SwitchType == DataManageType.Kik);
            Task.Factory.StartNew(() =>
            {
                var ids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(KikMessageModel));
                // Checked ids are counted only among non-notify messages and compared with the
                // non-notify total. Example: 5 such messages with 3 checked gives PartSelect; 0
                // checked gives UnSelect; 5 gives AllSelect.
                var chatTotalCount = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(KikMessageModel));
                var tempSelectedCount = 0;
                foreach (var id in ids)
                {
                    if (Common.IMMessageCheckedStateDic[IMType.Kik][id])
                    {
                        tempSelectedCount++;
                    }
                }
                if (tempSelectedCount == 0)
                {
                    chat.SelectedType = DataSelectedType.UnSelect;
                }
                else if (tempSelectedCount == chatTotalCount)
                {
                    chat.SelectedType = DataSelectedType.AllSelect;
                }
                else
                {
                    chat.SelectedType = DataSelectedType.PartSelect;
                }

                // Same rule as in SelectData: each chat list must be wholly selected or wholly
                // unselected to count, and unselected is tested first.
                int selectedCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.AllSelect));
                int unSelectedCount = Instance.AccountFileterList.Count(x => x.FilterItems.Count == x.FilterItems.Count(y => y.SelectedType == DataSelectedType.UnSelect));
                int allCount = Instance.AccountFileterList.Count;
                if (allCount == unSelectedCount)
                {
                    datamodel.SelectedType = DataSelectedType.UnSelect;
                }
                else if (allCount == selectedCount)
                {
                    datamodel.SelectedType= DataSelectedType.AllSelect;
                }
                else
                {
                    datamodel.SelectedType = DataSelectedType.PartSelect;
                }
                Common.SelectAllSelecteCtlType();
            });
        }
        /// <summary>
        /// Rebuilds the three status filters in place and empties the number filter list. That list
        /// is not filled here.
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
            // The codes "0", "1" and "2" are the values the filtering methods compare against. The
            // names are localized through Components.LanSer.
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // Both the filter used for searches and the bound filter item start at show-all, so
            // SelectNumberFilter has a filter to read before any filter is picked.
            Instance.SelectedFilter = FiltersItems.First();

            SelectedFilterItem = FiltersItems.First();


            if (Instance.NumberFiltersItems == null)
            {
                Instance.NumberFiltersItems = new List<Message.NumberFilterModel>();
            }
            else
            {
                Instance.NumberFiltersItems.Clear();
            }
        }
    }
}
