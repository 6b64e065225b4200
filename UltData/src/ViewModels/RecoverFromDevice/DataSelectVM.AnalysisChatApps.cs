/*
 * Receives analysis callbacks for reminders and chat apps and turns each parsed structure into
 * view models inside app-wide singleton view models, so the data-selection screen can show counts
 * and filters while scanning is still running. Every list-changing handler hands its work to the
 * WPF dispatcher with Invoke at Background priority. This blocks the calling thread until the UI
 * thread has run the delegate, and any exception thrown inside comes back to the caller. Running
 * counter fields on this class number items and accounts across calls. Failures are logged
 * together with the payload serialized to JSON and then rethrown. Media callbacks return a local
 * path when a download succeeds and the source URL when it fails.
 */
using AppService;
using AppService.Component;
using DeviceProcessor;
using DeviceProcessor.Extends;
using DeviceProcessor.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Linq;
using TS.Foundation.Data.Backup;
using UltData.Enum;
using UltData.ViewModels.Manager.Photos;
using UltData.WebHelper;
using UltDataLibs;
using UltDataLibs.DataAnalysis;
using System.IO;
using UltData.Helper;
using DeviceProcessor.Utils;
using DeviceProcessor.Enums;
using DeviceProcessor.Enums.Interlayers;
using TS.Foundation;
using AppService.Core;
using AppService.VVM;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Message;
using TS.Foundation.Data;
using System.Windows.Controls.Primitives;
using TS.Foundation.Message.iTunesDecrypt;
using UltData.ViewModels.Manager;
using UltData.ViewModels;
using TS.Service.Core;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataSelectVM : ViewModelBase, IProgressor, IHandle<iTunesBackupDecryptBeginMessage>, IHandle, IHandle<iTunesBackupDecryptEndMessage>, IHandle<iTunesBackupDecryptProgressMessage>, IHandle<iTunesBackupDecryptErrorMessage>
    {
        /// <summary>
        /// Adds one reminder per call to both the full list and the filter list, and keeps three
        /// filter counts up to date. Filter "0" takes the running counter. Filters "1" and "2" scan
        /// all Items on every call, so with n reminders already loaded each new one costs O(n). If
        /// any of the three filter entries is missing, FirstOrDefault gives null and setting
        /// FilterCount throws. That exception is logged and rethrown through Invoke.
        /// </summary>
        public void Wrap_eventAnalysisReminder(object sender, StructReminderData data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    // The counter goes up before the model is built, so an exception in the
                    // RemindersModel constructor still leaves it incremented.
                    countReminders++;
                    RemindersModel item = new RemindersModel(data);
                    RemindersVM.Instance.Items.Add(item);
                    RemindersVM.Instance.ReminderFilterList.Add(item);
                    // The reminder category sits in DataTypeItems, matched by BackupOptionType.
                    // The chat apps below use ThreePartDataTypeItems, matched by DataManageType.
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault((DataModel x) => x.DataType == BackupOptionType.Remind);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countReminders;
                    }
                    RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = countReminders;
                    RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = RemindersVM.Instance.Items.Count((RemindersModel x) => x.IsDeleted);
                    RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = RemindersVM.Instance.Items.Count((RemindersModel x) => !x.IsDeleted);
                    // Runs after all counts are set, so the main check state is computed from the
                    // updated numbers.
                    UpdateMainCheckStatus(DataManageType.Reminders);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisReminder", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Each call delivers one Viber conversation. Sessions with no messages are dropped before
        /// the counter moves, so the counter counts only non-empty conversations. For example,
        /// three sessions with 5, 0 and 2 messages give a count of 2.
        /// </summary>
        public void Wrap_eventAnalysisViberMsg(object sender, StructWechatSession data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    if (data.messages.Count == 0)
                    {
                        return;
                    }
                    countViberMsg++;
                    ChatVM item = new ChatVM(data, IMType.Viber);
                    // Items and FilterItems get the same ChatVM instance, so a change made through
                    // either list shows up in both.
                    ViberAccountVM.Instance.SelectedChatListVM.Items.Add(item);
                    ViberAccountVM.Instance.SelectedChatListVM.FilterItems.Add(item);
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.Viber);
                    // If the Viber category is not in ThreePartDataTypeItems, the count is not
                    // shown, but the chat is still added and check status is still refreshed.
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countViberMsg;
                    }
                    UpdateMainCheckStatus(DataManageType.Viber);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisViberMsg", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Works like the Viber handler, with two differences in order. The empty check sits
        /// outside the try, so a null messages list is not logged here; its exception goes straight
        /// back through Invoke. The counter also goes up only after both list inserts succeed.
        /// </summary>
        public void Wrap_eventAnalysisWhatsapp(object sender, StructWechatSession data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                if (data.messages.Count == 0)
                {
                    return;
                }

                try
                {
                    ChatVM item = new ChatVM(data, IMType.WhatsApp);
                    WhatsAppAccountVM.Instance.SelectedChatListVM.Items.Add(item);
                    WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Add(item);
                    countWhatsapp++;
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.WhatsApp);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countWhatsapp;
                    }
                    UpdateMainCheckStatus(DataManageType.WhatsApp);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisWhatsapp", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Same flow as the Viber handler: empty sessions are skipped, then the counter is
        /// incremented, then the chat is added to both lists and the category count is updated.
        /// </summary>
        public void Wrap_eventAnalysisKakaoTalk(object sender, StructWechatSession data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    if (data.messages.Count == 0)
                    {
                        return;
                    }
                    countKakaoTalk++;
                    ChatVM item = new ChatVM(data, IMType.KakaoTalk);
                    KakaoTalkVM.Instance.SelectedChatListVM.Items.Add(item);
                    KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Add(item);
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.KakaoTalk);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = countKakaoTalk;
                    }
                    UpdateMainCheckStatus(DataManageType.KakaoTalk);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisKakaoTalk", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Each call delivers a whole Kik account, with its sessions grouped inside it. The account
        /// becomes one ChatListVM, and a number filter entry is added for each distinct display
        /// label.
        /// </summary>
        public void Wrap_eventAnalysisKik(object sender, StructWechatData data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    // Accounts with no sessions are skipped before the counter moves, so account
                    // numbers used in the fallback labels stay continuous.
                    if (data.sessions.Count == 0)
                    {
                        return;
                    }
                    countKik++;
                    ChatListVM chatListVM = new ChatListVM(data, IMType.Kik);
                    // The label is chosen in order: wx_name, then phone, then the localized
                    // account format filled in with the counter. For example, the third non-empty
                    // account with neither name nor phone gets the format string with 3 inserted.
                    string text = (string.IsNullOrEmpty(data.wx_name) ? (string.IsNullOrEmpty(data.phone) ? string.Format(Components.LanSer.GetString("ListView_filter_Account"), countKik) : data.phone) : data.wx_name);
                    string user_md = data.user_md5;
                    chatListVM.UniqueIdentifyCode = user_md;
                    // Labels are compared exactly, so two accounts with the same phone share one
                    // filter entry. That entry keeps the AccountIndex and SearchCode of the first
                    // of them.
                    if (!KikAccountVM.Instance.NumberFiltersItems.Any((NumberFilterModel x) => x.FiterStr.Equals(text)))
                    {
                        string fiterType = string.Empty;
                        // FiterType "0" marks an entry whose label came from the fallback format
                        // and not from the account's data.
                        if (string.IsNullOrEmpty(data.wx_name) && string.IsNullOrEmpty(data.phone))
                        {
                            fiterType = "0";
                        }
                        KikAccountVM.Instance.NumberFiltersItems.Add(new NumberFilterModel
                        {
                            FiterType = fiterType,
                            FiterStr = text,
                            AccountIndex = countKik.ToString(),
                            SearchCode = user_md
                        });
                    }

                    KikAccountVM.Instance.AccountItems.Add(chatListVM);
                    KikAccountVM.Instance.AccountFileterList.Add(chatListVM);
                    // Selection is reset to the first account on every call. Because of this, the
                    // counts on the following lines always describe the first account's chats, not
                    // the account just added.
                    KikAccountVM.Instance.SelectedChatListVM = KikAccountVM.Instance.AccountItems.FirstOrDefault();
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.Kik);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = KikAccountVM.Instance.SelectedChatListVM.Items.Count;
                    }
                    // Filter "0" counts all chats in the selected account, "1" counts the deleted
                    // ones and "2" the rest. So the "1" and "2" values always add up to the "0"
                    // value.
                    KikAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = KikAccountVM.Instance.SelectedChatListVM.Items.Count;
                    KikAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = KikAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => x.IsDeleted);
                    KikAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = KikAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => !x.IsDeleted);
                    // First cannot fail here: by this point the label either matched an existing
                    // entry or was just added.
                    KikAccountVM.Instance.NumberSelectedFilter = KikAccountVM.Instance.NumberFiltersItems.First();
                    UpdateMainCheckStatus(DataManageType.Kik);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisKik", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Same flow as the Kik handler, but with the Line singleton, IMType.Line, the Line counter
        /// and the Line category in ThreePartDataTypeItems.
        /// </summary>
        public void Wrap_eventAnalysisLine(object sender, StructWechatData data)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    if (data.sessions.Count == 0)
                    {
                        return;
                    }
                    countLine++;
                    ChatListVM chatListVM = new ChatListVM(data, IMType.Line);
                    string text = (string.IsNullOrEmpty(data.wx_name) ? (string.IsNullOrEmpty(data.phone) ? string.Format(Components.LanSer.GetString("ListView_filter_Account"), countLine) : data.phone) : data.wx_name);
                    string user_md = data.user_md5;
                    chatListVM.UniqueIdentifyCode = user_md;
                    if (!LineAccountVM.Instance.NumberFiltersItems.Any((NumberFilterModel x) => x.FiterStr.Equals(text)))
                    {
                        string fiterType = string.Empty;
                        if (string.IsNullOrEmpty(data.wx_name) && string.IsNullOrEmpty(data.phone))
                        {
                            fiterType = "0";
                        }
                        LineAccountVM.Instance.NumberFiltersItems.Add(new NumberFilterModel
                        {
                            FiterType = fiterType,
                            FiterStr = text,
                            AccountIndex = countLine.ToString(),
                            SearchCode = user_md
                        });
                    }

                    LineAccountVM.Instance.AccountItems.Add(chatListVM);
                    LineAccountVM.Instance.AccountFileterList.Add(chatListVM);
                    LineAccountVM.Instance.SelectedChatListVM = LineAccountVM.Instance.AccountItems.FirstOrDefault();
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.Line);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = LineAccountVM.Instance.SelectedChatListVM.Items.Count;
                    }
                    LineAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = LineAccountVM.Instance.SelectedChatListVM.Items.Count;
                    LineAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = LineAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => x.IsDeleted);
                    LineAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = LineAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => !x.IsDeleted);
                    LineAccountVM.Instance.NumberSelectedFilter = LineAccountVM.Instance.NumberFiltersItems.First();
                    UpdateMainCheckStatus(DataManageType.Line);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisLine", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Instagram messages are normalized first, on the calling thread, before anything is
        /// dispatched. The rest of the flow is the same as for Kik and Line.
        /// </summary>
        public void Wrap_eventAnalysisInstagram(object sender, StructWechatData data)
        {
            try
            {
                // This loop runs even when there are no sessions, doing nothing. If normalization
                // throws, the error is logged and rethrown, and the UI dispatch below never
                // happens.
                foreach (StructWechatSession session in data.sessions)
                {
                    foreach (StructWechatMessage message in session.messages)
                    {
                        UpdateDuration(message);
                        MarkFileExpired(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info(JsonUtil.ToJson(data));
                Logger.Error("Wrap_eventAnalysisInstagram", ex);
                throw ex;
            }

            // By now every message's duration has been rewritten, so the ChatListVM below is built
            // from the normalized values.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate
            {
                try
                {
                    if (data.sessions.Count == 0)
                    {
                        return;
                    }
                    countInstagram++;
                    ChatListVM chatListVM = new ChatListVM(data, IMType.Instagram);
                    string text = (string.IsNullOrEmpty(data.wx_name) ? (string.IsNullOrEmpty(data.phone) ? string.Format(Components.LanSer.GetString("ListView_filter_Account"), countInstagram) : data.phone) : data.wx_name);
                    string user_md = data.user_md5;
                    chatListVM.UniqueIdentifyCode = user_md;
                    if (!InstagramAccountVM.Instance.NumberFiltersItems.Any((NumberFilterModel x) => x.FiterStr.Equals(text)))
                    {
                        string fiterType = string.Empty;
                        if (string.IsNullOrEmpty(data.wx_name) && string.IsNullOrEmpty(data.phone))
                        {
                            fiterType = "0";
                        }
                        InstagramAccountVM.Instance.NumberFiltersItems.Add(new NumberFilterModel
                        {
                            FiterType = fiterType,
                            FiterStr = text,
                            AccountIndex = countInstagram.ToString(),
                            SearchCode = user_md
                        });
                    }

                    InstagramAccountVM.Instance.AccountItems.Add(chatListVM);
                    InstagramAccountVM.Instance.AccountFileterList.Add(chatListVM);
                    InstagramAccountVM.Instance.SelectedChatListVM = InstagramAccountVM.Instance.AccountItems.FirstOrDefault();
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault((DataModel x) => x.SwitchType == DataManageType.Instagram);
                    if (dataModel != null)
                    {
                        dataModel.TypeDataCount = InstagramAccountVM.Instance.SelectedChatListVM.Items.Count;
                    }
                    InstagramAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = InstagramAccountVM.Instance.SelectedChatListVM.Items.Count;
                    InstagramAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = InstagramAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => x.IsDeleted);
                    InstagramAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = InstagramAccountVM.Instance.SelectedChatListVM.Items.Count((ChatVM x) => !x.IsDeleted);
                    InstagramAccountVM.Instance.NumberSelectedFilter = InstagramAccountVM.Instance.NumberFiltersItems.First();
                    UpdateMainCheckStatus(DataManageType.Instagram);
                }
                catch (System.Exception ex)
                {
                    Logger.Info(JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisInstagram", ex);
                    throw ex;
                }
            }));
        }

        /// <summary>
        /// Turns a media reference into something the viewer can open. It returns a local path when
        /// a download succeeds and the original URL otherwise. It runs synchronously on the calling
        /// thread without using the dispatcher.
        /// </summary>
        public string Wrap_eventDownloadMedia(object sender, DownloadMedia data)
        {
            try
            {
                string result = null;
                switch (data.Type)
                {
                    case EnumScanType.voice:
                        // Voice media is downloaded to FolderToAnalysis, and that path is
                        // returned. If DownloadFile reports failure, the URL is returned instead,
                        // so the caller always gets a usable reference.
                        result = FolderToAnalysis;
                        if (!FileHelper.DownloadFile(data.Url, result, 3))
                        {
                            result = data.Url;
                        }
                        break;
                    // Photo stream items are never downloaded; their URL comes back unchanged.
                    case EnumScanType.PhotoStream:
                        result = data.Url;
                        break;
                    case EnumScanType.IMAGE:
                        {
                            // Images go to the system temp folder, and the file name comes from
                            // the current time turned into a timestamp. Each call therefore
                            // creates a new file and does not reuse an earlier one.
                            result = Path.Combine(Path.GetTempPath(), $"{DeviceProcessor.Extends.TypeConvertExtend.ToTimestamp(System.DateTime.Now, (TimestampEnum)0)}.jpg");
                            using (WebClientPro webClientPro = new WebClientPro(30000))
                            {
                                // If the download fails, the URL is returned in place of the temp
                                // path, so the caller falls back to the remote source.
                                if (!webClientPro.Download(data.Url, result, 3))
                                {
                                    result = data.Url;
                                }
                            }

                            break;
                        }
                    // Any other media type gets its URL back without being downloaded.
                    default:
                        result = data.Url;
                        break;
                }

                return result;
            }
            catch (System.Exception ex)
            {
                Logger.Info(JsonUtil.ToJson(data));
                Logger.Error("Wrap_eventDownloadMedia", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Passes both paths unchanged to AnalysisUtil.GetVideoFirstFrame, with no dispatching and
        /// no error handling of its own, so any exception reaches the caller.
        /// </summary>
        internal void Wrap_eventVideoImage(object sender, string video, string image)
        {
            AnalysisUtil.GetVideoFirstFrame(video, image);
        }

        /// <summary>
        /// Rewrites duration with integer division by 1000. For example "2500" becomes "2" and
        /// "999" becomes "0". An empty or non-numeric value is left as it is. Calling this twice on
        /// the same message divides twice, so it is applied once per message in the Instagram
        /// pre-pass.
        /// </summary>
        private void UpdateDuration(StructWechatMessage message)
        {
            int result;
            if (string.IsNullOrEmpty(message.duration) || !int.TryParse(message.duration, out result))
            {
                return;
            }

            message.duration = (result / 1000).ToString();
        }

        private void MarkFileExpired(StructWechatMessage message)
        {
            // Only content types "1" and "3" get past this check; every other message returns at
            // once.
            string content_type = message.content_type;
            if (!(content_type == "1" || content_type == "3"))
            {
                return;
            }

            _ = message.text != "keep_in_chat";
        }

        /// <summary>
        /// Runs on the calling thread without using the dispatcher. It stores the code on the
        /// shared Instance, not on this object, so the value is stored there whichever instance the
        /// event is wired to.
        /// </summary>
        public void Wrap_eventAnalysisError(object sender, int errorCode)
        {
            Logger.Error(("Wrap_eventAnalysisError: " + errorCode));
            DataSelectVM.Instance.m_iAnalysisError = errorCode;
        }
    }
}
