/*
 * A singleton view model behind the KakaoTalk chat list: it builds the filter choices, runs text
 * searches over chats and tracks which chats and messages are checked. A search clears the visible
 * list, then filters on a background task against both the SQLite message store and the in-memory
 * chat list, and swaps the content view on the UI thread. Checking a chat or a message updates the
 * in-memory items right away. Background tasks then write the change into the shared
 * Common.IMMessageCheckedStateDic and roll the state up into a chat-level and a data-type-level
 * DataSelectedType, so the select-all controls can be refreshed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.KakaoTalk;
namespace UltData.ViewModels.Manager.WeChat
{
    public class KakaoTalkVM : AppService.VVM.ViewModelBase
    {
		private static readonly object _lockObj = new object();
		/// <summary>
		/// Created lazily with double-checked locking; _instance is assigned before InitFilterList
		/// runs, so the Instance reads inside InitFilterList return this object and don't construct
		/// another.
		/// </summary>
		private static KakaoTalkVM _instance;
		/// <summary>
		/// Backup UUID for which _isRegistered was last checked; null forces the next IsRegistered
		/// read to query the limit helper again.
		/// </summary>
		private string uuid;
		private bool _isRegistered;
		private bool _isShowBusyAnimation;
		private string _searchKey = string.Empty;
		private RelayCommand _textChangeFilterCommand;
		private RelayCommand _clearSearchKeyCommand;
		private RelayCommand _leftDownSelectCommand;
		private RelayCommand _selectMsgCommand;
		/// <summary>
		/// Thread-safe lazy singleton; the outer null check skips the lock once the instance
		/// exists.
		/// </summary>
		public static KakaoTalkVM Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lockObj)
					{
						if (_instance == null)
						{
							_instance = new KakaoTalkVM();
							_instance.InitFilterList();
						}
					}
				}
				return _instance;
			}
		}
		/// <summary>
		/// Fixed at false; no data is read to decide it.
		/// </summary>
		public bool HasDeleteData
		{
			get
			{
				bool result = false;
				return result;
			}
		}
		public bool CanPrintData
		{
			get
			{
				bool result = true;
				return result;
			}
		}
		/// <summary>
		/// Cached per backup. When DataSelectVM's UUID differs from the cached one, the getter
		/// re-queries RegisterLimitHelper.isRegDeviceLimit and flips the flag if it disagrees, so
		/// the flag ends up equal to that result. The getter raises no change notification.
		/// </summary>
		public bool IsRegistered
		{
			get
			{
				if (this.uuid == DataSelectVM.Instance.iTunesBackupUUID)
				{
					return this._isRegistered;
				}
				this.uuid = DataSelectVM.Instance.iTunesBackupUUID;
				bool flag = this._isRegistered != RegisterLimitHelper.isRegDeviceLimit(this.uuid);
				if (flag)
				{
					this._isRegistered = !this._isRegistered;
				}
				return this._isRegistered;
			}
			set
			{
				// Clearing the cached UUID makes the next get re-check against the helper, so a
				// value set here lasts only until the next read.
				this.uuid = null;
				bool isRegistered = this._isRegistered;
				if (isRegistered != value)
				{
					this._isRegistered = value;
					this.RaisePropertyChanged("IsRegistered");
				}
			}
		}
		public bool IsAnalysisCompleted
		{
			get;
			set;
		}
		public ChatVM SelectedChat
		{
			get;
			set;
		}
		public List<FilterModel> FiltersItems
		{
			get;
			set;
		}
		public FilterModel SelectedFilterItem
		{
			get;
			set;
		}
		public List<NumberFilterModel> NumberFiltersItems
		{
			get;
			set;
		}
		public string SearchKey
		{
			get
			{
				return this._searchKey;
			}
			set
			{
				this._searchKey = value;
				this.RaisePropertyChanged("SearchKey");
			}
		}

		public ChatListVM SelectedChatListVM { get; set; } = new ChatListVM();


		public FilterModel SelectedFilter
		{
			get;
			set;
		}
		public NumberFilterModel NumberSelectedFilter
		{
			get;
			set;
		}
		public bool IsShowBusyAnimation
		{
			get
			{
				return this._isShowBusyAnimation;
			}
			set
			{
				this._isShowBusyAnimation = value;
				this.RaisePropertyChanged("IsShowBusyAnimation");
			}
		}

		public RelayCommand TextChangeFilterCommand
		{
			get
			{
				bool flag = this._textChangeFilterCommand == null;
				if (flag)
				{
					this._textChangeFilterCommand = new RelayCommand(new Action<object>(this.TextChangeFilter), (object o) => o != null);
				}
				return this._textChangeFilterCommand;
			}
		}

		/// <summary>
		/// Runs on each text change with the selected filter as argument; a non-FilterModel
		/// argument only clears the list.
		/// </summary>
		private void TextChangeFilter(object para)
		{
            var filterItem = para as FilterModel;
            // The list is emptied first, so a search that finds nothing, or exits early, leaves no
            // stale rows.
            SelectedChatListVM.Items?.Clear();
			if (filterItem == null || SelectedChatListVM.FilterItems == null || SelectedChatListVM.FilterItems.Count == 0)
			{
				return;
			}
			// SearchKey is copied before the task starts, so the search uses the text at the
			// moment of the change even if typing continues.
			string searchKey = this.SearchKey;
			Task.Factory.StartNew(() =>
			{
				this.OnTextChangeFilter(searchKey);
			}, TaskCreationOptions.PreferFairness);
		}
		/// <summary>
		/// Synchronized on the instance, so overlapping searches from quick typing run one at a
		/// time rather than interleaving their writes to Items.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void OnTextChangeFilter(string searchKey)
		{
			int count = 0;
			// Chat ids come from two sources, message text matches in the database plus a
			// case-insensitive display-name match; e.g. key "ann" matches a chat named "Anna".
			List<string> chatids = SqliteDBHelper.Instance.GetChatIdsBySearchKey(searchKey, typeof(KakaoTalkMessageModel));
			List<string> list = (from x in SelectedChatListVM.FilterItems
								 where x.DisplayName.ToLower().Contains(searchKey.ToLower())
								 select x.ChatId).ToList();
			if (list?.Count > 0)
			{
				chatids.AddRange(list);
			}
			if (chatids?.Count > 0)
			{
				// A chat is kept if its id was matched above or its last message time, formatted
				// by TimeHelper, contains the key as typed.
				var filterChats = from x in SelectedChatListVM.FilterItems
							  where chatids.Contains(x.ChatId) || TimeHelper.ToStr(x.LastMsgTime, null).Contains(searchKey)
							  select x;

				count = filterChats.Count();
				SelectedChatListVM.Items = new ObservableCollection<ChatVM>(filterChats);
            }
			// Views are WPF elements, so the swap is marshalled to the UI thread; zero matches
			// shows the no-result view bound to this singleton.
			Application.Current.Dispatcher.Invoke(new Action(delegate
			{
				if (count == 0)
				{
					DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult
					{
						DataContext = KakaoTalkVM.Instance
					};
				}
				else
				{
					DataManageVM.Instance.SelectedDataTypeView = new KakaoTalkView();
				}
			}));
		}
		public RelayCommand ClearSearchKeyCommand
		{
			get
			{
				bool flag = this._clearSearchKeyCommand == null;
				if (flag)
				{
					this._clearSearchKeyCommand = new RelayCommand(new Action<object>(this.ClearSearchKey), null);
				}
				return this._clearSearchKeyCommand;
			}
		}
		private void ClearSearchKey(object para)
		{
			this.SearchKey = string.Empty;
		}
		public RelayCommand LeftDownSelectCommand
		{
			get
			{
				bool flag = this._leftDownSelectCommand == null;
				if (flag)
				{
					this._leftDownSelectCommand = new RelayCommand(new Action<object>(this.SelectData), null);
				}
				return this._leftDownSelectCommand;
			}
		}
		/// <summary>
		/// Toggles a whole chat: AllSelect becomes UnSelect, and UnSelect or PartSelect becomes
		/// AllSelect. Notify-type messages are never checked.
		/// </summary>
		private void SelectData(object para)
		{
			var chat = para as ChatVM;
			if (chat.SelectedType == DataSelectedType.AllSelect)
			{
				chat.SelectedType = DataSelectedType.UnSelect;
				Enumerable.Where(chat.Messages, (MsgModel x) => x.MessageType != MsgType.Notify).ToList().ForEach(delegate (MsgModel x)
				{
					x.IsSelected = false;
				});
			}
			else
			{
				chat.SelectedType = DataSelectedType.AllSelect;
				Enumerable.Where(chat.Messages, (MsgModel x) => x.MessageType != MsgType.Notify).ToList().ForEach(delegate (MsgModel x)
				{
					x.IsSelected = true;
				});
			}
			ChatVM model = chat;
			// The shared checked-state table is updated off the UI thread by message id, skipping
			// ids not below its Count. It reads model.SelectedType when it runs, not when it was
			// queued, and any exception is swallowed.
			Task.Factory.StartNew(() =>
			{
				try
				{
					foreach (int msgId in SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(model.ChatId, typeof(KakaoTalkMessageModel)))
					{
						if (model.SelectedType == DataSelectedType.AllSelect)
						{
							if (Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count > msgId)
							{
								Common.IMMessageCheckedStateDic[IMType.KakaoTalk][msgId] = true;
							}
						}
						else if (Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count > msgId)
						{
							Common.IMMessageCheckedStateDic[IMType.KakaoTalk][msgId] = false;
						}
					}
				}
				catch (Exception)
				{
				}
			});
			// Rolls the chat states up to the KakaoTalk data-type entry; e.g. 3 chats with 2
			// AllSelect and 1 UnSelect gives PartSelect. With no chats, AllSelect is checked first
			// and wins.
			int allSelectCount = Enumerable.Count(SelectedChatListVM.FilterItems, (ChatVM x) => x.SelectedType == DataSelectedType.AllSelect);
			int unSelectCount = Enumerable.Count(SelectedChatListVM.FilterItems, (ChatVM x) => x.SelectedType == DataSelectedType.UnSelect);
			int count = SelectedChatListVM.FilterItems.Count;
			DataModel dataModel = Enumerable.FirstOrDefault(DataManageVM.Instance.ThreePartDataTypeItems, (DataModel x) => x.SwitchType == DataManageType.KakaoTalk);

			if (allSelectCount == count)
			{
				dataModel.SelectedType = DataSelectedType.AllSelect;
			}
			else if (unSelectCount == count)
			{
				dataModel.SelectedType = DataSelectedType.UnSelect;
			}
			else
			{
				dataModel.SelectedType = DataSelectedType.PartSelect;
			}
			Common.SelectAllSelecteCtlType();
		}


		public RelayCommand SelectMsgCommand
		{
			get
			{
				bool flag = this._selectMsgCommand == null;
				if (flag)
				{
					this._selectMsgCommand = new RelayCommand(new Action<object>(this.SelectMsg), (object o) => o != null);
				}
				return this._selectMsgCommand;
			}
		}
		/// <summary>
		/// Expects a dictionary whose "context1" entry is the clicked MsgModel and whose "context2"
		/// entry is its ChatVM.
		/// </summary>
		private void SelectMsg(object para)
		{
			var dic = para as Dictionary<string, object>;
			var msg = dic["context1"] as MsgModel;
			var chat = dic["context2"] as ChatVM;
			if (msg.IsSelected)
			{
				msg.IsSelected = false;
				// The shared table is keyed by the message's UniqId, the same id space the
				// database queries return below.
				Common.IMMessageCheckedStateDic[IMType.KakaoTalk][msg.UniqId] = false;
			}
			else
			{
				msg.IsSelected = true;
				Common.IMMessageCheckedStateDic[IMType.KakaoTalk][msg.UniqId] = true;
			}
			DataModel datamodel = Enumerable.FirstOrDefault(DataManageVM.Instance.ThreePartDataTypeItems, (DataModel x) => x.SwitchType == DataManageType.KakaoTalk); 

			// Recomputes the chat's state from the shared table rather than from the in-memory
			// messages. E.g. 5 non-notify messages with 2 checked gives PartSelect, 0 gives
			// UnSelect and 5 gives AllSelect.
			Task.Factory.StartNew(delegate
			{
				List<int> msgsids = SqliteDBHelper.Instance.GetMsgIdsIgnorNotifyByChatId(chat.ChatId, typeof(KakaoTalkMessageModel));
				int msgsCount = SqliteDBHelper.Instance.GetMessageCountIgnorNotify(chat.ChatId, typeof(KakaoTalkMessageModel));
				int selectedCount = 0;
				foreach (int msgId in msgsids)
				{
					if (Common.IMMessageCheckedStateDic[IMType.KakaoTalk][msgId])
					{
						selectedCount++;
					}
				}
				if (selectedCount == 0)
				{
					chat.SelectedType = DataSelectedType.UnSelect;
				}
				else if (selectedCount == msgsCount)
				{
					chat.SelectedType = DataSelectedType.AllSelect;
				}
				else
				{
					chat.SelectedType = DataSelectedType.PartSelect;
				}
				int allSelectCount = Enumerable.Count(SelectedChatListVM.FilterItems, (ChatVM x) => x.SelectedType == DataSelectedType.AllSelect);
				int unSelectCount = Enumerable.Count(SelectedChatListVM.FilterItems, (ChatVM x) => x.SelectedType == DataSelectedType.UnSelect);
				int count = SelectedChatListVM.FilterItems.Count;
				// UnSelect is tested before AllSelect here, so an empty chat list yields UnSelect,
				// the reverse of the order in SelectData.
				if (unSelectCount == count)
				{
					datamodel.SelectedType = DataSelectedType.UnSelect;
				}
				else if (allSelectCount == count)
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
		/// Builds the three-entry filter list (show all, deleted, existing) with localized names
		/// and FilterType codes "0" to "2". Both selected-filter properties start on "show all".
		/// The number filter list is created or cleared and left empty.
		/// </summary>
		private void InitFilterList()
		{
			if (KakaoTalkVM.Instance.FiltersItems == null)
			{
				KakaoTalkVM.Instance.FiltersItems = new List<FilterModel>();
			}
			else
			{
				KakaoTalkVM.Instance.FiltersItems.Clear();
			}

            KakaoTalkVM.Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            KakaoTalkVM.Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });
            KakaoTalkVM.Instance.FiltersItems.Add(new FilterModel
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });
			KakaoTalkVM.Instance.SelectedFilter = FiltersItems.First();
            this.SelectedFilterItem = FiltersItems.First();
			if (KakaoTalkVM.Instance.NumberFiltersItems == null)
			{
				KakaoTalkVM.Instance.NumberFiltersItems = new List<NumberFilterModel>();
			}
			else
			{
				KakaoTalkVM.Instance.NumberFiltersItems.Clear();
			}
		}
	}
}
