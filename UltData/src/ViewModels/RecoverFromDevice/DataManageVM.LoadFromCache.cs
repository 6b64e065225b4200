/*
 * Loads cached scan results for one data category into the matching singleton view model, on a
 * thread-pool task. Run switches on DataManageType and reads items from the given DataCacheHelper
 * under a DataCacheType key. It writes them into that view model's lists. Most list categories are
 * sorted with deleted items first and get three filter counters: all, deleted and not deleted.
 * LINE, WeChat and Viber also append one unchecked entry per loaded message to the shared state in
 * Common. Every case writes only to singletons or Common, so callers should await the returned
 * task before reading those view models.
 */
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// Returns the Task from Task.Run, so the switch runs on a thread-pool thread and not on
        /// the caller's thread. Any exception inside a case is carried by the returned Task and is
        /// not thrown by Run itself. A DataManageType with no case here yields a task that
        /// completes without changing anything.
        /// </summary>
        private Task Run(DataManageType type, DataCacheHelper dataCache)
        {
            // The lambda captures dataCache, so the helper must stay usable until the task has
            // finished.
            return Task.Run(delegate
            {
                // Each case reads only the DataCacheType that belongs to it, so one call refreshes
                // exactly one category.
                switch (type)
                {
                    case DataManageType.Photos:
                        // Ordering by IsDeleted descending puts true before false, so deleted
                        // photos come first. OrderBy is stable, so items keep their cache order
                        // inside each group. For example, A(kept), B(deleted), C(kept) becomes B,
                        // A, C.
                        PhotoManagerVM.Instance.ListPhotoFileter = (from x in dataCache.GetPhotos(DataCacheType.Photo)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        // Clearing before AddRange replaces the displayed contents and does not
                        // append to them, so loading twice does not duplicate photos.
                        PhotoManagerVM.Instance.Photos.Clear();
                        PhotoManagerVM.Instance.Photos.AddRange(PhotoManagerVM.Instance.ListPhotoFileter);
                        // Filter "0" counts every item. FirstOrDefault returns null when no filter
                        // has this type, and setting FilterCount would then throw inside the task.
                        // FiltersItems must therefore already hold entries "0", "1" and "2".
                        PhotoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = PhotoManagerVM.Instance.ListPhotoFileter.Count();
                        // Filter "1" counts deleted items. For 5 photos with 2 deleted it gets 2,
                        // filter "0" gets 5 and filter "2" gets 3.
                        PhotoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = PhotoManagerVM.Instance.ListPhotoFileter.Count((PhotoModel x) => x.IsDeleted);
                        // Filter "2" counts items that are not deleted, so "1" plus "2" always
                        // equals "0".
                        PhotoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = PhotoManagerVM.Instance.ListPhotoFileter.Count((PhotoModel x) => !x.IsDeleted);
                        // The completion flag is set only after the list and all three counters
                        // hold the cached data.
                        PhotoManagerVM.Instance.IsAnalysisCompleted = true;
                        // Group information is rebuilt last, after Photos already holds the sorted
                        // items.
                        PhotoManagerVM.Instance.UpdateGroupInfo();
                        break;
                    // Same steps as Photos, but it reads the VideoInPhoto cache into the
                    // photo-video view model.
                    case DataManageType.PhotoVideo:
                        PhotoVideoManageVM.Instance.ListPhotoVideoFileter = (from x in dataCache.GetPhotos(DataCacheType.VideoInPhoto)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        PhotoVideoManageVM.Instance.VideosPhotos.Clear();
                        PhotoVideoManageVM.Instance.VideosPhotos.AddRange(PhotoVideoManageVM.Instance.ListPhotoVideoFileter);
                        PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Count();
                        PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Count((PhotoModel x) => x.IsDeleted);
                        PhotoVideoManageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = PhotoVideoManageVM.Instance.ListPhotoVideoFileter.Count((PhotoModel x) => !x.IsDeleted);
                        PhotoVideoManageVM.Instance.IsAnalysisCompleted = true;
                        PhotoVideoManageVM.Instance.UpdateGroupInfo();
                        break;
                    // Videos and Music follow the Photos pattern with sort, refill and counters,
                    // but they do not call UpdateGroupInfo.
                    case DataManageType.Videos:
                        VideoManagerVM.Instance.VideoList = (from x in dataCache.GetVideos(DataCacheType.TvVideo)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        VideoManagerVM.Instance.Videos.Clear();
                        VideoManagerVM.Instance.Videos.AddRange(VideoManagerVM.Instance.VideoList);
                        VideoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = VideoManagerVM.Instance.VideoList.Count();
                        VideoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = VideoManagerVM.Instance.VideoList.Count((VideoInfo x) => x.IsDeleted);
                        VideoManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = VideoManagerVM.Instance.VideoList.Count((VideoInfo x) => !x.IsDeleted);
                        // Marks the video analysis complete once the counters are set.
                        VideoManagerVM.Instance.IsAnalysisCompleted = true;
                        break;
                    // Music reads the Music cache, sorts deleted items first, refills Musics and
                    // sets the three counters.
                    case DataManageType.Music:
                        MusicManagerVM.Instance.MusicList = (from x in dataCache.GetMusics(DataCacheType.Music)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        MusicManagerVM.Instance.Musics.Clear();
                        MusicManagerVM.Instance.Musics.AddRange(MusicManagerVM.Instance.MusicList);
                        MusicManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = MusicManagerVM.Instance.MusicList.Count();
                        MusicManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = MusicManagerVM.Instance.MusicList.Count((MusicInfo x) => x.IsDeleted);
                        MusicManagerVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = MusicManagerVM.Instance.MusicList.Count((MusicInfo x) => !x.IsDeleted);
                        MusicManagerVM.Instance.IsAnalysisCompleted = true;
                        break;
                    // Attachment categories assign the cached list directly. They are not sorted,
                    // no filter counters are set, and each category has its own property on the
                    // single AttachmentsVM.
                    case DataManageType.MessagesAttachment:
                        // Message attachments come from the MessageAttach cache.
                        AttachmentsVM.Instance.MessageAttachItems = dataCache.GetAttachs(DataCacheType.MessageAttach);
                        break;
                    case DataManageType.CallRecordingAttachment:
                        AttachmentsVM.Instance.CallRecordingAttachementItems = dataCache.GetAttachs(DataCacheType.CallRecordingAttach);
                        break;
                    case DataManageType.NotesAttachment:
                        AttachmentsVM.Instance.NotesAttachItems = dataCache.GetAttachs(DataCacheType.NotesAttach);
                        break;
                    case DataManageType.RemindersAttachment:
                        AttachmentsVM.Instance.ReminderAttachItems = dataCache.GetAttachs(DataCacheType.ReminderAttach);
                        break;
                    case DataManageType.CalendarsAttachment:
                        AttachmentsVM.Instance.CalendarAttachItems = dataCache.GetAttachs(DataCacheType.CalendarAttach);
                        break;
                    case DataManageType.CalculatorAttachement:
                        AttachmentsVM.Instance.CalculatorAttachementItems = dataCache.GetAttachs(DataCacheType.CalculatorAttach);
                        break;
                    // Contacts, Messages, Notes, Voice Memos, Reminders, Calendars, Bookmarks,
                    // Safari history and FaceTime only set the sorted filter list and the
                    // counters. No display collection is cleared or refilled in these cases.
                    case DataManageType.Contacts:
                        // GetChats is called with a null second argument here, unlike the LINE and
                        // WeChat cases, which pass a key string.
                        ContactsVM.Instance.ContactsFileterList = (from x in dataCache.GetChats<ContactModel>(DataCacheType.Contacts, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        // The counters use the same "0" all, "1" deleted and "2" not deleted
                        // convention as the media cases.
                        ContactsVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = ContactsVM.Instance.ContactsFileterList.Count();
                        ContactsVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = ContactsVM.Instance.ContactsFileterList.Count((ContactModel x) => x.IsDeleted);
                        ContactsVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = ContactsVM.Instance.ContactsFileterList.Count((ContactModel x) => !x.IsDeleted);
                        break;
                    // Message conversations are loaded as ChatModel items with deleted
                    // conversations first.
                    case DataManageType.Messages:
                        MessageVM.Instance.ChatsFileterList = (from x in dataCache.GetChats<ChatModel>(DataCacheType.Message, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        MessageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = MessageVM.Instance.ChatsFileterList.Count();
                        MessageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = MessageVM.Instance.ChatsFileterList.Count((ChatModel x) => x.IsDeleted);
                        MessageVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = MessageVM.Instance.ChatsFileterList.Count((ChatModel x) => !x.IsDeleted);
                        break;
                    // Call history also refills Items from the sorted list, so Items and
                    // CallFilterList hold the same entries in the same order.
                    case DataManageType.CallHistory:
                        CallVM.Instance.CallFilterList = (from x in dataCache.GetChats<CallModel>(DataCacheType.CallHistory, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        // Items is cleared first so a reload replaces the previous calls.
                        CallVM.Instance.Items.Clear();
                        CallVM.Instance.Items.AddRange(CallVM.Instance.CallFilterList);
                        CallVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CallVM.Instance.CallFilterList.Count();
                        CallVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = CallVM.Instance.CallFilterList.Count((CallModel x) => x.IsDeleted);
                        CallVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CallVM.Instance.CallFilterList.Count((CallModel x) => !x.IsDeleted);
                        break;
                    // Call recordings are read as NoteModel items and stored in NoteFilterList of
                    // CallRecordingVM, then copied into Items.
                    case DataManageType.CallRecording:
                        CallRecordingVM.Instance.NoteFilterList = (from x in dataCache.GetChats<NoteModel>(DataCacheType.CallRecording, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        CallRecordingVM.Instance.Items.Clear();
                        CallRecordingVM.Instance.Items.AddRange(CallRecordingVM.Instance.NoteFilterList);
                        CallRecordingVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CallRecordingVM.Instance.NoteFilterList.Count();
                        CallRecordingVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = CallRecordingVM.Instance.NoteFilterList.Count((NoteModel x) => x.IsDeleted);
                        CallRecordingVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CallRecordingVM.Instance.NoteFilterList.Count((NoteModel x) => !x.IsDeleted);
                        break;
                    // Notes reads the Notes cache into NoteVM and sets only the list and counters.
                    case DataManageType.Notes:
                        NoteVM.Instance.NoteFilterList = (from x in dataCache.GetChats<NoteModel>(DataCacheType.Notes, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        NoteVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = NoteVM.Instance.NoteFilterList.Count();
                        NoteVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = NoteVM.Instance.NoteFilterList.Count((NoteModel x) => x.IsDeleted);
                        NoteVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = NoteVM.Instance.NoteFilterList.Count((NoteModel x) => !x.IsDeleted);
                        break;
                    // Voice memos use VoiceMemoModel with the same sort and counter steps.
                    case DataManageType.VoiceMemos:
                        VoiceMemoVM.Instance.VoiceMemoFilterList = (from x in dataCache.GetChats<VoiceMemoModel>(DataCacheType.VoiceMemos, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        VoiceMemoVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = VoiceMemoVM.Instance.VoiceMemoFilterList.Count();
                        VoiceMemoVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = VoiceMemoVM.Instance.VoiceMemoFilterList.Count((VoiceMemoModel x) => x.IsDeleted);
                        VoiceMemoVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = VoiceMemoVM.Instance.VoiceMemoFilterList.Count((VoiceMemoModel x) => !x.IsDeleted);
                        break;
                    // Reminders read the Reminder cache into RemindersModel items.
                    case DataManageType.Reminders:
                        RemindersVM.Instance.ReminderFilterList = (from x in dataCache.GetChats<RemindersModel>(DataCacheType.Reminder, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = RemindersVM.Instance.ReminderFilterList.Count();
                        RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = RemindersVM.Instance.ReminderFilterList.Count((RemindersModel x) => x.IsDeleted);
                        RemindersVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = RemindersVM.Instance.ReminderFilterList.Count((RemindersModel x) => !x.IsDeleted);
                        break;
                    // Calendar events read the Calendar cache into CalendarModel items.
                    case DataManageType.Calendars:
                        CalendarVM.Instance.CalendarFilterList = (from x in dataCache.GetChats<CalendarModel>(DataCacheType.Calendar, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        CalendarVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CalendarVM.Instance.CalendarFilterList.Count();
                        CalendarVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = CalendarVM.Instance.CalendarFilterList.Count((CalendarModel x) => x.IsDeleted);
                        CalendarVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CalendarVM.Instance.CalendarFilterList.Count((CalendarModel x) => !x.IsDeleted);
                        break;
                    // Calculator history keeps the cache order because no sort is applied.
                    case DataManageType.Calculator:
                        // FilterList holds the cached CalculatorInfo items as returned by
                        // GetChats.
                        CalculatorVM.Instance.FilterList = dataCache.GetChats<CalculatorInfo>(DataCacheType.CalculatorHistory, null);
                        CalculatorVM.Instance.Items.Clear();
                        CalculatorVM.Instance.Items.AddRange(CalculatorVM.Instance.FilterList);
                        CalculatorVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CalculatorVM.Instance.FilterList.Count();
                        // The deleted counter is fixed at 0 for calculator history and is not
                        // computed from the items.
                        CalculatorVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = 0;
                        // The not-deleted counter equals the total, which matches the fixed 0
                        // deleted. With 4 entries the counters read 4, 0 and 4.
                        CalculatorVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CalculatorVM.Instance.FilterList.Count();
                        break;
                    // Math notes are NoteModel items, sorted deleted first and copied into Items
                    // like call recordings.
                    case DataManageType.CalculatorMathNotes:
                        CalculatorMathNotesVM.Instance.NoteFilterList = (from x in dataCache.GetChats<NoteModel>(DataCacheType.CalculatorMathNotes, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        CalculatorMathNotesVM.Instance.Items.Clear();
                        CalculatorMathNotesVM.Instance.Items.AddRange(CalculatorMathNotesVM.Instance.NoteFilterList);
                        CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = CalculatorMathNotesVM.Instance.NoteFilterList.Count();
                        CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = CalculatorMathNotesVM.Instance.NoteFilterList.Count((NoteModel x) => x.IsDeleted);
                        CalculatorMathNotesVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = CalculatorMathNotesVM.Instance.NoteFilterList.Count((NoteModel x) => !x.IsDeleted);
                        break;
                    // Safari bookmarks come from the Safari cache as SafariBookmarkModel items.
                    case DataManageType.Bookmarks:
                        SafariBookmarkVM.Instance.SafariBookmarkFilterList = (from x in dataCache.GetChats<SafariBookmarkModel>(DataCacheType.Safari, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count();
                        SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count((SafariBookmarkModel x) => x.IsDeleted);
                        SafariBookmarkVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = SafariBookmarkVM.Instance.SafariBookmarkFilterList.Count((SafariBookmarkModel x) => !x.IsDeleted);
                        break;
                    // Safari history uses its own SafariHistory cache type and view model.
                    case DataManageType.SafariHistory:
                        SafariHistoryVM.Instance.SafariHistoryFilterList = (from x in dataCache.GetChats<SafariHistoryModel>(DataCacheType.SafariHistory, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        SafariHistoryVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = SafariHistoryVM.Instance.SafariHistoryFilterList.Count();
                        SafariHistoryVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = SafariHistoryVM.Instance.SafariHistoryFilterList.Count((SafariHistoryModel x) => x.IsDeleted);
                        SafariHistoryVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = SafariHistoryVM.Instance.SafariHistoryFilterList.Count((SafariHistoryModel x) => !x.IsDeleted);
                        break;
                    // FaceTime reuses CallModel but reads the FaceTime cache into FaceTimeVM.
                    case DataManageType.FaceTime:
                        FaceTimeVM.Instance.FaceTimeFilterList = (from x in dataCache.GetChats<CallModel>(DataCacheType.FaceTime, null)
                        orderby x.IsDeleted descending
                        select x).ToList();
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = FaceTimeVM.Instance.FaceTimeFilterList.Count();
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = FaceTimeVM.Instance.FaceTimeFilterList.Count((CallModel x) => x.IsDeleted);
                        FaceTimeVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = FaceTimeVM.Instance.FaceTimeFilterList.Count((CallModel x) => !x.IsDeleted);
                        break;
                    // The WhatsApp, LINE, KakaoTalk, WeChat and Viber attachment cases each fill
                    // their own property on AttachmentsVM.
                    case DataManageType.WhatsAppAttachment:
                        AttachmentsVM.Instance.WhatsAppAttachItems = dataCache.GetAttachs(DataCacheType.WhatsAppAttach);
                        break;
                    case DataManageType.LineAttachment:
                        AttachmentsVM.Instance.LineAttachItems = dataCache.GetAttachs(DataCacheType.LINEAttach);
                        break;
                    case DataManageType.KakaoTalkAttachment:
                        AttachmentsVM.Instance.KakaoTalkAttachItems = dataCache.GetAttachs(DataCacheType.KakaoTalkAttach);
                        break;
                    case DataManageType.WeChatAttachment:
                        AttachmentsVM.Instance.WeChatAttachItems = dataCache.GetAttachs(DataCacheType.WeChatAttach);
                        break;
                    case DataManageType.ViberAttachment:
                        AttachmentsVM.Instance.ViberAttachItems = dataCache.GetAttachs(DataCacheType.ViberAttach);
                        break;
                    // WhatsApp loads chats only into the account that is already selected.
                    case DataManageType.WhatsApp:
                        // When no account is selected, nothing is loaded and the task still
                        // completes normally.
                        if (WhatsAppAccountVM.Instance.SelectedChatListVM != null)
                        {
                            // FilterItems is replaced by assignment, so earlier chats of the
                            // selected account are dropped.
                            WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems = dataCache.GetChats<ChatVM>(DataCacheType.WhatsApp, null);
                        }
                        break;
                    case DataManageType.Line:
                        // LINE
                        LineAccountVM.Instance.AccountFileterList = dataCache.GetChats<ChatListVM>(DataCacheType.LINE, "AccountFileterList");
                        // AccountItems is refilled from the account list before chats are added to
                        // the accounts.
                        LineAccountVM.Instance.AccountItems.Clear();
                        LineAccountVM.Instance.AccountItems.AddRange(LineAccountVM.Instance.AccountFileterList);
                        // For each account, its chats are read from the LINE cache using the
                        // account's UniqueIdentifyCode as the key.
                        LineAccountVM.Instance.AccountFileterList.ForEach(delegate(ChatListVM x)
                        {
                            // AddRange appends, so any chats the account already held are kept,
                            // followed by the cached ones.
                            x.FilterItems.AddRange(dataCache.GetChats<ChatVM>(DataCacheType.LINE, x.UniqueIdentifyCode));
                        });
                        // A second pass visits every account, then every chat, then every message
                        // in that order. This runs after all chats have been added.
                        LineAccountVM.Instance.AccountFileterList.ForEach(delegate(ChatListVM x)
                        {
                            x.FilterItems.ForEach(delegate(ChatVM c)
                            {
                                c.Data.messages.ForEach(delegate(UltDataLibs.DataAnalysis.StructWechatMessage m)
                                {
                                    // One false is appended per message, so the checked-state list
                                    // grows by the total number of messages. Two accounts whose
                                    // chats hold 3 and 4 messages add 7 entries. The list is not
                                    // cleared here.
                                    Common.IMMessageCheckedStateDic[IMType.Line].Add(false);
                                });
                            });
                        });
                        // The first account becomes the selection. If the cache held no accounts,
                        // FirstOrDefault leaves the selection null.
                        LineAccountVM.Instance.SelectedChatListVM = LineAccountVM.Instance.AccountFileterList.FirstOrDefault();
                        // The number filter items are read from the LINE cache under their own
                        // key, "NumberFiltersItems".
                        LineAccountVM.Instance.NumberFiltersItems = dataCache.GetChats<NumberFilterModel>(DataCacheType.LINE, "NumberFiltersItems");
                        break;
                    // WeChat reads accounts and chats the same way as LINE, using the same two
                    // keys.
                    case DataManageType.WeChat:
                        WeChatAccountVM.Instance.AccountFileterList = dataCache.GetChats<ChatListVM>(DataCacheType.WeChat, "AccountFileterList");
                        // Each account's chats are appended from the WeChat cache, keyed by the
                        // account's UniqueIdentifyCode.
                        WeChatAccountVM.Instance.AccountFileterList.ForEach(delegate(ChatListVM x)
                        {
                            x.FilterItems.AddRange(dataCache.GetChats<ChatVM>(DataCacheType.WeChat, x.UniqueIdentifyCode));
                        });
                        // One false is appended to the WeChat checked-state list for every message
                        // of every chat of every account.
                        WeChatAccountVM.Instance.AccountFileterList.ForEach(delegate(ChatListVM x)
                        {
                            x.FilterItems.ForEach(delegate(ChatVM c)
                            {
                                c.Data.messages.ForEach(delegate(UltDataLibs.DataAnalysis.StructWechatMessage m)
                                {
                                    Common.IMMessageCheckedStateDic[IMType.WeChat].Add(false);
                                });
                            });
                        });
                        // Unlike LINE, AccountItems is refilled only after chats and checked
                        // states are loaded.
                        WeChatAccountVM.Instance.AccountItems.Clear();
                        WeChatAccountVM.Instance.AccountItems.AddRange(WeChatAccountVM.Instance.AccountFileterList);
                        // The first account is selected, or null when the cache returned no
                        // accounts.
                        WeChatAccountVM.Instance.SelectedChatListVM = WeChatAccountVM.Instance.AccountFileterList.FirstOrDefault();
                        WeChatAccountVM.Instance.NumberFiltersItems = dataCache.GetChats<NumberFilterModel>(DataCacheType.WeChat, "NumberFiltersItems");
                        // The counters are set only when an account was selected, because they are
                        // computed from its chat list.
                        if (WeChatAccountVM.Instance.SelectedChatListVM != null)
                        {
                            // These counters count chats of the selected account, not messages. An
                            // account with 6 chats, 1 of them deleted, gives 6, 1 and 5.
                            WeChatAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "0").FilterCount = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Count();
                            WeChatAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "1").FilterCount = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Count((ChatVM x) => x.IsDeleted);
                            WeChatAccountVM.Instance.FiltersItems.FirstOrDefault((FilterModel x) => x.FilterType == "2").FilterCount = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Count((ChatVM x) => !x.IsDeleted);
                        }
                        break;
                    // KakaoTalk replaces the chats of the selected account only when one is
                    // selected. It adds no checked-state entries.
                    case DataManageType.KakaoTalk:
                        if (KakaoTalkVM.Instance.SelectedChatListVM != null)
                        {
                            // Assignment drops any chats the selected KakaoTalk account already
                            // held.
                            KakaoTalkVM.Instance.SelectedChatListVM.FilterItems = dataCache.GetChats<ChatVM>(DataCacheType.KakaoTalk, null);
                        }
                        break;
                    // Viber call recordings are assigned directly, without sorting or counters.
                    case DataManageType.ViberCall:
                        ViberCallVM.Instance.ViberCallFilterList = dataCache.GetChats<ViberCallModel>(DataCacheType.ViberCallRecording, null);
                        break;
                    // Viber fills only the selected account, and then tracks its messages.
                    case DataManageType.Viber:
                        if (ViberAccountVM.Instance.SelectedChatListVM != null)
                        {
                            ViberAccountVM.Instance.SelectedChatListVM.FilterItems = dataCache.GetChats<ChatVM>(DataCacheType.Viber, null);
                            // The loop runs over the freshly assigned chats, so only cached
                            // messages get entries.
                            ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ForEach(delegate(ChatVM c)
                            {
                                c.Data.messages.ForEach(delegate(UltDataLibs.DataAnalysis.StructWechatMessage m)
                                {
                                    // One false is appended per message of the selected account's
                                    // chats. Five chats of 2 messages each add 10 entries.
                                    Common.IMMessageCheckedStateDic[IMType.Viber].Add(false);
                                });
                            });
                        }
                        // After this break the task completes for Viber. When no account was
                        // selected, no chats or states were added.
                        break;
                }
            });
        }
    }
}
