using System.Collections.Generic;
using System.Collections.ObjectModel;
using UltData.Enum;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.WeChat
{
    /// <summary>
    /// The chats of one chat-app account. FilterItems holds all of them; Items is what the list
    /// shows after filtering.
    /// </summary>
    public class ChatListVM : ViewModelBaseOld
    {
        private ObservableCollection<ChatVM> _items = new ObservableCollection<ChatVM>();

        public ChatListVM()
        {
        }

        public ChatListVM(StructWechatData data, IMType type)
        {
            WeChatName = data.wx_name;
            WeChatAccount = data.wx_id;
            foreach (var session in data.sessions)
            {
                var chat = new ChatVM(session, type);
                FilterItems.Add(chat);
                Items.Add(chat);
            }
        }

        /// <summary>
        /// The account's MD5 key, which also names its chats in the scan cache.
        /// </summary>
        public string UniqueIdentifyCode { get; set; }

        public string WeChatName { get; set; }

        public string WeChatAccount { get; set; }

        public bool IsDeleted { get; set; }

        public List<ChatVM> FilterItems { get; set; } = new List<ChatVM>();

        public ObservableCollection<ChatVM> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }
    }
}
