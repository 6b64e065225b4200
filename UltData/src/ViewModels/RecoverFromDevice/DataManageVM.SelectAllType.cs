/*
 * Toggles one global select-all over every recovered data category. SelectAllType reads the view
 * model's SelectAllSelectType and, on a background task, either selects or clears the items of
 * each category that has data. It walks two row collections in turn: the device categories in
 * DataTypeItems, then the app categories in ThreePartDataTypeItems. Each row's SwitchType picks
 * which shared singleton view model, reached through its Instance property, has its lists changed.
 * Chat-app cases also write into Common.IMMessageCheckedStateDic, the iCloud case broadcasts
 * through Messenger.Default, and attachment cases go to CheckedChanged; Common.UpdatePrintStatus
 * is called last.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AppService;
using AppService.VVM;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using UltData.Enum;
using UltData.Model;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Voice;
using TSPreview = CYSAREX.Preview;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// 选择个数更改
        /// </summary>
        /// <param name="para"></param>
        private void SelectAllType(object para)
        {
            // The command parameter is the DataManageVM being toggled. Every read and write of the
            // toggle flag and the row collections below goes through vm, while CheckedChanged is
            // called on the current instance.
            DataManageVM vm = para as DataManageVM;
            // When FindFileCount is 0 or negative the method returns before any task starts.
            // SelectAllSelectType then keeps its value, no item changes and
            // Common.UpdatePrintStatus is not called.
            if (vm.FindFileCount < 1) return;
            // Task.Factory.StartNew queues the whole toggle on a thread-pool task and the returned
            // Task is discarded. SelectAllType therefore returns before any flag or item has
            // changed, and the caller has no handle to wait on.
            Task.Factory.StartNew(() => {
                // Both UnSelect and 0 are accepted, so a flag that was never assigned counts as
                // unselected and the first call selects everything. A value other than these and
                // AllSelect matches neither branch: no row or item changes and only
                // UpdatePrintStatus runs. Example: UnSelect becomes AllSelect here, and a second
                // call sees AllSelect and takes the clearing branch.
                if (vm.SelectAllSelectType == DataSelectedType.UnSelect || vm.SelectAllSelectType == 0)
                {
                    // The toggle flag is switched to its new value before the loops run, so the
                    // next call reads the opposite state and goes to the other branch.
                    vm.SelectAllSelectType = DataSelectedType.AllSelect;
                    // DataTypeItems holds the rows for device data. A row contributes only its
                    // SwitchType and TypeDataCount; the selection it drives is written into that
                    // category's singleton view model.
                    foreach (DataModel data in vm.DataTypeItems)
                    {
                        // Rows with a TypeDataCount of 0 or less are skipped entirely, so neither
                        // their own SelectedType nor any item of that category is touched. A row
                        // counting, say, 3 items is processed.
                        if (data.TypeDataCount > 0)
                        {
                            //数据选择了全选
                            data.SelectedType = DataSelectedType.AllSelect;
                            // Most cases follow one pattern: optionally set the category view
                            // model's own selection state, then set IsSelected on each item of one
                            // of its lists. Cases differ in which list is walked and whether a
                            // view-model-level flag exists.
                            switch (data.SwitchType)
                            {
                                case DataManageType.Contacts:
                                    // ToList copies the filtered list before the loop, so the
                                    // foreach enumerates the copy and does not throw if the source
                                    // collection changes while IsSelected is being set. Only items
                                    // present in ContactsFileterList at that moment are changed.
                                    foreach (ContactModel item in ContactsVM.Instance.ContactsFileterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Messages:
                                    // Each chat in ChatsFileterList is marked AllSelect, then
                                    // every message in its Messages collection, of any message
                                    // type, gets IsSelected true.
                                    foreach (ChatModel item in MessageVM.Instance.ChatsFileterList.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                        foreach (MessageModel mesitem in item.Messages.ToList())
                                        {
                                            mesitem.IsSelected = true;
                                        }
                                    }
                                    break;
                                case DataManageType.MessagesAttachment:
                                    // Attachment categories do not walk a list here. The whole
                                    // attachment collection goes to CheckedChanged with true, and
                                    // that method applies the selection; the clearing branch makes
                                    // the same call with false.
                                    CheckedChanged(AttachmentsVM.Instance.MessageAttachItems, true);
                                    break;
                                case DataManageType.CallHistory:
                                    // Call history keeps a view-model-level SelectedType of its
                                    // own. It is set to AllSelect before the loop, so that state
                                    // and the marked items agree.
                                    CallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in CallVM.Instance.CallFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Notes:
                                    NoteVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    // List.ForEach runs over a ToList copy of NoteFilterList, so
                                    // each note is set on the copy's enumeration rather than on
                                    // the live collection.
                                    NoteVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.NotesAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.NotesAttachItems, true);
                                    break;
                                case DataManageType.Calculator:
                                    // No view-model-level selection state is set for the
                                    // calculator category; only the entries of a copy of
                                    // FilterList are marked.
                                    CalculatorVM.Instance.FilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.CalculatorMathNotes:
                                    // Math notes follow the Notes order:
                                    // CalculatorMathNotesVM.SelectedType first, then IsSelected on
                                    // each entry of its NoteFilterList copy.
                                    CalculatorMathNotesVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    CalculatorMathNotesVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.CalculatorAttachement:
                                    CheckedChanged(AttachmentsVM.Instance.CalculatorAttachementItems,true);
                                    break;
                                case DataManageType.CallRecording:
                                    // Call recordings use the boolean IsAllSelected instead of a
                                    // SelectedType value. It is set to true, then each entry of
                                    // this view model's NoteFilterList is selected.
                                    CallRecordingVM.Instance.IsAllSelected = true;
                                    CallRecordingVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.CallRecordingAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.CallRecordingAttachementItems, true);
                                    break;
                                case DataManageType.Calendars:
                                    // Calendars use the two-step pattern: CalendarVM.SelectedType
                                    // goes to AllSelect, then every entry of CalendarFilterList is
                                    // selected.
                                    CalendarVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in CalendarVM.Instance.CalendarFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.CalendarsAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.CalendarAttachItems, true);
                                    break;
                                case DataManageType.Reminders:
                                    // Reminders, bookmarks, voicemails, voice memos, Safari
                                    // history and FaceTime below take the same two steps: set the
                                    // view model's SelectedType to AllSelect, then set IsSelected
                                    // on every entry of its filter list.
                                    RemindersVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in RemindersVM.Instance.ReminderFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.RemindersAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.ReminderAttachItems, true);
                                    break;
                                case DataManageType.Bookmarks:
                                    SafariBookmarkVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in SafariBookmarkVM.Instance.SafariBookmarkFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Voicemails:
                                    VoiceMailVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in VoiceMailVM.Instance.VoiceMailFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Photos:
                                    // Photos are held at two levels. Every group in Groups is
                                    // marked AllSelect first, then every photo in ListPhotoFileter
                                    // gets IsSelected true, so group headers and single photos
                                    // both carry the selection.
                                    PhotoManagerVM.Instance.Groups.ToList().ForEach(x => {
                                        x.SelectedType = DataSelectedType.AllSelect;
                                    });

                                    PhotoManagerVM.Instance.ListPhotoFileter.ToList().ForEach(x => {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.Videos:
                                    // Videos have no group or view-model flag here; every entry of
                                    // VideoList is selected directly, and the next case does the
                                    // same with MusicList.
                                    VideoManagerVM.Instance.VideoList.ToList().ForEach(x => {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.Music:
                                    MusicManagerVM.Instance.MusicList.ToList().ForEach(x => {
                                        x.IsSelected = true;
                                    });
                                    break;
                                case DataManageType.VoiceMemos:
                                    VoiceMemoVM.Instance.SelectedType =DataSelectedType.AllSelect;
                                    // VoiceMemoVM.SelectedType is set before the memos themselves,
                                    // as in the other two-step cases.
                                    foreach (var item in VoiceMemoVM.Instance.VoiceMemoFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.SafariHistory:
                                    SafariHistoryVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in SafariHistoryVM.Instance.SafariHistoryFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.PhotoVideo:
                                    // Photo-video data mirrors the Photos case: groups in Groups
                                    // are marked AllSelect first, then each entry of
                                    // ListPhotoVideoFileter is selected.
                                    foreach (var item in PhotoVideoManageVM.Instance.Groups.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                    }
                                    foreach (var item in PhotoVideoManageVM.Instance.ListPhotoVideoFileter.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.FaceTime:
                                    FaceTimeVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in FaceTimeVM.Instance.FaceTimeFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.iCloud:
                                    // iCloud files live in AttachmentsVM.AppDataItems.
                                    // FirstOrDefault picks the AppMediaFilesVM whose AppmediaType
                                    // is FileMediaType.iCloud, and its AppTypes are walked below.
                                    AppMediaFilesVM filevm = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                                    // Messenger.Default.Send broadcasts true under the token
                                    // "iCloudGroupControlCheckedAll", so only recipients
                                    // registered for a bool with that token receive it. The
                                    // clearing branch sends false under the same token.
                                    Messenger.Default.Send<bool>(true, "iCloudGroupControlCheckedAll");
                                    // Each AppDataVM type gets IsChecked true, then its
                                    // ItemsFilter children are walked.
                                    foreach (AppDataVM filetype in filevm.AppTypes.ToList())
                                    {
                                        filetype.IsChecked = true;//数据模型选择状态为选择全部
                                        foreach (var chil in filetype.ItemsFilter.ToList())
                                        {
                                            // The pattern match selects only children that are
                                            // iCloudFileModel instances; any other object in
                                            // ItemsFilter is left as it is.
                                            if (chil is iCloudFileModel childFile)
                                            {
                                                childFile.IsSelected = true;
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    //选中第三方数据
                    foreach (DataModel data in vm.ThreePartDataTypeItems)
                    {
                        // App rows from ThreePartDataTypeItems go through the same TypeDataCount
                        // check, and each processed row is set to AllSelect before its own switch.
                        if (data.TypeDataCount > 0)
                        {
                            //数据选择了全选
                            data.SelectedType = DataSelectedType.AllSelect;
                            switch (data.SwitchType)
                            {
                                case DataManageType.AppPhotos:
                                    // App photos are grouped by AppDataVM in the FilterList of the
                                    // AppMediaFilesVM whose AppmediaType is AppPhoto. Each group
                                    // gets IsChecked true, then each child in its Items collection
                                    // that is an AttachPhotoModel is selected.
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto).FilterList.ToList())
                                    {
                                        filetype.IsChecked = true;//数据模型选择状态为选择全部
                                        foreach (object chil in filetype.Items.ToList())
                                        {
                                            if (chil is AttachPhotoModel childFile)
                                            {
                                                childFile.IsSelected = true;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppVideos:
                                    // App videos repeat the photo steps with
                                    // FileMediaType.AppVideo, selecting only AttachVideoModel
                                    // children.
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo).FilterList.ToList())
                                    {
                                        filetype.IsChecked = true;//数据模型选择状态为选择全部
                                        foreach (object chil in filetype.Items.ToList())
                                        {
                                            if (chil is AttachVideoModel childFile)
                                            {
                                                childFile.IsSelected = true;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppAudios:
                                    // App audio repeats the same steps with FileMediaType.AppAudio
                                    // and AttachAudioModel children.
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio).FilterList.ToList())
                                    {
                                        filetype.IsChecked = true;//数据模型选择状态为选择全部
                                        foreach (object chil in filetype.Items.ToList())
                                        {
                                            if (chil is AttachAudioModel childFile)
                                            {
                                                childFile.IsSelected = true;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppDocuments:
                                    // App documents repeat them once more with
                                    // FileMediaType.AppDocument and AttachDocumentModel children.
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument).FilterList.ToList())
                                    {
                                        filetype.IsChecked = true;//数据模型选择状态为选择全部
                                        foreach (object chil in filetype.Items.ToList())
                                        {
                                            if (chil is AttachDocumentModel childFile)
                                            {
                                                childFile.IsSelected = true;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.WhatsApp:
                                    // For WhatsApp only the chat list in SelectedChatListVM is
                                    // walked. Each chat in its FilterItems is set to AllSelect and
                                    // its messages are selected, except those whose MessageType is
                                    // MsgType.Notify, which keep their IsSelected.
                                    foreach (var item in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = true;
                                        }
                                    }
                                    // Common.IMMessageCheckedStateDic keeps, per IM app, a list of
                                    // checked flags addressed by index, alongside the message
                                    // models. Every position of the WhatsApp list is set to true;
                                    // an empty list leaves the loop with nothing to do. Example: a
                                    // list of 4 flags ends as four true values.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.WhatsApp][index] = true;
                                    }
                                    break;
                                case DataManageType.WhatsAppAttachment:
                                    // WhatsApp attachments go to CheckedChanged with true, in the
                                    // same way as the device attachment categories.
                                    CheckedChanged(AttachmentsVM.Instance.WhatsAppAttachItems,true);
                                    break;
                                case DataManageType.KakaoTalk:
                                    // KakaoTalk repeats the WhatsApp steps on KakaoTalkVM's
                                    // selected chat list, skipping Notify messages.
                                    foreach (var item in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = true;
                                        }
                                    }

                                    // Every flag in the KakaoTalk list of IMMessageCheckedStateDic
                                    // is set to true after its chats are marked.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.KakaoTalk][index] = true;
                                    }
                                    break;
                                case DataManageType.KakaoTalkAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.KakaoTalkAttachItems,true);
                                    break;
                                case DataManageType.Instagram:
                                    // Instagram repeats the same steps on InstagramAccountVM's
                                    // selected chat list.
                                    foreach (var item in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = true;
                                        }
                                    }

                                    // Then each position of the Instagram flag list is set to
                                    // true.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Instagram].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Instagram][index] = true;
                                    }
                                    break;
                                case DataManageType.InstagramAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.InstagramAttachItems, true);
                                    break;
                                case DataManageType.ViberCall:
                                    // Viber calls are a plain list handled like call history:
                                    // ViberCallVM.SelectedType first, then every entry of
                                    // ViberCallFilterList.
                                    ViberCallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in ViberCallVM.Instance.ViberCallFilterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Viber:
                                    // Viber chats follow the WhatsApp pattern on ViberAccountVM's
                                    // selected chat list, then fill the Viber flag list.
                                    foreach (var item in ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.AllSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = true;
                                        }
                                    }
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Viber].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Viber][index] = true;
                                    }
                                    break;
                                case DataManageType.ViberAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.ViberAttachItems, true);
                                    break;
                                case DataManageType.WeChat:
                                    // WeChat walks every ChatListVM in AccountItems, not only a
                                    // selected one. Inside each account every ChatVM in
                                    // FilterItems is set to AllSelect and its non-Notify messages
                                    // are selected.
                                    foreach (ChatListVM item in WeChatAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.AllSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = true;
                                            }
                                        }
                                    }
                                    // The WeChat flag list is filled with true after all accounts
                                    // have been walked.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.WeChat].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.WeChat][index] = true;
                                    }
                                    break;
                                case DataManageType.WeChatAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.WeChatAttachItems, true);
                                    break;
                                case DataManageType.Line:
                                    // Line uses the same two-level walk over
                                    // LineAccountVM.AccountItems, then fills the Line flag list.
                                    foreach (ChatListVM item in LineAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.AllSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = true;
                                            }
                                        }
                                    }
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Line].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Line][index] = true;
                                    }
                                    break;
                                case DataManageType.LineAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.LineAttachItems, true);
                                    break;
                                case DataManageType.Messenger:
                                    // DataManageType.Messenger is a category value with no link to
                                    // the Messenger.Default broadcaster. This case only selects
                                    // the entries of MessengerVM.ContactsFileterList and has no
                                    // message-level step and no IMMessageCheckedStateDic entry.
                                    foreach (var item in MessengerVM.Instance.ContactsFileterList.ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                    break;
                                case DataManageType.Kik:
                                    // Kik walks every account, in the same way as WeChat.
                                    foreach (ChatListVM item in KikAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.AllSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = true;
                                            }
                                        }
                                    }
                                    // After Kik's accounts are walked, every position of its flag
                                    // list is set to true.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Kik].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Kik][index] = true;
                                    }
                                    break;
                                case DataManageType.KikAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.KikAttachItems, true);
                                    break;
                                // A third-party category with no case here still had its row set
                                // to AllSelect above, but none of its items change.
                                default:
                                    break;
                            }
                        }
                    }
                }
                else if (vm.SelectAllSelectType == DataSelectedType.AllSelect)
                {
                    //取消全部选择
                    vm.SelectAllSelectType = DataSelectedType.UnSelect;
                    // The clearing branch walks the same two row collections with the same
                    // TypeDataCount rule, setting UnSelect or false on the lists the selecting
                    // branch used.
                    foreach (DataModel data in vm.DataTypeItems)
                    {
                        if (data.TypeDataCount > 0)
                        {
                            // The row is marked UnSelect before its category's items are cleared.
                            data.SelectedType = DataSelectedType.UnSelect;
                            switch (data.SwitchType)
                            {
                                case DataManageType.Contacts:
                                    foreach (ContactModel item in ContactsVM.Instance.ContactsFileterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.Messages:
                                    foreach (ChatModel item in MessageVM.Instance.ChatsFileterList.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                        // Where filters out messages whose MsgType equals
                                        // MessageContentType.Notify before the loop, so their
                                        // IsSelected is left as it was while every other message
                                        // in the chat is cleared.
                                        foreach (MessageModel mesitem in item.Messages.Where(x => x.MsgType != MessageContentType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = false;
                                        }
                                    }
                                    break;
                                case DataManageType.MessagesAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.MessageAttachItems, false);
                                    break;
                                case DataManageType.CallHistory:
                                    // CallVM.SelectedType goes to UnSelect, then each entry of a
                                    // copy of CallFilterList is cleared through List.ForEach.
                                    CallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    CallVM.Instance.CallFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.Notes:
                                    NoteVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    NoteVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.NotesAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.NotesAttachItems, false);
                                    break;
                                case DataManageType.Calculator:
                                    // The calculator case again has no view-model flag; only the
                                    // FilterList entries are cleared.
                                    CalculatorVM.Instance.FilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.CalculatorMathNotes:
                                    CalculatorMathNotesVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    CalculatorMathNotesVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.CalculatorAttachement:
                                    CheckedChanged(AttachmentsVM.Instance.CalculatorAttachementItems,false);
                                    break;
                                case DataManageType.CallRecording:
                                    // IsAllSelected is set to false before the call recordings in
                                    // NoteFilterList are cleared.
                                    CallRecordingVM.Instance.IsAllSelected = false;
                                    CallRecordingVM.Instance.NoteFilterList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.CallRecordingAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.CallRecordingAttachementItems, false);
                                    break;
                                case DataManageType.Calendars:
                                    CalendarVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in CalendarVM.Instance.CalendarFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.CalendarsAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.CalendarAttachItems, false);
                                    break;
                                case DataManageType.Reminders:
                                    RemindersVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in RemindersVM.Instance.ReminderFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.RemindersAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.ReminderAttachItems, false);
                                    break;
                                case DataManageType.Bookmarks:
                                    SafariBookmarkVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in SafariBookmarkVM.Instance.SafariBookmarkFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.Voicemails:
                                    VoiceMailVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in VoiceMailVM.Instance.VoiceMailFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.Photos:
                                    // Photo groups are set to UnSelect first, then each photo in
                                    // ListPhotoFileter is cleared.
                                    PhotoManagerVM.Instance.Groups.ToList().ForEach(x => {
                                        x.SelectedType = DataSelectedType.UnSelect;
                                    });
                                    PhotoManagerVM.Instance.ListPhotoFileter.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.Videos:
                                    VideoManagerVM.Instance.VideoList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.Music:
                                    MusicManagerVM.Instance.MusicList.ToList().ForEach(x =>
                                    {
                                        x.IsSelected = false;
                                    });
                                    break;
                                case DataManageType.VoiceMemos:
                                    VoiceMemoVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in VoiceMemoVM.Instance.VoiceMemoFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.SafariHistory:
                                    SafariHistoryVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in SafariHistoryVM.Instance.SafariHistoryFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.PhotoVideo:
                                    // Photo-video groups are cleared first, then each entry of
                                    // ListPhotoVideoFileter.
                                    foreach (var item in PhotoVideoManageVM.Instance.Groups.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                    }
                                    foreach (var item in PhotoVideoManageVM.Instance.ListPhotoVideoFileter.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.FaceTime:
                                    FaceTimeVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in FaceTimeVM.Instance.FaceTimeFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.iCloud:
                                    AppMediaFilesVM filevm = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                                    // False is broadcast under the same token the selecting branch
                                    // uses with true.
                                    Messenger.Default.Send<bool>(false, "iCloudGroupControlCheckedAll");
                                    foreach (AppDataVM filetype in filevm.AppTypes.ToList())
                                    {
                                        filetype.IsChecked = false;//数据模型未选择状态
                                        foreach (var chil in filetype.ItemsFilter.ToList())
                                        {
                                            // Only children matched as iCloudFileModel are
                                            // cleared; other objects in ItemsFilter keep their
                                            // state.
                                            if (chil is iCloudFileModel model)
                                            {
                                                model.IsSelected = false;
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    //取消全选第三方数据
                    foreach (DataModel data in vm.ThreePartDataTypeItems)
                    {
                        if (data.TypeDataCount > 0)
                        {
                            // Each third-party row with data is set to UnSelect before its switch.
                            data.SelectedType = DataSelectedType.UnSelect;
                            switch (data.SwitchType)
                            {
                                case DataManageType.AppPhotos:
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto).FilterList.ToList())
                                    {
                                        filetype.IsChecked = false;
                                        // Here the children come from each group's ItemsFilter
                                        // collection, and only AttachPhotoModel children are
                                        // cleared.
                                        foreach (object chil in filetype.ItemsFilter.ToList())
                                        {
                                            if (chil is AttachPhotoModel childFile)
                                            {
                                                childFile.IsSelected = false;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppVideos:
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo).FilterList.ToList())
                                    {
                                        filetype.IsChecked = false;
                                        // App videos clear only AttachVideoModel children taken
                                        // from ItemsFilter.
                                        foreach (object chil in filetype.ItemsFilter.ToList())
                                        {
                                            if (chil is AttachVideoModel childFile)
                                            {
                                                childFile.IsSelected = false;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppAudios:
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio).FilterList.ToList())
                                    {
                                        filetype.IsChecked = false;
                                        // App audio clears only AttachAudioModel children taken
                                        // from ItemsFilter.
                                        foreach (object chil in filetype.ItemsFilter.ToList())
                                        {
                                            if (chil is AttachAudioModel childFile)
                                            {
                                                childFile.IsSelected = false;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.AppDocuments:
                                    foreach (AppDataVM filetype in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument).FilterList.ToList())
                                    {
                                        filetype.IsChecked = false;
                                        // App documents clear only AttachDocumentModel children
                                        // taken from ItemsFilter.
                                        foreach (object chil in filetype.ItemsFilter.ToList())
                                        {
                                            if (chil is AttachDocumentModel childFile)
                                            {
                                                childFile.IsSelected = false;
                                            }
                                        }
                                    }
                                    break;
                                case DataManageType.WhatsApp:
                                    // WhatsApp clearing walks only SelectedChatListVM's chats;
                                    // Notify messages are skipped and keep their IsSelected.
                                    foreach (var item in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = false;
                                        }
                                    }

                                    // Every position of the WhatsApp flag list is set to false; an
                                    // empty list leaves the loop with nothing to do.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.WhatsApp][index] = false;
                                    }
                                    break;
                                case DataManageType.WhatsAppAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.WhatsAppAttachItems,false);
                                    break;
                                case DataManageType.KakaoTalk:
                                    foreach (var item in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = false;
                                        }
                                    }

                                    // The KakaoTalk flag list is cleared after its chats.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.KakaoTalk][index] = false;
                                    }
                                    break;
                                case DataManageType.KakaoTalkAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.KakaoTalkAttachItems, false);
                                    break;
                                case DataManageType.Instagram:
                                    foreach (var item in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = false;
                                        }
                                    }

                                    // The Instagram flag list is cleared after its chats.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Instagram].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Instagram][index] = false;
                                    }
                                    break;
                                case DataManageType.InstagramAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.InstagramAttachItems, false);
                                    break;
                                case DataManageType.ViberCall:
                                    ViberCallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in ViberCallVM.Instance.ViberCallFilterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.Viber:
                                    foreach (var item in ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                                    {
                                        item.SelectedType = DataSelectedType.UnSelect;
                                        foreach (MsgModel mesitem in item.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                        {
                                            mesitem.IsSelected = false;
                                        }
                                    }
                                    // The Viber flag list is cleared after its chats.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Viber].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Viber][index] = false;
                                    }
                                    break;
                                case DataManageType.ViberAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.ViberAttachItems, false);
                                    break;
                                case DataManageType.WeChat:
                                    // WeChat clearing walks every account in AccountItems and
                                    // every chat in each account's FilterItems.
                                    foreach (ChatListVM item in WeChatAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.UnSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = false;
                                            }
                                        }
                                    }
                                    // The WeChat flag list is cleared once all accounts are done.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.WeChat].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.WeChat][index] = false;
                                    }
                                    break;
                                case DataManageType.WeChatAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.WeChatAttachItems, false);
                                    break;
                                case DataManageType.Line:
                                    foreach (ChatListVM item in LineAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.UnSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = false;
                                            }
                                        }
                                    }
                                    // The Line flag list is cleared once all its accounts are
                                    // done.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Line].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Line][index] = false;
                                    }
                                    break;
                                case DataManageType.LineAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.LineAttachItems, false);
                                    break;
                                case DataManageType.Messenger:
                                    // Messenger clearing only touches
                                    // MessengerVM.ContactsFileterList.
                                    foreach (var item in MessengerVM.Instance.ContactsFileterList.ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                    break;
                                case DataManageType.Kik:
                                    foreach (ChatListVM item in KikAccountVM.Instance.AccountItems.ToList())
                                    {
                                        foreach (ChatVM child in item.FilterItems.ToList())
                                        {
                                            child.SelectedType = DataSelectedType.UnSelect;
                                            foreach (MsgModel mesitem in child.Messages.Where(x => x.MessageType != MsgType.Notify).ToList())
                                            {
                                                mesitem.IsSelected = false;
                                            }
                                        }
                                    }
                                    // The Kik flag list is cleared after every Kik account has
                                    // been walked.
                                    for (int index = 0; index < Common.IMMessageCheckedStateDic[IMType.Kik].Count; index++)
                                    {
                                        Common.IMMessageCheckedStateDic[IMType.Kik][index] = false;
                                    }
                                    break;
                                case DataManageType.KikAttachment:
                                    CheckedChanged(AttachmentsVM.Instance.KikAttachItems, false);
                                    break;
                                // DataManageType values with no case here leave their items
                                // untouched even though the row's SelectedType has already been
                                // set to UnSelect.
                                default:
                                    break;
                            }
                        }
                    }
                }
                // Common.UpdatePrintStatus runs once on the task after the chosen branch has
                // handled every row, and also when neither branch matched. It is not reached when
                // the early return on FindFileCount fired.
                Common.UpdatePrintStatus();
            });
        }
    }
}
