/*
 * Presents the stored messages of the Kik chat selected in ic_Chats. A background task reads the
 * chat's message count and first page from SQLite, restores each message's checkbox state and,
 * after a one-second delay, scrolls the list to the bottom. An upward wheel turn at the top of the
 * message list loads older messages and inserts them above. currentChatMsgCount links the two
 * paths: the selection task writes it, and the wheel handler checks it before paging.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels;
using UltData.Helper;
using UltData.ViewModels.Manager.WeChat;
using UltData.Manager;
using UltData.Enum;

namespace UltData.Views.Manager.Kik
{
    /// <summary>
    /// KikView.xaml 的交互逻辑
    /// </summary>
    public partial class KikView : UserControl
    {
        
        /// <summary>
        /// Only written when the selected chat has one or more stored messages.
        /// </summary>
        private int currentChatMsgCount;        //当前聊天会话消息总数
        private Task _loadHisTask;

        public KikView()
        {
            InitializeComponent();
            //初始化绑定的属性
            this.DataContext = KikAccountVM.Instance;
            UseTheScrollViewerScrolling(ic_Messages);
        }
        /// <summary>
        /// 处理ItemsControl元素滚动
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Unsubscribing before subscribing keeps exactly one handler attached per element.
            fElement.PreviewMouseWheel -= FElement_PreviewMouseWheel;
            fElement.PreviewMouseWheel += FElement_PreviewMouseWheel;
        }
        private void FElement_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The new MouseWheel event starts at the sender and bubbles upward; since e stays
            // unhandled, the original event also continues.
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            ((FrameworkElement)sender).RaiseEvent(eventArg);
        }
        //好友列表选择项发生改变
        private void Ic_Chats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is reloaded while Common.WritingDBCount reports pending database writes.
            if (Common.WritingDBCount > 0)
            {
                return;
            }
            ListBox listBox = sender as ListBox;
            ChatVM chat = listBox.SelectedItem as ChatVM;
            // Emptied on the UI thread before the load, so the list stays empty for a chat without
            // stored messages.
            chat?.Messages?.Clear();
            //显示消息
            _loadHisTask = Task.Run(() =>
             {
                 try
                 {
                     if (chat != null)
                     {
                         var count = SqliteDBHelper.Instance.GetMessageCountByChatId(chat.ChatId, typeof(KikMessageModel));
                         if (count > 0)
                         {
                             currentChatMsgCount = count;
                             // Offset 0 gives the first page; later pages pass the number of
                             // messages already present.
                             var kikMsgs = SqliteDBHelper.Instance.GetListByCommandTextByPage(chat.ChatId, typeof(KikMessageModel), 0);
                             //是否勾选过滤.
                             foreach (var msg in kikMsgs)
                             {
                                 // Checked state is looked up by IM type, then UniqId; any
                                 // exception in this task ends in the outer catch.
                                 msg.IsSelected = Common.IMMessageCheckedStateDic[IMType.Kik][msg.UniqId];
                             }
                             // Assigns a fresh collection, then schedules the scroll to the bottom
                             // one second later.
                             chat.Messages = new System.Collections.ObjectModel.ObservableCollection<MsgModel>(kikMsgs);
                             //每次加载消息时 滚动条下滑.
                             Task.Delay(1000).ContinueWith(this.ScrollViewerToBottom);
                         }
                     }
                 }
                 catch (Exception)
                 {

                 }
             });
        }
        /// <summary>
        /// 滚动条下滑到头.
        /// </summary>
        /// <param name="t"></param>
        private void ScrollViewerToBottom(Task t)
        {
            // The continuation runs off the UI thread, so the scroll is marshalled through Invoke
            // and skipped if no ScrollViewer is found.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var scrollViewer = ic_Messages.GetChildObject<ScrollViewer>();
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToBottom();
                }
            });
        }
        /// <summary>
        /// 消息界面滚动.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sv_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = ic_Messages.GetChildObject<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }
            // Fires only for an upward wheel turn while the list sits at vertical offset 0.
            if (e.Delta > 0 && scrollViewer.VerticalOffset == 0)
            {
                //拉动到顶部，加载更多.
                var vm = ic_Chats.SelectedItem as ChatVM;
                if (vm?.Messages == null)
                {
                    return;
                }
                // The shown count is the paging argument: 20 shown passes 20; after 5 more are
                // inserted, it passes 25.
                var currentMeasageCount = vm.Messages.Count;
                //如果已经加载完毕全部消息 则拉动不会再次读取数据库.
                if (currentChatMsgCount <= 20)
                {

                    // Totals of 20 or fewer never page; larger chats keep querying until an empty
                    // result.
                    return;
                }
                else
                {
                    var list = SqliteDBHelper.Instance.GetListByCommandTextByPage(vm.ChatId, typeof(KikMessageModel), currentMeasageCount);
                    if (list?.Count > 0)
                    {
                        //加载返回的数据.
                        foreach (var msg in list.OrderByDescending(x => x.SendTime))
                        {

                            msg.IsSelected = Common.IMMessageCheckedStateDic[IMType.Kik][msg.UniqId];
                            // Newest first with insertion at index 0 yields ascending order on
                            // top: send times 6, 5, 4 end up as 4, 5, 6.
                            vm.Messages.Insert(0, msg);
                        }

                    }

                }
            }

        }


    }

}
