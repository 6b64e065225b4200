/*
 * Singleton view model for the notes manager page that filters, searches and selects notes.
 * NoteFilterList holds every loaded note, and Items is the bound subset that the filter commands
 * rebuild. The filter and search commands clear Items on the calling thread, copy the filter type
 * and search key, and run the filtering on a background task. That task then queues, through the
 * WPF dispatcher, the replacement of Items followed by a switch of the page view to NoteView or
 * SearchWithNoResult. The selection commands keep each note's IsSelected, this model's
 * SelectedType and the Notes entry in DataManageVM.DataTypeItems in step, then call
 * Common.SelectAllSelecteCtlType to refresh the shared select-all control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UltData.Enum;
using static AppService.Component.Components;
using AppService.VVM;
using TS.MvvmLight.Command;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;
using UltData.Views.Manager.Note;
using Application = System.Windows.Application;

namespace UltData.ViewModels.Manager.Note
{
    public class NoteVM : ViewModelBase
    {
        #region 对象实例

        /// <summary>
        /// Created on first access to Instance; every page command refers to this single object.
        /// </summary>
        private static NoteVM _instance;

        private static readonly object _lockObj = new object();

        /// <summary>
        /// NoteVM 实例
        /// </summary>
        public static NoteVM Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new NoteVM();
                            // _instance is assigned before InitFilterList runs, because that
                            // method reaches the object through Instance; the non-null test then
                            // returns it without recursing.
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region 原始数据，筛选数据，表格绑定数据

        /// <summary>
        /// The full loaded set of notes; selection counts in SelectData and all filtering read from
        /// this list, not from Items.
        /// </summary>
        public List<NoteModel> NoteFilterList { get; set; } = new List<NoteModel>();

        /// <summary>
        /// The filter methods replace this collection with a new instance on the dispatcher rather
        /// than editing it in place, except for the Clear at the start of each filter command.
        /// </summary>
        public BindableCollection<NoteModel> Items { get; set; } = new BindableCollection<NoteModel>();
        #endregion

        #region HeaderControl需要的属性

        /// <summary>
        /// Constant flags read by the header control: deleted data is always offered and printing
        /// never is.
        /// </summary>
        public bool HasDeleteData => true;
        public bool CanPrintData => false;

        /// <summary>
        /// The last backup UUID that the IsRegistered getter checked against RegisterLimitHelper.
        /// </summary>
        string uuid;
        bool _isRegistered = false;
        public bool IsRegistered
        {
            get
            {
                // The helper is queried again only when the selected backup UUID differs from the
                // cached one; flipping the flag when the two disagree makes _isRegistered equal to
                // the helper's result. The getter raises no change notification.
                if (uuid != DataSelectVM.Instance.iTunesBackupUUID)
                {
                    uuid = DataSelectVM.Instance.iTunesBackupUUID;
                    if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                        _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing the cached UUID makes the next get query the helper again, which can
                // replace the value set here, unless the current backup UUID is itself null.
                uuid = null;
                // Assigning the same value raises no notification.
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        /// <summary>
        /// 数据分析是否完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// 筛选项集合
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        /// <summary>
        /// 当前筛选项
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }

        /// <summary>
        /// Starts empty, so the first filter run takes the path with no search key.
        /// </summary>
        private string _searchKey = string.Empty;

        /// <summary>
        /// 当前搜索的内容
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
        #endregion

        #region 详情区域需要的属性

        /// <summary>
        /// 当前选中条目
        /// </summary>
        public NoteModel SelectedItem { get; set; }

        /// <summary>
        /// Set from the selected note's app_type in SelectItem, and raises a notification so the
        /// detail area can react.
        /// </summary>
        int _appType = 0;
        public int AppType
        {
            get { return _appType; }
            set
            {
                _appType = value;
                RaisePropertyChanged("AppType");
            }
        }
        #endregion

        #region 各种Command

        #region  选中事件命令

        private RelayCommand _selectItemCommand;

        /// <summary>
        /// 选中某一项命令
        /// </summary>
        public RelayCommand SelectItemCommand
        {
            // Commands are created on first access and then reused.
            get { return _selectItemCommand ?? (_selectItemCommand = new RelayCommand(SelectItem)); }
        }

        /// <summary>
        /// 选中某一项
        /// </summary>
        /// <param name="para"></param>
        private void SelectItem(object para)
        {
            // SelectedItem is assigned without a change notification; only AppType notifies.
            var item = para as NoteModel;
            SelectedItem = item;
            AppType = SelectedItem.Data.app_type;
        }
        #endregion

        #region  全部选中/取消全部选中
        private RelayCommand _selectAllCommand;

        /// <summary>
        /// 全部选中/取消命令
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            // CanExecute requires a non-null parameter, and SelectAll expects that parameter to be
            // this view model.
            get { return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, o => o != null)); }
        }

        /// <summary>
        /// 全部选中/取消选中
        /// </summary>
        private void SelectAll(object para)
        {
            var VM = para as NoteVM;
            // Acts as a toggle: AllSelect goes to UnSelect and clears each note, while PartSelect
            // or UnSelect goes to AllSelect and selects each note. Only the notes in Items, the
            // current filtered view, are changed, not the rest of NoteFilterList.
            if (VM.SelectedType == Enum.DataSelectedType.AllSelect)
            {
                VM.SelectedType = Enum.DataSelectedType.UnSelect;
                foreach (var item in VM.Items)
                {
                    if (item != null)
                        item.IsSelected = false;
                }
            }
            else if (VM.SelectedType == Enum.DataSelectedType.PartSelect || VM.SelectedType == Enum.DataSelectedType.UnSelect)
            {
                VM.SelectedType = Enum.DataSelectedType.AllSelect;
                foreach (var item in VM.Items)
                {
                    if (item != null)
                        item.IsSelected = true;
                }
            }

            // The Notes entry in the data-type list gets the same state before the shared
            // select-all control is refreshed.
            var itemType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.Notes);
            itemType.SelectedType = VM.SelectedType;
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 单个项选中/取消选中
        private RelayCommand _checkedCommand;

        /// <summary>
        /// 单个项选中/取消命令
        /// </summary>
        public RelayCommand CheckedCommand
        {
            get { return _checkedCommand ?? (_checkedCommand = new RelayCommand(SelectData)); }
        }

        /// <summary>
        /// 对某项进行选中/取消选中
        /// </summary>
        private void SelectData(object para)
        {
            // Flips the clicked note's selection before the totals are recounted.
            var item = para as NoteModel;
            if (item.IsSelected)
                item.IsSelected = false;
            else
                item.IsSelected = true;

            var itemType = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.Notes);
            // Counts run over NoteFilterList: with 10 notes, 3 selected gives PartSelect, 10 gives
            // AllSelect and 0 gives UnSelect. With an empty list, 0 selected equals 0 in total, so
            // the first branch sets AllSelect.
            var selectedCount = NoteVM.Instance.NoteFilterList.Count(x => x.IsSelected);
            var NoneSelected = NoteVM.Instance.NoteFilterList.Count(x => !x.IsSelected);
            var allCount = NoteVM.Instance.NoteFilterList.Count;
            if (selectedCount == allCount)
            {
                itemType.SelectedType = Enum.DataSelectedType.AllSelect;
                NoteVM.Instance.SelectedType = Enum.DataSelectedType.AllSelect;
            }
            else if (NoneSelected == allCount)
            {
                itemType.SelectedType = Enum.DataSelectedType.UnSelect;
                NoteVM.Instance.SelectedType = Enum.DataSelectedType.UnSelect;
            }
            else
            {
                itemType.SelectedType = Enum.DataSelectedType.PartSelect;
                NoteVM.Instance.SelectedType = Enum.DataSelectedType.PartSelect;
            }
            // Refreshes the shared select-all control after both states are set.
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 切换筛选
        private RelayCommand _selectionFilterCommand;

        /// <summary>
        /// 切换筛选命令
        /// </summary>
        public RelayCommand SelectionFilterCommand
        {
            get { return _selectionFilterCommand ?? (_selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null)); }
        }

        /// <summary>
        /// 切换筛选
        /// </summary>
        /// <param name="para"></param>
        private void SelectionFilter(object para)
        {
            // Items is emptied at once on the calling thread, so the list is blank until the
            // background result is applied.
            var filterItem = para as FilterModel;
            Items?.Clear();
            // With no filter or no loaded notes, it stops here: Items stays empty and the page
            // view is not switched.
            if (filterItem == null || NoteFilterList == null || !NoteFilterList.Any())
            {
                return;
            }

            // Copies the filter type and the search key now, so the background task works with the
            // values from the moment of the click.
            string filter = filterItem.FilterType;
            string searchKey = SearchKey;
            // The filtering runs off the UI thread; only the updates queued to the dispatcher
            // touch bound state.
            Task.Factory.StartNew(() => OnSelectionFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this instance, so this method and OnTextChangeFilter run one at a
        /// time, although each one only queues its UI updates and returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                var count = 0;
                // With no search key, filter "0" takes every note, "1" only deleted notes and "2"
                // only existing ones. Any other value leaves count at 0, so Items is not replaced
                // and the no-result view is shown.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = NoteFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(NoteFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The query is deferred: Count() walks it once here, and the dispatcher
                        // callback walks it again when it builds the collection.
                        var tempItems = NoteFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = NoteFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Matches when the lowered key appears in the lowered title, in the date text
                    // from TimeHelper.ToStr (which is not lowered), or in any item's lowered
                    // content. For example, the key "Meet" matches a note titled "Team meeting".
                    var datas = NoteFilterList.Where(x =>
                        x.Title.ToLower().Contains(searchKey.ToLower()) ||
                        TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) ||
                        x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));

                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                }

                // Queued after the Items update at the same dispatcher priority, so the dispatcher
                // runs it second and the view switch sees the new list.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        // The no-result view is bound to this view model.
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult()
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new NoteView();
                    }
                });
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region  输入关键字刷新筛选
        private RelayCommand _textChangeFilterCommand;

        /// <summary>
        /// 输入关键字刷新筛选命令
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get { return _textChangeFilterCommand ?? (_textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null)); }
        }

        /// <summary>
        /// 输入关键字刷新筛选
        /// </summary>
        /// <param name="para"></param>
        private void TextChangeFilter(object para)
        {
            // Takes the same steps as SelectionFilter: it clears Items, checks the input, copies
            // the filter and key, then filters on a background task.
            var filterItem = para as FilterModel;
            Items?.Clear();
            if (filterItem == null || NoteFilterList == null || !NoteFilterList.Any())
            {
                return;
            }

            string filter = filterItem.FilterType;
            string searchKey = SearchKey;
            Task.Factory.StartNew(() => OnTextChangeFilter(filter, searchKey), TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Shares the lock on this instance with OnSelectionFilter, so a search and a filter switch
        /// started close together run one after the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                // With no search key, the filter values "0", "1" and "2" select all, deleted or
                // existing notes, as in OnSelectionFilter.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = NoteFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(NoteFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = NoteFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = NoteFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // The same case-insensitive match on title, date text or item content as in
                    // OnSelectionFilter.
                    var datas = NoteFilterList.Where(x =>
                        x.Title.ToLower().Contains(searchKey.ToLower()) ||
                        TimeHelper.ToStr(x.DateTime).Contains(searchKey.ToLower()) ||
                        x.NoteItems.Any(y => y.Content.ToLower().Contains(searchKey.ToLower())));

                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new BindableCollection<NoteModel>(tempItems);
                        });
                    }
                }

                // Switches to NoteView when any note matched, otherwise to the no-result view; it
                // is queued after the Items update.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new SearchWithNoResult()
                        {
                            DataContext = Instance
                        };
                    }
                    else
                    {
                        DataManageVM.Instance.SelectedDataTypeView = new NoteView();
                    }
                });
            }
            catch (Exception e)
            {
            }
        }
        #endregion

        #region 清楚搜索关键字

        private RelayCommand _clearSearchKeyCommand;

        /// <summary>
        /// 清除搜索关键字外理命令
        /// </summary>
        public RelayCommand ClearSearchKeyCommand
        {
            get { return _clearSearchKeyCommand ?? (_clearSearchKeyCommand = new RelayCommand(ClearSearchKey)); }
        }

        /// <summary>
        /// 外理清除搜索关键字
        /// </summary>
        /// <param name="para"></param>
        private void ClearSearchKey(object para)
        {
            // Only resets the key and raises SearchKey; Items is not filtered again here.
            SearchKey = string.Empty;
        }
        #endregion
        #endregion

        #region 初始化

        /// <summary>
        /// 筛选项Items初始化
        /// </summary>
        private void InitFilterList()
        {
            // Safe to call again: an existing list is emptied before the three filters are added
            // back.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }

            // The FilterType strings "0", "1" and "2" are the values that the filter methods
            // compare against.
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "0",
                FilterName = LanSer.GetString("ListView_filter_ShowAll"),
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "1",
                FilterName = LanSer.GetString("ListView_filter_ShowDeleted"),
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "2",
                FilterName = LanSer.GetString("ListView_filter_ShowExisted"),
            });
            //初始化设置当前筛选项集合，刷新UI显示
            Instance.SelectedFilterItem = FiltersItems.First();
        }
        #endregion

        /// <summary>
        /// Starts as UnSelect and is written by SelectAll and SelectData, which also copy it to the
        /// Notes entry in DataManageVM.
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }
    }
}
