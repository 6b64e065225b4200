/*
 * Keeps one shared view model for calculator history records, with a full source list (FilterList)
 * and a bindable Items collection shown by the view. Items is refilled from FilterList by text
 * search or by the selected filter option, and the view's group check states are refreshed
 * afterwards. IsRegistered caches a registration check against the current backup UUID from
 * DataSelectVM. CalculatorInfo is one record, grouped by the calendar day of its CreateTime.
 * Creating the instance builds the three filter options once.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using UltData.Helper;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Manager.Calculator;
using System.Data;

namespace UltData.ViewModels.Manager.Calculator
{
    public class CalculatorVM : ViewModelBase
    {
        private static readonly object _lockObj = new object();
        private static CalculatorVM _instance;

        /// <summary>
        /// Double-checked locking creates one instance and runs InitFilterList once, right after
        /// construction.
        /// </summary>
        public static CalculatorVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new CalculatorVM();
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// When set, each text filter pass refreshes the view's item and group check states.
        /// </summary>
        public UltData.Views.Manager.Calculator.Calculator _view;
        /// <summary>
        /// The UUID that _isRegistered was last computed for; null forces the next read of
        /// IsRegistered to query again.
        /// </summary>
        private string uuid;
        private bool _isRegistered;

        public bool HasDeleteData
        {
            get
            {
                return true;
            }
        }

        public bool CanPrintData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The getter returns the cached value while the backup UUID is unchanged. When the UUID
        /// changes, it queries RegisterLimitHelper.isRegDeviceLimit and flips _isRegistered to
        /// match, without raising PropertyChanged.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                else
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                        _isRegistered = !_isRegistered;

                    return _isRegistered;
                }
            }
            // Clearing uuid means a value set here lasts only until the next read, which replaces
            // it with the helper's result for the current UUID. PropertyChanged is raised only
            // when the value actually changes.
            set
            {
                uuid = null;

                if (_isRegistered == value)
                {
                    return;
                }

                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }

        public bool IsAnalysisCompleted { get; set; }

        public List<Manager.Photos.FilterModel> FiltersItems { get; set; }

        public Manager.Photos.FilterModel SelectedFilterItem { get; set; }

        private string _searchKey = string.Empty;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }

        private bool? _isAllChecked = false;
        public bool? IsAllChecked
        {
            get
            {
                return _isAllChecked;
            }

            set
            {
                if (_isAllChecked == value)
                {
                    return;
                }

                _isAllChecked = value;
                RaisePropertyChanged("IsAllChecked");
            }
        }

        /// <summary>
        /// The unfiltered record set; Items is always rebuilt from this list and never edited in
        /// place by the filters.
        /// </summary>
        public List<CalculatorInfo> FilterList { get; set; } = new List<CalculatorInfo>();

        private AppService.VVM.BindableCollection<CalculatorInfo> _items = new AppService.VVM.BindableCollection<CalculatorInfo>();
        public AppService.VVM.BindableCollection<CalculatorInfo> Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
                RaisePropertyChanged("Items");
            }
        }

        private TS.MvvmLight.Command.RelayCommand _textChangeFilterCommand;
        public TS.MvvmLight.Command.RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (this._textChangeFilterCommand == null)
                {
                    this._textChangeFilterCommand = new TS.MvvmLight.Command.RelayCommand(TextChangeFilter);
                }

                return this._textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Rebuilds Items from FilterList. An empty key copies every record. Otherwise a record is
        /// kept when any of five text fields contains the key, as an ordinal, case-sensitive match.
        /// For example, the key "12" keeps a record whose InputValue is "12+3".
        /// </summary>
        private void TextChangeFilter(object para)
        {
            Items.Clear();

            if (string.IsNullOrEmpty(SearchKey))
            {
                Items.AddRange(FilterList, -1);
            }
            else
            {
                var tlist = FilterList.Where(x => x.GroupName.Contains(SearchKey) || x.ResultValue.Contains(SearchKey) || x.InputValue.Contains(SearchKey) || x.InputUnit.Contains(SearchKey) || x.ResultUnit.Contains(SearchKey)).ToList();
                Items.AddRange(tlist, -1);
            }
            // Check states are recomputed after the item set changes, so group and select-all
            // boxes reflect only the records now shown.
            if (_view != null)
            {
                _view.group.UpdateAllChecked();
                _view.group.UpdateAllGroupChecked();
            }
        }

        private TS.MvvmLight.Command.RelayCommand _clearSearchKeyCommand;
        public TS.MvvmLight.Command.RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (this._clearSearchKeyCommand == null)
                {
                    this._clearSearchKeyCommand = new TS.MvvmLight.Command.RelayCommand(ClearSearchKey);
                }

                return this._clearSearchKeyCommand;
            }
        }

        /// <summary>
        /// Only clears the text; Items is not refiltered until TextChangeFilter runs again.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            this.SearchKey = string.Empty;
        }

        private TS.MvvmLight.Command.RelayCommand _selectionFilterCommand;
        public TS.MvvmLight.Command.RelayCommand SelectionFilterCommand
        {
            get
            {
                if (this._selectionFilterCommand == null)
                {
                    this._selectionFilterCommand = new TS.MvvmLight.Command.RelayCommand(SelectionFilter, o => o != null);
                }

                return this._selectionFilterCommand;
            }
        }

        /// <summary>
        /// Always empties Items first. Filter type "1" leaves the list empty, while "0" and "2"
        /// both rerun the text filter and so show the same records.
        /// </summary>
        private void SelectionFilter(object para)
        {
            var tpara = para as Manager.Photos.FilterModel;
            Items?.Clear();

            if (tpara.FilterType != "1")
            {
                TextChangeFilter(null);
            }
        }

        /// <summary>
        /// Builds the three options with localized names ("0", "1", "2") and selects the first,
        /// "0", as the default.
        /// </summary>
        private void InitFilterList()
        {
            if (this.FiltersItems == null)
            {
                this.FiltersItems = new List<Manager.Photos.FilterModel>();
            }
            else
            {
                this.FiltersItems.Clear();
            }

            this.FiltersItems.Add(new Manager.Photos.FilterModel { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            this.FiltersItems.Add(new Manager.Photos.FilterModel { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            this.FiltersItems.Add(new Manager.Photos.FilterModel { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });
            this.SelectedFilterItem = this.FiltersItems.First();
        }
    }

    /// <summary>
    /// One calculator history record shown as a grouped sub-item. Its group key comes from the date
    /// part of CreateTime, so records created on the same calendar day share one group.
    /// </summary>
    public class CalculatorInfo : ViewModelBase, TS.ControlLibV2.Interfaces.IGroupSubItem
    {
        private bool? _isSelected = false;
        public bool? IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        public string ResultValue { get; set;}
        public string Mode { get; set; }
        public string InputValue { get; set; }
        /// <summary>
        /// 计算日期
        /// </summary>
        public DateTime CreateTime { get; set; }

        public string InputUnit { get; set; }

        public string ResultUnit { get; set; }

        /// <summary>
        /// Computed from CreateTime.Date as "yyyy-MM-dd" text; the empty setter discards any
        /// assigned value. Because the text search also matches this string, a key such as "-"
        /// matches every record.
        /// </summary>
        public string GroupName
        {
            get { return TimeHelper.ToStr(this.CreateTime.Date, "yyyy-MM-dd"); }
            set { }
        }

        public TS.ControlLibV2.Enums.GroupSubItemType Type { get; set; }
    }
}
