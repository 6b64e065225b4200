/*
 * View model behind one attachment category list: app photos, videos, audio, documents or iCloud
 * files. It keeps the full item list in ItemsFilter and the shown subset in Items, and rebuilds
 * Items from SearchKey when the search command runs. It keeps a tri-state select-all flag in step
 * with per-item selection and pushes the result up to the shared AttachmentsVM and DataManageVM
 * singletons. Double-click previews and single-file iCloud export first pass a licence gate and
 * then a per-device limit check; a failed check shows a dialog and stops. Most commands choose the
 * view or data to use from AttachmentsVM.Instance.SelectedAttType, not from their own instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TS.Common.Helper;
using TS.ControlLibV2.Commands;
using TS.ControlLibV2.Controls;
using CYSAREX.Preview.Interfaces;
using TS.UI.Controls;
using TS.MvvmLight.Command;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Themes.Controls;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Attachments;
using AttachmentsType = UltData.Enum.AttachmentsType;
using UltData.Controls;
using static AppService.Component.Components;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AppDataVM : ViewModelBase
    {
        private ILanguageService LanService;

        /// <summary>
        /// Compared in TextChangeFilter with "ListView_Document_Photos" to choose the iCloud image
        /// view over the file view.
        /// </summary>
        public string TypeKey { get; set; }

        private string _typeName = string.Empty;

        /// <summary>
        /// Passed to the right-click menu as the data type, but only when the clicked item is an
        /// iCloudFileModel.
        /// </summary>
        public string TypeName
        {
            get => _typeName;
            set
            {
                _typeName = value;
                RaisePropertyChanged(nameof(TypeName));
            }
        }

        /// <summary>
        /// 当前附件数据类型
        /// </summary>
        public AttachmentsType AttType { get; set; }

        /// <summary>
        /// 数据源属性
        /// </summary>
        public BindableCollection<object> Items { get; set; }

        /// <summary>
        /// 筛选的数据源类长
        /// </summary>
        public List<object> ItemsFilter { get; set; } = new List<object>();

        /// <summary>
        /// 有无选中状态
        /// </summary>
        public bool HasDeleteData => false;

        /// <summary>
        /// 打印可用状态
        /// </summary>
        public bool CanPrintData => false;

        /// <summary>
        /// Backup id for which _isRegistered was last computed. A null value makes the next read of
        /// IsRegistered ask RegisterLimitHelper again.
        /// </summary>
        private string uuid;
        /// <summary>
        /// 是否另存为[锁屏功能剥离  这个设备数量限制功能移动到类UltData.Helper.RegisterLimitHelper.cs里面，区分已经接入SQLite备份数据源]
        /// </summary>
        private bool _isRegistered;
        /// <summary>
        /// Caches the result of RegisterLimitHelper.isRegDeviceLimit per
        /// DataSelectVM.Instance.iTunesBackupUUID. Example: the first read with id "A" calls the
        /// helper, and later reads with "A" return the cache. Once the id becomes "B", the next
        /// read calls the helper again.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }

                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                bool isLimit = RegisterLimitHelper.isRegDeviceLimit(uuid);
                // Flipping only when the values differ leaves _isRegistered equal to isLimit. No
                // change notification is raised on this path.
                if (_isRegistered != isLimit) _isRegistered = !_isRegistered;

                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get call the helper, which overwrites the value
                // just assigned. The assigned value survives a read only while iTunesBackupUUID is
                // itself null, since null then equals the cleared uuid.
                uuid = null;
                if (_isRegistered == value) return;
                _isRegistered = value;
                RaisePropertyChanged(nameof(IsRegistered));
            }
        }

        /// <summary>
        /// Tri-state select-all flag: true when every item in ItemsFilter is selected, null when
        /// some are, false when none are. SelectAll toggles from this value.
        /// </summary>
        public bool? _isChecked = false;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        private bool _isShowEmptyView = false;

        public bool IsShowEmptyView
        {
            get => _isShowEmptyView;
            set
            {
                _isShowEmptyView = value;
                RaisePropertyChanged(nameof(IsShowEmptyView));
            }
        }

        /// <summary>
        /// 选中的数据
        /// </summary>
        private object _selectedItem;

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }
        private string _searchKey = string.Empty;

        /// <summary>
        /// The setter only raises notification. Filtering runs when TextChangeFilterCommand
        /// executes, not when the key is set.
        /// </summary>
        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                RaisePropertyChanged(nameof(SearchKey));
            }
        }

        /// <summary>
        /// The handler is attached through WeakEventManager, so the language service holds only a
        /// weak reference to this instance. On a language change, Items.Refresh makes bound
        /// localized text render again.
        /// </summary>
        public AppDataVM()
        {
            if (Items == null)
            {
                Items = new BindableCollection<object>();
            }
            else
            {
                Items.Clear();
            }

            WeakEventManager<ILanguageService, LanguageChangedEventArgs>.AddHandler(IoC.Get<ILanguageService>(), nameof(ILanguageService.LanguageChangedEvent), languageService_LanguageChangedEvent);
        }

        /// <summary>
        /// The subscription is held through a weak event manager, so the service does not keep
        /// this instance reachable; the finalizer's direct unsubscribe then finds no handler.
        /// </summary>
        ~AppDataVM() {
            var languageService = IoC.Get<ILanguageService>();
            languageService.LanguageChangedEvent -= languageService_LanguageChangedEvent;
        }

        private void languageService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            Items?.Refresh();
        }

        #region 右键菜单

        private RelayCommand _rightClickMenuCommand;

        public RelayCommand RightClickMenuCommand
        {
            get
            {
                return _rightClickMenuCommand ?? (_rightClickMenuCommand = new RelayCommand(RightClickMenu));
            }
        }

        /// <summary>
        /// 显示右键菜单项
        /// </summary>
        /// <param name="para"></param>
        public void RightClickMenu(object para)
        {
            // Only iCloud items carry this list's TypeName into the menu; every other item is
            // passed with an empty type string.
            var dataType = para is iCloudFileModel ? this.TypeName : "";
            DataManageVM.Instance.JudgeAndShowMenu(para, dataType);
        }

        #endregion

        #region 设置单个备份项的选中状态

        private RelayCommand _setDataCheckedCommand;

        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                // Executes only for a non-null parameter. The select-all, search and image
                // commands below use the same guard.
                return _setDataCheckedCommand ?? (_setDataCheckedCommand = new RelayCommand(SetDataChecked, o => { return o != null; }));
            }
        }

        /// <summary>
        /// Recomputes IsChecked from selection over ItemsFilter, not Items, so items hidden by a
        /// search still count. Example: three items with two selected gives null; none selected
        /// gives false. An empty list, or one whose first item is not IPreview, leaves IsChecked
        /// unchanged. It then updates the category's state in the data-type tree and calls
        /// Common.SelectAllSelecteCtlType.
        /// </summary>
        public void SetDataChecked(object para)
        {
            if (ItemsFilter?.Count > 0 && ItemsFilter.First() is IPreview)
            {
                var currentItems = ItemsFilter.Cast<IPreview>();
                var currentItemsCou = currentItems.Count();
                var selectItemsCou = currentItems.Count(x => x.IsSelected == true);
                var unSelectItemsCou = currentItems.Count(x => x.IsSelected == false);
                if (selectItemsCou == currentItemsCou) IsChecked = true;
                else if (selectItemsCou > 0 && selectItemsCou < currentItemsCou) IsChecked = null;
                else if (unSelectItemsCou == currentItemsCou) IsChecked = false;
            }

            // Only the four app categories update a tree entry here; iCloud and any other type go
            // straight to the Common call.
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.AppPhoto:
                    Checked(DataManageType.AppPhotos, FileMediaType.AppPhoto);
                    break;
                case SelectedAttachType.AppVideo:
                    Checked(DataManageType.AppVideos, FileMediaType.AppVideo);
                    break;
                case SelectedAttachType.AppAudio:
                    Checked(DataManageType.AppAudios, FileMediaType.AppAudio);
                    break;
                case SelectedAttachType.AppDocument:
                    Checked(DataManageType.AppDocuments, FileMediaType.AppDocument);
                    break;
            }
            Common.SelectAllSelecteCtlType();
        }

        /// <summary>
        /// Reads the FilterList of the AppDataItems entry whose AppmediaType matches fileMediaType.
        /// It sets the ThreePartDataTypeItems entry whose SwitchType matches dataManageType. All
        /// entries true gives AllSelect; all false gives UnSelect; any mix, including null entries,
        /// gives PartSelect. An empty FilterList satisfies 0 == 0 and gives AllSelect.
        /// </summary>
        static void Checked(DataManageType dataManageType, FileMediaType fileMediaType)
        {
            var attApp = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == fileMediaType);
            var curCount = attApp.FilterList.Count;
            var selectCount = attApp.FilterList.Count(x => x.IsChecked == true);
            var halfSelected = attApp.FilterList.Count(x => x.IsChecked == null);
            var unSelected = attApp.FilterList.Count(x => x.IsChecked == false);
            var dataModelAtt = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == dataManageType);
            if (selectCount == curCount)
            {
                dataModelAtt.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelected == curCount)
            {
                dataModelAtt.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                dataModelAtt.SelectedType = DataSelectedType.PartSelect;
            }
        }


        #endregion

        #region 全部视图 双击查看大图

        private RelayCommand _scanImageCommand;

        public RelayCommand ScanImageCommand
        {
            get
            {
                return _scanImageCommand ?? (_scanImageCommand = new RelayCommand(ScanImage, o => { return o != null; }));
            }
        }

        /// <summary>
        /// The parameter is a dictionary holding "context1" (the owning AppDataVM) and "context2"
        /// (the clicked item). A photo opens PreviewWindow over every IPreview in that view model's
        /// Items, which is the shown and possibly search-narrowed list, starting at the clicked
        /// image. A video shows a warning tip instead. Any other item does nothing. IsRegisted runs
        /// first and shows its own dialogs when it refuses.
        /// </summary>
        private void ScanImage(object para)
        {
            IView view = this.View;
            if (!IsRegisted())
            {
                return;
            }

            var dic = para as Dictionary<string, object>;
            AttachPhotoModel currentImage;
            if ((currentImage = dic["context2"] as AttachPhotoModel) != null)
            {
                AppDataVM currentATT;
                if ((currentATT = dic["context1"] as AppDataVM) != null)
                {
                    UltData.Views.Manager.Photo.PreviewWindow.Show(currentATT.Items.OfType<IPreview>().ToList(), currentImage);
                }
            }
            else if (dic["context2"] is AttachVideoModel && dic["context1"] is AppDataVM)
            {
                OkMessageDialogCustom.ShowMessage(LanSer.GetString("ListView_filter_Tips"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
            }
        }


        #endregion

        #region ICloud类型预览 双击查看大图

        private DoubleCommand<iCloudFileModel> _scanImageCmd;

        public DoubleCommand<iCloudFileModel> ScanImageCmd
        {
            get { return _scanImageCmd ?? (_scanImageCmd = new DoubleCommand<iCloudFileModel>(ScanImage)); }
        }

        /// <summary>
        /// Builds a DownloadID-to-Path map over Items in list order, skipping empty ids and keeping
        /// the first entry for a repeated id. Example: items with ids X, X and Y give two entries,
        /// with X taken from the first item. Items still without a Path are collected, so a later
        /// "Image" change on them can push the path into the open browser. The browser opens at the
        /// clicked item's id.
        /// </summary>
        private void ScanImage(iCloudFileModel item)
        {
            if (!IsRegisted())
            {
                return;
            }

            var scanDic = new Dictionary<string, string>();
            var iCloudFiles = new List<iCloudFileModel>();
            foreach (var obj in Items)
            {
                if (obj is iCloudFileModel iCloudFile)
                {
                    if (!string.IsNullOrEmpty(iCloudFile.Node?.DownloadID) && !scanDic.ContainsKey(iCloudFile.Node.DownloadID))
                    {
                        scanDic.Add(iCloudFile.Node.DownloadID, iCloudFile.Path);
                        if (string.IsNullOrEmpty(iCloudFile.Path))
                        {
                            iCloudFiles.Add(iCloudFile);
                        }
                    }
                }
            }

            // Kept in a field so iCloudFile_PropertyChanged can reach the open browser. The Closed
            // handler below sets it back to null.
            _imageBrowser = ImageBrowserV2.Show(Application.Current.MainWindow, scanDic, item.Node?.DownloadID);
            foreach (var iCloudFile in iCloudFiles)
            {
                iCloudFile.PropertyChanged += iCloudFile_PropertyChanged;
            }

            // Detaching on close stops the collected items from calling into a browser that is
            // gone. The handlers are attached only after Show returns.
            _imageBrowser.Closed += (sender, e) =>
            {
                foreach (var iCloudFile in iCloudFiles)
                {
                    iCloudFile.PropertyChanged -= iCloudFile_PropertyChanged;
                }

                _imageBrowser = null;
            };
        }

        ImageBrowserV2 _imageBrowser = null;

        /// <summary>
        /// Reacts only to the "Image" property name. It sends the file's current Path under the
        /// same DownloadID key that the map used.
        /// </summary>
        private void iCloudFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (object.Equals("Image", e.PropertyName))
            {
                iCloudFileModel iCloudFile;
                if ((iCloudFile = sender as iCloudFileModel) != null)
                {
                    _imageBrowser.UpdateImage(iCloudFile.Node.DownloadID, iCloudFile.Path);
                }
            }
        }

        #endregion

        #region 是否可另存为

        /// <summary>
        /// Applies two gates in order. First, when CanUseFeatureAccountCenterV3 fails, a modal
        /// RegisterLimitDialog opens with LimitValue "SocialAppResBack" in IMBackupRestore mode or
        /// PreviewData otherwise. Second, when isRegDeviceLimit returns false, iCloud mode shows a
        /// buy/contact prompt, and other modes show a network-error message or the device-limit
        /// dialog. Returns true only when both gates pass.
        /// </summary>
        private bool IsRegisted()
        {
            string registrationCode;
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out registrationCode))
            {
                RegisterLimitDialog registerDialog = new RegisterLimitDialog();
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    registerDialog.LimitValue = "SocialAppResBack";
                }
                else
                {
                    registerDialog.LimitValue = nameof(RegisterLimitType.PreviewData);
                }
                registerDialog.GetShowUpgradeSource = ShowUpgradeSource.DoubleClick;
                registerDialog.Owner = Application.Current.MainWindow;
                registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    // The trial-box report is sent only in FromDevice mode, and before the dialog
                    // opens.
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }
                registerDialog.ShowDialog();
                return false;
            }

            if (!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    var dialogAnswer = YesNoMessageDialogCustom.ShowMessage(string.Format(LanSer.GetString("iCloud_AppleIdOverLimit"), AppConfig.Name), "", LanSer.GetString("menu_buy"), LanSer.GetString("btn_contact_us"), MessageBoxImage.Warning, Application.Current.MainWindow);
                    // Yes opens the purchase flow and No opens the support link. Any other answer
                    // just closes the prompt, and the method still returns false.
                    if (dialogAnswer == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        Common.BuyProduct(UltData.Enum.ClickFunctionType.Public, UltData.Manager.CoreFunc.None, UltData.Enum.BuyJumpType.None, UltData.Enum.BuyIndirectJumpType.None);
                    }
                    else if (dialogAnswer == TS.UI.Controls.MessageBoxResult.No)
                    {
                        new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.CustomerSupport, "");
                    }
                    return false;
                }

                // A failed limit query caused by the network gets its own message and sends no
                // over-limit report.
                if (RegisterLimitHelper.GetIsNetworkError())
                {
                    OkMessageDialogCustom.ShowMessage(LanSer.GetString("iCloud_NetWorkError"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                }
                else
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                    ComRegisterHelper.ShowDeviceLimitDialog();
                }

                return false;
            }

            return true;
        }

        #endregion

        #region 预览搜索框取消

        RelayCommand _backPreViewCommand;

        public RelayCommand BackPreViewCommand
        {
            get
            {
                return _backPreViewCommand ?? (_backPreViewCommand = new RelayCommand(BackPreView));
            }
        }

        /// <summary>
        /// Leaves search mode. If no scan is running, the search bar is rebuilt as an
        /// AttachmensSearchView bound to the AppDataItems entry for the selected type. A type not
        /// listed falls back to the AppPhoto entry. The content area then gets an AppDataTypeView
        /// for that type.
        /// </summary>
        private void BackPreView(object para)
        {
            if (!Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
            {
                FileMediaType type = FileMediaType.AppPhoto;
                switch (AttachmentsVM.Instance.SelectedAttType)
                {
                    case SelectedAttachType.AppPhoto:
                        type = FileMediaType.AppPhoto;
                        break;
                    case SelectedAttachType.AppVideo:
                        type = FileMediaType.AppVideo;
                        break;
                    case SelectedAttachType.AppAudio:
                        type = FileMediaType.AppAudio;
                        break;
                    case SelectedAttachType.AppDocument:
                        type = FileMediaType.AppDocument;
                        break;
                    case SelectedAttachType.iCloud:
                        type = FileMediaType.iCloud;
                        break;
                }

                var attAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == type);
                if (attAppDataVM != null)
                    DataManageVM.Instance.DataFileterView =
                        new AttachmensSearchView() { DataContext = attAppDataVM };
            }


            // Cleared first, so a selected type with no case below leaves no content view rather
            // than the previous one.
            DataManageVM.Instance.SelectedDataTypeView = null;
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.AppPhoto:
                    var photoattAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto);
                    var attView = new AppDataTypeView() { DataContext = photoattAppDataVM };
                    DataManageVM.Instance.SelectedDataTypeView = attView;
                    break;
                case SelectedAttachType.AppVideo:
                    var attVideoAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo);
                    var attVideoView = new AppDataTypeView() { DataContext = attVideoAppDataVM };
                    DataManageVM.Instance.SelectedDataTypeView = attVideoView;
                    break;
                case SelectedAttachType.AppAudio:
                    var attAudioAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio);
                    var attAudioView = new AppDataTypeView() { DataContext = attAudioAppDataVM };
                    DataManageVM.Instance.SelectedDataTypeView = attAudioView;
                    break;
                case SelectedAttachType.AppDocument:
                    var attDocAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument);
                    var attDocView = new AppDataTypeView() { DataContext = attDocAppDataVM };
                    DataManageVM.Instance.SelectedDataTypeView = attDocView;
                    break;
                case SelectedAttachType.iCloud:
                    var attiCloudAppDataVM = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                    var attiCloudView = new AppDataTypeView() { DataContext = attiCloudAppDataVM };
                    DataManageVM.Instance.SelectedDataTypeView = attiCloudView;
                    break;
            }
        }

        #endregion

        #region 全选

        private RelayCommand _selectAllCommand;
        /// <summary>
        /// 选中所有
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, o => { return o != null; }));
            }
        }

        /// <summary>
        /// Toggles selection over ItemsFilter, so items hidden by a search change too. True becomes
        /// false and deselects every item; null or false becomes true and selects every item.
        /// Example: two of five selected (null) becomes all five selected. The two Common calls
        /// then bring category and overall selection states into line.
        /// </summary>
        void SelectAll(object para)
        {
            var attAppDataVM = para as AppDataVM;

            //所有全部选中
            if (attAppDataVM.IsChecked == true)
            {
                attAppDataVM.IsChecked = false;
                foreach (IPreview item in attAppDataVM.ItemsFilter)
                {
                    item.IsSelected = false;
                }
            }
            else if (attAppDataVM.IsChecked == null || attAppDataVM.IsChecked == false)
            {
                attAppDataVM.IsChecked = true;
                foreach (IPreview item in attAppDataVM.ItemsFilter)
                {
                    item.IsSelected = true;
                }
            }
            Common.SetAppDataTypesSelect();
            Common.SelectAllSelecteCtlType();
        }

        #endregion

        #region 全部视图搜索框文字更改

        private RelayCommand _textChangeFilterCommand;

        /// <summary>
        /// 文字更改过滤
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => { return o != null; }));
            }
        }

        /// <summary>
        /// Rebuilds Items from ItemsFilter using SearchKey. An empty key copies the whole list into
        /// the parameter's Items. Otherwise the type of the first item picks the fields to match:
        /// name or extension for photos, plus size text for video, audio and documents, and node
        /// name, extension or size for iCloud files. Matching is a case-insensitive substring test
        /// done through ToLower. Example: key "JPG" matches extension "jpg".
        /// </summary>
        void TextChangeFilter(object para)
        {
            var curAttAppDataVM = para as AppDataVM;
            if (string.IsNullOrEmpty(SearchKey))
            {
                curAttAppDataVM.Items = new BindableCollection<object>(ItemsFilter);
            }
            else if (curAttAppDataVM.ItemsFilter.Count > 0 && curAttAppDataVM.ItemsFilter.First() is AttachPhotoModel)
            {
                // Sizes are matched as text, so a key such as "MB" matches every size string that
                // contains it.
                var newFilterAtt = ItemsFilter.Cast<AttachPhotoModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower()) || x.FileExtention.ToLower().Contains(SearchKey.ToLower()));
                Items = new BindableCollection<object>(newFilterAtt);
            }
            else if (curAttAppDataVM.ItemsFilter.Count > 0 && curAttAppDataVM.ItemsFilter.First() is AttachVideoModel)
            {
                var newFilterAtt = ItemsFilter.Cast<AttachVideoModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower()) || x.FileExtention.ToLower().Contains(SearchKey.ToLower()) || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                Items = new BindableCollection<object>(newFilterAtt);
            }
            else if (curAttAppDataVM.ItemsFilter.Count > 0 && curAttAppDataVM.ItemsFilter.First() is AttachAudioModel)
            {
                var newFilterAtt = ItemsFilter.Cast<AttachAudioModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower()) || x.FileExtention.ToLower().Contains(SearchKey.ToLower()) || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                Items = new BindableCollection<object>(newFilterAtt);
            }
            else if (curAttAppDataVM.ItemsFilter.Count > 0 && curAttAppDataVM.ItemsFilter.First() is AttachDocumentModel)
            {
                var newFilterAtt = ItemsFilter.Cast<AttachDocumentModel>().Where(x => x.FileName.ToLower().Contains(SearchKey.ToLower()) || x.FileExtention.ToLower().Contains(SearchKey.ToLower()) || x.FileSize.ToLower().Contains(SearchKey.ToLower()));
                Items = new BindableCollection<object>(newFilterAtt);
            }
            else if (curAttAppDataVM.ItemsFilter.FirstOrDefault() is iCloudFileModel)
            {
                // FirstOrDefault yields null on an empty list, so this branch is skipped and Items
                // keeps its previous content.
                var newFilterAtt = ItemsFilter.Cast<iCloudFileModel>().Where(x => x.Node.Name.ToLower().Contains(SearchKey.ToLower()) || x.Node.Extension.ToLower().Contains(SearchKey.ToLower()) || x.Size.ToLower().Contains(SearchKey.ToLower()));
                Items = new BindableCollection<object>(newFilterAtt);
            }

            #region - 搜索时没有结果显示搜索无结果框 -

            // No matches, or an empty list with an empty key, shows the no-result view and returns
            // before any type view is built.
            if (Items.Count == 0)
            {
                DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult() { DataContext = curAttAppDataVM };
                return;
            }

            #endregion

            //返回默认状态
            DataManageVM.Instance.SelectedDataTypeView = null;

            // Items is a plain auto-property with no change notification. Each search result is
            // therefore shown by creating a new view bound to curAttAppDataVM.
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.AppPhoto:
                    DataManageVM.Instance.SelectedDataTypeView = new PhotoAttView() { DataContext = curAttAppDataVM };
                    break;
                case SelectedAttachType.AppVideo:
                    DataManageVM.Instance.SelectedDataTypeView = new VideoAttView() { DataContext = curAttAppDataVM };
                    break;
                case SelectedAttachType.AppAudio:
                    DataManageVM.Instance.SelectedDataTypeView = new AudioAttView() { DataContext = curAttAppDataVM };
                    break;
                case SelectedAttachType.AppDocument:
                    DataManageVM.Instance.SelectedDataTypeView = new DocAttView() { DataContext = curAttAppDataVM };
                    break;
                case SelectedAttachType.iCloud:
                    // For iCloud, only TypeKey "ListView_Document_Photos" gets ImageView; every
                    // other key gets FileView.
                    var tm = curAttAppDataVM.TypeKey;
                    if (tm == "ListView_Document_Photos")
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.iClouds.ImageView() { DataContext = curAttAppDataVM };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.iClouds.FileView() { DataContext = curAttAppDataVM };
                    }
                    break;
            }
        }

        #endregion

        #region 清空搜索框

        private RelayCommand _clearSearchKeyCommand;

        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey));
            }
        }

        /// <summary>
        /// Only empties the key; the list is rebuilt only when the search command runs again.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = string.Empty;
        }

        #endregion


        #region icloud 附件恢复到电脑

        /// <summary>
        /// icloud 文件 恢复到电脑
        /// </summary>
        private DoubleCommand<iCloudFileModel> _exportCommand;

        public DoubleCommand<iCloudFileModel> ExportCommand
        {
            get
            {
                return _exportCommand ?? (_exportCommand = new DoubleCommand<iCloudFileModel>(Export));
            }
        }
        /// <summary>
        /// Exports one iCloud file to the PC. It uses the same two gates as IsRegisted, but
        /// LimitValue is "RecoverToPC" outside IMBackupRestore, _isClcikRecover is set, and the
        /// device-limit branch sends no report. It then checks path length and free space and
        /// prepares DataRecoverVM. It shows the modal recover dialog and clears the handed-over
        /// file after the dialog returns.
        /// </summary>
        private void Export(iCloudFileModel item)
        {
            string registrationCode;
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out registrationCode))
            {
                RegisterLimitDialog registerDialog = new RegisterLimitDialog();
                registerDialog.Owner = Application.Current.MainWindow;
                registerDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                registerDialog._isClcikRecover = true;
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    registerDialog.LimitValue = "SocialAppResBack";
                }
                else
                {
                    registerDialog.LimitValue = "RecoverToPC";
                }
                registerDialog.GetShowUpgradeSource = ShowUpgradeSource.DoubleClick;
                registerDialog.ShowDialog();
                return;
            }

            if (!RegisterLimitHelper.isRegDeviceLimit(DataSelectVM.Instance.iTunesBackupUUID))
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    var dialogAnswer = YesNoMessageDialogCustom.ShowMessage(string.Format(LanSer.GetString("iCloud_AppleIdOverLimit"), AppConfig.Name), "", LanSer.GetString("menu_buy"), LanSer.GetString("btn_contact_us"), MessageBoxImage.Warning, Application.Current.MainWindow);
                    if (dialogAnswer == TS.UI.Controls.MessageBoxResult.Yes)
                    {
                        Common.BuyProduct(UltData.Enum.ClickFunctionType.Public, UltData.Manager.CoreFunc.None, UltData.Enum.BuyJumpType.None, UltData.Enum.BuyIndirectJumpType.None);
                    }
                    else if (dialogAnswer == TS.UI.Controls.MessageBoxResult.No)
                    {
                        new TSCommon.AgentSupportImpl().JumpLink(TSCommon.ProductLinkType.CustomerSupport, "");
                    }
                    return;
                }

                if (RegisterLimitHelper.GetIsNetworkError())
                {
                    OkMessageDialogCustom.ShowMessage(LanSer.GetString("iCloud_NetWorkError"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                }
                else
                {
                    ComRegisterHelper.ShowDeviceLimitDialog();
                }

                return;
            }
            // Reset before AddType, so iCloud is the only type queued for this recovery.
            DataRecoverVM.Instance.ResetTypes();

            //路径太长的问题
            var scanTimeText = "0000-00-00 00.00.00";
            // Measures RecoverPath\UltData\<device name>\ followed by a 19-character time-shaped
            // text. With RecoverPath "D:\Recover", the total is 39 plus the device-name length. A
            // 162-character device name gives 201 and is refused.
            var currentPath = System.IO.Path.Combine(DataRecoverVM.Instance.RecoverPath, "UltData", DataRecoverVM.Instance.strDeviceName, scanTimeText);
            if (currentPath.Length > 200)
            {
                OkMessageDialogCustom.ShowMessage(LanSer.GetString("RecoverToPC_PathTooLong"), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);
                return;
            }

            // Compares free space under RecoverPath with this file's Node.Size. The message shows
            // the first character of RecoverPath, such as "D" from "D:\Recover", and the size from
            // DataManageVM.Instance.RecoverToPC_Size.
            if (DiskHelper.GetSpecifyDirectoryFreeSpace(DataRecoverVM.Instance.RecoverPath) < item.Node.Size)
            {
                OkMessageDialogCustom.ShowMessage(string.Format(LanSer.GetString("RecoverToPC_ChangePath"), DataRecoverVM.Instance.RecoverPath.Substring(0, 1), UltData.Helper.FileSizeHelper.GetFileSize(DataManageVM.Instance.RecoverToPC_Size)), "", LanSer.GetString("btn_ok"), MessageBoxImage.Warning, Application.Current.MainWindow);

                return;
            }

            // Stop flag cleared and recover type set before the dialog starts the run.
            DataRecoverVM.Instance.StopRecovery = false;
            DataRecoverVM.Instance.RecoverType = DataRecoverType.RecoverToPC;

            //直接把值赋给provider
            DataRecoverVM.Instance.iCloudFileModel = item;
            DataRecoverVM.Instance.AddType(DataManageType.iCloud);
            DataRecoverVM.Instance.isRightMenuMode = false;
            // ShowDialog blocks until the recover dialog closes, so the line after it runs only
            // once that dialog is closed.
            RecoverDataToPCDialog iTunesDataRecoverDlg = RecoverDataToPCDialog.GetInstance();
            iTunesDataRecoverDlg.ShowDialog();

            // Cleared after the dialog, so a later recovery does not pick up this file.
            DataRecoverVM.Instance.iCloudFileModel = null;
        }

        #endregion
    }
}
