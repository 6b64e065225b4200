/*
 * Shows Viber chats and their messages, with ViberAccountVM.Instance as the data context.
 * Selecting a chat clears its messages, and a background task then reads the message count and the
 * first page from SQLite, restores each message's check state from
 * Common.IMMessageCheckedStateDic, and scrolls to the bottom a second later. Wheeling up at the
 * top of the message list reads the next page and puts those older messages in front. The count
 * saved by the selection load decides whether that wheel load runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using UltData.Helper;
using UltData.ViewModels;
using System.Threading.Tasks;
using UltData.Enum;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.Views.Manager.Viber
{
    /// <summary>
    /// Interaction logic for ViberView
    /// </summary>
    public partial class ViberView : UserControl
    {

        /// <summary>
        /// 消息条数
        /// </summary>
        int currentChatMsgCount = 0;

        /// <summary>
        /// 读取历史消息任务
        /// </summary>
        Task _loadHisTask = null;

        public ViberView()
        {
            InitializeComponent();

            DataContext = ViberAccountVM.Instance;
            UseTheScrollViewerScrolling(ic_Messages);
        }
        /// <summary>
        /// 统一滚轮事件
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Removing the handler before adding it keeps a single subscription if this is called
            // again for the same element.
            fElement.PreviewMouseWheel -= FElement_PreviewMouseWheel;
            fElement.PreviewMouseWheel += FElement_PreviewMouseWheel;
        }

        private void FElement_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Builds a new, unhandled MouseWheel event from the preview data and raises it on the
            // element itself, so MouseWheel handlers on it and its ancestors get the wheel
            // whatever inner controls later do with the original.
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
            // While a database write is counted, the selection change is ignored: nothing is
            // cleared or loaded.
            if (Common.WritingDBCount > 0) return;
            var listbox = sender as ListBox;
            var chat = listbox.SelectedItem as ChatVM;
            //清聊天记录
            chat?.Messages?.Clear();

            _loadHisTask = Task.Run(() =>
            {
                try
                {
                    if (chat != null)
                    {
                        //数据库取
                        int count = SqliteDBHelper.Instance.GetMessageCountByChatId(chat.ChatId, typeof(ViberMessageModel));
                        if (count > 0)
                        {
                            currentChatMsgCount = count;
                            List<MsgModel> list = SqliteDBHelper.Instance.GetListByCommandTextByPage(chat.ChatId, typeof(ViberMessageModel), 0);
                            foreach (var item in list)
                            {
                                item.IsSelected = Common.IMMessageCheckedStateDic[IMType.Viber][item.UniqId];
                            }
                            chat.Messages = new ObservableCollection<MsgModel>(list);
                            // The one-second delay gives the bound list time to render the new
                            // messages before it is scrolled.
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
            // The continuation runs on the thread pool, so the scroll is marshalled to the UI
            // thread; if no ScrollViewer is found inside ic_Messages, nothing happens.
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
            ScrollViewer scrollViewer = VisualTreeHelperEx.GetChildObject<ScrollViewer>(ic_Messages as DependencyObject);
            if (scrollViewer == null) return;
            // A positive Delta is a wheel-up, and a zero offset means the oldest loaded message is
            // at the top.
            if (e.Delta > 0 && scrollViewer.VerticalOffset == 0)
            {
                //加载
                ChatVM selectedChat = ic_Chats.SelectedItem as ChatVM;
                if (selectedChat?.Messages == null) return;
                // The number of messages already shown is the offset of the next page; for
                // example, 40 loaded messages ask for rows starting at 40.
                int index = selectedChat.Messages.Count;
                // A chat whose saved total is 20 or fewer never loads more.
                if (currentChatMsgCount <= 20)
                {
                    //不需要加载
                    return;
                }
                List<MsgModel> list = SqliteDBHelper.Instance.GetListByCommandTextByPage(selectedChat.ChatId, typeof(ViberMessageModel), index);
                if (list?.Count > 0)
                {
                    // Sorting newest first and inserting each item at index 0 keeps time
                    // ascending: a page with times 3, 1, 2 is visited 3, 2, 1 and ends up as 1, 2,
                    // 3 ahead of the existing messages.
                    foreach (var item in list.OrderByDescending(x => x.SendTime))
                    {
                        item.IsSelected = Common.IMMessageCheckedStateDic[IMType.Viber][item.UniqId];
                        selectedChat.Messages.Insert(0, item);
                    }
                }
            }
        }
    }
}
