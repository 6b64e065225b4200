/*
 * Backs a search-and-filter bar: it keeps the captions of two filter combo boxes in the current
 * language, re-runs the bound view model's filter when the search box is emptied, and turns the
 * selected chats into a print job. Loaded gets the language service from IoC and subscribes to its
 * change event, Unloaded unsubscribes, and both use the service kept in the shared field. The
 * print button reports the click and checks whether the print feature may be used, showing an
 * upgrade dialog if not. Otherwise it reads the singleton view model that matches the button's
 * DataContext and builds one PrintOneSession per selected chat, filled with that chat's selected
 * messages. GetPrintText maps chat-app message kinds to printable text, and SetPrintButtonEnable
 * lets other code toggle the print button from any thread.
 */
using AppService.Component;
using AppService.Core;
using DeviceProcessor.Enums.Interlayers;
using UltData.Manager.Agent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.ViewModels;
using static UltData.ViewModels.Common;
using UltData.ViewModels.Manager;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Helper;

namespace UltData.Views.Content
{
    /// <summary>
    /// SearchContentView.xaml 的交互逻辑
    /// </summary>
    public partial class SearchContentView : UserControl
    {
        /// <summary>
        /// Set in Loaded and read in Unloaded to detach the language handler, so it stays null
        /// until the control has loaded once.
        /// </summary>
        private ILanguageService _languageSer;
        public SearchContentView()
        {
            InitializeComponent();
            // Removing a handler that isn't attached does nothing, so unsubscribe-then-subscribe
            // leaves exactly one attachment of each handler.
            Loaded -= SearchContentView_Loaded;
            Loaded += SearchContentView_Loaded;
            Unloaded -= SearchContentView_Unloaded;
            Unloaded += SearchContentView_Unloaded;
        }
        /// <summary>
        /// Event argument carrying a text value, which starts as an empty string rather than null.
        /// </summary>
        public class ClearUpSearchedDataEventArgs : EventArgs
        {
            public string text = string.Empty;
        }
        
        public delegate void ClearUpSearchedDataEvent(Object sender, ClearUpSearchedDataEventArgs args);
        /// <summary>
        /// A public field of the delegate type rather than an event, so outside code can assign or
        /// combine handlers on it directly.
        /// </summary>
        public ClearUpSearchedDataEvent clearUpSearchedDataEventHandler;

        /// <summary>
        /// Detaches the language handler when the control leaves the visual tree, so the language
        /// service stops calling into this view while it is unloaded.
        /// </summary>
        private void SearchContentView_Unloaded(object sender, RoutedEventArgs e)
        {
            Loaded -= SearchContentView_Unloaded;
            Unloaded -= SearchContentView_Unloaded;
            _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
        }

