/*
 * Shows WeChat chats and their messages, with WeChatAccountVM.Instance as the data context. A chat
 * selection clears its messages, then a thread-pool task counts and reads the first page from
 * SQLite, restores each message's check state for IMType.WeChat and scrolls to the bottom after
 * one second. Wheeling up at the top of the message list pages older messages in front, using the
 * loaded count as the offset. Failures in the wheel load are logged. Failures in the selection
 * load are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using log4net;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.WeChat;
using System.Threading.Tasks;
using UltData.Enum;

namespace UltData.Views.Manager.WeChat
{
    /// <summary>
    /// Interaction logic for WeChatView
    /// </summary>
    public partial class WeChatView : UserControl
    {

        /// <summary>
        /// 消息条数
        /// </summary>
        int currentChatMsgCount = 0;

        /// <summary>
        /// 读取历史消息任务
        /// </summary>
        Task _loadHisTask = null;

        /// <summary>
        /// Only Sv_MouseWheel writes to this logger.
        /// </summary>
        ILog logger = LogManager.GetLogger("WeChatView");
        public WeChatView()
        {
            InitializeComponent();

            DataContext = WeChatAccountVM.Instance;
            UseTheScrollViewerScrolling(ic_Messages);
        }
        /// <summary>
        /// 统一滚轮事件
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Unsubscribing first means repeated calls for the same element leave one handler.
            fElement.PreviewMouseWheel -= FElement_PreviewMouseWheel;
            fElement.PreviewMouseWheel += FElement_PreviewMouseWheel;
        }

        private void FElement_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The copy is raised as a bubbling MouseWheel event from the element itself, so wheel
            // handlers on it and its ancestors run even if a child later handles the original
            // event.
            MouseWheelEventArgs _e = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            _e.RoutedEvent = UIElement.MouseWheelEvent;
            _e.Source = sender;
            (sender as FrameworkElement).RaiseEvent(_e);
        }

        /// <summary>
        /// 切换聊天回话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Ic_Chats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A nonzero Common.WritingDBCount makes the selection change do nothing, not even
            // clear the messages.
            if (Common.WritingDBCount > 0) return;
            var listbox = sender as ListBox;
            var chat = listbox.SelectedItem as ChatVM;
            //清聊天记录
            chat?.Messages?.Clear();

            // The task is stored but not awaited; any exception inside it is caught and ends the
            // load, leaving the cleared list.
            _loadHisTask = Task.Run(() =>
            {
                try
                {
                    if (chat != null)
                    {
                        //数据库取
                        int count = SqliteDBHelper.Instance.GetMessageCountByChatId(chat.ChatId, typeof(WeChatMessageModel));
                        if (count > 0)
                        {
                            // The total is saved only when the chat has messages, and the wheel
                            // handler compares it with 20.
                            currentChatMsgCount = count;
                            List<MsgModel> list = SqliteDBHelper.Instance.GetListByCommandTextByPage(chat.ChatId, typeof(WeChatMessageModel), 0);
                            foreach (var item in list)
                            {
                                item.IsSelected = Common.IMMessageCheckedStateDic[IMType.WeChat][item.UniqId];
                            }
                            chat.Messages = new ObservableCollection<MsgModel>(list);
                            // The continuation runs off the UI thread, which is why
                            // ScrollViewerToBottom goes through the dispatcher.
                            Task.Delay(1000).ContinueWith(ScrollViewerToBottom);
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }
            });
        }

        private void ScrollViewerToBottom(Task t)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                ScrollViewer scrollViewer = VisualTreeHelperEx.GetChildObject<ScrollViewer>(ic_Messages as DependencyObject);
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToBottom();
                }
            });
        }

        private void Sv_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                ScrollViewer scrollViewer = VisualTreeHelperEx.GetChildObject<ScrollViewer>(ic_Messages as DependencyObject);
                if (scrollViewer == null) return;
                // Only a wheel-up (positive Delta) with the list already at offset 0 loads older
                // messages.
                if (e.Delta > 0 && scrollViewer.VerticalOffset == 0)
                {
                    //加载
                    ChatVM selectedChat = ic_Chats.SelectedItem as ChatVM;
                    // The number of loaded messages is the offset of the next page; for example,
                    // 60 shown messages request rows starting at 60.
                    int index = selectedChat.Messages.Count;
                    // A saved total of 20 or fewer stops paging.
                    if (currentChatMsgCount <= 20)
                    {
                        //不需要加载
                        return;
                    }
                    List<MsgModel> list = SqliteDBHelper.Instance.GetListByCommandTextByPage(selectedChat.ChatId, typeof(WeChatMessageModel), index);
                    if (list?.Count > 0)
                    {
                        // Descending SendTime with insertion at index 0 leaves the page
                        // oldest-first at the top: times 5, 7, 6 are inserted as 7, 6, 5 and read
                        // 5, 6, 7.
                        foreach (var item in list.OrderByDescending(x => x.SendTime))
                        {
                            item.IsSelected = Common.IMMessageCheckedStateDic[IMType.WeChat][item.UniqId];
                            selectedChat.Messages.Insert(0, item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the page read or the check-state dictionary are
                // logged at Info level and the wheel event goes on.
                logger.Info("Sv_MouseWheel ex: " + ex.ToString());
            }
        }
    }
}
