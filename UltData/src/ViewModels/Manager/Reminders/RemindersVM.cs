/*
 * Holds the reminder list for the data-management screen: the full list of RemindersModel items,
 * the filtered subset shown in the view, and the selection state. The filter and search commands
 * copy the current filter code and search key, then run a synchronized background pass over
 * ReminderFilterList. That pass rebuilds Items on the UI dispatcher and switches the shared
 * DataManageVM view to either the reminders view or a no-result view. The selection commands set
 * IsSelected on the items and mirror the combined AllSelect/PartSelect/UnSelect state onto the
 * Reminders entry of DataManageVM.DataTypeItems. Each RemindersModel fills its display fields on
 * the dispatcher and builds attachment thumbnails on a background task.
 */
using AppService.Component;
using AppService.VVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.ViewModels.Manager.Photos;
using static AppService.Component.Components;

namespace UltData.ViewModels.Manager.Reminders
{
    /// <summary>
    /// Process-wide singleton reached through Instance; several handlers read Instance rather than
    /// this, so they only behave as expected on that single object.
    /// </summary>
    public class RemindersVM : ViewModelBase
    {
        private string _searchKey = string.Empty;
        /// <summary>
        /// Source list for all filtering, searching and bulk selection; Items is only ever rebuilt
        /// from it, never the other way round.
        /// </summary>
        public List<RemindersModel> ReminderFilterList { get; set; } = new List<RemindersModel>();
        /// <summary>
        /// Displayed subset; each filter pass replaces this collection with a new one instead of
        /// editing it in place.
        /// </summary>
        public ObservableCollection<RemindersModel> Items { get; set; } = new ObservableCollection<RemindersModel>();
        private static readonly object _lockObj = new object();
        private static RemindersVM _instance = null;
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static RemindersVM Instance { 
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            // _instance is assigned before InitFilterList runs, so the Instance
                            // reads inside InitFilterList return this same object instead of
                            // entering creation again.
                            _instance = new RemindersVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            } 
        }

