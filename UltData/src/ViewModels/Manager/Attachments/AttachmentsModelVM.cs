/*
 * Backs one attachment group (photos, videos, audio, documents or others) on the data-management
 * screen. It keeps the full list in ItemsFilter and the list on screen in Items, and handles the
 * group's tri-state select-all box, search filtering, opening a preview and rebuilding the parent
 * attachments view. When an item's selection changes, SetDataChecked recomputes this group's
 * IsChecked and then folds every sibling group from AttachmentsVM.Instance into the matching
 * summary entry on DataManageVM.Instance. Most of the state it reads and writes lives on the
 * shared singletons AttachmentsVM.Instance, DataManageVM.Instance and DataSelectVM.Instance.
 * ItemsFilter must be set before any selection or filter command runs.
 */
using AppService;
using AppService.Component;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;
using UltData.Model;
using UltData.ViewModels.Manager;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views;
using UltData.Views.Content;
using UltData.Views.Manager;
using UltData.Views.Manager.Attachments;
using UltData.Helper;
using TS.MvvmLight.Command;
using CYSAREX.Preview;
using UltData.Views.Manager.Photo;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AttachmentsModelVM : ViewModelBaseOld
    {
        /// <summary>
        /// Resolved from the IoC container each time an instance is created.
        /// </summary>
        private ILanguageService LanService = AppService.Core.IoC.Get<ILanguageService>();

        /// <summary>
        /// The setter raises TypeName's change notification on every assignment, even when the
        /// value is the same.
        /// </summary>
        private string _typeName = null;

        public string TypeName
        {
            get { return _typeName; }
            set
            {
                _typeName = value;
                this.RaisePropertyChanged("TypeName");
            }
        }

        /// <summary>
        /// Fixed at false for every instance; no setter exists.
        /// </summary>
        public bool HasDeleteData => false;

        public bool CanPrintData => false;

        /// <summary>
        /// Backup UUID that was last checked in IsRegistered, so the registration-limit lookup runs
        /// again only when DataSelectVM's iTunesBackupUUID changes.
        /// </summary>
        private string uuid;

        private bool _isRegistered;

        /// <summary>
        /// The getter syncs lazily and raises no change notification: it queries
        /// RegisterLimitHelper only when the current backup UUID differs from the cached one. It
        /// then makes _isRegistered equal to that result.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid != UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID;
                    // Flipping the flag only when it disagrees with the helper amounts to
                    // assigning the helper's result.
                    if (_isRegistered != UltData.Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                        _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // The cache is cleared before the equality check, so even an unchanged value makes
                // the next get query again whenever iTunesBackupUUID is non-null. That query can
                // overwrite the value set here. If iTunesBackupUUID is null, the cleared cache
                // already equals it and the set value stays.
                uuid = null;
                if (_isRegistered == value)
                    return;
                _isRegistered = value;
                this.RaisePropertyChanged("IsRegistered");
            }
        }

        private string _imgSource = null;

        /// <summary>
        /// Raises no change notification, so a value set after a binding has read it does not reach
        /// the view.
        /// </summary>
        public string ImgSource
        {
            get { return _imgSource; }
            set { _imgSource = value; }
        }

        /// <summary>
        /// 消息类型下的实际数据
        /// </summary>
        public ObservableCollection<object> Items { get; set; }

        /// <summary>
        /// 当前消息类型下的所有记录
        /// </summary>
        public int TypeDataCount
        {
            // Counts Items, the search-filtered list on screen, not ItemsFilter, and raises no
            // notification when Items is replaced.
            get { return Items.Count; }
        }

        /// <summary>
        /// Three states: false means nothing in ItemsFilter is selected, null means some are, and
        /// true means all are.
        /// </summary>
        public bool? _isChecked = false;
        /// <summary>
        /// 当前消息类型下的记录的全选状态
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// 附件的类型：照片 ，视频 ，表格，文档
        /// </summary>
        public AttachmentsType AttType { get; set; }
        
        private bool _isShowEmptyView;
        /// <summary>
        /// 判断是否是丢失连接了，显示空界面
        /// </summary>
        public bool IsShowEmptyView
        {
            get { return _isShowEmptyView; }
            set { _isShowEmptyView = value; RaisePropertyChanged("IsShowEmptyView"); }
        }
        
        private object _selectedItem;
        public object SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; RaisePropertyChanged("SelectedItem"); }
        }
        
        #region 过滤
        private string _searchKey = null;
        public string SearchKey
        {
            get { return _searchKey; }
            set { _searchKey = value; RaisePropertyChanged("SearchKey"); }
        }
        /// <summary>
        /// Unfiltered source list. TextChangeFilter rebuilds Items from it, and SetDataChecked and
        /// SelectAll work on it, so selection also covers entries that the current search hides.
        /// </summary>
        public List<object> ItemsFilter { get; set; }

        #endregion

        #region 右键菜单
        private RelayCommand _rightClickMenuCommand;
        public RelayCommand RightClickMenuCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                return _rightClickMenuCommand ?? (_rightClickMenuCommand = new RelayCommand(RightClickMenu));
            }
        }
        public void RightClickMenu(object para)
        {
            // Hands the clicked parameter to DataManageVM, which decides whether to show a context
            // menu; the second argument is an empty string.
            DataManageVM.Instance.JudgeAndShowMenu(para, "");
        }
        #endregion
        #region 设置全选框
        private RelayCommand _setDataCheckedCommand;
        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                // CanExecute needs only a non-null parameter. SetDataChecked ignores the
                // parameter's value.
                return _setDataCheckedCommand ?? (_setDataCheckedCommand = new RelayCommand(SetDataChecked, o => o != null));
            }
        }
        /// <summary>
        /// Every ItemsFilter element must implement IPreview, or the cast fails when the sequence
        /// is counted. Example: with 10 items, 0 selected gives false, 3 selected gives null and 10
        /// selected gives true. An empty list gives 0 selected and so false.
        /// </summary>
        public void SetDataChecked(object para)
        {
            // Cast is lazy, so the sequence is walked twice, once by each Count call.
            var dataList = ItemsFilter.Cast<IPreview>();
            var selectedCount = dataList.Count(x => x.IsSelected);
            var totalCount = dataList.Count();

            if (selectedCount == 0)
            {
                this.IsChecked = false;
            }
            else if (selectedCount > 0 && selectedCount < totalCount)
            {
                this.IsChecked = null;
            }
            else
            {
                this.IsChecked = true;
            }

            // Rolls up all groups of the active attachment source into one summary entry.
            // Third-party messaging apps look in ThreePartDataTypeItems and built-in apps look in
            // DataTypeItems. Each case expects its matching entry to exist, because the result of
            // FirstOrDefault is dereferenced directly. Other SelectedAttachType values leave every
            // summary unchanged.
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.Whatsapp:
                    var waType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WhatsAppAttachment);
                    waType.SelectedType = GetChecked(AttachmentsVM.Instance.WhatsAppAttachItems);
                    break;
                case SelectedAttachType.KakaoTalk:
                    var talkType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.KakaoTalkAttachment);
                    talkType.SelectedType = GetChecked(AttachmentsVM.Instance.KakaoTalkAttachItems);
                    break;
                case SelectedAttachType.Line:
                    var lineType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.LineAttachment);
                    lineType.SelectedType = GetChecked(AttachmentsVM.Instance.LineAttachItems);
                    break;
                case SelectedAttachType.Wechat:
                    var wechatType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WeChatAttachment);
                    wechatType.SelectedType = GetChecked(AttachmentsVM.Instance.WeChatAttachItems);
                    break;

                case SelectedAttachType.Viber:
                    var viberType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.ViberAttachment);
                    viberType.SelectedType = GetChecked(AttachmentsVM.Instance.ViberAttachItems);
                    break;
                case SelectedAttachType.Message:
                    var meaType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.MessagesAttachment);
                    meaType.SelectedType = GetChecked(AttachmentsVM.Instance.MessageAttachItems);
                    break;
                case SelectedAttachType.Note:
                    var noteType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.NotesAttachment);
                    noteType.SelectedType = GetChecked(AttachmentsVM.Instance.NotesAttachItems);
                    break;
                case SelectedAttachType.Calculator:
                    var calcType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalculatorAttachement);
                    calcType.SelectedType = GetChecked(AttachmentsVM.Instance.CalculatorAttachementItems);
                    break;
                case SelectedAttachType.CallRecording:
                    var callType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallRecordingAttachment);
                    callType.SelectedType = GetChecked(AttachmentsVM.Instance.CallRecordingAttachementItems);
                    break;
                case SelectedAttachType.Reminder:
                    var reType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.RemindersAttachment);
                    reType.SelectedType = GetChecked(AttachmentsVM.Instance.ReminderAttachItems);
                    break;
                case SelectedAttachType.Calendar:
                    var caType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalendarsAttachment);
                    caType.SelectedType = GetChecked(AttachmentsVM.Instance.CalendarAttachItems);
                    break;
            }
            // Runs last, after this group's IsChecked and the summary entry have both been
            // updated.
            Common.SelectAllSelecteCtlType();
        }

        /// <summary>
        /// Turns the IsChecked states of all groups into one summary value. `&amp;&amp;` binds
        /// tighter than `||`, so any partly checked (null) group forces PartSelect unless all are
        /// true. Examples: [true,true,true] gives AllSelect, [true,false,false] gives PartSelect,
        /// [false,null,false] gives PartSelect and [false,false] gives UnSelect. An empty list has
        /// check == count == 0 and gives AllSelect.
        /// </summary>
        private DataSelectedType GetChecked(List<AttachmentsModelVM> items)
        {
            int count = items.Count;
            int nochecked = items.Count(x => !x.IsChecked.HasValue);
            int check = items.Count(x => x.IsChecked == true);

            if (check == count)
            {
                return DataSelectedType.AllSelect;
            }
            else if (check < count && check != 0 || nochecked > 0)
            {
                return DataSelectedType.PartSelect;
            }
            else
                return DataSelectedType.UnSelect;
        }
        #endregion

        #region 全选/反选
        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                // The parameter must be the AttachmentsModelVM to toggle; the command acts on it,
                // not on this instance.
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, o => o != null));
            }
        }

        /// <summary>
        /// Works as a toggle: a fully checked group is cleared, and an unchecked or partly checked
        /// group becomes fully selected. Only the five known attachment model types have IsSelected
        /// changed; any other element is skipped. The group's IsChecked is set directly instead of
        /// being recomputed.
        /// </summary>
        private void SelectAll(object para)
        {
            // A parameter that is not an AttachmentsModelVM becomes null here and fails on the
            // next line.
            var item = para as AttachmentsModelVM;

            if (item.IsChecked == true)
            {
                item.IsChecked = false; 
                // Loops over ItemsFilter rather than Items, so entries hidden by the current
                // search are deselected too.
                foreach (var v in item.ItemsFilter)
                {
                    // Photo, video, audio, document and other-document items are changed here.
                    if (v is AttachAudioModel)
                        ((AttachAudioModel)v).IsSelected = false;
                    else if (v is AttachPhotoModel)
                        ((AttachPhotoModel)v).IsSelected = false;
                    else if (v is AttachVideoModel)
                        ((AttachVideoModel)v).IsSelected = false;
                    else if (v is AttachDocumentModel)
                        ((AttachDocumentModel)v).IsSelected = false;
                    else if (v is AttachOtherDocModel)
                        ((AttachOtherDocModel)v).IsSelected = false;
                }
            }
            else if(item.IsChecked == false || item.IsChecked == null)
            {
                // Partly checked (null) is handled like unchecked, so a click on a mixed box
                // selects everything.
                item.IsChecked = true;
                foreach (var v in item.ItemsFilter)
                {
                    if (v is AttachAudioModel)
                        ((AttachAudioModel)v).IsSelected = true;
                    else if (v is AttachPhotoModel)
                        ((AttachPhotoModel)v).IsSelected = true;
                    else if (v is AttachVideoModel)
                        ((AttachVideoModel)v).IsSelected = true;
                    else if (v is AttachDocumentModel)
                        ((AttachDocumentModel)v).IsSelected = true;
                    else if (v is AttachOtherDocModel)
                        ((AttachOtherDocModel)v).IsSelected = true;
                }
            }

            // Called after every item's flag has been updated, and before SelectAllSelecteCtlType.
            Common.SetAttachmentsSelect();
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 查看照片
        private RelayCommand _scanImageCommand;
        public RelayCommand ScanImageCommand
        {
            get
            {
                // The parameter is expected to be a dictionary carrying "context1" (the owning
                // group) and "context2" (the clicked model). The indexer throws if either key is
                // missing.
                return _scanImageCommand ?? (_scanImageCommand = new RelayCommand(ScanImage, o => o != null));
            }
        }
        /// <summary>
        /// Opens the preview window at the clicked photo or video, with every item currently in the
        /// owning group's Items as its browsable set. Items is the filtered list, so entries hidden
        /// by search are not in the preview. Any other model type in "context2" does nothing.
        /// </summary>
        private void ScanImage(object para)
        {
            var parameters = para as Dictionary<string, object>;
            if(parameters["context2"] is AttachPhotoModel model)
            {
                var attachVM = parameters["context1"] as AttachmentsModelVM;
                var previews = new List<IPreview>();
                // The typed foreach casts each element of Items, so every entry must be an
                // AttachPhotoModel.
                foreach (AttachPhotoModel attachModel in attachVM.Items)
                {
                    previews.Add(attachModel);
                }
                PreviewWindow obj = PreviewWindow.Show(previews, model, false);
                // A selection change inside the preview recomputes the owning group's tri-state
                // box and the summary entry. The new object() only satisfies the non-null
                // argument; its value is never read.
                obj.CheckedChanged += (s, arg) =>
                {
                    //当前类型下的全选状态
                    attachVM.SetDataChecked(new object());
                };
            }
            else if (parameters["context2"] is AttachVideoModel model1)
            {
                var attachVM = parameters["context1"] as AttachmentsModelVM;
                var previews = new List<IPreview>();
                // As with photos, every entry in Items must be an AttachVideoModel for this cast
                // to succeed.
                foreach (AttachVideoModel attachModel in attachVM.Items)
                {
                    previews.Add(attachModel);
                }
                PreviewWindow obj = PreviewWindow.Show(previews, model1, false);
                obj.CheckedChanged += (s, arg) =>
                {
                    //当前类型下的全选状态
                    attachVM.SetDataChecked(new object());
                };
            }
        }

        #endregion

        private RelayCommand _backPreViewCommand;
        public RelayCommand BackPreViewCommand
        {
            get
            {
                return _backPreViewCommand ?? (_backPreViewCommand = new RelayCommand(BackPreView));
            }
        }
        /// <summary>
        /// Returns from a single group to the list of all groups for the selected data type. It
        /// builds a new AttachmentsView bound to AttachmentsVM.Instance and sets its item list to
        /// that type's group collection. When SelectedModel is null, or its type has no case here,
        /// no view is set.
        /// </summary>
        private void BackPreView(object para)
        {
            // The filter view is cleared only while no scan is running; during a scan it is left
            // in place.
            if (!ScanResultType.Scanning.Equals(DataManageVM.Instance.ScanResult))
            {
                DataManageVM.Instance.DataFileterView = null;
            }
            switch (DataManageVM.Instance.SelectedModel?.SwitchType)
            {
                case DataManageType.MessagesAttachment:
                    var msgView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    msgView.ic.ItemsSource = AttachmentsVM.Instance.MessageAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = msgView;
                    break;
                case DataManageType.NotesAttachment:
                    var noteView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    noteView.ic.ItemsSource = AttachmentsVM.Instance.NotesAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = noteView;
                    break;
                case DataManageType.CalculatorAttachement:
                    var CalculatorView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    CalculatorView.ic.ItemsSource = AttachmentsVM.Instance.CalculatorAttachementItems;
                    DataManageVM.Instance.SelectedDataTypeView = CalculatorView;
                    break;
                case DataManageType.CallRecordingAttachment:
                    var CallRecordingView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    CallRecordingView.ic.ItemsSource = AttachmentsVM.Instance.CallRecordingAttachementItems;
                    DataManageVM.Instance.SelectedDataTypeView = CallRecordingView;
                    break;
                case DataManageType.RemindersAttachment:
                    var remView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    remView.ic.ItemsSource = AttachmentsVM.Instance.ReminderAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = remView;
                    break;
                case DataManageType.CalendarsAttachment:
                    var calView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    calView.ic.ItemsSource = AttachmentsVM.Instance.CalendarAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = calView;
                    break;
                case DataManageType.WhatsAppAttachment:
                    var waView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    waView.ic.ItemsSource = AttachmentsVM.Instance.WhatsAppAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = waView;
                    break;
                case DataManageType.ViberAttachment:
                    var viberView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    viberView.ic.ItemsSource = AttachmentsVM.Instance.ViberAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = viberView;
                    break;
                case DataManageType.KakaoTalkAttachment:
                    var ktView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    ktView.ic.ItemsSource = AttachmentsVM.Instance.KakaoTalkAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = ktView;
                    break;
                case DataManageType.WeChatAttachment:
                    var weView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    weView.ic.ItemsSource = AttachmentsVM.Instance.WeChatAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = weView;
                    break;
                case DataManageType.LineAttachment:
                    var lineView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    lineView.ic.ItemsSource = AttachmentsVM.Instance.LineAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = lineView;
                    break;
                case DataManageType.InstagramAttachment:
                    var instagramView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    instagramView.ic.ItemsSource = AttachmentsVM.Instance.InstagramAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = instagramView;
                    break;
                case DataManageType.KikAttachment:
                    var kikView = new AttachmentsView { DataContext = AttachmentsVM.Instance };
                    kikView.ic.ItemsSource = AttachmentsVM.Instance.KikAttachItems;
                    DataManageVM.Instance.SelectedDataTypeView = kikView;
                    break;
            }
        }
        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                // CanExecute needs a non-null parameter, which is cast to AttachmentsModelVM
                // inside the queued work.
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null));
            }
        }
        /// <summary>
        /// Rebuilds Items from ItemsFilter with a case-insensitive substring match on SearchKey,
        /// then swaps in a new view. Items raises no change notification, and the new view reads
        /// the new collection. The work is queued with InvokeAsync, so it runs on the UI thread
        /// after the current handler returns. Any exception is caught and dropped, which leaves
        /// Items and the view as they were when it occurred.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {

                try
                {
                    var parameter = para as AttachmentsModelVM;
                    // An empty or null key restores the full list as a new collection copied from
                    // ItemsFilter.
                    if (string.IsNullOrEmpty(this.SearchKey))
                    {
                        // This branch writes parameter.Items, while the filter branches write
                        // this.Items. Both are the same object only when the command is given its
                        // own view model.
                        parameter.Items = new ObservableCollection<object>(this.ItemsFilter);
                    }
                    else
                    {
                        // The first element of ItemsFilter decides the model type, and all
                        // elements are then cast to it. An empty ItemsFilter with a non-empty key
                        // matches no branch and leaves Items unchanged.
                        if (parameter.ItemsFilter.Count > 0 && parameter.ItemsFilter.First() is AttachPhotoModel)
                        {
                            // Photos match only on file name or extension. Example: the key "JPG"
                            // matches "IMG_01.jpg", because both sides are lower-cased before
                            // Contains.
                            var tmpList = this.ItemsFilter.Cast<AttachPhotoModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower()) || x.FileExtention.ToLower().Contains(SearchKey.ToLower()));
                            Items = new ObservableCollection<object>(tmpList);
                        }
                        else if (parameter.ItemsFilter.Count > 0 && parameter.ItemsFilter.First() is AttachVideoModel)
                        {
                            // Videos, audio and documents also match on FileSize, which is
                            // compared as text, so a key such as "mb" matches any size written
                            // with that unit.
                            var tmpList = this.ItemsFilter.Cast<AttachVideoModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower())
                            || x.FileExtention.ToLower().Contains(SearchKey.ToLower())
                            || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                            Items = new ObservableCollection<object>(tmpList);
                        }
                        else if (parameter.ItemsFilter.Count > 0 && parameter.ItemsFilter.First() is AttachAudioModel)
                        {
                            var tmpList = this.ItemsFilter.Cast<AttachAudioModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower())
                            || x.FileExtention.ToLower().Contains(SearchKey.ToLower())
                            || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                            Items = new ObservableCollection<object>(tmpList);
                        }
                        else if (parameter.ItemsFilter.Count > 0 && parameter.ItemsFilter.First() is AttachDocumentModel)
                        {
                            var tmpList = this.ItemsFilter.Cast<AttachDocumentModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower())
                            || x.FileExtention.ToLower().Contains(SearchKey.ToLower())
                            || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                            Items = new ObservableCollection<object>(tmpList);
                        }
                        else if (parameter.ItemsFilter.Count > 0 && parameter.ItemsFilter.First() is AttachOtherDocModel)
                        {
                            var tmpList = this.ItemsFilter.Cast<AttachOtherDocModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower())
                            || x.FileExtention.ToLower().Contains(SearchKey.ToLower())
                            || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                            Items = new ObservableCollection<object>(tmpList);
                        }
                    }

                    // Zero matches replaces the content area with the no-result view, bound to the
                    // same group so the search box keeps its key.
                    if (this.Items.Count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult { DataContext = parameter };
                    }
                    else
                    {
                        // Cleared first so that an AttType outside the five cases below leaves no
                        // stale view.
                        DataManageVM.Instance.SelectedDataTypeView = null;
                        switch (parameter.AttType)
                        {
                            case AttachmentsType.Photos:
                                DataManageVM.Instance.SelectedDataTypeView = new PhotoAttView { DataContext = parameter };
                                break;
                            case AttachmentsType.Videos:
                                DataManageVM.Instance.SelectedDataTypeView = new VideoAttView { DataContext = parameter };
                                break;
                            case AttachmentsType.Audios:
                                DataManageVM.Instance.SelectedDataTypeView = new AudioAttView { DataContext = parameter };
                                break;
                            case AttachmentsType.Documents:
                                DataManageVM.Instance.SelectedDataTypeView = new DocAttView { DataContext = parameter };
                                break;
                            case AttachmentsType.Others:
                                DataManageVM.Instance.SelectedDataTypeView = new OtherAttView { DataContext = parameter };
                                break;
                        }
                    }
                }
                catch (Exception) { }
            });
        }

        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }
        /// <summary>
        /// Only clears the key. Items keeps its filtered contents until TextChangeFilter runs
        /// again.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }
    }
}