        /// <summary>
        /// Runs each time the control enters the visual tree. It gets the language service again,
        /// resubscribes, and refreshes the filter captions, so a language switch made while the
        /// view was unloaded shows up on return.
        /// </summary>
        private void SearchContentView_Loaded(object sender, RoutedEventArgs e)
        {
            _languageSer = IoC.Get<ILanguageService>();

            // The subscription is skipped when IoC returns no service, but the caption refresh
            // below still runs because it reads strings through Components.LanSer.
            if (_languageSer != null)
            {
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
            // Items?.Count > 0 is false both when Items is null and when the list is empty, so an
            // empty combo box is left untouched.
            if (cb_change.Items?.Count > 0)
            {
                foreach (var item in cb_change.ItemsSource)
                {
                    // Each entry is cast to the Photos FilterModel, and its FilterType code picks
                    // the caption: "0" show all, "1" show deleted, "2" show existing. Any other
                    // code keeps its current name.
                    var current = item as UltData.ViewModels.Manager.Photos.FilterModel;
                    switch (current.FilterType)
                    {
                        case "0"://所有
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowAll");
                            break;
                        case "1"://已删除
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted");
                            break;
                        case "2"://已存在
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted");
                            break;
                    }
                }
            }

            // The number filter is re-captioned only for the view-model types tested below, and
            // each group follows a different rule.
            if (cb_NumberFilter.Items?.Count > 0)
            {
                // For message, call and FaceTime views, the first entry of the number filter is
                // the "all numbers" item, whose text may end in a parenthesised suffix.
                if (DataContext is MessageVM || DataContext is CallVM || DataContext is FaceTimeVM)
                {
                    foreach (var item in cb_NumberFilter.ItemsSource)
                    {
                        var current = item as NumberFilterModel;
                        // Only the first item is examined: both branches break, so a first item of
                        // another type ends the loop without changes and later entries keep their
                        // text.
                        if (current.FiterType == "0")//精确筛选(所有)
                        {
                            // Keeps everything from the first '(' onward and replaces only the
                            // label before it. Example: FiterStr "All (12)" with caption "Tous"
                            // gives "Tous" + "(12)" = "Tous(12)".
                            if (current.FiterStr.Contains("("))
                            {
                                current.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") +
                                                   current.FiterStr.Substring(current.FiterStr.IndexOf('('));
                            }
                            else
                            {
                                // With no '(' in the text, the whole entry is replaced by the
                                // caption.
                                current.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone");
                            }
                            break;
                        }
                        else
                            break;
                    }
                }
                else if (DataContext is WeChatAccountVM || DataContext is LineAccountVM)
                {
                    // For WeChat and Line account views, every entry of type "0" is re-captioned,
                    // not only the first. The localized format string receives the entry's
                    // AccountIndex as its argument, so each account keeps its own number.
                    foreach (var item in cb_NumberFilter.ItemsSource)
                    {
                        var current = item as NumberFilterModel;
                        if (current.FiterType.Equals("0"))//精确筛选(所有)
                        {
                            current.FiterStr = string.Format(Components.LanSer.GetString("ListView_filter_Account"), current.AccountIndex);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Repeats the caption refresh from Loaded so the combo boxes follow a language switch
        /// while the view is shown. If filter codes or caption keys change, update both copies
        /// together.
        /// </summary>
        private void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            if (cb_change.Items?.Count > 0)
            {
                foreach (var item in cb_change.ItemsSource)
                {
                    // Same FilterType to caption mapping as in Loaded; unknown codes keep their
                    // existing text.
                    var current = item as UltData.ViewModels.Manager.Photos.FilterModel;
                    switch (current.FilterType)
                    {
                        case "0"://所有
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowAll");
                            break;
                        case "1"://已删除
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted");
                            break;
                        case "2"://已存在
                            current.FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted");
                            break;
                    }
                }


            }

            // Same rules as in Loaded: only the first entry for message, call and FaceTime views,
            // and every type "0" entry for WeChat and Line account views.
            if (cb_NumberFilter.Items?.Count > 0)
            {
                if (DataContext is MessageVM || DataContext is CallVM || DataContext is FaceTimeVM)
                {
                    foreach (var item in cb_NumberFilter.ItemsSource)
                    {
                        var current = item as NumberFilterModel;
                        if (current.FiterType == "0")//精确筛选(所有)
                        {
                            if (current.FiterStr.Contains("("))
                            {
                                // The text from the first '(' onward is carried over, so the
                                // suffix survives while the label before it changes language.
                                current.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone") +
                                                   current.FiterStr.Substring(current.FiterStr.IndexOf('('));
                            }
                            else
                            {
                                current.FiterStr = Components.LanSer.GetString("ListView_filter_AllPhone");
                            }
                            break;
                        }
                        else
                            break;
                    }
                }
                else if (DataContext is WeChatAccountVM || DataContext is LineAccountVM)
                {
                    foreach (var item in cb_NumberFilter.ItemsSource)
                    {
                        var current = item as NumberFilterModel;
                        if (current.FiterType.Equals("0"))//精确筛选(所有)
                        {
                            // The account number is formatted again from AccountIndex rather than
                            // taken from the old text, so the rebuilt string needs no parsing.
                            current.FiterStr = string.Format(Components.LanSer.GetString("ListView_filter_Account"), current.AccountIndex);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 查询内容改变时
        /// </summary>
        private void Tb_searchKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The sender is the search TextBox, and its DataContext is the view model the page is
            // bound to.
            var textBox = sender as TextBox;
            // Work happens only when the box becomes empty: clearing the search re-applies the
            // current combo-box filter so the list returns to its filtered state. Non-empty text
            // does nothing in this handler.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                // Each supported view model has its own TextChangeFilterCommand, so this type
                // chain picks the one to run. The first match wins, and a DataContext of any
                // unlisted type is ignored.
                if (textBox.DataContext is PhotoVideoManageVM photoVideo)
                {
                    // The selected filter entry is the command parameter; it is null when the
                    // combo box has no selection.
                    photoVideo.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is PhotoManagerVM photo)
                {
                    photo.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is CalendarVM calendar)
                {
                    calendar.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is RemindersVM reminders)
                {
                    reminders.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is CallVM call)
                {
                    // Call, FaceTime and Viber call views each run their own command, though all
                    // receive the same cb_change selection.
                    call.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is FaceTimeVM ft)
                {
                    ft.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is ViberCallVM vc)
                {
                    vc.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is ContactsVM contacts)
                {
                    contacts.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is MessageVM message)
                {
                    message.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is NoteVM note)
                {
                    note.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is SafariBookmarkVM bookmark)
                {
                    bookmark.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is SafariHistoryVM history)
                {
                    history.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is VoiceMailVM voiceMail)
                {
                    voiceMail.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is VoiceMemoVM voiceMemo)
                {
                    voiceMemo.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is WeChatAccountVM weChat)
                {
                    // The chat-app account view models follow the same pattern: clearing the
                    // search re-runs their filter with the current selection.
                    weChat.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is LineAccountVM line)
                {
                    line.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is ViberAccountVM viber)
                {
                    viber.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is WhatsAppAccountVM whatsApp)
                {
                    whatsApp.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is KakaoTalkVM kakaoTalk)
                {
                    kakaoTalk.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is MessengerVM messenger)
                {
                    messenger.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is CalculatorVM calculator)
                {
                    calculator.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
                else if (textBox.DataContext is VideoManagerVM video)
                {
                    video.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }else if(textBox.DataContext is MusicManagerVM music)
                {
                    // Music is the last type tested; no other DataContext type reaches a command.
                    music.TextChangeFilterCommand.Execute(cb_change.SelectedItem);
                }
            }
        }
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Print flow: report the click, check whether the feature may be used, collect the
        /// selected sessions from the view model behind the button, then pass them to the shared
        /// print routine.
        /// </summary>
        private void Btn_print_Click(object sender, RoutedEventArgs e)
        {
            // The analytics report is tagged with the SwitchType of the currently selected data
            // model.
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.Print, GAction.Click_Print, new Dictionary<string, string>
            {
                [GALabel.Label1] = DataManageVM.Instance.SelectedModel.SwitchType.ToString(),
            });

            // When the feature check fails, the upgrade dialog is shown and the method returns
            // without printing; the info output is not used here.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var info))
            {
                // Stored on static GAHelper state before the dialog opens, and the same label pair
                // is sent in the purchase report below.
                GAHelper.Click_Buy_Label1 = "Upgrade";
                GAHelper.Click_Buy_Label2 = "Upgrade_Print";

                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), default, 0, GACategory.AllPurchase, GAction.Show_Buy, new Dictionary<string, string>
                {
                    [GALabel.Label1] = "Upgrade",
                    [GALabel.Label2] = "Upgrade_Print",
                });

                // The modal dialog is owned by and centred on the main window, and LimitValue
                // "DataPrint" names the limited feature.
                var registerDialog = new Dialogs.RegisterLimitDialog();
                registerDialog.Owner = Application.Current.MainWindow;
                registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                registerDialog.LimitValue = "DataPrint";
                // An extra trial-box report is sent only in from-device recovery mode.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }

                // Marks where the upgrade prompt came from before the dialog is shown.
                registerDialog.GetShowUpgradeSource = UltData.Enum.ShowUpgradeSource.ClickRecover;
                // ShowDialog blocks until the dialog closes, and the method then returns whatever
                // the user chose, so printing needs a fresh click.
                registerDialog.ShowDialog();
                return;
            }

            // Collects one PrintOneSession per selected chat. Only one branch below runs per
            // click, so every session comes from the same data type.
            List<PrintOneSession> printList = new List<PrintOneSession>();
            // A sender that isn't a Button leaves the list empty, and nothing is printed.
            var btn = sender as Button;
            if (btn != null)
            {
                // The DataContext type only selects the source; each branch reads the matching
                // singleton Instance, not the DataContext object itself.
                if (btn.DataContext is MessageVM)
                {
                    // Chats whose SelectedType is anything other than UnSelect are included. Only
                    // messages with IsSelected set are added, so a chat with no selected messages
                    // still yields an empty session.
                    foreach (var chat in MessageVM.Instance.ChatsFileterList.Where(y => y.SelectedType != DataSelectedType.UnSelect))
                    {
                        if (!DataSelectedType.UnSelect.Equals(chat.SelectedType))
                        {
                            var oneSession = new PrintOneSession();

                            oneSession.session_type = DataManageType.Messages;
                            // Sessions get an empty title; the chat's display name identifies them
                            // instead.
                            oneSession.session_title = "";
                            oneSession.session_name = chat.DisplayName;
                            oneSession.session_messages = new List<PrintOneMessage>();
                            foreach (var item in chat.Messages)
                            {
                                if (item.IsSelected)
                                {
                                    var oneMessage = new PrintOneMessage();
                                    // IsMine maps to SendSuccess and everything else to Receive,
                                    // marking each message as outgoing or incoming.
                                    oneMessage.msg_state = item.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                    // Images and videos print as localized placeholders, and every
                                    // other message kind prints its raw Content.
                                    switch (item.MsgType)
                                    {
                                        case UltData.Enum.MessageContentType.Image:
                                            oneMessage.msg_content = Components.LanSer.GetString("text1030_print_picture");

                                            break;
                                        case UltData.Enum.MessageContentType.Video:
                                            oneMessage.msg_content = Components.LanSer.GetString("text1030_print_video");

                                            break;
                                        default:
                                            oneMessage.msg_content = item.Content;

                                            break;
                                    }

                                    // Here SendTime is copied as stored, while the chat-app
                                    // branches below format it themselves.
                                    oneMessage.msg_time = item.SendTime;
                                    oneSession.session_messages.Add(oneMessage);
                                }

                            }
                            printList.Add(oneSession);
                        }
                    }
                }
                else if (btn.DataContext is WeChatAccountVM)
                {
                    // WeChat, Line and Kik walk every account in the filtered account list and
                    // every filtered chat of each account, so selections across accounts print
                    // together.
                    foreach (var accountModel in WeChatAccountVM.Instance.AccountFileterList)
                    {

                        foreach (var chat in accountModel.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.WeChat;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                // Message bodies come from GetFullChatContentFromDB for the chat,
                                // not from the chat object itself, and the AppType output is
                                // discarded.
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        // The timestamp uses the format yyyy-MM-dd HH-mm-ss with
                                        // dashes in the time part, so 15:05:09 prints as
                                        // "15-05-09".
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                // The session is added even when none of its messages were
                                // selected.
                                printList.Add(oneSession);
                            }
                        }
                    }

                }
                else if (btn.DataContext is LineAccountVM)
                {
                    foreach (var accountModel in LineAccountVM.Instance.AccountFileterList)
                    {

                        foreach (var chat in accountModel.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.Line;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                printList.Add(oneSession);
                            }
                        }
                    }

                }
                else if (btn.DataContext is ViberAccountVM)
                {
                    {

                        // Viber, WhatsApp, KakaoTalk and Instagram read only the chats of
                        // SelectedChatListVM, the chat list currently selected, not every account.
                        foreach (var chat in ViberAccountVM.Instance.SelectedChatListVM.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.Viber;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                // Same per-message conversion as the account-based branches:
                                // selected messages only, text from GetPrintText, formatted time.
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                printList.Add(oneSession);
                            }
                        }
                    }

                }
                else if (btn.DataContext is WhatsAppAccountVM)
                {
                    {

                        foreach (var chat in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.WhatsApp;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                printList.Add(oneSession);
                            }
                        }
                    }

                }
                else if (btn.DataContext is KakaoTalkVM)
                {
                    {

                        foreach (var chat in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.KakaoTalk;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                printList.Add(oneSession);
                            }
                        }
                    }

                }
                else if (btn.DataContext is InstagramAccountVM)
                {

                    // Instagram follows the same selected-chat-list pattern as Viber, WhatsApp and
                    // KakaoTalk.
                    foreach (var chat in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems)
                    {
                        if (chat.SelectedType != DataSelectedType.UnSelect)
                        {
                            var oneSession = new PrintOneSession();
                            oneSession.session_type = DataManageType.Instagram;
                            oneSession.session_title = "";
                            oneSession.session_name = chat.DisplayName;
                            oneSession.session_messages = new List<PrintOneMessage>();
                            foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                            {
                                if (mModel.IsSelected)
                                {
                                    var oneMessage = new PrintOneMessage();
                                    oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                    oneMessage.msg_content = GetPrintText(mModel);
                                    oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                    oneSession.session_messages.Add(oneMessage);
                                }
                            }
                            printList.Add(oneSession);
                        }
                    }
                }
                else if (btn.DataContext is KikAccountVM)
                {
                    // Kik, like WeChat and Line, covers every account in the filtered account
                    // list.
                    foreach (var accountModel in KikAccountVM.Instance.AccountFileterList)
                    {
                        foreach (var chat in accountModel.FilterItems)
                        {
                            if (chat.SelectedType != DataSelectedType.UnSelect)
                            {
                                var oneSession = new PrintOneSession();
                                oneSession.session_type = DataManageType.Kik;
                                oneSession.session_title = "";
                                oneSession.session_name = chat.DisplayName;
                                oneSession.session_messages = new List<PrintOneMessage>();
                                foreach (var mModel in GetFullChatContentFromDB(chat, out AppType _))
                                {
                                    if (mModel.IsSelected)
                                    {
                                        var oneMessage = new PrintOneMessage();
                                        oneMessage.msg_state = mModel.IsMine ? MessageState.SendSuccess : MessageState.Receive;
                                        oneMessage.msg_content = GetPrintText(mModel);
                                        oneMessage.msg_time = mModel.SendTime.ToStr("yyyy-MM-dd HH-mm-ss");
                                        oneSession.session_messages.Add(oneMessage);
                                    }
                                }
                                printList.Add(oneSession);
                            }
                        }
                    }
                }

            }
            // An empty list, for example when nothing is selected or the DataContext matches no
            // branch, prints nothing. Otherwise ExecutePrint receives the first session's type,
            // which every session shares because only one branch ran.
            if (printList.Count > 0)
            {
                DataManageVM.Instance.ExecutePrint(printList.First().session_type, printList);
            }
        }

        /// <summary>
        /// Turns a chat-app message into printable text. Text, URL, notify and group-event kinds
        /// print their Content; media, call, payment and other kinds print a localized placeholder.
        /// Any MsgType not listed gives an empty string.
        /// </summary>
        private string GetPrintText(MsgModel mm)
        {
            var content = "";

            switch (mm.MessageType)
            {
                // Plain text is the only media-free kind printed verbatim; the rest of the
                // stored-content cases come later in the switch.
                case MsgType.Text:
                    content = mm.Content;
                    break;
                case MsgType.Image:
                    content = Components.LanSer.GetString("text1030_print_picture");
                    break;
                case MsgType.Audio:
                    content = Components.LanSer.GetString("text1030_print_audio");
                    break;
                case MsgType.Video:
                    content = Components.LanSer.GetString("text1030_print_video");
                    break;
                case MsgType.File:
                    content = Components.LanSer.GetString("text1030_print_file");
                    break;
                // Instant video reuses the video placeholder, and audio and video calls share a
                // single call placeholder.
                case MsgType.Instant_Video:
                    content = Components.LanSer.GetString("text1030_print_video");
                    break;
                // Stickers and emoji both print the emoji placeholder.
                case MsgType.Sticker:
                    content = Components.LanSer.GetString("text1030_print_emoji");
                    break;
                case MsgType.Location:
                    content = Components.LanSer.GetString("text1030_print_location");
                    break;
                // Contact cards, system messages, coupons, small apps, subscribe news,
                // subscriptions and built images all collapse into the generic "other"
                // placeholder.
                case MsgType.Contact_Card:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                case MsgType.Audio_Call:
                    content = Components.LanSer.GetString("text1030_print_call");
                    break;
                case MsgType.Video_Call:
                    content = Components.LanSer.GetString("text1030_print_call");
                    break;
                // Red packets and money transfers both print the payment placeholder.
                case MsgType.Red_Packet:
                    content = Components.LanSer.GetString("text1030_print_pay");
                    break;
                case MsgType.Money_Transfer:
                    content = Components.LanSer.GetString("text1030_print_pay");
                    break;
                case MsgType.System_Message:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                // Mixed image-with-text and video-with-text messages print only the media
                // placeholder, not their text.
                case MsgType.Image_Text:
                    content = Components.LanSer.GetString("text1030_print_picture");
                    break;
                case MsgType.Video_Text:
                    content = Components.LanSer.GetString("text1030_print_video");
                    break;
                case MsgType.Coupons_Card:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                case MsgType.Emoji:
                    content = Components.LanSer.GetString("text1030_print_emoji");
                    break;
                case MsgType.SmallApp:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                case MsgType.SubscribeNews:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                // Group events print their stored Content unchanged, so the printed wording is
                // whatever the chat database recorded.
                case MsgType.Group_ChangeGroupName:
                    content = mm.Content;
                    break;
                case MsgType.Group_Add:
                    content = mm.Content;
                    break;
                case MsgType.Group_OneToOneAdd:
                    content = mm.Content;
                    break;
                case MsgType.Group_Left:
                    content = mm.Content;
                    break;
                case MsgType.Group_CreateGroupNotice:
                    content = mm.Content;
                    break;
                case MsgType.Group_CreateGroup:
                    content = mm.Content;
                    break;
                case MsgType.Group_SelfAdd:
                    content = mm.Content;
                    break;
                case MsgType.Subscription:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
                case MsgType.Group_ChangeDescription:
                    content = mm.Content;
                    break;
                case MsgType.Group_ChangeProfile:
                    content = mm.Content;
                    break;
                // URLs and notifications print as their raw Content.
                case MsgType.Url:
                    content = mm.Content;
                    break;
                case MsgType.Notify:
                    content = mm.Content;
                    break;
                case MsgType.Group_RemoveMember:
                    content = mm.Content;
                    break;
                case MsgType.BuiltImage:
                    content = Components.LanSer.GetString("text1030_print_other");
                    break;
            }
            // Stays "" for any MsgType without a case, so such a message prints with empty text
            // rather than failing.
            return content;
        }
        /// <summary>
        /// Lets callers on any thread enable or disable the print button.
        /// </summary>
        public int SetPrintButtonEnable(bool isEnable)
        {
            // Execute.OnUIThread runs the assignment on the UI thread, since WPF controls may only
            // be changed from the thread that owns them.
            Execute.OnUIThread(() => btn_print.IsEnabled = isEnable);
            // The result is always BaK_OK cast to int, whatever the argument.
            return (int)BakCodeResult.BaK_OK;
        }
    }
}
