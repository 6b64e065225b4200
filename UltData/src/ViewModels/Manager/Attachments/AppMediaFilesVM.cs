/*
 * Backs a list of app-media groups (AppDataVM) for one attachment media type, and turns user
 * actions on that list into changes to shared view state. Checking or unchecking a group copies
 * that state onto every item in the group's ItemsFilter. It then recomputes the all/part/none
 * selection of the matching DataManageVM entry from the AttachmentsVM entry with the same media
 * type. Opening a group puts a view chosen by AppmediaType into
 * DataManageVM.Instance.SelectedDataTypeView. Search text filters FilterList, the full group list,
 * into AppTypes, the list that is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.VVM;
using CYSAREX.Preview.Interfaces;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Attachments;

namespace UltData.ViewModels.Manager.Attachments
{
    public class AppMediaFilesVM : ViewModelBaseOld
    {
        /// <summary>
        /// Starts AppTypes and FilterList as empty collections; FilterList must be filled with the
        /// complete group list for TextChangeFilter to have anything to search.
        /// </summary>
        public AppMediaFilesVM()
        {
            if (AppTypes == null)
            {
                AppTypes = new BindableCollection<AppDataVM>();
                FilterList = new List<AppDataVM>();
            }
            else
            {
                AppTypes.Clear();
                FilterList.Clear();
            }
        }

        /// <summary>
        /// Chooses which detail view SwitchToDataDisplay builds, and is the key Checked uses to
        /// find this media type's entry in AttachmentsVM.Instance.AppDataItems.
        /// </summary>
        public FileMediaType AppmediaType { get; set; }

        /// <summary>
        /// The visible list; TextChangeFilter replaces it with a new collection on every search
        /// instead of editing it in place.
        /// </summary>
        public BindableCollection<AppDataVM> AppTypes { get; set; }

        private DataSelectedType _selectedType;

        public DataSelectedType SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        /// <summary>
        /// Always reports false, so delete actions bound to it stay off for app media.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Always reports false, so printing stays off for app media.
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Unfiltered source for searches; AppTypes is rebuilt from it, so groups dropped from
        /// AppTypes by a search come back when the key is cleared and the filter runs again.
        /// </summary>
        public List<AppDataVM> FilterList { get; set; }

        private string _searchKey = String.Empty;

        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        private RelayCommand _selectOrUnSelectCommand;

        public RelayCommand SelectOrUnSelectCommand
        {
            get
            {
                // Created on first access and cached, so every binding shares one command
                // instance.
                return this._selectOrUnSelectCommand ?? (this._selectOrUnSelectCommand = new RelayCommand(this.SelectOrUnSelect, null));
            }
        }

        /// <summary>
        /// para is the group whose checkbox changed. Its IsChecked is compared with true, so false
        /// and an unset value both take the unselect branch. Item selection is changed first, and
        /// the aggregate state is recomputed after it, so the counts in Checked see the new values.
        /// </summary>
        private void SelectOrUnSelect(object para)
        {
            var item = para as AppDataVM;

            if (true.Equals(item.IsChecked))
            {
                bool flag = false;
                // IPreview items are updated without further work. Only iCloudFileModel items set
                // flag, so item.Items is refreshed only when at least one of them changed.
                foreach (var subItem in item.ItemsFilter)
                {
                    var imageModel = subItem as IPreview;
                    if (imageModel != null)
                    {
                        imageModel.IsSelected = true;
                    }
                    else
                    {
                        var model = subItem as iCloudFileModel;
                        if (model != null)
                        {
                            model.IsSelected = true;
                            flag = true;
                        }
                    }
                }
                if (flag)
                {
                    item.Items.Refresh();
                }
            }
            else
            {
                bool flag = false;
                foreach (var subItem in item.ItemsFilter)
                {
                    var imageModel = subItem as IPreview;
                    if (imageModel != null)
                    {
                        imageModel.IsSelected = false;
                    }
                    else
                    {
                        var model = subItem as iCloudFileModel;
                        if (model != null)
                        {
                            model.IsSelected = false;
                            flag = true;
                        }
                    }
                }
                if (flag)
                {
                    item.Items.Refresh();
                }
            }

            // The tab that is currently selected in AttachmentsVM decides which DataManageVM entry
            // gets its tri-state recomputed; any other tab leaves every entry unchanged.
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
                case SelectedAttachType.iCloud:
                    Checked(DataManageType.iCloud, FileMediaType.iCloud);
                    break;
                default: //none
                    break;
            }

            // Runs last, after the data-manage entry already holds its new selection state.
            Common.SelectAllSelecteCtlType();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dataManageType"></param>
        /// <param name="fileMediaType"></param>
        private void Checked(DataManageType dataManageType, FileMediaType fileMediaType)
        {
            // Looks in ThreePartDataTypeItems first and falls back to DataTypeItems; if neither
            // holds the type, nothing is changed. The state comes from the AttachmentsVM entry's
            // FilterList: every group checked gives AllSelect, every group unchecked gives
            // UnSelect, and anything else gives PartSelect. For example, groups checked true,
            // false and unset give 1 of 3 true and 1 of 3 false, so PartSelect. A missing or empty
            // list gives counts of 0 == 0, so AllSelect.
            var dmType = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == dataManageType);
            if (dmType == null)
            {
                dmType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == dataManageType);
            }
            if (dmType == null) return;

            var attDataVm = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == fileMediaType);
            var countSel = attDataVm?.FilterList?.Count ?? 0;
            var allTrueCount = attDataVm?.FilterList?.Count(x => Equals(true, x.IsChecked)) ?? 0;
            var countUnSel = attDataVm?.FilterList?.Count(x => Equals(false, x.IsChecked)) ?? 0;
            if (allTrueCount == countSel)
            {
                dmType.SelectedType = DataSelectedType.AllSelect;
                return;
            }
            if (countUnSel == countSel)
            {
                dmType.SelectedType = DataSelectedType.UnSelect;
                return;
            }
            dmType.SelectedType = DataSelectedType.PartSelect;
        }

        private RelayCommand _switchToDataDisplayCommand;

        public RelayCommand SwitchToDataDisplayCommand
        {
            get
            {
                // The command can execute only with a non-null parameter, so SwitchToDataDisplay
                // always receives an argument.
                return this._switchToDataDisplayCommand ?? (this._switchToDataDisplayCommand = new RelayCommand(this.SwitchToDataDisplay, o => o != null));
            }
        }

        /// <summary>
        /// Opens a group. It clears the group's own search and rebuilds Items from ItemsFilter, so
        /// the detail view starts unfiltered. The search bar view is replaced only while no scan is
        /// running.
        /// </summary>
        private void SwitchToDataDisplay(object para)
        {
            var model = para as AppDataVM;

            model.SearchKey = String.Empty;
            model.Items = new BindableCollection<object>(model.ItemsFilter);

            if (!Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
                DataManageVM.Instance.DataFileterView = new AttachmensSearchView { DataContext = model };

            // Cleared before the switch, so a media type with no matching case leaves no view
            // instead of the previous one.
            DataManageVM.Instance.SelectedDataTypeView = null;
            switch (AppmediaType)
            {
                case FileMediaType.AppPhoto:
                    DataManageVM.Instance.SelectedDataTypeView = new PhotoAttView { DataContext = model };
                    break;
                case FileMediaType.AppVideo:
                    DataManageVM.Instance.SelectedDataTypeView = new VideoAttView { DataContext = model };
                    break;
                case FileMediaType.AppAudio:
                    DataManageVM.Instance.SelectedDataTypeView = new AudioAttView { DataContext = model };
                    break;
                case FileMediaType.AppDocument:
                    DataManageVM.Instance.SelectedDataTypeView = new DocAttView { DataContext = model };
                    break;
                case FileMediaType.iCloud:
                    // iCloud groups with TypeKey "ListView_Document_Photos" get the image view;
                    // every other iCloud group gets the file view.
                    switch (model.TypeKey)
                    {
                        case "ListView_Document_Photos":
                            DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Manager.iClouds.ImageView() { DataContext = model };
                            break;
                        default:
                            DataManageVM.Instance.SelectedDataTypeView = new UltData.Views.Manager.iClouds.FileView() { DataContext = model };
                            break;
                    }
                    break;
                default: //none
                    break;
            }
        }

        private RelayCommand _textChangeFilterCommand;

        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                return this._textChangeFilterCommand ?? (this._textChangeFilterCommand = new RelayCommand(this.TextChangeFilter));
            }
        }

        /// <summary>
        /// An empty key restores a copy of FilterList. Otherwise a group matches when its TypeName
        /// contains the key (case-insensitive) or when its item count, written as decimal text,
        /// contains the key. For example, the key "1" matches a group holding 12 items. With no
        /// match the no-result view is shown; otherwise the type list view is bound to this
        /// instance.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            if (string.IsNullOrEmpty(SearchKey))
            {
                this.AppTypes = new BindableCollection<AppDataVM>(FilterList);
            }
            else
            {
                var resultItems = FilterList.Where(x => x.TypeName.ToLower().Contains(SearchKey.ToLower()) || x.Items.Count.ToString().Contains(SearchKey.ToLower()));
                this.AppTypes = new BindableCollection<AppDataVM>(resultItems);
            }

            if (this.AppTypes.Count == 0)
            {
                DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult();
            }
            else
            {
                DataManageVM.Instance.SelectedDataTypeView = new AppDataTypeView() { DataContext = this };
            }
        }


        private RelayCommand _clearSearchKeyCommand;

        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                return this._clearSearchKeyCommand ?? (this._clearSearchKeyCommand = new RelayCommand(this.ClearSearchKey));
            }
        }

        /// <summary>
        /// Only resets SearchKey; AppTypes changes only when TextChangeFilterCommand runs again.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = String.Empty;
        }
    }
}
