/*
 * Holds the Viber call-history list for the data manager: the full record list, the filtered
 * collection shown on screen, the filter menu, the search text and the selection state. It is used
 * as a process-wide singleton. Selection commands update both the item flags and the matching
 * ViberCall entry in DataManageVM, so the overall selection state stays in step. The two filter
 * commands clear the visible list on the calling thread and then run the same filtering on a
 * background task. That task posts the new Items collection, and the choice between the result
 * view and the no-result view, back to the UI dispatcher. IsRegistered caches a registration check
 * for each backup UUID.
 */
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Call
{
    public class ViberCallVM : ViewModelBase
    {
        #region 属性

        /// <summary>
        /// Backing field for SearchKey. It starts empty, which the filters treat as no search;
        /// ViberCallFilterList below is the full source list, and Items is the filtered collection
        /// that gets replaced on each pass.
        /// </summary>
        private string _searchKey = string.Empty;
        /// <summary>
        /// Viber通话记录过滤项
        /// </summary>
        public List<ViberCallModel> ViberCallFilterList { get; set; } = new List<ViberCallModel>();
        
        /// <summary>
        /// Viber通话记录列表
        /// </summary>
        public ObservableCollection<ViberCallModel> Items { get; set; } = new ObservableCollection<ViberCallModel>();

        /// <summary>
        /// Guards only the first creation of the singleton; reads after that take no lock.
        /// </summary>
        private static readonly object _lockObj = new object();

        private static ViberCallVM _instance;
        /// <summary>
        /// Double-checked creation. InitFilterList runs inside the lock after _instance is
        /// assigned, so its own reads of Instance see the new object and return without creating
        /// another one.
        /// </summary>
        public static ViberCallVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ViberCallVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Always false, so no deleted-data state is reported for Viber calls.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Always false, so printing is never offered for this list.
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                return false;
            }
        }

        #region 授权相关

        /// <summary>
        /// 该uuid是否授权过
        /// </summary>
        private string uuid;

        /// <summary>
        /// Last registration result, cached for the UUID held in uuid.
        /// </summary>
        private bool _isRegistered;
        public bool IsRegistered
        {
            get
            {
                // While the current backup UUID matches the one last checked, the cached flag is
                // returned without calling RegisterLimitHelper again.
                if (uuid == DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return _isRegistered;
                }

                // On a new UUID the helper is queried once and the cached flag is flipped to
                // match. For example, cached true with the helper now returning false gives false.
                // This path raises no change notification.
                uuid = DataSelectVM.Instance.iTunesBackupUUID;
                if (_isRegistered != RegisterLimitHelper.isRegDeviceLimit(uuid))
                {
                    _isRegistered = !_isRegistered;
                }
                return _isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get query the helper again, which can replace the
                // value set here. The exception is when the current backup UUID is itself null,
                // because then the cached value is returned.
                uuid = null;

                // Notifies only when the value actually changes.
                if (_isRegistered == value)
                {
                    return;
                }
                _isRegistered = value;
                RaisePropertyChanged("IsRegistered");
            }
        }
        #endregion

        /// <summary>
        /// 分析是否完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// Filled with three entries by InitFilterList when the singleton is created.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }
        
        /// <summary>
        /// Set to the show-all entry by InitFilterList.
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }
        
        /// <summary>
        /// Setting the text only notifies. Filtering happens when a filter command runs and reads
        /// this value.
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
        
        /// <summary>
        /// Set by SetDataCheckedCommand, and kept apart from each record's IsSelected check state.
        /// </summary>
        public ViberCallModel SelectedItem { get; set; }

        /// <summary>
        /// 选择类型
        /// </summary>
        private DataSelectedType _selectedType = DataSelectedType.UnSelect;
        /// <summary>
        /// Check state of the whole list, kept in step with the ViberCall entry in DataManageVM by
        /// SelectAll and SelectData.
        /// </summary>
        public DataSelectedType SelectedType
        {
            get { return _selectedType; }
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
            }
        }

        #endregion


        #region 构造函数
        /// <summary>
        /// Empty. An instance built directly has no filter menu, because InitFilterList only runs
        /// when Instance creates the singleton.
        /// </summary>
        public ViberCallVM()
        {

        }

        #endregion

        #region 命令

        #region Set data

        /// <summary>
        /// Set data Command
        /// </summary>
        private RelayCommand _setDataCheckedCommand;
        public RelayCommand SetDataCheckedCommand
        {
            get
            {
                if (_setDataCheckedCommand == null)
                {
                    // Created on first access and reused afterwards. It has no CanExecute test, so
                    // any parameter is passed through.
                    _setDataCheckedCommand = new RelayCommand(SelectItem);
                }
                return _setDataCheckedCommand;
            }
        }

        /// <summary>
        /// Select Item
        /// </summary>
        /// <param name="para"></param>
        private void SelectItem(object para)
        {
            // A parameter that is not a ViberCallModel sets SelectedItem to null.
            var viberCallModel = para as ViberCallModel;
            SelectedItem = viberCallModel;
        }
        #endregion

        #region 全选
        /// <summary>
        /// 全选
        /// </summary>
        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // CanExecute requires a non-null parameter, which SelectAll expects to be this
                    // view model.
                    _selectAllCommand = new RelayCommand(SelectAll, o => o != null);
                }
                return _selectAllCommand;
            }
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="para"></param>
        private void SelectAll(object para)
        {
            // Works on the view model passed in rather than on this one. It changes IsSelected on
            // every record in ViberCallFilterList, including records hidden by the current filter.
            var viberVM = para as ViberCallVM;
            // This toggles between all and none. A PartSelect state is handled like none, so every
            // item gets selected.
            if (viberVM.SelectedType == DataSelectedType.AllSelect)
            {
                viberVM.SelectedType = DataSelectedType.UnSelect;
                foreach (var item in viberVM.ViberCallFilterList)
                {
                    // The type test also skips null entries.
                    if (item is ViberCallModel itemModel)
                        itemModel.IsSelected = false;
                }
            }
            else if (viberVM.SelectedType == default(DataSelectedType) || viberVM.SelectedType == DataSelectedType.UnSelect || viberVM.SelectedType == DataSelectedType.PartSelect)
            {
                viberVM.SelectedType = DataSelectedType.AllSelect;
                foreach (var item in viberVM.ViberCallFilterList)
                {
                    if (item is ViberCallModel itemModel)
                        itemModel.IsSelected = true;
                }
            }
            // Copies the new state to the ViberCall entry in DataManageVM, so both places report
            // the same selection.
            DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.ViberCall).SelectedType = viberVM.SelectedType;
            Common.SelectAllSelecteCtlType();
        }
        #endregion


        #region 勾选
        /// <summary>
        /// 勾选 Command
        /// </summary>
        private RelayCommand _checkedCommand;
        public RelayCommand CheckedCommand
        {
            get
            {
                if (_checkedCommand == null)
                {
                    // Has no CanExecute test; SelectData expects the clicked ViberCallModel as its
                    // parameter.
                    _checkedCommand = new RelayCommand(SelectData);
                }
                return _checkedCommand;
            }
        }
        private void SelectData(object para)
        {
            var item = para as ViberCallModel;
            // Toggles the clicked record before the counts below are taken, so the counts include
            // this change.
            if (item.IsSelected == true)
            {
                item.IsSelected = false;
            }
            else
            {
                item.IsSelected = true;
            }
           
            // Counts run over the singleton's full list, not just the visible Items. For example,
            // 5 records with 2 selected give PartSelect, 5 selected give AllSelect and 0 selected
            // give UnSelect. With an empty list both counts equal 0, so the first branch wins and
            // AllSelect is set.
            var thisData = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.ViberCall);
            int seCount = Instance.ViberCallFilterList.Count(x => x.IsSelected == true);
            int unCount = Instance.ViberCallFilterList.Count(x => x.IsSelected != true);
            int count = Instance.ViberCallFilterList.Count;

            if (seCount == count)
            {
                // 全选
                thisData.SelectedType = DataSelectedType.AllSelect;
                // DataManageVM's entry and this list's SelectedType always receive the same state.
                Instance.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unCount == count)
            {
                // 未选
                thisData.SelectedType = DataSelectedType.UnSelect;
                Instance.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                // 件选
                thisData.SelectedType = DataSelectedType.PartSelect;
                Instance.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }
        #endregion

        #region 过滤显示
        /// <summary>
        /// 过滤显示 Command
        /// </summary>
        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // CanExecute needs a non-null parameter, which is expected to be a
                    // FilterModel.
                    _selectionFilterCommand = new RelayCommand(SelectionFilter, o => o != null);
                }
                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// 文本改变过滤显示
        /// </summary>
        /// <param name="para"></param>
        private void SelectionFilter(object para)
        {
            var itemModel = para as FilterModel;
            // Clears on the calling thread straight away, so the list is empty while the
            // background filter runs. If there is no filter or no data, it stays empty and no view
            // change is made.
            Items?.Clear();
            if (itemModel == null || ViberCallFilterList == null || ViberCallFilterList.Count == 0)
                return;
            // The filter type and search text are copied before the task starts, so edits made
            // while it runs do not affect this pass.
            var filter = itemModel.FilterType;
            var searchKey = SearchKey;

            // Runs the filtering off the UI thread; all UI changes are posted back through the
            // dispatcher.
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// 按过滤类型过滤内容
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="searchKey"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void OnSelectionFilter(string filter, string searchKey)
        {
            // The Synchronized attribute locks on this instance, so this method and
            // OnTextChangeFilter never run at the same time on one view model. The dispatcher work
            // they post still runs later on the UI thread. Any exception inside is swallowed, and
            // the steps after the point where it was thrown are not posted.
            try
            {
                var count = 0;
                // Filter codes: "0" shows all records, "1" shows deleted records only and "2"
                // shows existing records only. Any other code posts no Items and leaves count at
                // 0, so the no-result view is shown.
                if (string.IsNullOrEmpty(searchKey))
                {
                    //添加项目前，需要清空记录
                    if (filter.Equals("0"))
                    {
                        // count is taken here on the worker thread. The new collection copies
                        // ViberCallFilterList later, when the dispatcher runs.
                        count = ViberCallFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(ViberCallFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // The Where query is lazy. count enumerates it now, and the posted lambda
                        // enumerates it again on the UI thread against the list as it is at that
                        // time.
                        var tempItems = ViberCallFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ViberCallFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                }
                else
                {
                    //根据搜索框的内容过滤
                    var datas = ViberCallFilterList.Where(x => x.Name.ToLower().Contains(searchKey.ToLower()) ||
                                                      x.Number.ToLower().Contains(searchKey.ToLower()) ||
                                                      x.DateTime.ToStr().Contains(searchKey.ToLower()) ||
                                                      x.CallType.ToLower().Contains(searchKey.ToLower())||
                                                      x.Duration.ToLower().Contains(searchKey.ToLower()));
                    // The datas query above lowercases both sides for name, number, call type and
                    // duration. For the date, the text from ToStr is compared with the lowered
                    // key. For example, the key "Out" becomes "out" and matches a CallType of
                    // "Outgoing". The deleted or existing filter is then applied on top of those
                    // matches.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                }
                // Posted after the Items assignment at the same priority, so the dispatcher runs
                // it afterwards. Zero matches swap in the no-result view bound to the singleton;
                // otherwise a new ViberCallView is shown.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    //搜索无结果
                    if (count == 0)
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult() { DataContext = ViberCallVM.Instance };
                    else
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.Call.ViberCallView();
                });
            }
            catch (Exception) { }
        }
        #endregion

        #region 文本搜索框改变  过滤显示
        /// <summary>
        /// 文本搜索框改变过滤显示 Command
        /// </summary>
        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Same CanExecute rule as the selection filter.
                    _textChangeFilterCommand = new RelayCommand(TextChangeFilter, o => o != null);
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// 文本搜索框改变过滤显示
        /// </summary>
        /// <param name="para"></param>
        private void TextChangeFilter(object para)
        {
            var itemModel = para as FilterModel;
            // Same preparation as SelectionFilter: clear the list, stop when there is nothing to
            // filter, copy the filter and search text, then filter on a background task.
            Items?.Clear();
            if (itemModel == null || ViberCallFilterList == null || ViberCallFilterList.Count == 0)
                return;
            var filter = itemModel.FilterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// 按文本搜索框内容过滤内容
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="searchKey"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        void OnTextChangeFilter(string filter, string searchKey)
        {
            // Same logic as OnSelectionFilter, and it takes the same instance lock. A filter pass
            // started by typing therefore waits for one started from the filter menu, and the
            // reverse.
            try
            {
                var count = 0;
                // An empty search text means only the filter code decides which records are shown.
                if (string.IsNullOrEmpty(searchKey))
                {
                    //添加项目前，需要清空记录
                    if (filter.Equals("0"))
                    {
                        count = ViberCallFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(ViberCallFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = ViberCallFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ViberCallFilterList.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                }
                else
                {
                    //根据搜索框的内容过滤
                    var datas = ViberCallFilterList.Where(x => x.Name.ToLower().Contains(searchKey.ToLower()) ||
                                                      x.Number.ToLower().Contains(searchKey.ToLower()) ||
                                                      x.DateTime.ToStr().Contains(searchKey.ToLower()) ||
                                                      x.CallType.ToLower().Contains(searchKey.ToLower()) ||
                                                      x.Duration.ToLower().Contains(searchKey.ToLower()));
                    // The deleted or existing filter narrows the text matches exactly as in
                    // OnSelectionFilter.
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == true);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted == false);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            //存储过滤显示数据
                            Items = new ObservableCollection<ViberCallModel>(tempItems);
                        });
                    }
                }
                // As in the selection filter, this runs after the posted Items assignment, so the
                // chosen view matches the count computed above.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    //搜索无结果
                    if (count == 0)
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult() { DataContext = ViberCallVM.Instance };
                    else
                        DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.Call.ViberCallView();
                });
            }
            catch (Exception) { }
        }
        #endregion

        #region 清除搜索文本
        /// <summary>
        /// 清除搜索文本
        /// </summary>
        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                {
                    // Has no CanExecute test, so the command is always enabled.
                    _clearSearchKeyCommand = new RelayCommand(ClearSearchKey);
                }
                return _clearSearchKeyCommand;
            }
        }
        /// <summary>
        /// 清除搜索文本
        /// </summary>
        /// <param name="para"></param>
        private void ClearSearchKey(object para)
        {
            // Only resets the text and notifies; this method runs no filter itself.
            SearchKey = string.Empty;
        }
        #endregion
        #endregion

        #region Method

        /// <summary>
        /// 初始化过滤器菜单项
        /// </summary>
        private void InitFilterList()
        {
            // Called from Instance while the lock is held. It reads Instance, which is already
            // assigned, so it changes the singleton. Clearing first stops a repeated call from
            // adding duplicate entries.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }
            // FilterType values "0", "1" and "2" are the codes that the filter methods branch on;
            // the display names come from the language service.
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "0",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll")
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "1",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted")
            });
            Instance.FiltersItems.Add(new FilterModel()
            {
                FilterType = "2",
                FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted")
            });
            // Makes show-all the first selection. This raises no change notification.
            SelectedFilterItem = FiltersItems.First();
        }
        #endregion
    }
}
