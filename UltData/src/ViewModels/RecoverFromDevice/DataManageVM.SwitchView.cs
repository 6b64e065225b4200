/*
 * Switches the data-browsing screen to the category carried by a DataModel and gets that
 * category's shared view model ready to show. A call first returns early when the same category is
 * picked again. Otherwise it rebuilds the list of recovery targets, moves the IsSwitched flag to
 * the new item, sends a report and a log entry, and sets the recover-to-device button. A switch
 * over DataManageType then resets the category's singleton view model: search text, filters,
 * visible items and a default selection. It creates a new view for SelectedDataTypeView and, when
 * ShouldHideProgress allows, a new search pane for DataFileterView. State lives in singletons
 * (MainViewModel.Instance, this class's Instance and each category's Instance), so the order of
 * assignments decides what the views bind to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using AppService;
using AppService.VVM;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.WeChat;
using UltData.Views;
using UltData.Views.Content;
using UltData.Views.Manager.Attachments;
using UltData.Views.Manager.Calculator;
using UltData.Views.Manager.Call;
using UltData.Views.Manager.CallRecording;
using UltData.Views.Manager.Calendar;
using UltData.Views.Manager.Contact;
using UltData.Views.Manager.Instagram;
using UltData.Views.Manager.KakaoTalk;
using UltData.Views.Manager.Kik;
using UltData.Views.Manager.Line;
using UltData.Views.Manager.Message;
using UltData.Views.Manager.Note;
using UltData.Views.Manager.Photo;
using UltData.Views.Manager.PhotoVideo;
using UltData.Views.Manager.Reminders;
using UltData.Views.Manager.Safari;
using UltData.Views.Manager.Viber;
using UltData.Views.Manager.Voice;
using UltData.Views.Manager.Whatsapp;
using UltData.Views.Manager.WeChat;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// Handles a switch to the DataModel passed in para. The steps run in a fixed order: early
        /// exit, recovery targets, selection flags, report and log, button visibility, then the
        /// per-category setup inside a try block. Steps before the try block have no guard, so an
        /// exception there reaches the caller. An exception inside the switch is caught and
        /// swallowed at the end of the method.
        /// </summary>
        private void SwitchView(object para)
        {
            // Forces a full garbage collection on every call, even one that returns at the next
            // check. Views and collection copies replaced by earlier switches can be collected
            // once the properties below stop referencing them.
            GC.Collect();

            // para is expected to be a DataModel. The as-cast yields null for any other object,
            // and model is used without a null check from the next condition onward.
            DataModel model = para as DataModel;
            // Picking the category already shown does nothing, unless the filter pane still holds
            // a ScanProgressView. Example: SelectedModel and model are both Photos and the pane is
            // a SearchContentView, so the method returns; with a ScanProgressView in the pane, the
            // whole setup runs again. A null SelectedModel, as on the first switch, never returns
            // here.
            if (SelectedModel != null && (SelectedModel.SwitchType == model.SwitchType) && !(DataFileterView is ScanProgressView))
                return;
            // The recovery targets are rebuilt from nothing on each switch. Categories that match
            // neither branch below leave the list empty.
            RecoverTypes.Clear();

            // In IMBackupRestore mode only the four chat apps get targets. Because the
            // Contacts/Messages test below is an else-if, it is skipped in this mode, so those two
            // categories get no targets here.
            if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.IMBackupRestore)
            {
                if (model.SwitchType == DataManageType.WeChat || model.SwitchType == DataManageType.WhatsApp ||
                    model.SwitchType == DataManageType.Line || model.SwitchType == DataManageType.Viber)
                {
                    // Chat apps in this mode offer PC first, then Device. The order matters
                    // because the first entry becomes the current target below.
                    var types = new List<RecoverType> {RecoverType.PC, RecoverType.Device};
                    RecoverTypes.AddRange(types);
                }
            }
            else if (model.SwitchType == DataManageType.Contacts || model.SwitchType == DataManageType.Messages)
            {
                List<RecoverType> types;
                // Backup and History modes use the Save variants of the two targets. FromDevice,
                // FromiTunes, FromiCloud and any other mode use PC and Device.
                if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.Backup ||
                    MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.History)
                {
                    types = new List<RecoverType> {RecoverType.SavePC, RecoverType.SaveDevice};
                }
                else
                {
                    types = new List<RecoverType> {RecoverType.PC, RecoverType.Device};
                }
                RecoverTypes.AddRange(types);
            }

            // The first listed target becomes current: PC or SavePC when the list was filled. With
            // an empty list, FirstOrDefault yields the enum's default value, not null. Example:
            // Photos in FromDevice mode leaves RecoverTypes empty, so CurrentRecoverType becomes
            // default(RecoverType).
            CurrentRecoverType = RecoverTypes.FirstOrDefault();

            // set selected user view to unselected 
            DataTypeItems.ToList().ForEach(x => x.IsSwitched = false);
            // ToList is needed because ForEach is a List method. The flag is cleared on both the
            // main and the third-party item lists, so after the next assignment only model carries
            // it, whichever list model belongs to.
            ThreePartDataTypeItems.ToList().ForEach(x => x.IsSwitched = false);

            // set selected user view to selected 
            model.IsSwitched = true;
            // The selection is stored through the shared Instance. The early-exit check at the top
            // of the next call reads SelectedModel on the object that call runs on.
            Instance.SelectedModel = model;


            var type = model.SwitchType;
            // The report action starts as Device, and only FromiTunes and FromiCloud change it.
            // Backup, History, IMBackupRestore and any other mode are reported as Device.
            var ga = GAction.Device;
            if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromDevice)
            {
                ga = GAction.Device;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromiTunes)
            {
                ga = GAction.iTunesBackup;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromiCloud)
            {
                ga = GAction.iCloud;
            }
            // The report carries the ViewData category, the action chosen above and the enum name
            // of the category as its label. Example: Messages in FromiCloud mode reports ViewData,
            // iCloud, "Messages". Renaming a DataManageType member therefore changes the reported
            // label and the log text below.
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.ViewData, ga, type.ToString());

            // The entry is logged before any view is built, so the log records the attempt even
            // when the switch below fails.
            Logger.Info("Switch To View: " + type.ToString());
            // The recover-to-device button is Visible for Contacts and Messages in every mode, and
            // for the four chat apps only in IMBackupRestore mode. This test is separate from the
            // RecoverTypes logic above. Example: Contacts in IMBackupRestore mode shows the
            // button, while RecoverTypes was left empty.
            if (type == DataManageType.Contacts || type == DataManageType.Messages)
            {
                ShowRecoverToDeviceBtn = Visibility.Visible;

            }
            else
            {
                if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.IMBackupRestore)
                {
                    if (type == DataManageType.WeChat || type == DataManageType.WhatsApp || type == DataManageType.Line || type == DataManageType.Viber)
                    {
                        ShowRecoverToDeviceBtn = Visibility.Visible;
                     
                    }
                    else
                    {
                        // Hidden, unlike Collapsed, keeps the button's layout space in WPF, so the
                        // surrounding layout does not shift between categories.
                        ShowRecoverToDeviceBtn = Visibility.Hidden;
                    }
                }
                else
                {
                    // Every non-chat, non-Contacts/Messages category in any mode other than
                    // IMBackupRestore ends here, chat apps in the other modes included.
                    ShowRecoverToDeviceBtn = Visibility.Hidden;
                }
            }
            // Each case follows one pattern. It may replace the filter pane, resets the category's
            // shared view model (search text, filters, visible items, default selection), then
            // assigns a new view to SelectedDataTypeView. An exception in any step abandons the
            // rest of that case and skips UpdatePrintStatus. Whatever was already assigned stays,
            // so the screen can be left partly switched.
            try
            {
                // A DataManageType value with no case reaches default and leaves both panes as
                // they were. The selection flags, recovery targets and button visibility above
                // have already changed by then.
                switch (type)
                {
                    // iCloud data is shown through the attachment view model. Its active type is
                    // set to iCloud, and the iCloud entry of AppDataItems becomes the context of
                    // the search pane.
                    case DataManageType.iCloud:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.iCloud;
                        // FirstOrDefault returns null when AppDataItems has no iCloud entry. The
                        // next line then throws, the catch below absorbs it, and no view is
                        // switched.
                        var attmodel = AttachmentsVM.Instance.AppDataItems
                                        .FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                        attmodel.SearchKey = string.Empty;
                        // The entry's filter command runs with an empty argument right after
                        // SearchKey is cleared. It therefore runs against the reset key before the
                        // view is created.
                        attmodel.TextChangeFilterCommand.Execute(string.Empty);
                        // ShouldHideProgress controls every replacement of the filter pane. When
                        // it returns false the pane keeps its current content, for example a
                        // ScanProgressView, while the data view below is still replaced.
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new AttachmensSearchView() { DataContext = attmodel };
                        }
                        // AppDataTypeView is created without a DataContext here. The same view
                        // type serves iCloud and the four app media cases further down.
                        Instance.SelectedDataTypeView = new AppDataTypeView();
                        break;
                    case DataManageType.Photos:
                        // The search pane is bound to the photo view model itself, so the pane and
                        // the photo grid share one SearchKey.
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = PhotoManagerVM.Instance};
                        }
                        PhotoManagerVM.Instance.SearchKey = string.Empty;

                        // Photos becomes a new collection built from ListPhotoFileter after the
                        // search text is cleared. It replaces whatever the grid showed from an
                        // earlier visit.
                        PhotoManagerVM.Instance.Photos = new BindableCollection<PhotoModel>(PhotoManagerVM
                            .Instance.ListPhotoFileter);
                        // First() throws on an empty FiltersItems, which ends the case in the
                        // catch below. Otherwise the first filter is selected on every switch,
                        // whatever filter the user chose last time.
                        PhotoManagerVM.Instance.SelectedFilterItem = PhotoManagerVM.Instance.FiltersItems.First();
                        Instance.SelectedDataTypeView = new PhotoManagerView();
                        break;
                    // Same steps as Photos, applied to the combined photo-and-video view model and
                    // its ListPhotoVideoFileter list.
                    case DataManageType.PhotoVideo:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = PhotoVideoManageVM.Instance };
                        }
                        PhotoVideoManageVM.Instance.SearchKey = string.Empty;

                        PhotoVideoManageVM.Instance.VideosPhotos = new BindableCollection<PhotoModel>(
                            PhotoVideoManageVM.Instance.ListPhotoVideoFileter);
                        PhotoVideoManageVM.Instance.SelectedFilterItem =
                            PhotoVideoManageVM.Instance.FiltersItems.First();
                        Instance.SelectedDataTypeView = new PhotoVideoManageView();
                        break;
                    // Videos and Music only set the search pane and the view. Their view models'
                    // search text, filters and items are left as they were.
                    case DataManageType.Videos:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = UltData.ViewModels.Manager.Videos.VideoManagerVM.Instance };
                        }

                        Instance.SelectedDataTypeView = new UltData.Views.Manager.Videos.VideoManagerView();
                        break;
                    // As with Videos, nothing in the music view model is reset before its view is
                    // created.
                    case DataManageType.Music:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = UltData.ViewModels.Manager.Music.MusicManagerVM.Instance };
                        }
                        Instance.SelectedDataTypeView = new UltData.Views.Manager.Music.MusicManagerView();
                        break;
                    // Contacts reset in a fixed order: search text, then the first filter, then
                    // Items copied from ContactsFileterList. A default contact is then chosen from
                    // that copy.
                    case DataManageType.Contacts:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = ContactsVM.Instance };
                        }
                        ContactsVM.Instance.SearchKey = string.Empty;
                        ContactsVM.Instance.SelectedFilterItem = ContactsVM.Instance.FiltersItems.First();
                        // A new ObservableCollection copies ContactsFileterList, so later changes
                        // to that list do not show in Items until the next switch.
                        ContactsVM.Instance.Items = new
                            ObservableCollection<ContactModel>(ContactsVM.Instance.ContactsFileterList);
                        // Default contact: if any deleted contact exists, the deleted one that
                        // sorts first by DisplayName; otherwise the non-deleted one that sorts
                        // last, because that order is descending; with no items, null. Example:
                        // deleted {Zoe, Adam} selects Adam; no deleted contacts and {Bob, Carl}
                        // selects Carl. This overwrites any earlier selection on every switch.
                        ContactsVM.Instance.SelectedContact = ContactsVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? ContactsVM.Instance.Items.Where(x => x.IsDeleted).OrderBy(x => x.DisplayName).First()
                            : (ContactsVM.Instance.Items.Count(x => !x.IsDeleted) > 0
                                ? ContactsVM.Instance.Items
                                .OrderByDescending(x => x.DisplayName).FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        Instance.SelectedDataTypeView = new ContactsView();
                        break;
                    // Messages reset both the general filter and the number filter to their first
                    // entries before rebuilding Items.
                    case DataManageType.Messages:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = MessageVM.Instance };
                        }
                        MessageVM.Instance.SearchKey = string.Empty;
                        MessageVM.Instance.SelectedFilterItem = MessageVM.Instance.FiltersItems.First();
                        // First() throws when NumberFiltersItems is empty, and the case then ends
                        // in the catch below before the view is created.
                        MessageVM.Instance.NumberSelectedFilter = MessageVM.Instance.NumberFiltersItems.First();
                        MessageVM.Instance.Items =
                            new ObservableCollection<ChatModel>(MessageVM.Instance.ChatsFileterList);
                        // A default chat is chosen only when chats exist and none is selected yet,
                        // so coming back to Messages keeps the chat chosen earlier. With ?., a
                        // null list counts as empty.
                        if (MessageVM.Instance.ChatsFileterList?.Count > 0 &&
                            MessageVM.Instance.SelectedChat == null)
                        {
                            // Deleted chats are preferred: the newest by LastMsgTime among them,
                            // otherwise the newest chat overall. Example: deleted chats at 09:00
                            // and 11:00 plus a live chat at 12:00 select the 11:00 deleted chat.
                            // deledted is a lazy query, run once by Count and again by the
                            // ordering.
                            var deledted = MessageVM.Instance.ChatsFileterList.Where(x => x.IsDeleted);
                            if (deledted.Count() > 0)
                            {
                                MessageVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                            }
                            else
                            {
                                MessageVM.Instance.SelectedChat =
                                    MessageVM.Instance.ChatsFileterList
                                        .OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                            }
                        }
                        Instance.SelectedDataTypeView = new MessageView();
                        break;
                    // Attachment cases share one pattern. They set AttachmentsVM's active type,
                    // empty the filter pane, refill each group's Items from its ItemsFilter, and
                    // build an AttachmentsView over this category's groups.
                    case DataManageType.MessagesAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Message;

                        if (ShouldHideProgress())
                        {
                            // Null here, not a new view: attachment categories have no search
                            // pane. When ShouldHideProgress returns false, the pane keeps its
                            // content instead.
                            Instance.DataFileterView = null;
                        }
                        foreach (var attm in AttachmentsVM.Instance.MessageAttachItems)
                        {
                            // Each group gets a new ObservableCollection copied from its
                            // ItemsFilter, which drops items left from earlier browsing. An empty
                            // ItemsFilter gives an empty group.
                            attm.Items = new ObservableCollection<object>(attm.ItemsFilter);
                        }
                        var attMesView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        // Only this ItemsSource differs between the attachment cases; DataContext
                        // is the same AttachmentsVM in all of them.
                        attMesView.ic.ItemsSource = AttachmentsVM.Instance.MessageAttachItems;
                        Instance.SelectedDataTypeView = attMesView;
                        break;
                    // Call history resets search text, the general filter and the number filter,
                    // then rebuilds Items from CallFilterList. No call is preselected.
                    case DataManageType.CallHistory:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = CallVM.Instance };
                        }
                        CallVM.Instance.SearchKey = string.Empty;
                        CallVM.Instance.SelectedFilterItem = CallVM.Instance.FiltersItems.First();
                        CallVM.Instance.NumberSelectedFilter = CallVM.Instance.NumberFiltersItems.First();
                        // Items is rebuilt from CallFilterList after the filters are reset, so the
                        // new view binds to that list's current contents.
                        CallVM.Instance.Items = new BindableCollection<CallModel>(CallVM.Instance.CallFilterList);
                        Instance.SelectedDataTypeView = new CallView();
                        break;
                    // Voicemails and voice memos reset search text and the first filter and
                    // rebuild Items. Neither selects a default entry.
                    case DataManageType.Voicemails:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = VoiceMailVM.Instance };
                        }
                        VoiceMailVM.Instance.SearchKey = string.Empty;
                        VoiceMailVM.Instance.SelectedFilterItem = VoiceMailVM.Instance.FiltersItems.First();
                        VoiceMailVM.Instance.Items =
                            new ObservableCollection<VoiceMailModel>(VoiceMailVM.Instance.VoiceMailFilterList);
                        Instance.SelectedDataTypeView = new VoiceMailView();
                        break;
                    case DataManageType.VoiceMemos:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = VoiceMemoVM.Instance };
                        }
                        // Same reset as voicemails, taking items from VoiceMemoFilterList.
                        VoiceMemoVM.Instance.SearchKey = string.Empty;
                        VoiceMemoVM.Instance.SelectedFilterItem = VoiceMemoVM.Instance.FiltersItems.First();
                        VoiceMemoVM.Instance.Items =
                            new ObservableCollection<VoiceMemoModel>(VoiceMemoVM.Instance.VoiceMemoFilterList);
                        Instance.SelectedDataTypeView = new VoiceMemoView();
                        break;
                    // Notes get the same search, filter and item reset. No note is preselected.
                    case DataManageType.Notes:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = NoteVM.Instance };
                        }
                        NoteVM.Instance.SearchKey = string.Empty;
                        NoteVM.Instance.SelectedFilterItem = NoteVM.Instance.FiltersItems.First();
                        NoteVM.Instance.Items = new BindableCollection<NoteModel>(NoteVM.Instance.NoteFilterList);
                        Instance.SelectedDataTypeView = new NoteView();
                        break;
                    // Notes attachments follow the shared attachment pattern with
                    // NotesAttachItems.
                    case DataManageType.NotesAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Note;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attn in AttachmentsVM.Instance.NotesAttachItems)
                        {
                            attn.Items = new ObservableCollection<object>(attn.ItemsFilter);
                        }
                        var attNoesView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attNoesView.ic.ItemsSource = AttachmentsVM.Instance.NotesAttachItems;
                        Instance.SelectedDataTypeView = attNoesView;
                        break;
                    // Both calculator cases reset only SearchKey. Filters and items are untouched
                    // before the view is created.
                    case DataManageType.Calculator:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = CalculatorVM.Instance };
                        }
                        CalculatorVM.Instance.SearchKey = string.Empty;
                        // The view created for this case is the type named Calculator, not a type
                        // ending in View.
                        Instance.SelectedDataTypeView = new Calculator();
                        break;
                    case DataManageType.CalculatorMathNotes:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = CalculatorMathNotesVM.Instance };
                        }
                        CalculatorMathNotesVM.Instance.SearchKey = string.Empty;
                        Instance.SelectedDataTypeView = new CalculatorMathNotesView();
                        break;
                    // Calculator attachments follow the shared attachment pattern with
                    // CalculatorAttachementItems.
                    case DataManageType.CalculatorAttachement:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Calculator;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attn in AttachmentsVM.Instance.CalculatorAttachementItems)
                        {
                            attn.Items = new ObservableCollection<object>(attn.ItemsFilter);
                        }
                        var attCalView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attCalView.ic.ItemsSource = AttachmentsVM.Instance.CalculatorAttachementItems;
                        Instance.SelectedDataTypeView = attCalView;
                        break;
                    // Call recordings reset only the search text, like the calculator cases.
                    case DataManageType.CallRecording:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = UltData.ViewModels.Manager.CallRecording.CallRecordingVM.Instance };
                        }
                        UltData.ViewModels.Manager.CallRecording.CallRecordingVM.Instance.SearchKey = string.Empty;
                        Instance.SelectedDataTypeView = new CallRecordingView();
                        break;
                    // Call recording attachments follow the shared attachment pattern with
                    // CallRecordingAttachementItems.
                    case DataManageType.CallRecordingAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.CallRecording;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attc in AttachmentsVM.Instance.CallRecordingAttachementItems)
                        {
                            attc.Items = new ObservableCollection<object>(attc.ItemsFilter);
                        }
                        var attcallRecordingView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attcallRecordingView.ic.ItemsSource = AttachmentsVM.Instance.CallRecordingAttachementItems;
                        Instance.SelectedDataTypeView = attcallRecordingView;
                        break;
                    // Reminders reset search text, the first filter and Items, then always
                    // overwrite the selection.
                    case DataManageType.Reminders:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() { DataContext = RemindersVM.Instance };
                        }
                        RemindersVM.Instance.SearchKey = string.Empty;
                        RemindersVM.Instance.SelectedFilterItem = RemindersVM.Instance.FiltersItems.First();
                        RemindersVM.Instance.Items = new ObservableCollection<RemindersModel>(RemindersVM.Instance.ReminderFilterList);
                        // Default reminder: the first deleted reminder in Items order, which is
                        // the order of ReminderFilterList; else the first non-deleted one in that
                        // order; else null. Example: Items [A live, B deleted, C deleted] selects
                        // B.
                        RemindersVM.Instance.SelectedItem =
                            RemindersVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? RemindersVM.Instance.Items.Where(x => x.IsDeleted).First()
                            : (RemindersVM.Instance.Items.OrderByDescending(x => x.ReminderTime).Count(x => !x.IsDeleted) > 0
                                ? RemindersVM.Instance.Items.FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        // RemindersView receives its DataContext here; most other data views in
                        // this switch are created without one.
                        Instance.SelectedDataTypeView = new RemindersView() { DataContext = RemindersVM.Instance };
                        break;
                    // Reminder attachments follow the shared attachment pattern with
                    // ReminderAttachItems.
                    case DataManageType.RemindersAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Reminder;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attn in AttachmentsVM.Instance.ReminderAttachItems)
                        {
                            attn.Items = new ObservableCollection<object>(attn.ItemsFilter);
                        }
                        var attRemView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attRemView.ic.ItemsSource = AttachmentsVM.Instance.ReminderAttachItems;
                        Instance.SelectedDataTypeView = attRemView;
                        break;
                    // Calendars reset search text, the first filter and Items, then always
                    // overwrite the selected event.
                    case DataManageType.Calendars:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = CalendarVM.Instance };
                        }

                        CalendarVM.Instance.SearchKey = string.Empty;
                        CalendarVM.Instance.SelectedFilterItem = CalendarVM.Instance.FiltersItems.First();
                        CalendarVM.Instance.Items = new BindableCollection<CalendarModel>(CalendarVM.Instance.CalendarFilterList);
                        // Default event: the first deleted event in Items order, else the first
                        // non-deleted one, else null. No sorting is applied, so the order of
                        // CalendarFilterList decides.
                        CalendarVM.Instance.SelectedItem =
                            CalendarVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? CalendarVM.Instance.Items.Where(x => x.IsDeleted).First()
                            : (CalendarVM.Instance.Items.Count(x => !x.IsDeleted) > 0
                                ? CalendarVM.Instance.Items.FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        // As with reminders, CalendarView gets the view model as its DataContext
                        // explicitly.
                        Instance.SelectedDataTypeView = new CalendarView() { DataContext = CalendarVM.Instance };
                        break;
                    // Calendar attachments follow the shared attachment pattern with
                    // CalendarAttachItems.
                    case DataManageType.CalendarsAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Calendar;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attn in AttachmentsVM.Instance.CalendarAttachItems)
                        {
                            attn.Items = new ObservableCollection<object>(attn.ItemsFilter);
                        }

                        var attCalendarsView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attCalendarsView.ic.ItemsSource = AttachmentsVM.Instance.CalendarAttachItems;
                        Instance.SelectedDataTypeView = attCalendarsView;
                        break;
                    // Safari history resets search text, the first filter and Items, then chooses
                    // a default entry by title.
                    case DataManageType.SafariHistory:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = SafariHistoryVM.Instance };
                        }

                        SafariHistoryVM.Instance.SearchKey = string.Empty;
                        SafariHistoryVM.Instance.SelectedFilterItem = SafariHistoryVM.Instance.FiltersItems.First();
                        SafariHistoryVM.Instance.Items = new ObservableCollection<SafariHistoryModel>(SafariHistoryVM.Instance.SafariHistoryFilterList);
                        // Default entry: the deleted item whose Title sorts first, else the
                        // non-deleted item whose Title sorts first, else null. Example: deleted
                        // {News, Blog} selects Blog; no deleted items and {Maps, Docs} selects
                        // Docs. Ascending here, unlike the descending fallback used for contacts.
                        SafariHistoryVM.Instance.SelectedItem =
                           SafariHistoryVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? SafariHistoryVM.Instance.Items.Where(x => x.IsDeleted).OrderBy(x => x.Title).First()
                            : (SafariHistoryVM.Instance.Items.Count(x => !x.IsDeleted) > 0
                                ? SafariHistoryVM.Instance.Items.OrderBy(x => x.Title).FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        Instance.SelectedDataTypeView = new SafariHistoryView();
                        break;
                    // Bookmarks use the same reset and the same title-based default rule as Safari
                    // history.
                    case DataManageType.Bookmarks:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = SafariBookmarkVM.Instance };
                        }

                        SafariBookmarkVM.Instance.SearchKey = string.Empty;
                        SafariBookmarkVM.Instance.SelectedFilterItem = SafariBookmarkVM.Instance.FiltersItems.First();
                        SafariBookmarkVM.Instance.Items = new ObservableCollection<SafariBookmarkModel>(SafariBookmarkVM.Instance.SafariBookmarkFilterList);
                        // Deleted bookmarks are preferred, alphabetically first by Title;
                        // otherwise the alphabetically first live bookmark.
                        SafariBookmarkVM.Instance.SelectedItem =
                            SafariBookmarkVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? SafariBookmarkVM.Instance.Items.Where(x => x.IsDeleted).OrderBy(x => x.Title).First()
                            : (SafariBookmarkVM.Instance.Items.Count(x => !x.IsDeleted) > 0
                                ? SafariBookmarkVM.Instance.Items.OrderBy(x => x.Title).FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        Instance.SelectedDataTypeView = new SafariBookmarkView();
                        break;
                    // FaceTime entries are CallModel items held in their own view model, separate
                    // from the call history view model.
                    case DataManageType.FaceTime:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = FaceTimeVM.Instance };
                        }

                        FaceTimeVM.Instance.SearchKey = string.Empty;
                        FaceTimeVM.Instance.SelectedFilterItem = FaceTimeVM.Instance.FiltersItems.First();
                        FaceTimeVM.Instance.Items = new ObservableCollection<CallModel>(FaceTimeVM.Instance.FaceTimeFilterList);
                        // Default entry: the first deleted entry in list order, else the first
                        // live one, else null; the same rule as calendars.
                        FaceTimeVM.Instance.SelectedItem = 
                            FaceTimeVM.Instance.Items.Count(x => x.IsDeleted) > 0
                            ? FaceTimeVM.Instance.Items.Where(x => x.IsDeleted).First()
                            : (FaceTimeVM.Instance.Items.Count(x => !x.IsDeleted) > 0
                                ? FaceTimeVM.Instance.Items.FirstOrDefault(x => !x.IsDeleted)
                                : null);
                        Instance.SelectedDataTypeView = new FaceTimeView();
                        break;
                    // App photos, videos, audios and documents follow the iCloud pattern, each
                    // with its own FileMediaType entry in AppDataItems. A missing entry makes the
                    // entry access throw, which the catch below absorbs.
                    case DataManageType.AppPhotos:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.AppPhoto;
                        var photoModel = AttachmentsVM.Instance.AppDataItems
                            .FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto);
                        photoModel.SearchKey = string.Empty;
                        photoModel.TextChangeFilterCommand.Execute(string.Empty);
                        // The search pane is set after the filter command has run. It binds to the
                        // same AppDataItems entry that was just reset.
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new AttachmensSearchView() { DataContext = photoModel };
                        }

                        Instance.SelectedDataTypeView = new AppDataTypeView();
                        break;
                    // Same steps as app photos, for the AppVideo entry.
                    case DataManageType.AppVideos:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.AppVideo;
                        var videoModel = AttachmentsVM.Instance.AppDataItems
                            .FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo);
                        videoModel.SearchKey = string.Empty;
                        videoModel.TextChangeFilterCommand.Execute(string.Empty);
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new AttachmensSearchView() { DataContext = videoModel };
                        }
                        Instance.SelectedDataTypeView = new AppDataTypeView();
                        break;
                    // Same steps as app photos, for the AppAudio entry.
                    case DataManageType.AppAudios:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.AppAudio;
                        var audiosModel = AttachmentsVM.Instance.AppDataItems
                            .FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio);
                        audiosModel.SearchKey = string.Empty;
                        audiosModel.TextChangeFilterCommand.Execute(string.Empty);
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new AttachmensSearchView() { DataContext = audiosModel };
                        }

                        Instance.SelectedDataTypeView = new AppDataTypeView();
                        break;
                    // Same steps as app photos, for the AppDocument entry.
                    case DataManageType.AppDocuments:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.AppDocument;
                        var documentModel = AttachmentsVM.Instance.AppDataItems
                            .FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument);
                        documentModel.SearchKey = string.Empty;
                        documentModel.TextChangeFilterCommand.Execute(string.Empty);
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new AttachmensSearchView() { DataContext = documentModel };
                        }
                        Instance.SelectedDataTypeView = new AppDataTypeView();
                        break;
                    // Chat-app cases work on the account view model's SelectedChatListVM. Its
                    // visible Items are rebuilt from FilterItems, and the busy animation follows
                    // the scan state.
                    case DataManageType.WhatsApp:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() { DataContext = WhatsAppAccountVM.Instance };
                        }
                        WhatsAppAccountVM.Instance.SearchKey = string.Empty;
                        WhatsAppAccountVM.Instance.SelectedFilterItem = WhatsAppAccountVM.Instance.FiltersItems.First();
                        // SelectedChatListVM is used without a null check in this case, unlike
                        // Line, Kik and WeChat, which fall back to the first account first.
                        WhatsAppAccountVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(
                                WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems);
                        // While ScanResult equals Scanning, only the busy animation is turned on
                        // and no chat is chosen. The default chat is chosen on the first switch
                        // made after scanning has ended.
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            WhatsAppAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            WhatsAppAccountVM.Instance.IsShowBusyAnimation = false;
                            // Same rule as Messages: only when chats exist and none is selected,
                            // prefer the newest deleted chat by LastMsgTime, else the newest chat
                            // overall.
                            if (WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems?.Count > 0 &&
                                WhatsAppAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    WhatsAppAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    WhatsAppAccountVM.Instance.SelectedChat =
                                    WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems.OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }
                                
                            }
                        }
                        Instance.SelectedDataTypeView = new WhatsAppView();
                        break;
                    // WhatsApp attachments follow the shared attachment pattern with
                    // WhatsAppAttachItems.
                    case DataManageType.WhatsAppAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Whatsapp;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.WhatsAppAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }
                        var attWAView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attWAView.ic.ItemsSource = AttachmentsVM.Instance.WhatsAppAttachItems;
                        Instance.SelectedDataTypeView = attWAView;
                        break;
                    // KakaoTalk repeats the WhatsApp steps on its own view model: reset search and
                    // filter, rebuild Items, then either show the busy animation or choose a
                    // default chat.
                    case DataManageType.KakaoTalk:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() { DataContext = KakaoTalkVM.Instance };
                        }

                        KakaoTalkVM.Instance.SearchKey = string.Empty;
                        KakaoTalkVM.Instance.SelectedFilterItem = KakaoTalkVM.Instance.FiltersItems.First();
                        KakaoTalkVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(KakaoTalkVM.Instance.SelectedChatListVM.FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            KakaoTalkVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            KakaoTalkVM.Instance.IsShowBusyAnimation = false;
                            // Only when chats exist and none is selected yet: the newest deleted
                            // chat by LastMsgTime, else the newest chat.
                            if (KakaoTalkVM.Instance.SelectedChatListVM.FilterItems?.Count > 0 &&
                                KakaoTalkVM.Instance.SelectedChat == null)
                            {
                                var deledted = KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    KakaoTalkVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    KakaoTalkVM.Instance.SelectedChat =
                                    KakaoTalkVM.Instance.SelectedChatListVM.FilterItems.OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }

                            }
                        }
                        Instance.SelectedDataTypeView=new KakaoTalkView();
                        break;
                    // KakaoTalk attachments follow the shared attachment pattern with
                    // KakaoTalkAttachItems.
                    case DataManageType.KakaoTalkAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.KakaoTalk;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.KakaoTalkAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }
                        var attKkView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attKkView.ic.ItemsSource = AttachmentsVM.Instance.KakaoTalkAttachItems;
                        Instance.SelectedDataTypeView = attKkView;
                        break;
                    // Instagram repeats the WhatsApp steps on InstagramAccountVM.
                    case DataManageType.Instagram:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() { DataContext = InstagramAccountVM.Instance };
                        }

                        InstagramAccountVM.Instance.SearchKey = string.Empty;
                        InstagramAccountVM.Instance.SelectedFilterItem = InstagramAccountVM.Instance.FiltersItems.First();
                        InstagramAccountVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(InstagramAccountVM.Instance.SelectedChatListVM
                                .FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            InstagramAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            InstagramAccountVM.Instance.IsShowBusyAnimation = false;
                            // The default chat is chosen only after scanning, when chats exist and
                            // none is selected; deleted chats are preferred, newest first.
                            if (InstagramAccountVM.Instance.SelectedChatListVM.FilterItems?.Count > 0 &&
                                InstagramAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = InstagramAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    InstagramAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    InstagramAccountVM.Instance.SelectedChat =
                                    InstagramAccountVM.Instance.SelectedChatListVM.FilterItems
                                        .OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }
                                    
                            }
                        }
                        Instance.SelectedDataTypeView=new InstagramView();
                        break;
                    // Instagram attachments follow the shared attachment pattern with
                    // InstagramAccountVM's counterpart list, InstagramAttachItems.
                    case DataManageType.InstagramAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Instagram;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.InstagramAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }

                        var attIsView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attIsView.ic.ItemsSource = AttachmentsVM.Instance.InstagramAttachItems;
                        Instance.SelectedDataTypeView = attIsView;
                        break;
                    // Viber calls are handled like call history: search text, the first filter and
                    // Items are reset, and no call is preselected.
                    case DataManageType.ViberCall:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = ViberCallVM.Instance };
                        }
                            
                        ViberCallVM.Instance.SearchKey = string.Empty;
                        ViberCallVM.Instance.SelectedFilterItem = ViberCallVM.Instance.FiltersItems.First();
                        ViberCallVM.Instance.Items=new ObservableCollection<ViberCallModel>(ViberCallVM.Instance.ViberCallFilterList);
                        Instance.SelectedDataTypeView=new ViberCallView();
                        break;
                    // Viber chats repeat the WhatsApp steps on ViberAccountVM.
                    case DataManageType.Viber:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() { DataContext = ViberAccountVM.Instance };
                        }
                            
                        ViberAccountVM.Instance.SearchKey = string.Empty;
                        ViberAccountVM.Instance.SelectedFilterItem = ViberAccountVM.Instance.FiltersItems.First();
                        ViberAccountVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(ViberAccountVM.Instance.SelectedChatListVM
                                .FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            ViberAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            ViberAccountVM.Instance.IsShowBusyAnimation = false;
                            // Same default-chat rule: only after scanning, only with chats and no
                            // selection, deleted chats first, newest by LastMsgTime.
                            if (ViberAccountVM.Instance.SelectedChatListVM.FilterItems?.Count > 0 &&
                                ViberAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = ViberAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    ViberAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    ViberAccountVM.Instance.SelectedChat =
                                    ViberAccountVM.Instance.SelectedChatListVM.FilterItems
                                        .OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }
                                    
                            }
                        }
                       Instance.SelectedDataTypeView=new ViberView();
                        break;
                    // Viber attachments follow the shared attachment pattern with
                    // ViberAttachItems.
                    case DataManageType.ViberAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Viber;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.ViberAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }
                        var attViView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attViView.ic.ItemsSource = AttachmentsVM.Instance.ViberAttachItems;
                        Instance.SelectedDataTypeView = attViView;
                        break;
                    // Line adds account handling to the chat pattern. A current account is ensured
                    // and the number filter is matched to it before Items is rebuilt.
                    case DataManageType.Line:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() {DataContext = LineAccountVM.Instance };
                        }

                        LineAccountVM.Instance.SearchKey = string.Empty;
                        LineAccountVM.Instance.SelectedFilterItem = LineAccountVM.Instance.FiltersItems.First();
                        // With no current account, the first account is used. With no accounts it
                        // stays null, the next statement throws, and the case ends in the catch
                        // below without switching views.
                        if (LineAccountVM.Instance.SelectedChatListVM == null)
                        {
                            LineAccountVM.Instance.SelectedChatListVM =
                                LineAccountVM.Instance.AccountItems.FirstOrDefault();
                        }
                        // The number filter becomes the entry whose SearchCode equals the
                        // account's UniqueIdentifyCode. First() throws when none matches, so the
                        // Line view opens only if the current account has a matching entry in
                        // NumberFiltersItems.
                        LineAccountVM.Instance.NumberSelectedFilter =
                            LineAccountVM.Instance.NumberFiltersItems.First(
                                x => x.SearchCode == LineAccountVM.Instance.SelectedChatListVM.UniqueIdentifyCode);
                        LineAccountVM.Instance.SelectedChatListVM.Items =
                                new ObservableCollection<ChatVM>(LineAccountVM.Instance.SelectedChatListVM
                                    .FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            LineAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            LineAccountVM.Instance.IsShowBusyAnimation = false;
                            // The fallback to the first account is repeated here, so it also
                            // covers the state at selection time.
                            if (LineAccountVM.Instance.SelectedChatListVM == null)
                            {
                                LineAccountVM.Instance.SelectedChatListVM =
                                    LineAccountVM.Instance.AccountItems.FirstOrDefault();
                            }
                            // The ?. operators treat a null account or a null FilterItems as
                            // having no chats, so no default chat is chosen then.
                            if (LineAccountVM.Instance.SelectedChatListVM?.FilterItems?.Count > 0 &&
                                LineAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = LineAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    LineAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    LineAccountVM.Instance.SelectedChat =
                                    LineAccountVM.Instance.SelectedChatListVM.FilterItems
                                        .OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }
                                    
                            }
                        }
                        Instance.SelectedDataTypeView=new LineView();
                        break;
                    // Line attachments follow the shared attachment pattern with LineAttachItems.
                    case DataManageType.LineAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Line;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.LineAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }
                        var attLView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attLView.ic.ItemsSource = AttachmentsVM.Instance.LineAttachItems;
                        Instance.SelectedDataTypeView =attLView;
                        break;
                    // Kik uses the same account handling as Line: first-account fallback, number
                    // filter matched by UniqueIdentifyCode, then the chat pattern.
                    case DataManageType.Kik:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() { DataContext = KikAccountVM.Instance };
                        }

                        KikAccountVM.Instance.SearchKey = string.Empty;
                        KikAccountVM.Instance.SelectedFilterItem = KikAccountVM.Instance.FiltersItems.First();
                        if (KikAccountVM.Instance.SelectedChatListVM == null)
                        {
                            KikAccountVM.Instance.SelectedChatListVM =
                                KikAccountVM.Instance.AccountItems.FirstOrDefault();
                        }
                        // First() throws when no number filter matches the current account's
                        // UniqueIdentifyCode, and the catch below then absorbs it.
                        KikAccountVM.Instance.NumberSelectedFilter =
                            KikAccountVM.Instance.NumberFiltersItems.First(
                                x => x.SearchCode == KikAccountVM.Instance.SelectedChatListVM.UniqueIdentifyCode);
                        KikAccountVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(KikAccountVM.Instance.SelectedChatListVM.FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            KikAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            KikAccountVM.Instance.IsShowBusyAnimation = false;
                            if (KikAccountVM.Instance.SelectedChatListVM == null)
                            {
                                KikAccountVM.Instance.SelectedChatListVM =
                                    KikAccountVM.Instance.AccountItems.FirstOrDefault();
                            }
                            // Only after scanning, with chats present and none selected: the
                            // newest deleted chat, else the newest chat.
                            if (KikAccountVM.Instance.SelectedChatListVM?.FilterItems?.Count > 0 &&
                                KikAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = KikAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    KikAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    KikAccountVM.Instance.SelectedChat =
                                    KikAccountVM.Instance.SelectedChatListVM.FilterItems
                                        .OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }
                            }
                        }
                        Instance.SelectedDataTypeView=new KikView();
                        break;
                    // Kik attachments follow the shared attachment pattern with KikAttachItems.
                    case DataManageType.KikAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Kik;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.KikAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);
                        }
                        var attKView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attKView.ic.ItemsSource = AttachmentsVM.Instance.KikAttachItems;
                        Instance.SelectedDataTypeView =attKView;
                        break;
                    // Messenger reuses ContactsView and ContactModel items. Only MessengerVM's
                    // search, filter and Items are reset; no contact is preselected and no
                    // DataContext is set on the view here.
                    case DataManageType.Messenger:
                        if (ShouldHideProgress())
                        {
                            DataFileterView = new SearchContentView() {DataContext = MessengerVM.Instance };
                        }
                            
                        MessengerVM.Instance.SearchKey = string.Empty;
                        MessengerVM.Instance.SelectedFilterItem = MessengerVM.Instance.FiltersItems.First();
                        MessengerVM.Instance.Items=new ObservableCollection<ContactModel>(MessengerVM.Instance.ContactsFileterList);
                        Instance.SelectedDataTypeView=new ContactsView();
                        break;
                    // WeChat uses the same account handling as Line and Kik before applying the
                    // chat pattern.
                    case DataManageType.WeChat:
                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = new SearchContentView() {DataContext = WeChatAccountVM.Instance };
                        }
                            

                        WeChatAccountVM.Instance.SearchKey = string.Empty;
                        WeChatAccountVM.Instance.SelectedFilterItem = WeChatAccountVM.Instance.FiltersItems.First();
                        if (WeChatAccountVM.Instance.SelectedChatListVM == null)
                        {
                            WeChatAccountVM.Instance.SelectedChatListVM =
                                WeChatAccountVM.Instance.AccountItems.FirstOrDefault();
                        }
                        // The number filter must match the current account's UniqueIdentifyCode; a
                        // missing match or a null account throws, and the case ends in the catch
                        // below.
                        WeChatAccountVM.Instance.NumberSelectedFilter =
                            WeChatAccountVM.Instance.NumberFiltersItems.First(
                                x => x.SearchCode == WeChatAccountVM.Instance.SelectedChatListVM.UniqueIdentifyCode);
                        WeChatAccountVM.Instance.SelectedChatListVM.Items =
                            new ObservableCollection<ChatVM>(WeChatAccountVM.Instance.SelectedChatListVM
                                .FilterItems);
                        if (Equals(ScanResultType.Scanning, ScanResult))
                        {
                            WeChatAccountVM.Instance.IsShowBusyAnimation = true;
                        }
                        else
                        {
                            WeChatAccountVM.Instance.IsShowBusyAnimation = false;
                            if (WeChatAccountVM.Instance.SelectedChatListVM == null)
                            {
                                WeChatAccountVM.Instance.SelectedChatListVM =
                                    WeChatAccountVM.Instance.AccountItems.FirstOrDefault();
                               
                            }
                            // Same default-chat rule as the other chat apps, with ?. treating a
                            // missing account or list as empty.
                            if (WeChatAccountVM.Instance.SelectedChatListVM?.FilterItems?.Count > 0 &&
                                WeChatAccountVM.Instance.SelectedChat == null)
                            {
                                var deledted = WeChatAccountVM.Instance.SelectedChatListVM.FilterItems.Where(x => x.IsDeleted);
                                if (deledted.Count() > 0)
                                {
                                    WeChatAccountVM.Instance.SelectedChat =
                                    deledted.OrderByDescending(x => x.LastMsgTime).FirstOrDefault();
                                }
                                else
                                {
                                    WeChatAccountVM.Instance.SelectedChat =
                                    WeChatAccountVM.Instance.SelectedChatListVM.FilterItems
                                        .OrderByDescending(x => x.LastMsgTime)
                                        .FirstOrDefault();
                                }

                            }
                        }
                        Instance.SelectedDataTypeView=new WeChatView();
                        break;
                    // WeChat attachments follow the shared attachment pattern with
                    // WeChatAttachItems.
                    case DataManageType.WeChatAttachment:
                        AttachmentsVM.Instance.SelectedAttType = SelectedAttachType.Wechat;

                        if (ShouldHideProgress())
                        {
                            Instance.DataFileterView = null;
                        }
                        foreach (var attwa in AttachmentsVM.Instance.WeChatAttachItems)
                        {
                            attwa.Items = new ObservableCollection<object>(attwa.ItemsFilter);

                        }
                        var attWeView = new AttachmentsView() { DataContext = AttachmentsVM.Instance };
                        attWeView.ic.ItemsSource = AttachmentsVM.Instance.WeChatAttachItems;
                        Instance.SelectedDataTypeView = attWeView;
                        break;
                    default:
                        break;
                }
                // Runs only when a case finishes without an exception, including the default case.
                Common.UpdatePrintStatus();
            }
            catch (Exception ex)
            {
                // Every exception from the switch is caught, so a failed case leaves the screen
                // partly switched with no error shown. Only ArgumentOutOfRangeException produces a
                // log entry, and that entry holds just the current time, not the exception; any
                // other exception leaves nothing in the log.
                if (ex is ArgumentOutOfRangeException exx)
                {
                   Logger.Info(string.Format("Current time: {0}",DateTime.Now));
                }
            }
           

        }
    }
}
