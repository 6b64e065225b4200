/*
 * Shows WhatsApp chats and their messages from the local SQLite store, bound to the
 * WhatsAppAccountVM singleton. Selecting a chat clears its messages and loads the first page on a
 * background task. That load restores each message's checked state from
 * Common.IMMessageCheckedStateDic, then scrolls to the bottom one second later. Scrolling up at
 * the top of the message list fetches the next older page, at an offset equal to the loaded count,
 * and prepends it. currentChatMsgCount, set by the selection load, gates that paging.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.Views.Manager.Whatsapp
{
    /// <summary>
    /// WhatsAppView.xaml 的交互逻辑
    /// </summary>
    public partial class WhatsAppView : UserControl
    {
        public WhatsAppView()
        {
            this.InitializeComponent();

            this.DataContext = WhatsAppAccountVM.Instance;
            UseTheScrollViewerScrolling(this.ic_Messages);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel -= new MouseWheelEventHandler(FElement_PreviewMouseWheel);
            fElement.PreviewMouseWheel += new MouseWheelEventHandler(FElement_PreviewMouseWheel);
        }

        void FElement_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The preview wheel event is re-raised from the same element as a bubbling MouseWheel
            // event that its ancestors can handle. The original event is not marked handled, so it
            // continues as well.
            var newEvt = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            newEvt.RoutedEvent = MouseWheelEvent;
            newEvt.Source = sender;
            (sender as FrameworkElement).RaiseEvent(newEvt);
        }

        int currentChatMsgCount = 0;

        Task _loadHisTask;
        private void Ic_Chats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While Common.WritingDBCount is above zero, a selection change loads nothing and
            // leaves the chat's messages as they were.
            if (Common.WritingDBCount > 0)
            {
                return;
            }
            var lb = sender as ListBox;
            var c = lb.SelectedItem as ChatVM;
            c?.Messages?.Clear();
            _loadHisTask = Task.Run(() =>
            {
                try
                {
                    if(c != null)
                    {
                        var count = SqliteDBHelper.Instance.GetMessageCountByChatId(c.ChatId, typeof(WhatsAppMessageModel));
                        if (count > 0)
                        {
                            currentChatMsgCount = count;
                            var data = SqliteDBHelper.Instance.GetListByCommandTextByPage(c.ChatId, typeof(WhatsAppMessageModel), 0);
                            // A lookup that throws, such as one for a missing UniqId, ends the
                            // state restore for the rest of the page, but the page is still shown.
                            try
                            {
                                foreach (var item in data)
                                {
                                    item.IsSelected = Common.IMMessageCheckedStateDic[IMType.WhatsApp][item.UniqId];
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            c.Messages = new System.Collections.ObjectModel.ObservableCollection<MsgModel>(data);
                            // Scrolling waits one second after the collection is assigned, then
                            // runs on the UI dispatcher.
                            Task.Delay(1000).ContinueWith(ScrollViewerToBottom);
                        }
                    }
                }
                catch (Exception ex)
                {
                }

            });
        }
        void ScrollViewerToBottom(Task t)
        {
            Application.Current.Dispatcher.Invoke(() => {
                var lb = Helper.VisualTreeHelperEx.GetChildObject<ScrollViewer>(this.ic_Messages);
                lb?.ScrollToBottom();
            });
        }

        private void Sv_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var lb = Helper.VisualTreeHelperEx.GetChildObject<ScrollViewer>(this.ic_Messages);
            if (lb == null)
            {
                return;
            }
            // Paging happens only on an upward wheel turn (positive Delta) with the list already
            // at offset 0, and never for chats with 20 or fewer messages in total.
            if (e.Delta > 0 && lb.VerticalOffset == 0)
            {
                var currentChat = this.ic_Chats.SelectedItem as ChatVM;
                if (currentChat?.Messages == null)
                {
                    return;
                }
                var loadedCount = currentChat.Messages.Count;

                if (currentChatMsgCount <= 20)
                {
                    return;
                }

                var listAll = Helper.SqliteDBHelper.Instance.GetListByCommandTextByPage(currentChat.ChatId, typeof(WhatsAppMessageModel), loadedCount);
                if (listAll?.Count > 0)
                {
                   
                    // Inserting each item at index 0 in newest-first order leaves the page
                    // oldest-first above the existing messages. For example, send times 5, 3, 4
                    // are taken as 5, 4, 3 and end as 3, 4, 5.
                    foreach(var item in listAll.OrderByDescending(x=>x.SendTime))
                    {
                        try
                        {
                            item.IsSelected = Common.IMMessageCheckedStateDic[IMType.WhatsApp][item.UniqId];
                        }
                        catch (Exception ex)
                        {
                        }
                        currentChat.Messages.Insert(0, item);
                    }
                }
            }
        }
    }
}
