/*
 * Keeps the message-browsing state for a data manager screen in a lazily created singleton. That
 * state covers the full list of chats, the filtered subset shown to the user, the filter choices,
 * the search text and the selection state of chats and messages. UI commands copy the current
 * deletion filter, number filter and search key, clear the shown list, and start a background task
 * that builds the filtered query. That task posts the new Items collection and then the choice of
 * view to the UI dispatcher, in that order, so the view step sees the updated list. Selection
 * commands toggle a chat or a single message and roll the state up from messages to chat to the
 * Messages entry of DataManageVM, then call Common.SelectAllSelecteCtlType. The filter lists are
 * built once, when the instance is created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AppService.Component;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Message;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Message
{
    public class MessageVM : ViewModelBase
    {
        /// <summary>
        /// Guards only the first creation of _instance in Instance; reads after that see a non-null
        /// field and skip the lock.
        /// </summary>
        private static readonly object _lockObj = new object();

        private static MessageVM _instance;

        private string _searchKey = string.Empty;

        /// <summary>
        /// Backup UUID for which _isRegistered was last computed; null forces the next read to
        /// check again, unless the current backup UUID is also null.
        /// </summary>
        private string uuid;

        private bool _isRegistered;

        /// <summary>
        /// Double-checked creation: the outer null test avoids taking the lock on every read, and
        /// the inner test stops two threads that both saw null from building two instances.
        /// </summary>
        public static MessageVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new MessageVM();
                            // _instance is assigned before this call, so the Instance reads inside
                            // InitFilterList return the new object instead of starting another
                            // creation.
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Both flags are fixed at true and nothing in this class changes them.
        /// </summary>
        public bool HasDeleteData => true;

        public bool CanPrintData => true;

        public bool IsRegistered
        {
            // Recomputes only when DataSelectVM's backup UUID differs from the cached one.
            // Flipping _isRegistered when it differs from the helper's answer leaves it equal to
            // that answer: cached true with the helper returning false for a new UUID gives false.
            // This path raises no change notification.
            get
            {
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
                // Clearing the cached UUID makes the next read ask RegisterLimitHelper again, so
                // that read can replace the value set here. Change notification is raised only
                // when the value actually changes.
                uuid = null;
                if (_isRegistered == value)
                {
                    return;
                }

                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }

        public bool IsAnalysisCompleted { get; set; }

        public NumberFilterModel NumberSelectedFilter { get; set; }

        public List<FilterModel> FiltersItems { get; set; }

        public FilterModel SelectedFilterItem { get; set; }

        public List<NumberFilterModel> NumberFiltersItems { get; set; }

        /// <summary>
        /// The filtered chats that are shown; filter runs replace the whole collection on the
        /// dispatcher rather than adding to it.
        /// </summary>
        public ObservableCollection<ChatModel> Items { get; set; } = new ObservableCollection<ChatModel>();

        /// <summary>
        /// The full chat set that every filter run reads from. Items is built from it, and the
        /// selection roll-ups count over it, not over Items.
        /// </summary>
        public List<ChatModel> ChatsFileterList { get; set; } = new List<ChatModel>();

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

        /// <summary>
        /// Setting a chat also calls Common.ScrollToViewEnd; no change notification is raised here.
        /// </summary>
        public ChatModel SelectedChat
        {
            get
            {
                return _selectedChat;
            }
            set
            {
                _selectedChat = value;
                Common.ScrollToViewEnd();
            }
        }

        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // CanExecute rejects a null parameter, so SelectionFilter runs only when one
                    // is given.
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, (object o) => o != null);
                }

                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// The chosen deletion filter is stored first, so later number-filter runs use it. Items is
        /// cleared on the calling thread at once. On the early returns (a parameter that is not a
        /// FilterModel, or no chats) it stays empty and the view does not change.
        /// NumberSelectedFilter must already be set, which InitFilterList does.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel filterModel = para as FilterModel;
            SelectedFilterItem = filterModel;
            Items?.Clear();
            if (filterModel == null || ChatsFileterList == null || ChatsFileterList.Count == 0)
            {
                return;
            }

            string filter = filterModel.FilterType;
            string filterNumber = NumberSelectedFilter.FiterStr;
            string simFilterType = NumberSelectedFilter.FiterType;
            string searchKey = SearchKey;
            // The values are copied into locals, so the worker uses the filters and SearchKey from
            // the moment of the click even if they change meanwhile. PreferFairness asks the
            // scheduler to run earlier-queued tasks sooner.
            Task.Factory.StartNew(() => OnSelectionFilter(filter, simFilterType, filterNumber, searchKey),
                TaskCreationOptions.PreferFairness);
        }


        /// <summary>
        /// Synchronized locks on this instance, so runs started by quick clicks execute one after
        /// another on worker threads, and their dispatcher posts queue in the order they were made.
        /// filter "0" keeps every chat, "1" keeps only IsDeleted chats and "2" keeps only
        /// non-deleted ones. Any other value leaves datasCount at 0 and posts no Items change.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string simFilterType, string filterNumber, string searchKey)
        {
            try
            {
                var datasCount = 0;

                if (string.IsNullOrEmpty(searchKey))
                {
                    // "0" is the all-numbers entry that InitFilterList creates, so no number
                    // restriction applies in this branch.
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            // ChatsFileterList itself goes to the collection constructor on the UI
                            // thread, which copies whatever it holds at that moment.
                            datasCount = ChatsFileterList.Count;
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(ChatsFileterList);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            // Where builds a lazy query. Count enumerates it here on the worker
                            // thread, and the posted lambda enumerates it again on the UI thread,
                            // so each pass reads ChatsFileterList as it is at that time.
                            var tempItems = ChatsFileterList.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = ChatsFileterList.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // Keeps a chat when any of its messages has a belong_number containing
                        // filterNumber as a case-sensitive substring; for example, "12345" matches
                        // "+112345".
                        var datas = ChatsFileterList.Where(x => x.Data.messages.Any(y => y.belong_number.Contains(filterNumber)));
                        if (filter.Equals("0"))
                        {
                            datasCount = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }

                }
                else
                {
                    // A chat matches when the key appears, ignoring case, in its room name, in any
                    // message's number, date text, send date or text, or in any member's first,
                    // last, phone or service field. Messages' SendTime is compared with the key as
                    // typed, so that test is case-sensitive. For example, "Mom" matches the room
                    // "mom and dad" after lowercasing. The predicate runs again on every
                    // enumeration.
                    var datas = ChatsFileterList.Where(x =>
                    {
                        return x.Data.room_name.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.messages.Any(y => y.belong_number.ToLower().Contains(searchKey.ToLower()) || y.date.ToString().Contains(searchKey.ToLower()) || y.send_date.ToLower().Contains(searchKey.ToLower()) || y.text.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.members.Any(y => y.first.ToLower().Contains(searchKey.ToLower()) || y.last.ToLower().Contains(searchKey.ToLower()) || y.phone_number.ToLower().Contains(searchKey.ToLower()) || y.service.ToLower().Contains(searchKey.ToLower())) ||
                        x.Messages.Any(y => y.SendTime.Contains(searchKey));
                    });
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            datasCount = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // The number restriction is applied on top of the search match, so a chat
                        // must pass both.
                        var exateDatas = datas.Where(x => x.Data.messages.Any(y => y.belong_number.Contains(filterNumber)));
                        if (filter.Equals("0"))
                        {
                            datasCount = exateDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(exateDatas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = exateDatas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = exateDatas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                }

                // Posted after the Items post, so Items already holds the new collection when this
                // runs. datasCount is captured by the closure and is not written again. Zero shows
                // SearchWithNoResult bound to this singleton; otherwise a new MessageView is
                // shown.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (datasCount == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new MessageView();
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception thrown on the worker thread, such as from a null field met while
                // matching, ends in the empty-result view.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                    {
                        DataContext = Instance
                    };
                });
            }
        }

        public RelayCommand SelectNumberFilterCommand
        {
            get
            {
                if (_selectNumberFilterCommand == null)
                {
                    // There is no CanExecute here, so SelectNumberFilter is also invoked with null
                    // and relies on its own check.
                    _selectNumberFilterCommand = new RelayCommand(SelectNumberFilter);
                }

                return _selectNumberFilterCommand;
            }
        }

        /// <summary>
        /// The chosen number entry is used for this run only; NumberSelectedFilter stays as it was,
        /// and the deletion filter comes from SelectedFilterItem. The clearing, early-return and
        /// copying rules are the same as in SelectionFilter.
        /// </summary>
        private void SelectNumberFilter(object para)
        {
            NumberFilterModel filterModel = para as NumberFilterModel;
            Items?.Clear();
            if (filterModel == null || ChatsFileterList == null || ChatsFileterList.Count == 0)
            {
                return;
            }

            string filter = SelectedFilterItem.FilterType;
            string filterNumber = filterModel.FiterStr;
            string simFilterType = filterModel.FiterType;
            string searchKey = SearchKey;

            Task.Factory.StartNew(() => OnSelectionFilter(filter, simFilterType, filterNumber, searchKey),
                TaskCreationOptions.PreferFairness);
        }

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Null parameters are rejected, so TextChangeFilter always receives something
                    // to cast.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, (object o) => o != null);
                }

                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Filters the same way as SelectionFilter, but it does not store the FilterModel as
        /// SelectedFilterItem, and its background step also picks a chat to select.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var filter = para as FilterModel;
            Items?.Clear();
            if (filter == null || ChatsFileterList == null || ChatsFileterList.Count == 0)
            {
                return;
            }

            string filterType = filter.FilterType;
            string filterNumber = NumberSelectedFilter.FiterStr;
            string simFilterType = NumberSelectedFilter.FiterType;
            string searchKey = SearchKey;

            Task.Factory.StartNew(() => OnTextChangeFilter(filterType, simFilterType, filterNumber, searchKey),
                TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// The filter branches match OnSelectionFilter one for one; only the final UI step differs,
        /// where a chat is also selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string simFilterType, string filterNumber, string searchKey)
        {
            try
            {
                var datasCount = 0;

                if (string.IsNullOrEmpty(searchKey))
                {
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            datasCount = ChatsFileterList.Count;
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(ChatsFileterList);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = ChatsFileterList.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = ChatsFileterList.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        var datas = ChatsFileterList.Where(x => x.Data.messages.Any(y => y.belong_number.Contains(filterNumber)));
                        if (filter.Equals("0"))
                        {
                            datasCount = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                }
                else
                {
                    var datas = ChatsFileterList.Where(x =>
                    {
                        return x.Data.room_name.ToLower().Contains(searchKey.ToLower()) ||
                        x.Data.messages.Any(y => y.belong_number.ToLower().Contains(searchKey.ToLower()) || y.date.ToString().Contains(searchKey.ToLower()) || y.send_date.ToLower().Contains(searchKey.ToLower()) || y.text.ToLower().Contains(searchKey.ToLower())) ||
                        x.Data.members.Any(y => y.first.ToLower().Contains(searchKey.ToLower()) || y.last.ToLower().Contains(searchKey.ToLower()) || y.phone_number.ToLower().Contains(searchKey.ToLower()) || y.service.ToLower().Contains(searchKey.ToLower())) ||
                        x.Messages.Any(y => y.SendTime.Contains(searchKey));
                    });
                    if (simFilterType == "0")
                    {
                        if (filter.Equals("0"))
                        {
                            datasCount = datas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(datas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = datas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = datas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }
                    else
                    {
                        // The number restriction is applied on top of the search match here too.
                        var exateDatas = datas.Where(x => x.Data.messages.Any(y => y.belong_number.Contains(filterNumber)));
                        if (filter.Equals("0"))
                        {
                            datasCount = exateDatas.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(exateDatas);
                            });
                        }
                        else if (filter.Equals("1"))
                        {
                            var tempItems = exateDatas.Where(x => x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                        else if (filter.Equals("2"))
                        {
                            var tempItems = exateDatas.Where(x => !x.IsDeleted);
                            datasCount = tempItems.Count();
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                Items = new ObservableCollection<ChatModel>(tempItems);
                            });
                        }
                    }

                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (datasCount == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        // Reads Items after the earlier post has replaced it. The newest deleted
                        // chat by LastMsgTime is chosen over any existing one: a deleted chat last
                        // active at 10:00 is picked over an existing one at 12:00. With no deleted
                        // chats, the newest chat overall is chosen. Assigning goes through the
                        // setter, which scrolls the view.
                        var tempItems = Items.Where(x => x.IsDeleted);
                        if (tempItems.Count() > 0)
                        {
                            Instance.SelectedChat =
                                tempItems.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                        }
                        else
                        {
                            Instance.SelectedChat =
                                Items.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                        }
                        DataManageVM.Instance.SelectedDataTypeView = new MessageView();
                    }
                });
            }
            catch (Exception ex)
            {
                // As in OnSelectionFilter, a worker-thread exception falls back to the
                // empty-result view.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
                    {
                        DataContext = Instance
                    };
                });
            }
        }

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
        /// Only resets the text, which raises SearchKey; it does not start a filter run itself.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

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
        /// Expects para to be a ChatModel. AllSelect toggles to UnSelect, while UnSelect and
        /// PartSelect both go to AllSelect. Every message, Notify ones included, gets the matching
        /// IsSelected; ToList makes a List so that ForEach is available.
        /// </summary>
        private void SelectData(object para)
        {
            var item = para as ChatModel;

            if (item.SelectedType == DataSelectedType.AllSelect)
            {
                item.SelectedType = DataSelectedType.UnSelect;

                item.Messages.ToList().ForEach(x =>
                {
                    x.IsSelected = false;
                });
            }
            else
            {
                item.SelectedType = DataSelectedType.AllSelect;

                item.Messages.ToList().ForEach(x =>
                {
                    x.IsSelected = true;
                });
            }

            //查看是否所有的数据都被选中了
            var allSelectCount = Instance.ChatsFileterList.Count(x => x.SelectedType == DataSelectedType.AllSelect);
            var unSelectCount = Instance.ChatsFileterList.Count(x => x.SelectedType == DataSelectedType.UnSelect);
            var totalCount = Instance.ChatsFileterList.Count;
            var messageType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messages);
            // Rolls chat states up to the Messages entry of DataManageVM.DataTypeItems, counting
            // over ChatsFileterList. UnSelect is tested first, so an empty list reports UnSelect.
            // For example, three chats with one AllSelect and two UnSelect give PartSelect; any
            // PartSelect chat also leads to PartSelect.
            if (unSelectCount == totalCount)
            {
                //没有一个是被选择中的
                messageType.SelectedType = DataSelectedType.UnSelect;
            }
            else if (allSelectCount == totalCount)
            {
                //全部都被选择中
                messageType.SelectedType = DataSelectedType.AllSelect;
            }
            else
            {
                //部分被选择中
                messageType.SelectedType = DataSelectedType.PartSelect;
            }
            // Called only after the Messages entry is updated, so it sees the new state.
            Common.SelectAllSelecteCtlType();
        }

        public RelayCommand SelectMsgCommand
        {
            get
            {
                if (_selectMsgCommand == null)
                {
                    // CanExecute rejects null, so SelectMsg always gets a parameter.
                    _selectMsgCommand = new RelayCommand(SelectMsg, o => o != null);
                }

                return _selectMsgCommand;
            }
        }

        /// <summary>
        /// para must be a Dictionary holding the message under "context1" and its chat under
        /// "context2"; a missing key throws KeyNotFoundException. The message's IsSelected is then
        /// flipped.
        /// </summary>
        private void SelectMsg(object para)
        {
            Dictionary<string, object> dic = para as Dictionary<string, object>;
            MessageModel thumbnail = dic["context1"] as MessageModel;
            ChatModel chat = dic["context2"] as ChatModel;

            if (thumbnail.IsSelected)
            {
                thumbnail.IsSelected = false;
            }
            else
            {
                thumbnail.IsSelected = true;
            }

            //查看是否所有的数据都被选中了
            var messageTypeModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messages);
            //查看单个通讯窗所有数据都被选择了
            var allSelectChatMsgCount = chat.Messages.Where(x => x.MsgType != MessageContentType.Notify).Count(x => x.IsSelected);
            // The chat state counts only non-Notify messages, so notification rows never block
            // AllSelect. Full selection is tested first, so a chat with no non-Notify messages
            // gives 0 == 0 and becomes AllSelect. For example, five countable messages with two
            // selected give PartSelect.
            var unSelectChatMsgCount = chat.Messages.Where(x => x.MsgType != MessageContentType.Notify).Count(x => !x.IsSelected);
            var totalChatMsgCount = chat.Messages.Count(x => x.MsgType != MessageContentType.Notify);
            if (allSelectChatMsgCount == totalChatMsgCount)
            {
                //全部都被选择中
                chat.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectChatMsgCount == totalChatMsgCount)
            {
                //没有一个是被选择中的
                chat.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                //部分被选择中
                chat.SelectedType = DataSelectedType.PartSelect;
            }


            //查看是否所有的会话数据都被选中了
            var allSelectChatCount = Instance.ChatsFileterList.Count
                (x => x.SelectedType == DataSelectedType.AllSelect);
            // Same roll-up as in SelectData, over ChatsFileterList, but AllSelect is tested first
            // here, so an empty list reports AllSelect rather than UnSelect.
            var totalChatCount = Instance.ChatsFileterList.Count;
            var unSelectChatCount = Instance.ChatsFileterList.Count(x => x.SelectedType == DataSelectedType.UnSelect);
            if (allSelectChatCount == totalChatCount)
            {
                //全部都被选择中
                messageTypeModel.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelectChatCount == totalChatCount)
            {
                //没有一个是被选择中的
                messageTypeModel.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                //部分被选择中
                messageTypeModel.SelectedType = DataSelectedType.PartSelect;
            }
            // Runs after both the chat and the Messages entry are updated.
            Common.SelectAllSelecteCtlType();
        }

        /// <summary>
        /// Builds deletion filter entries "0", "1" and "2" with names from Components.LanSer, and a
        /// number filter list holding only the "0" all-numbers entry. The first entry of each list
        /// becomes the selection, so a new instance starts with no restriction. Clearing lists that
        /// already exist stops a repeat call from adding duplicates.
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

            // Called on the singleton itself, so the unqualified FiltersItems here is the same
            // list as Instance.FiltersItems.
            Instance.SelectedFilterItem = FiltersItems.First();
            if (Instance.NumberFiltersItems == null)
            {
                Instance.NumberFiltersItems = new List<NumberFilterModel>();
            }
            else
            {
                Instance.NumberFiltersItems.Clear();
            }

            Instance.NumberFiltersItems.Add(new NumberFilterModel() { FiterType = "0", FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") });
            Instance.NumberSelectedFilter = NumberFiltersItems.First();
        }

        /// <summary>
        /// Backing field for SelectedChat; OnTextChangeFilter writes it through the setter.
        /// </summary>
        private ChatModel _selectedChat;

        /// <summary>
        /// Each command field is created on the first read of its property and reused after that.
        /// </summary>
        private RelayCommand _selectionFilterCommand;

        private RelayCommand _selectNumberFilterCommand;

        private RelayCommand _textChangeFilterCommand;

        private RelayCommand _clearSearchKeyCommand;

        private RelayCommand _leftDownSelectCommand;

        private RelayCommand _selectMsgCommand;
    }
}
