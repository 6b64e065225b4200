/*
 * Shows a Line chat list and the selected chat's message history. Selecting a chat clears its
 * messages, then a background task loads the first page from SqliteDBHelper, restores each
 * message's checked state, replaces chat.Messages and later scrolls to the bottom on the UI
 * thread. Scrolling up at the top of the list loads the next older page into the top of the list,
 * using the message count that the selection load stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using UltData.ViewModels.Manager.WeChat;
using UltData.Helper;
using UltData.Enum;
using CYSAREX.Preview.Interfaces;
using UltDataLibs.DataAnalysis;
using UltData.Base;
using UltData.Views.Manager.Photo;

namespace UltData.Views.Manager.Line
{
    /// <summary>
    /// LineView.xaml 的交互逻辑
    /// </summary>
    public partial class LineView : UserControl
    {
        /// <summary>
        /// Total message count of the last chat whose load found messages; written by the
        /// background load and read by the wheel handler to decide whether to page.
        /// </summary>
        private int currentChatMsgCount = 0;
        private Task _loadHisTask;
        public LineView()
        {
            InitializeComponent();
            DataContext = ViewModels.Manager.WeChat.LineAccountVM.Instance;
            UseTheScrollViewerScrolling(ic_Messages);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Removing before adding keeps repeated calls from attaching the handler twice.
            fElement.PreviewMouseWheel -= FElement_PreviewMouseWheel;
            fElement.PreviewMouseWheel += FElement_PreviewMouseWheel;
        }

        private void FElement_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-raises the wheel input as the ordinary MouseWheel event from the sender, so it
            // bubbles to MouseWheel handlers above it.
            MouseWheelEventArgs ex = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            ex.RoutedEvent = MouseWheelEvent;
            ex.Source = sender;
            (sender as FrameworkElement).RaiseEvent(ex);
        }

        private void Ic_Chats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the shared write counter is positive, the selection is ignored and nothing is
            // cleared or loaded.
            if (ViewModels.Common.WritingDBCount > 0)
            {
                return;
            }
            ListBox ic_Chats = sender as ListBox;
            ChatVM chat = ic_Chats.SelectedItem as ChatVM;
            // The old list is emptied at once on the UI thread; the loaded page replaces the
            // collection later, off the UI thread.
            chat?.Messages?.Clear();
            _loadHisTask = Task.Run(() =>
            {
                try
                {
                    if (chat != null)
                    {
                        int count = SqliteDBHelper.Instance.GetMessageCountByChatId(chat.ChatId, typeof(LineMessageModel));
                        if (count > 0)
                        {
                            currentChatMsgCount = count;
                            var arr = SqliteDBHelper.Instance.GetListByCommandTextByPage(chat.ChatId, typeof(LineMessageModel), 0);
                            foreach (var item in arr)
                            {
                                // Checked state comes from the shared dictionary keyed by IM type
                                // and UniqId, so selections survive a reload.
                                item.IsSelected = ViewModels.Common.IMMessageCheckedStateDic[IMType.Line][item.UniqId];
                            }
                            chat.Messages = new System.Collections.ObjectModel.ObservableCollection<MsgModel>(arr);
                            // The one-second delay gives the new collection time to render before
                            // scrolling; ScrollViewerToBottom marshals the scroll to the
                            // dispatcher.
                            Task.Delay(1000).ContinueWith(ScrollViewerToBottom);
                        }
                    }
                }
                catch (Exception ) { }
            });
        }

        private void ScrollViewerToBottom(Task t)
        {
            App.Current.Dispatcher.Invoke(new Action(() =>
            {
                ScrollViewer scrollviewer = VisualTreeHelperEx.GetChildObject<ScrollViewer>(ic_Messages);
                scrollviewer?.ScrollToBottom();
            }));
        }



        private void Sv_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer sv = VisualTreeHelperEx.GetChildObject<ScrollViewer>(ic_Messages);
            if (sv == null)
            {
                return;
            }
            // Only an upward wheel turn (positive Delta) with the viewer already at the very top
            // asks for older messages.
            if (e.Delta > 0 && sv.VerticalOffset == 0)
            {
                ChatVM chat = ic_Chats.SelectedItem as ChatVM;
                if (chat == null)
                {
                    return;
                }
                int loadedMsgCount = chat.Messages.Count;
                // Chats with 20 or fewer stored messages are never paged.
                if (this.currentChatMsgCount <= 20)
                {
                    return;
                }
                // The number of messages already shown is the offset of the next page.
                var ms = SqliteDBHelper.Instance.GetListByCommandTextByPage(chat.ChatId, typeof(LineMessageModel), loadedMsgCount);
                if (ms?.Count > 0)
                {
                    // Inserting newest first, each at index 0, leaves the page in ascending order
                    // on top: for send times 3, 2, 1 the list becomes [3], then [2,3], then
                    // [1,2,3].
                    foreach (var item in ms.OrderByDescending(x => x.SendTime))
                    {
                        item.IsSelected = ViewModels.Common.IMMessageCheckedStateDic[IMType.Line][item.UniqId];
                        chat.Messages.Insert(0, item);
                    }
                }
            }
        }
    }
}
