/*
 * Toggles the all-or-nothing selection of one data category in the recovery view and pushes the
 * new state down to the items that category shows. CheckedSelectData takes the category's
 * DataModel and flips its SelectedType. It then switches on SwitchType to reach the matching
 * singleton view model, setting each item's IsSelected flag and, where that view model keeps one,
 * its own aggregate flag. Chat categories also rewrite the shared per-app flag list in
 * Common.IMMessageCheckedStateDic, and attachment categories pass their collection to
 * CheckedChanged. Every path ends with one call to Common.SelectAllSelecteCtlType, which runs only
 * after the item flags have been written.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AppService.VVM;
using UltData.ViewModels.Manager;
using UltData.Enum;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.Videos;
using UltData.ViewModels.Manager.Music;
using UltData.ViewModels.Manager.PhotoVideo;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// Takes the category as an untyped parameter and performs exactly one toggle per call, so
        /// two calls in a row return the model and every touched item to where they started. No
        /// value is returned; all effects are property writes on the DataModel, on singleton view
        /// models and on shared state in Common.
        /// </summary>
        private void CheckedSelectData(Object para)
        {
            // para must be a DataModel. The as-cast yields null for any other object, and
            // SwitchType is read from the result on the next line without a null check.
            DataModel dataModel = para as DataModel;
            // The category is read once here and picks the single case below that runs. Every case
            // reads the freshly toggled SelectedType rather than any earlier value.
            DataManageType dataManageType = dataModel.SwitchType;
            // Toggle rule: AllSelect becomes UnSelect, and any other value, UnSelect included,
            // becomes AllSelect. For example, a model at UnSelect ends at AllSelect and every item
            // below is set to true. Because the switch runs after this step, a true item flag
            // always means the model now holds AllSelect.
            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                dataModel.SelectedType = DataSelectedType.UnSelect;
            else
                dataModel.SelectedType = DataSelectedType.AllSelect;
            // A SwitchType with no case here leaves every collection untouched. Only the toggle
            // above and the final call after the switch take effect for such a category.
            switch (dataManageType)
            {
                // Contacts only writes per-item flags. No aggregate flag on ContactsVM is set from
                // here.
                case DataManageType.Contacts:
                    if (dataModel.SelectedType == DataSelectedType.AllSelect)
                    {
                        // ToList copies the list first, so the ForEach walks a separate snapshot.
                        // Any change the IsSelected setters make to the source collection
                        // therefore cannot disturb the iteration. The same snapshot pattern is
                        // used in every loop in this method.
                        ContactsVM.Instance.ContactsFileterList.ToList().ForEach(x => x.IsSelected = true);
                    }
                    else
                    {
                        ContactsVM.Instance.ContactsFileterList.ToList().ForEach(x => x.IsSelected = false);
                    }
                    break;
                // Messages works on two levels. Each chat in the filtered chat list gets the new
                // SelectedType, then each of its messages gets the matching IsSelected value.
                case DataManageType.Messages:
                    if (dataModel.SelectedType == DataSelectedType.AllSelect)
                    {
                        foreach (var model in MessageVM.Instance.ChatsFileterList.ToList())
                        {
                            // The chat-level flag is written before its messages, and it always
                            // matches the category's new state.
                            model.SelectedType = DataSelectedType.AllSelect;
                            // Messages whose MsgType is Notify are filtered out in both branches.
                            // Their IsSelected is never changed by this method, whatever it was
                            // before.
                            foreach (var item in model.Messages.Where(x=> x.MsgType != MessageContentType.Notify).ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        foreach (var model in MessageVM.Instance.ChatsFileterList.ToList())
                        {
                            model.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in model.Messages.Where(x => x.MsgType != MessageContentType.Notify).ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                    break;
                case DataManageType.MessagesAttachment:
                    // object.Equals boxes both enum values and compares them, so the flag passed
                    // on is true exactly when the model now holds AllSelect. CheckedChanged
                    // receives the attachment collection and that flag. Every other *Attachment
                    // case below uses this same call with its own collection.
                    CheckedChanged(AttachmentsVM.Instance.MessageAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // CallHistory uses the common pattern: set the view model's own SelectedType, then
                // each filtered item's IsSelected. Notes, CalculatorMathNotes, Calendars,
                // Reminders, Bookmarks, Voicemails, VoiceMemos, ViberCall, FaceTime and
                // SafariHistory follow the same shape with their own view model and list.
                case DataManageType.CallHistory:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            // The aggregate flag is written before the item loop. Anything reading
                            // CallVM.Instance.SelectedType while the items are being set already
                            // sees the final value.
                            CallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in CallVM.Instance.CallFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            CallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in CallVM.Instance.CallFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Notes follows the aggregate-then-items pattern, using ForEach on a snapshot
                // instead of a foreach loop.
                case DataManageType.Notes:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            NoteVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            NoteVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            NoteVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            NoteVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // Attachments of notes go through CheckedChanged with their own collection,
                // separate from the Notes case above.
                case DataManageType.NotesAttachment:
                    CheckedChanged(AttachmentsVM.Instance.NotesAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Calculator keeps a bool IsAllChecked rather than a DataSelectedType, so the new
                // state is converted to true or false before the items are set.
                case DataManageType.Calculator:
                    {
                        // IsAllChecked is true exactly when the model holds AllSelect, matching
                        // the value the branch below writes to each item.
                        CalculatorVM.Instance.IsAllChecked = object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType);
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            CalculatorVM.Instance.FilterList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            CalculatorVM.Instance.FilterList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // CalculatorMathNotes has its own NoteFilterList on CalculatorMathNotesVM,
                // distinct from the list on NoteVM. Selecting one category leaves the other
                // untouched.
                case DataManageType.CalculatorMathNotes:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            CalculatorMathNotesVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            CalculatorMathNotesVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            CalculatorMathNotesVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            CalculatorMathNotesVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // Calculator attachments are passed to CheckedChanged with the same
                // true-on-AllSelect flag as the other attachment cases.
                case DataManageType.CalculatorAttachement:
                    CheckedChanged(AttachmentsVM.Instance.CalculatorAttachementItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // CallRecording stores its aggregate as the bool IsAllSelected. Its items are read
                // from a property named NoteFilterList on CallRecordingVM, not from NoteVM.
                case DataManageType.CallRecording:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            CallRecordingVM.Instance.IsAllSelected = true;
                            CallRecordingVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            CallRecordingVM.Instance.IsAllSelected = false;
                            CallRecordingVM.Instance.NoteFilterList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // Call-recording attachments use the shared CheckedChanged path.
                case DataManageType.CallRecordingAttachment:
                    CheckedChanged(AttachmentsVM.Instance.CallRecordingAttachementItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Calendars: aggregate SelectedType first, then every entry in CalendarFilterList.
                case DataManageType.Calendars:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            CalendarVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in CalendarVM.Instance.CalendarFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            CalendarVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in CalendarVM.Instance.CalendarFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Calendar attachments use the shared CheckedChanged path.
                case DataManageType.CalendarsAttachment:
                    CheckedChanged(AttachmentsVM.Instance.CalendarAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Reminders: aggregate SelectedType first, then every entry in ReminderFilterList.
                case DataManageType.Reminders:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            RemindersVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in RemindersVM.Instance.ReminderFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            RemindersVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in RemindersVM.Instance.ReminderFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Reminder attachments use the shared CheckedChanged path.
                case DataManageType.RemindersAttachment:
                    CheckedChanged(AttachmentsVM.Instance.ReminderAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Bookmarks: aggregate SelectedType on SafariBookmarkVM, then every entry in its
                // filtered bookmark list.
                case DataManageType.Bookmarks:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            SafariBookmarkVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in SafariBookmarkVM.Instance.SafariBookmarkFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            SafariBookmarkVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in SafariBookmarkVM.Instance.SafariBookmarkFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Voicemails: aggregate SelectedType on VoiceMailVM, then every entry in
                // VoiceMailFilterList.
                case DataManageType.Voicemails:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            VoiceMailVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in VoiceMailVM.Instance.VoiceMailFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            VoiceMailVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in VoiceMailVM.Instance.VoiceMailFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Photos updates two separate collections: each group's SelectedType, then each
                // photo's IsSelected. For example, 3 groups and 40 listed photos mean 3 group
                // writes followed by 40 item writes. There is no aggregate flag on PhotoManagerVM
                // itself.
                case DataManageType.Photos:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {                            
                            // Every entry in Groups is updated, while item flags come only from
                            // ListPhotoFileter. A photo that is not in that list keeps its
                            // previous IsSelected.
                            foreach (var _group in PhotoManagerVM.Instance.Groups.ToList())
                            {
                                _group.SelectedType = DataSelectedType.AllSelect;
                            }
                            foreach (var item in PhotoManagerVM.Instance.ListPhotoFileter.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            foreach (var _group in PhotoManagerVM.Instance.Groups.ToList())
                            {
                                _group.SelectedType = DataSelectedType.UnSelect;
                            }
                            foreach (var item in PhotoManagerVM.Instance.ListPhotoFileter.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Videos has no aggregate or group flag. Only each entry in VideoList changes.
                case DataManageType.Videos:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            VideoManagerVM.Instance.VideoList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            VideoManagerVM.Instance.VideoList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // Music mirrors Videos: only each entry in MusicList changes, with no
                // view-model-level flag.
                case DataManageType.Music:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            MusicManagerVM.Instance.MusicList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            MusicManagerVM.Instance.MusicList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // VoiceMemos: aggregate SelectedType on VoiceMemoVM, then every entry in
                // VoiceMemoFilterList.
                case DataManageType.VoiceMemos:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            VoiceMemoVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in VoiceMemoVM.Instance.VoiceMemoFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            VoiceMemoVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in VoiceMemoVM.Instance.VoiceMemoFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // App photos are found by looking up the AppDataItems entry whose AppmediaType is
                // AppPhoto. FirstOrDefault gives null when none matches, and FilterList is read
                // from the result directly, so such an entry must exist. Each app group in its
                // FilterList gets IsChecked, then its items get IsSelected.
                case DataManageType.AppPhotos:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto).FilterList.ToList())
                            {
                                appDataVM.IsChecked = true;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    // Only items that are AttachPhotoModel are changed. Any other
                                    // model type in ItemsFilter is skipped and keeps its flag,
                                    // even though its parent group's IsChecked was just changed.
                                    if (appModel is AttachPhotoModel back)
                                    {
                                        back.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The unselect branch repeats the lookup by AppPhoto and the same
                            // precondition that a matching entry exists.
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto).FilterList.ToList())
                            {
                                appDataVM.IsChecked = false;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachPhotoModel back)
                                    {
                                        back.IsSelected = false;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // App videos repeat the app-photo walk with the AppVideo entry. Only
                // AttachVideoModel items are changed.
                case DataManageType.AppVideos:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo).FilterList.ToList())
                            {
                                appDataVM.IsChecked = true;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachVideoModel back)
                                    {
                                        back.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo).FilterList.ToList())
                            {
                                appDataVM.IsChecked = false;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachVideoModel back)
                                    {
                                        back.IsSelected = false;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // App audios repeat the same walk with the AppAudio entry. Only AttachAudioModel
                // items are changed.
                case DataManageType.AppAudios:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio).FilterList.ToList())
                            {
                                appDataVM.IsChecked = true;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachAudioModel back)
                                    {
                                        back.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio).FilterList.ToList())
                            {
                                appDataVM.IsChecked = false;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachAudioModel back)
                                    {
                                        back.IsSelected = false;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // App documents repeat the same walk with the AppDocument entry. Only
                // AttachDocumentModel items are changed.
                case DataManageType.AppDocuments:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument).FilterList.ToList())
                            {
                                appDataVM.IsChecked = true;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachDocumentModel back)
                                    {
                                        back.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var appDataVM in AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument).FilterList.ToList())
                            {
                                appDataVM.IsChecked = false;
                                foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                {
                                    if (appModel is AttachDocumentModel back)
                                    {
                                        back.IsSelected = false;
                                    }
                                }
                            }
                        }
                        break;
                    }
                // WhatsApp touches only the chats in SelectedChatListVM.FilterItems. WeChat, Line
                // and Kik instead walk every account in AccountFileterList. Each chat gets the new
                // SelectedType, then its non-Notify messages get IsSelected.
                case DataManageType.WhatsApp:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var imModel in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.AllSelect;
                                // As with device messages, entries whose MessageType is Notify are
                                // left out in both directions.
                                foreach (var item in imModel.Messages.Where(x=> x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var imModel in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.UnSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                        // After the chats, every slot of the shared WhatsApp entry in
                        // IMMessageCheckedStateDic is overwritten with the new state. An index
                        // loop is used because a foreach iteration variable cannot be assigned
                        // back into the list. For example, with Count 4 all four slots become true
                        // on select. The count itself never changes here.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count; i++)
                        {
                            // The condition is the same on every pass, so the loop writes one
                            // uniform value into all slots.
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.WhatsApp][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.WhatsApp][i] = false;
                            }
                        }
                        break;
                    }
                // WhatsApp attachments use the shared CheckedChanged path.
                case DataManageType.WhatsAppAttachment:
                    CheckedChanged(AttachmentsVM.Instance.WhatsAppAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // KakaoTalk repeats the WhatsApp shape: chats from SelectedChatListVM.FilterItems,
                // their non-Notify messages, then the shared flag list.
                case DataManageType.KakaoTalk:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var imModel in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.AllSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var imModel in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.UnSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                        // Every slot under the KakaoTalk key is set to the new state in place.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.KakaoTalk][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.KakaoTalk][i] = false;
                            }
                        }
                        break;
                    }
                // KakaoTalk attachments use the shared CheckedChanged path.
                case DataManageType.KakaoTalkAttachment:
                    CheckedChanged(AttachmentsVM.Instance.KakaoTalkAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Instagram repeats the WhatsApp shape with InstagramAccountVM's selected chat
                // list.
                case DataManageType.Instagram:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var imModel in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.AllSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var imModel in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.UnSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                        // Every slot under the Instagram key is set to the new state in place.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Instagram].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Instagram][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.Instagram][i] = false;
                            }
                        }
                        break;
                    }
                // Instagram attachments use the shared CheckedChanged path.
                case DataManageType.InstagramAttachment:
                    CheckedChanged(AttachmentsVM.Instance.InstagramAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // ViberCall handles call records rather than chats. It follows the
                // aggregate-then-items pattern and does not touch the shared IM flag dictionary.
                case DataManageType.ViberCall:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            ViberCallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in ViberCallVM.Instance.ViberCallFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            ViberCallVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in ViberCallVM.Instance.ViberCallFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // Viber chats repeat the WhatsApp shape with ViberAccountVM's selected chat list.
                case DataManageType.Viber:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var imModel in ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.AllSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = true;
                                }
                            }
                        }
                        else
                        {
                            foreach (var imModel in ViberAccountVM.Instance.SelectedChatListVM.FilterItems.ToList())
                            {
                                imModel.SelectedType = DataSelectedType.UnSelect;
                                foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                {
                                    item.IsSelected = false;
                                }
                            }
                        }
                        // Every slot under the Viber key is set to the new state in place.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Viber].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Viber][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.Viber][i] = false;
                            }
                        }
                        break;
                    }
                // Viber attachments use the shared CheckedChanged path.
                case DataManageType.ViberAttachment:
                    CheckedChanged(AttachmentsVM.Instance.ViberAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // FaceTime: aggregate SelectedType on FaceTimeVM, then every entry in
                // FaceTimeFilterList.
                case DataManageType.FaceTime:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            FaceTimeVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in FaceTimeVM.Instance.FaceTimeFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            FaceTimeVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in FaceTimeVM.Instance.FaceTimeFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // PhotoVideo mirrors Photos on PhotoVideoManageVM. Every group's SelectedType is
                // set first, then each entry in ListPhotoVideoFileter, with no view-model-level
                // flag.
                case DataManageType.PhotoVideo:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var _group in PhotoVideoManageVM.Instance.Groups.ToList())
                            {
                                _group.SelectedType = DataSelectedType.AllSelect;
                            }
                            foreach (var item in PhotoVideoManageVM.Instance.ListPhotoVideoFileter.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            foreach (var _group in PhotoVideoManageVM.Instance.Groups.ToList())
                            {
                                _group.SelectedType = DataSelectedType.UnSelect;
                            }
                            foreach (var item in PhotoVideoManageVM.Instance.ListPhotoVideoFileter.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // WeChat walks three levels: each filtered account, each chat in that account's
                // FilterItems, then each non-Notify message. For example, 2 accounts with 3 chats
                // each produce 6 chat-level writes before the shared flag list is rewritten.
                case DataManageType.WeChat:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            // Unlike WhatsApp, chats from every account in AccountFileterList are
                            // changed, not only those of one selected list.
                            foreach (var account in WeChatAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var account in WeChatAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                        }
                        // Every slot under the WeChat key is set to the new state in place, after
                        // all accounts are processed.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.WeChat].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.WeChat][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.WeChat][i] = false;
                            }
                        }
                        break;
                    }
                // WeChat attachments use the shared CheckedChanged path.
                case DataManageType.WeChatAttachment:
                    CheckedChanged(AttachmentsVM.Instance.WeChatAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Line repeats the WeChat three-level walk over LineAccountVM's filtered accounts.
                case DataManageType.Line:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var account in LineAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var account in LineAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                        }
                        // Every slot under the Line key is set to the new state in place.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Line].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Line][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.Line][i] = false;
                            }
                        }
                        break;
                    }
                // Line attachments use the shared CheckedChanged path.
                case DataManageType.LineAttachment:
                    CheckedChanged(AttachmentsVM.Instance.LineAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Kik repeats the WeChat three-level walk over KikAccountVM's filtered accounts.
                case DataManageType.Kik:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            foreach (var account in KikAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (var account in KikAccountVM.Instance.AccountFileterList.ToList())
                            {
                                foreach (var imModel in account.FilterItems.ToList())
                                {
                                    imModel.SelectedType = DataSelectedType.UnSelect;
                                    foreach (var item in imModel.Messages.Where(x => x.MessageType != Enum.MsgType.Notify).ToList())
                                    {
                                        item.IsSelected = false;
                                    }
                                }
                            }
                        }
                        // Every slot under the Kik key is set to the new state in place.
                        for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Kik].Count; i++)
                        {
                            if (dataModel.SelectedType == DataSelectedType.AllSelect)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Kik][i] = true;
                            }
                            else
                            {
                                Common.IMMessageCheckedStateDic[IMType.Kik][i] = false;
                            }
                        }
                        break;
                    }
                // Kik attachments use the shared CheckedChanged path.
                case DataManageType.KikAttachment:
                    CheckedChanged(AttachmentsVM.Instance.KikAttachItems, object.Equals(DataSelectedType.AllSelect, dataModel.SelectedType));
                    break;
                // Messenger only flips IsSelected on MessengerVM's ContactsFileterList. Unlike the
                // other chat apps, it sets no chat-level SelectedType and writes nothing to the
                // shared IM flag dictionary.
                case DataManageType.Messenger:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            MessengerVM.Instance.ContactsFileterList.ToList().ForEach(x => x.IsSelected = true);
                        }
                        else
                        {
                            MessengerVM.Instance.ContactsFileterList.ToList().ForEach(x => x.IsSelected = false);
                        }
                        break;
                    }
                // SafariHistory: aggregate SelectedType on SafariHistoryVM, then every entry in
                // SafariHistoryFilterList.
                case DataManageType.SafariHistory:
                    {
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            SafariHistoryVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            foreach (var item in SafariHistoryVM.Instance.SafariHistoryFilterList.ToList())
                            {
                                item.IsSelected = true;
                            }
                        }
                        else
                        {
                            SafariHistoryVM.Instance.SelectedType = DataSelectedType.UnSelect;
                            foreach (var item in SafariHistoryVM.Instance.SafariHistoryFilterList.ToList())
                            {
                                item.IsSelected = false;
                            }
                        }
                        break;
                    }
                // iCloud works on AppTypes of the AppDataItems entry typed iCloud, rather than on
                // a FilterList.
                case DataManageType.iCloud:
                    {
                        // The lookup runs once before branching. Both branches read AppTypes from
                        // it without a null check, so an iCloud entry must exist.
                        var AppInfo = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                        if (dataModel.SelectedType == DataSelectedType.AllSelect)
                        {
                            // The bool is broadcast through the MvvmLight default messenger under
                            // the token iCloudGroupControlCheckedAll before any item changes. It
                            // is sent even when the guard below skips the loop.
                            TS.MvvmLight.Messaging.Messenger.Default.Send(true, "iCloudGroupControlCheckedAll");
                            // The loop runs only if at least one entry's IsChecked is something
                            // other than true. For example, if all 5 app types are already
                            // checked, nothing more changes, and their ItemsFilter items keep
                            // whatever IsSelected values they had.
                            if (AppInfo.AppTypes.Any(x => x.IsChecked != true))
                            {
                                foreach (var appDataVM in AppInfo.AppTypes.ToList())
                                {
                                    appDataVM.IsChecked = true;
                                    foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                    {
                                        // Only iCloudFileModel items are changed. Other model
                                        // types in ItemsFilter keep their flags.
                                        if (appModel is iCloudFileModel back)
                                        {
                                            back.IsSelected = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The unselect path broadcasts false under the same token, again
                            // before the guarded loop.
                            TS.MvvmLight.Messaging.Messenger.Default.Send(false, "iCloudGroupControlCheckedAll");
                            // Mirror guard: the loop runs only if some entry's IsChecked is
                            // something other than false. When every entry is already unchecked,
                            // the item flags are left alone.
                            if (AppInfo.AppTypes.Any(x => x.IsChecked != false))
                            {
                                foreach (var appDataVM in AppInfo.AppTypes.ToList())
                                {
                                    appDataVM.IsChecked = false;
                                    foreach (var appModel in appDataVM.ItemsFilter.ToList())
                                    {
                                        if (appModel is iCloudFileModel back)
                                        {
                                            back.IsSelected = false;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            // Runs once after whichever case ran, including a SwitchType with no matching case. It
            // therefore sees item flags that are already fully updated.
            Common.SelectAllSelecteCtlType();
        }
    }
}
