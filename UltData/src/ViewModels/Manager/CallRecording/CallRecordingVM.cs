/*
 * Backs the device-manager screen for call recordings, holding its records as NoteModel items.
 * Filtered source data sits in NoteFilterList, and the bound Items collection is rebuilt from it
 * by two filter commands. Each filter command clears Items, then runs the filtering on a
 * background task and switches the shown view on the UI dispatcher depending on whether anything
 * matched. Check-box commands change the IsSelected flags on the items and push an all, none or
 * partial state to the CallRecording entry in DataManageVM. The class is reached only through a
 * lazily created singleton, which fills the filter options once on creation.
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using TS.MvvmLight.Command;
using UltData.Helper;
using UltData.Enum;
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Photos;
using System.Runtime.CompilerServices;

namespace UltData.ViewModels.Manager.CallRecording
{
    /// <summary>
    /// 设备管理 通话记录的视图模型
    /// </summary>
    public class CallRecordingVM : ViewModelBase
    {
        #region Singleton
        // 单例模式
        private static CallRecordingVM _instance;
        private static readonly object _lockObj = new object();
        public static CallRecordingVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // Double-checked locking: the outer test skips the lock once the instance
                        // exists, and this inner test stops a second thread that waited on the
                        // lock from building another instance.
                        if (_instance == null)
                        {
                            _instance = new CallRecordingVM();
                            // Runs after _instance is assigned because InitFilterList reads
                            // Instance; at this point that getter returns the new object instead
                            // of entering this branch again.
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        public bool HasDeleteData { get { return true; } }
        public bool CanPrintData { get { return false; } }
        private string uuid;
        private bool _isRegistered = false;
        public bool IsRegistered
        {
            get
            {
                // The registration result is cached per backup UUID, so the helper is queried only
                // when DataSelectVM reports a different UUID from the last read.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }
                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                // Instead of assigning the helper's result, the cached flag is flipped when it
                // differs, which leaves it equal to that result; no change notification is raised
                // on this path.
                if (_isRegistered != Helper.RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing the cached UUID makes the next read query the helper again, so a value
                // set here holds only until the getter runs.
                uuid = null;
                // A change notification is raised only when the value actually changes.
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        /// <summary>
        /// 是否解析完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        #region 条件查询

        /// <summary>
        /// 过滤的数据源
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        /// <summary>
        /// 选中的数据
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }

        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }
        private string _searchKey = string.Empty;

        /// <summary>
        /// 过滤后的总备忘录数据
        /// </summary>
        public List<NoteModel> NoteFilterList { get; set; } = new List<NoteModel>();
        #endregion

        #region 列表数据
        /// <summary>
        /// 备忘录数据
        /// </summary>
        public BindableCollection<NoteModel> Items { get; set; } = new BindableCollection<NoteModel>();
        #endregion

        #region 选中状态
        NoteModel _selectedItem;
        /// <summary>
        /// 选中项
        /// </summary>
        public NoteModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }
        private bool? _isAllSelected = false;
        /// <summary>
        /// 全选
        /// </summary>
        public bool? IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                _isAllSelected = value;
                RaisePropertyChanged("IsAllSelected");
            }
        }
        /// <summary>
        /// 选择对应的item
        /// </summary>
        RelayCommand _selectItemCommand;
        public RelayCommand SelectItemCommand
        {
            get
            {
                if (_selectItemCommand == null)
                {
                    _selectItemCommand = new RelayCommand(SelectItem);
                }
                return _selectItemCommand;
            }
        }
        /// <summary>
        /// Null parameters are ignored; a parameter that is not a NoteModel becomes null through
        /// the as-cast and clears the selection.
        /// </summary>
        private void SelectItem(object para)
        {
            if (para == null) { return; }
            var temp = para as Note.NoteModel;
            SelectedItem = temp;
        }

        /// <summary>
        /// 选中项切换
        /// </summary>
        public TS.MvvmLight.Command.RelayCommand AllCheckedCmd
        {
            get
            {
                // A new command object is created on every read of this property, unlike the
                // cached commands elsewhere in the class.
                return new TS.MvvmLight.Command.RelayCommand(AllChecked);
            }
        }
        private void AllChecked()
        {
            // Only an explicit true counts as checked, so both false and the indeterminate null
            // clear every item's IsSelected.
            var ischecked = object.Equals(true, IsAllSelected);
            foreach (var session in Items)
            {
                session.IsSelected = ischecked;
            }
            //推送选中状态
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CallRecording).SelectedType =
                (Object.Equals(true, IsAllSelected) ? DataSelectedType.AllSelect : object.Equals(false, object.Equals(true, IsAllSelected)) ? DataSelectedType.UnSelect : DataSelectedType.PartSelect);
            // Called after the CallRecording entry's state is updated, so that Common works from
            // the new value.
            Common.SelectAllSelecteCtlType();
        }

        RelayCommand _selectAllCommand;
        /// <summary>
        /// 选择全部
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // The command can run only with a non-null parameter, which SelectAll expects
                    // to be this view model.
                    _selectAllCommand = new RelayCommand(SelectAll, o => { return o != null; });
                }
                return _selectAllCommand;
            }
        }
        private void SelectAll(object para)
        {
            var m = para as CallRecordingVM;
            // The state toggles: true becomes false and clears every item, while false or null
            // becomes true and selects every item.
            if (object.Equals(true, m.IsAllSelected))
            {
                m.IsAllSelected = false;
                foreach (var session in m.Items)
                {
                    // Every element of Items is already a NoteModel, so the pattern test passes
                    // for each one and only binds it to c.
                    if (session is NoteModel c)
                    {
                        c.IsSelected = false;
                    }
                }
            }
            else
            {
                m.IsAllSelected = true;
                foreach (var session in m.Items)
                {
                    if (session is NoteModel c)
                    {
                        c.IsSelected = true;
                    }
                }
            }
            //推送选中状态
            DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CallRecording).SelectedType =
                (Object.Equals(true, m.IsAllSelected) ? DataSelectedType.AllSelect : object.Equals(false, object.Equals(true, m.IsAllSelected)) ? DataSelectedType.UnSelect : DataSelectedType.PartSelect);
            Common.SelectAllSelecteCtlType();
        }

        RelayCommand _checkedCommand;
        /// <summary>
        /// 选择数据
        /// </summary>
        public RelayCommand CheckedCommand
        {
            get
            {
                if (_checkedCommand == null)
                {
                    _checkedCommand = new RelayCommand(SelectData);
                }
                return _checkedCommand;
            }
        }
        /// <summary>
        /// 选中项切换
        /// </summary>
        private void SelectData(object para)
        {
            //推送选中状态
            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CallRecording);
            // Counts come from NoteFilterList, not from the visible Items, so items hidden by a
            // filter still count. Example: 5 records with 2 selected give 2 and 3, neither equals
            // 5, so the result is PartSelect with IsAllSelected set to null.
            var selectedCount = NoteFilterList.Count(x => x.IsSelected == true);
            var unSelectedCount = NoteFilterList.Count(x => x.IsSelected == false);
            var filterListcount = NoteFilterList.Count;
            // An empty list gives 0 == 0 on this first test, so it is reported as AllSelect.
            if (selectedCount == filterListcount)
            {
                model.SelectedType = DataSelectedType.AllSelect;
                IsAllSelected = true;
            }
            else if (unSelectedCount == filterListcount)
            {
                model.SelectedType = DataSelectedType.UnSelect;
                IsAllSelected = false;
            }
            else
            {
                model.SelectedType = DataSelectedType.PartSelect;
                IsAllSelected = null;
            }
            // Runs after the CallRecording entry is updated so Common works from the final state.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 筛选
        RelayCommand _selectionFilterCommand;
        /// <summary>
        /// 条件筛选
        /// </summary>
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // The command needs a non-null parameter; SelectionFilter expects it to be the
                    // chosen FilterModel.
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, o => { return o != null; });
                }
                return _selectionFilterCommand;
            }
        }
        /// <summary>
        /// 条件筛选
        /// </summary>
        /// <param name="para"></param>
        private void SelectionFilter(object para)
        {
            var temp = para as FilterModel;
            // Items is emptied on the calling thread before the background filter runs, so with no
            // filter or no source data the list simply stays empty.
            Items?.Clear();
            if (temp == null || NoteFilterList == null || NoteFilterList.Count == 0)
            {
                return;
            }
            //异步过滤，防止界面卡死
            var filter = temp.FilterType;
            // The filter type and search key are copied before the task starts, so text typed
            // during the run does not change which filter it applies.
            var searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Synchronized takes a lock on this instance, so filter runs started close together
        /// execute one at a time instead of interleaving their Clear and AddRange calls on Items.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    // Filter types match the options built in InitFilterList: "0" keeps all
                    // records, "1" only deleted ones, "2" only ones not deleted. Any other value
                    // leaves Items empty and count at 0.
                    if (filter.Equals("0"))
                    {
                        count = NoteFilterList.Count;
                        Items.Clear();
                        Items.AddRange(NoteFilterList);
                    }
                    else if (filter.Equals("1"))
                    {
                        var d = NoteFilterList.Where(x => x.IsDeleted == true);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                    else if (filter.Equals("2"))
                    {
                        var d = NoteFilterList.Where(x => x.IsDeleted != true);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                }
                else
                {
                    // The search ignores letter case. A record matches if its title contains the
                    // key, if its DateTime formatted by TimeHelper.ToStr contains the lower-cased
                    // key, or if any of its NoteItems' content contains it.
                    var list = NoteFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) || x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));
                    if (filter.Equals("0"))
                    {
                        count = list.Count();
                        Items.Clear();
                        Items.AddRange(list);
                    }
                    else if (filter.Equals("1"))
                    {
                        var d = list.Where(x => x.IsDeleted == true);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                    else if (filter.Equals("2"))
                    {
                        var d = list.Where(x => x.IsDeleted != true);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                }
                // Views are created on the UI thread through the dispatcher, since this method
                // runs on a worker task.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // No matches shows the SearchWithNoResult view bound to this singleton;
                    // otherwise a new CallRecordingView is created.
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.CallRecording.CallRecordingView();
                    }
                });
            }
            catch (Exception) { }
        }
        #endregion

        #region 搜索

        RelayCommand _textChangeFilterCommand;
        /// <summary>
        /// 搜索框文本发生变化时的筛选
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Like SelectionFilterCommand, this can run only with a non-null parameter,
                    // expected to be the current FilterModel.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => { return o != null; });
                }
                return _textChangeFilterCommand;
            }
        }
        /// <summary>
        /// 搜索框文本发生变化时的筛选
        /// </summary>
        /// <param name="para"></param>
        private void TextChangeFilter(object para)
        {
            var temp = para as FilterModel;
            // Emptied here for the same reason as in SelectionFilter: an early return leaves the
            // list blank.
            Items?.Clear();
            if (temp == null || NoteFilterList == null || NoteFilterList.Count == 0)
            {
                return;
            }
            //异步过滤，防止界面卡死
            var filter = temp.FilterType;
            // SearchKey is read now, so the run uses the text the box held when it was started.
            var searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }
        /// <summary>
        /// Shares the instance lock with OnSelectionFilter, so a search run and a filter-option run
        /// never touch Items at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                var count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = NoteFilterList.Count;
                        Items.Clear();
                        Items.AddRange(NoteFilterList);
                    }
                    else if (filter.Equals("1"))
                    {
                        // IsDeleted is used directly here, which gives the same result as the ==
                        // true and != true tests in OnSelectionFilter.
                        var d = NoteFilterList.Where(x => x.IsDeleted);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                    else if (filter.Equals("2"))
                    {
                        var d = NoteFilterList.Where(x => !x.IsDeleted);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                }
                else
                {
                    // Uses the same case-insensitive match on title, formatted date or note
                    // content as OnSelectionFilter.
                    var list = NoteFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) || x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));
                    if (filter.Equals("0"))
                    {
                        count = list.Count();
                        Items.Clear();
                        Items.AddRange(list);
                    }
                    else if (filter.Equals("1"))
                    {
                        var d = list.Where(x => x.IsDeleted);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                    else if (filter.Equals("2"))
                    {
                        var d = list.Where(x => !x.IsDeleted);
                        count = d.Count();
                        Items.Clear();
                        Items.AddRange(d);
                    }
                }
                // Same view switch as OnSelectionFilter: the no-results view when count is 0,
                // otherwise the call recording list.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult { DataContext = Instance };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.CallRecording.CallRecordingView();
                    }
                });
            }
            catch (Exception) { }
        }

        RelayCommand _clearSearchKeyCommand;
        /// <summary>
        /// 清空
        /// </summary>
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                {
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                }
                return _clearSearchKeyCommand;
            }
        }
        private void ClearSearchKey(object para)
        {
            // Only the key is reset; Items is not rebuilt until a filter command runs again.
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// 过滤选项
        /// </summary>
        private void InitFilterList()
        {
            // Reads FiltersItems through Instance, which during construction is this same object,
            // since _instance is assigned before this call.
            if (Instance.FiltersItems == null)
            {
                FiltersItems = new List<FilterModel>();
            }
            else
            {
                FiltersItems.Clear();
            }

            //添加按选择筛选
            FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll") });
            FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted") });
            // The show-all option starts selected.
            SelectedFilterItem = FiltersItems.First();
        }
    }
}