        /// <summary>
        /// 是否有删除数据
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                // Constant; no data is consulted.
                return true;
            }
        }

        /// <summary>
        /// 是否能打印数据
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                // Constant; printing is never offered for reminders.
                return false;
            }
        }

        private string uuid;
        private bool _isRegistered = false;

        /// <summary>
        /// 设备是否注册（发送数据到手机上）
        /// </summary>
        public bool IsRegistered
        {
            // Caches the registration result per backup UUID. The helper is queried again only
            // when DataSelectVM's current UUID differs from the one last seen. The getter raises
            // no change notification when the value moves.
            get
            {
                if (this.uuid == UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID)
                {
                    return this._isRegistered;
                }
                this.uuid = UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID;
                // Flipping when the cached value differs from the helper's answer leaves
                // _isRegistered equal to that answer.
                if (this._isRegistered != UltData.Helper.RegisterLimitHelper.isRegDeviceLimit(this.uuid))
                {
                    this._isRegistered = !this._isRegistered;
                }
                return this._isRegistered;
            }
            set
            {
                // Clearing uuid makes the next get query the helper again, so a value set here
                // holds only until the next read. The exception is when the current backup UUID is
                // itself null, because then the cache still matches.
                this.uuid = null;
                if (this._isRegistered == value)
                {
                    return;
                }
                this._isRegistered = value;
                base.RaisePropertyChanged("IsRegistered");
            }
        }

        /// <summary>
        /// 数据分析是否完成
        /// </summary>
        public bool IsAnalysisCompleted { get; set; }

        public List<FilterModel> FiltersItems { get; set; }
        public FilterModel SelectedFilterItem { get; set; }

        /// <summary>
        /// 当前选中的数据
        /// </summary>
        public RemindersModel SelectedItem { get; set; }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKey
        {
            get
            {
                return _searchKey;
            }
            set
            {
                _searchKey = value;
                base.RaisePropertyChanged("SearchKey");
            }
        }

        /// <summary>
        /// Starts unselected, which SelectAll treats as a request to select everything on its first
        /// use.
        /// </summary>
        Enum.DataSelectedType _selectedType = Enum.DataSelectedType.UnSelect;
        /// <summary>
        /// 选择状态枚举
        /// </summary>
        public Enum.DataSelectedType SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                _selectedType = value;
                base.RaisePropertyChanged(nameof(SelectedType));
            }
        }

        #region 命令

        private RelayCommand _selectItemCommand = null;
        /// <summary>
        /// 选择数据
        /// </summary>
        public RelayCommand SelectItemCommand
        {
            get
            {
                if (_selectItemCommand == null)
                {
                    // Only records which reminder was clicked; a parameter that is not a
                    // RemindersModel sets SelectedItem to null.
                    _selectItemCommand = new RelayCommand((para) => SelectItem(para));
                }
                return _selectItemCommand;
            }
        }

        private void SelectItem(object para)
        {
            RemindersModel device = para as RemindersModel;

            SelectedItem = device;
        }

        /// <summary>
        /// 全选/全不选命令
        /// </summary>
        private RelayCommand _selectAllCommand = null;
        /// <summary>
        /// 全选/全不选命令
        /// </summary>
        public RelayCommand SelectAllCommand
        {
            get
            {
                if (_selectAllCommand == null)
                {
                    // The command is disabled while its parameter is null; the parameter is
                    // expected to be this view model.
                    _selectAllCommand = new RelayCommand(new Action<object>(SelectAll), o => o != null);
                }
                return _selectAllCommand;
            }
        }

        /// <summary>
        /// 全选处理命令
        /// </summary>
        /// <param name="para"></param>
        private void SelectAll(object para)
        {
            // Bulk selection covers the whole ReminderFilterList, not only the items the current
            // filter shows, and null entries are skipped.
            RemindersVM RemindersVM = para as RemindersVM;

            // This toggles between AllSelect and UnSelect. A PartSelect state is handled like
            // UnSelect, so every item gets selected.
            if (RemindersVM.SelectedType == Enum.DataSelectedType.AllSelect)/*全选*/
            {
                RemindersVM.SelectedType = Enum.DataSelectedType.UnSelect;
                //全选设置为全不选
                foreach (var item in RemindersVM.ReminderFilterList)
                {
                    if (item != null)
                    {
                        item.IsSelected = false;
                    }
                }
            }
            // 若是未选，则设置为全选状态
            else if (RemindersVM.SelectedType == default(Enum.DataSelectedType) || RemindersVM.SelectedType == Enum.DataSelectedType.UnSelect || RemindersVM.SelectedType == Enum.DataSelectedType.PartSelect)
            {
                RemindersVM.SelectedType = Enum.DataSelectedType.AllSelect;
                //全选设置为全选
                foreach (var item in RemindersVM.ReminderFilterList)
                {
                    if (item != null)
                    {
                        item.IsSelected = true;
                    }
                }
            }

            //改变 全类型 的选择状态
            var item0 = UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Reminders);
            // The Reminders entry in DataManageVM's type list carries the same tri-state, and the
            // following Common call recomputes the selection state across all types from it.
            item0.SelectedType = RemindersVM.SelectedType;
            //改变 全类型 的选择状态

            UltData.ViewModels.Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _checkedCommand = null;
        public RelayCommand CheckedCommand
        {
            get
            {
                if (_checkedCommand == null)
                {
                    // Fires without a can-execute check, so the parameter must be the clicked
                    // RemindersModel.
                    _checkedCommand = new RelayCommand(new Action<object>(SelectData));
                }
                return _checkedCommand;
            }
        }

        private void SelectData(object para)
        {
            RemindersModel RemindersModelModel = para as RemindersModel;

            // Inverts the clicked item's selection before recounting.
            if (RemindersModelModel.IsSelected == false)
            {
                RemindersModelModel.IsSelected = true;
            }
            else
            {
                RemindersModelModel.IsSelected = false;
            }

            var item0 = UltData.ViewModels.RecoverFromDevice.DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == UltData.Enum.DataManageType.Reminders);
            // The counts run over the full ReminderFilterList, so items hidden by the filter still
            // affect the state. For example, 2 selected out of 5 gives PartSelect.
            int selectedCount = Instance.ReminderFilterList.Count(x => x.IsSelected == true);
            int unSelectedCount = Instance.ReminderFilterList.Count(x => x.IsSelected == false);
            int totalCount = Instance.ReminderFilterList.Count;
            // An empty list has 0 selected out of 0, so this branch is taken first and the state
            // becomes AllSelect.
            if (selectedCount == totalCount)
            {
                item0.SelectedType = Enum.DataSelectedType.AllSelect;
                Instance.SelectedType = Enum.DataSelectedType.AllSelect;
            }
            else if (unSelectedCount == totalCount)
            {
                item0.SelectedType = Enum.DataSelectedType.UnSelect;
                Instance.SelectedType = Enum.DataSelectedType.UnSelect;
            }
            else
            {
                item0.SelectedType = Enum.DataSelectedType.PartSelect;
                Instance.SelectedType = Enum.DataSelectedType.PartSelect;
            }

            UltData.ViewModels.Common.SelectAllSelecteCtlType();
        }

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand == null)
                {
                    // Disabled while no filter item is passed.
                    _selectionFilterCommand = new RelayCommand(new Action<object>(SelectionFilter), o => o != null);
                }
                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// Runs when the filter drop-down changes. Items is cleared at once on the calling thread,
        /// and an early return leaves the list empty.
        /// </summary>
        void SelectionFilter(object para)
        {
            var filterItem = para as FilterModel;
            Items?.Clear();
            if (filterItem == null || ReminderFilterList == null || ReminderFilterList.Count == 0) return;
            var filter = filterItem.FilterType;
            // The filter code and search key are copied now, so later typing does not change a
            // pass that has already started.
            var searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on the instance, so this pass and OnTextChangeFilter never overlap.
        /// The dispatcher callbacks they queue still run later on the UI thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    // The codes match InitFilterList: "0" shows all, "1" deleted only and "2"
                    // existing only. Any other code leaves count at 0, which leads to the
                    // no-result view.
                    if (filter.Equals("0"))
                    {
                        count = ReminderFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(ReminderFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        // tempItems is a lazy query: Count() enumerates it here, and the
                        // dispatcher callback enumerates it again on the UI thread when it builds
                        // the new collection.
                        var tempItems = ReminderFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ReminderFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // Every listed field is lowercased and searched. A null Priority, URL or Note
                    // counts as no match; any other exception is caught below and ends the whole
                    // refresh silently.
                    var datas = ReminderFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || x.List.ToLower().Contains(searchKey.ToLower())
                    || x.Status.ToLower().Contains(searchKey.ToLower())
                    || x.Data.start_date.ToLower().Contains(searchKey.ToLower())
                    || x.Flag.ToLower().Contains(searchKey.ToLower())
                    || x.Priority?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Location.ToLower().Contains(searchKey.ToLower())
                    || x.URL?.ToLower().Contains(searchKey.ToLower()) == true || x.Note?.ToLower().Contains(searchKey.ToLower()) == true);
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                }

                // Queued after the Items update on the same dispatcher, so the view is swapped
                // only after the new collection has been assigned.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // A count of 0 from an empty match, an unknown filter code or an empty list
                    // shows the no-result view; otherwise a fresh RemindersView is bound to
                    // Instance.
                    if (count == 0)
                    {
                        RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.Reminders.RemindersView() { DataContext = Instance };
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }


        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand == null)
                {
                    // Disabled while no filter item is passed.
                    _textChangeFilterCommand = new RelayCommand(new Action<object>(TextChangeFilter), o => o != null);
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Runs as the search text changes, with the same clearing, capture and early return as
        /// SelectionFilter.
        /// </summary>
        void TextChangeFilter(object para)
        {
            var filterItem = para as FilterModel;
            Items?.Clear();
            if (filterItem == null || ReminderFilterList == null || ReminderFilterList.Count == 0) return;
            var filter = filterItem.FilterType;
            var searchKey = SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Mirrors OnSelectionFilter but matches a smaller set of fields: Title, List, Status,
        /// formatted reminder time, Priority, Location and Note. Flag and URL are not searched.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                int count = 0;
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        count = ReminderFilterList.Count;
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(ReminderFilterList);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = ReminderFilterList.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = ReminderFilterList.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                }
                else
                {
                    // The formatted ReminderTime string is not lowercased, so it matches the
                    // lowercased key only where its own text is already lowercase or not
                    // case-sensitive, such as digits.
                    var datas = ReminderFilterList.Where(x => x.Title.ToLower().Contains(searchKey.ToLower()) || x.List.ToLower().Contains(searchKey.ToLower())
                    || x.Status.ToLower().Contains(searchKey.ToLower())
                    || Helper.TimeHelper.ToStr(x.ReminderTime, null).Contains(searchKey.ToLower())
                    || x.Priority?.ToLower().Contains(searchKey.ToLower()) == true
                    || x.Location.ToLower().Contains(searchKey.ToLower())
                    || x.Note?.ToLower().Contains(searchKey.ToLower()) == true);
                    if (filter.Equals("0"))
                    {
                        count = datas.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(datas);
                        });
                    }
                    else if (filter.Equals("1"))
                    {
                        var tempItems = datas.Where(x => x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                    else if (filter.Equals("2"))
                    {
                        var tempItems = datas.Where(x => !x.IsDeleted);
                        count = tempItems.Count();
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            Items = new ObservableCollection<RemindersModel>(tempItems);
                        });
                    }
                }

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (count == 0)
                    {
                        RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new Views.Content.SearchWithNoResult() { DataContext = Instance };
                    }
                    else
                    {
                        RecoverFromDevice.DataManageVM.Instance.SelectedDataTypeView = new Views.Manager.Reminders.RemindersView() { DataContext = Instance };
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }


        private RelayCommand _clearSearchKeyCommand = null;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand == null)
                {
                    _clearSearchKeyCommand = new RelayCommand(new Action<object>(ClearSearchKey));
                }
                return _clearSearchKeyCommand;
            }
        }

        void ClearSearchKey(object para)
        {
            // Only resets the text; refiltering depends on whatever reacts to the SearchKey
            // change.
            SearchKey = string.Empty;
        }
        #endregion

        /// <summary>
        /// 初始化筛选
        /// </summary>
        private void InitFilterList()
        {
            // Rebuilds the list in place when it already exists, so repeated calls never leave
            // duplicate entries.
            if (Instance.FiltersItems == null)
            {
                Instance.FiltersItems = new List<FilterModel>();
            }
            else
            {
                Instance.FiltersItems.Clear();
            }

            Instance.FiltersItems.Add(new FilterModel() { FilterType = "0", FilterName = LanSer.GetString("ListView_filter_ShowAll") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "1", FilterName = LanSer.GetString("ListView_filter_ShowDeleted") });
            Instance.FiltersItems.Add(new FilterModel() { FilterType = "2", FilterName = LanSer.GetString("ListView_filter_ShowExisted") });

            // Defaults the drop-down to the first entry, code "0" (show all).
            SelectedFilterItem = FiltersItems.First();
        }

    }

    /// <summary>
    /// Wraps one analysed reminder record. Most display fields are filled asynchronously, so they
    /// stay null until the dispatcher runs the queued callback.
    /// </summary>
    public class RemindersModel : ViewModelBase
    {
        private bool _isSelected;
        public List<string> ImagesPath { get; set; } = new List<string>();
        public RemindersModel(UltDataLibs.DataAnalysis.StructReminderData data)
        {
            // Data is set synchronously and is the only field the search reads directly
            // (start_date) in OnSelectionFilter.
            Data = data;
            // BeginInvoke queues the formatting on the UI thread and returns at once. The
            // constructor can therefore be called from a worker thread, but the fields set inside
            // it are not ready when it returns.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                Title = data.utf_Title;
                if (string.IsNullOrEmpty(Title))
                {
                    Title = LanSer.GetString("ListView_CallHistory_Unknown");
                }
                // One source list name is replaced with the localized reminders label; any other
                // list name is shown as stored.
                List = data.utf_List == "SiriFoundInApps" ? LanSer.GetString("ListView_Parameter_Reminders") : data.utf_List;
                // Both a literal backslash-n pair and a real newline become spaces, so addresses
                // display on one line.
                Location = data.utf_Address.Replace("\\n", " ").Replace("\n", " ");
                // Only status 1 counts as complete; every other value shows as incomplete.
                Status = data.status == 1 ? LanSer.GetString("ListView_Reminder_Complete") : LanSer.GetString("ListView_Reminder_Incomplete");
                try
                {
                    // Parsed with the invariant culture so the result does not depend on the
                    // user's regional settings.
                    ReminderTime = DateTime.Parse(data.start_date, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                }
                catch (Exception)
                {
                    // A missing or unparsable start date falls back to DateTime.MinValue instead
                    // of failing construction.
                    ReminderTime = new DateTime();
                }
                Flag = data.flagged == 1 ? LanSer.GetString("btn_yes") : "";
                // Priority values 0, 9, 5 and 1 map to none, low, medium and high. Any other value
                // leaves Priority null, which the search handles with a null-conditional check.
                if (data.priority == 0)
                {
                    Priority = LanSer.GetString("ListView_Reminder_None");
                }
                else if (data.priority == 9)
                {
                    Priority = LanSer.GetString("ListView_Reminder_Low");
                }
                else if (data.priority == 5)
                {
                    Priority = LanSer.GetString("ListView_Reminder_Medium");
                }
                else if (data.priority == 1)
                {
                    Priority = LanSer.GetString("ListView_Reminder_High");
                }
                URL = data.url;
                Note = data.description;
                // true.Equals(list?.Any()) is false for both a null list and an empty one, so
                // either case gives an empty string.
                SubTasks = true.Equals(data.subTaks?.Any()) ? string.Join("\n", data.subTaks) : "";
                Labels = true.Equals(data.labels?.Any()) ? string.Join("  ", data.labels) : "";

                // ImageSources is normally null here, since nothing else creates it; the Clear
                // branch covers a collection assigned before the callback ran.
                if (ImageSources == null)
                {
                    ImageSources = new ObservableCollection<AttachSourceModel>();
                }
                else
                {
                    ImageSources.Clear();
                }
                // Thumbnail creation does disk work, so it runs on a separate task to keep it off
                // the UI thread that runs this callback.
                Task.Factory.StartNew(() =>
                {
                    var userPath = Helper.DiskSpaceHelper.GetUltdataSavePath();
                    // The thumbnail folder is created on demand under the user's save path.
                    var thumbPath = System.IO.Path.Combine(userPath, "Peldabex", "Reminder");
                    if (!System.IO.Directory.Exists(thumbPath))
                    {
                        System.IO.Directory.CreateDirectory(thumbPath);
                    }

                    // Only attachments with media type 0 whose backup file exists on disk are
                    // shown.
                    foreach (var item in data.attachments)
                    {
                        if (item.media_type == 0 && System.IO.File.Exists(item.backup_path))
                        {
                            var attach = new AttachSourceModel();
                            try
                            {
                                var noExt = System.IO.Path.GetFileNameWithoutExtension(item.backup_path);
                                var tempThumb = System.IO.Path.Combine(thumbPath, noExt + ".jpg");
                                // The thumbnail is named after the source file with a .jpg
                                // extension. If creation throws, the attachment is still added
                                // with ThumbPath left unset.
                                Helper.ImageHelper.SaveThubmFile(item.backup_path, tempThumb, 122, false);
                                attach.ThumbPath = tempThumb;
                            }
                            catch (Exception)
                            {
                            }
                            // Invoke blocks until the UI thread has added the attachment, so
                            // ImageSources and ImagesPath grow in the same order as the
                            // attachments.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                attach.FilePath= item.backup_path;
                                ImageSources.Add(attach);
                                ImagesPath.Add(item.backup_path);
                            });
                        }
                    }

                }, TaskCreationOptions.PreferFairness);
            }));
            // Set synchronously, unlike the display fields. Deleted reminders get "a" and others
            // "b", so an ascending sort on SortStr puts deleted ones first.
            SortStr = data.tag == "deleted" ? "a" : "b";
            IsDeleted = data.tag == "deleted" ? true : false;
        }
        public UltDataLibs.DataAnalysis.StructReminderData Data { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsSelected { get => _isSelected; set { _isSelected = value; RaisePropertyChanged("IsSelected"); } }
        public string SortStr { get; set; }

        public string Title { get; set; }

        public string List { get; set; }
        public string Status { get; set; }

        public DateTime ReminderTime { get; set; }
        public string Flag { get; set; }
        public string Priority { get; set; }
        public string Location { get; set; }
        public string URL { get; set; }
        public string Note { get; set; }
        public ObservableCollection<AttachSourceModel> ImageSources { get; set; }
        public string SubTasks { get; set; }
        public string Labels { get; set; }
    }

    /// <summary>
    /// One attachment entry: FilePath is the backed-up file and ThumbPath the generated preview.
    /// </summary>
    public class AttachSourceModel : ViewModelBase
    {
        private string _thumbPath;
        public string FilePath { get; set; }
        /// <summary>
        /// Raises a change notification because the thumbnail may finish after the entry is already
        /// bound in the view.
        /// </summary>
        public string ThumbPath { get => _thumbPath; set { _thumbPath = value; RaisePropertyChanged("ThumbPath"); } }
    }
}
