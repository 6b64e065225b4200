/*
 * Keeps the full video list and a filtered copy for the video manager view, and reports the
 * checked count back to the shared data type entry. VideoList holds every item, while Videos is
 * what the view shows, rebuilt from VideoList by a filter code from FiltersItems plus an optional
 * case-insensitive name search. The two filter commands clear Videos at once on the calling
 * thread, then rebuild it on a worker task under a lock on this instance. Selection changes from
 * the list or the preview window go through UpdataCheckStatus, which marks the Videos entry of
 * DataManageVM as all, none or partly selected. The shared instance builds its filter list and
 * language subscription on first access.
 */
using AppService.Component;
using AppService.VVM;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Windows;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using System.Threading.Tasks;
using IOFile = System.IO.File;
using UltData.ViewModels.Manager.Music;
using System.Runtime.CompilerServices;
using TS.ControlLibV2.Commands;
using CYSAREX.Preview.Interfaces;
using System.ComponentModel;
using CYSAREX.Preview.Enums;

namespace UltData.ViewModels.Manager.Videos
{
    public class VideoManagerVM : ViewModelBase
    {
        /// <summary>
        /// Resolved from the IoC container in InitFilterList, so it stays null on an instance made
        /// directly with the public constructor.
        /// </summary>
        private ILanguageService LanService;

        /// <summary>
        /// Starts empty, so the filters take the no-search branch until text is entered.
        /// </summary>
        private string _searchKey = string.Empty;

        /// <summary>
        /// The filtered items the view shows; rebuilt by the filter methods and also the list
        /// handed to the preview window.
        /// </summary>
        public BindableCollection<VideoInfo> Videos { get; set; } = new BindableCollection<VideoInfo>();
        /// <summary>
        /// Every loaded video regardless of filter; the selection counts and all filtering read
        /// from here.
        /// </summary>
        public List<VideoInfo> VideoList { get; set; } = new List<VideoInfo>();

        #region singleton
        private static VideoManagerVM _instance;
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Double-checked lock; _instance is assigned before InitFilterList runs, so the Instance
        /// read inside InitFilterList returns this same object rather than building a second one.
        /// </summary>
        public static VideoManagerVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new VideoManagerVM();
                            _instance.InitFilterList();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        /// <summary>
        /// Public, so other instances can exist beside Instance; those never run InitFilterList and
        /// keep FiltersItems and LanService null.
        /// </summary>
        public VideoManagerVM() : base()
        {
        }
        /// <summary>
        /// Fixed value: this manager reports true whatever the list holds.
        /// </summary>
        public bool HasDeleteData
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Fixed to false, so printing is not offered for videos.
        /// </summary>
        public bool CanPrintData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Filled by InitFilterList with three entries whose FilterType codes "0", "1" and "2" the
        /// filter methods branch on.
        /// </summary>
        public List<FilterModel> FiltersItems { get; set; }

        /// <summary>
        /// Raises no change; InitFilterList points it at the first entry, the show-all filter.
        /// </summary>
        public FilterModel SelectedFilterItem { get; set; }

        public bool IsAnalysisCompleted { get; set; }

        /// <summary>
        /// Raises a change on every set, even with the same text; the filter commands read it only
        /// when they run.
        /// </summary>
        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                RaisePropertyChanged("SearchKey");
            }
        }

        private bool _isChangedLanguge = false;
        /// <summary>
        /// Flipped on each language change so anything bound to it is notified; the true or false
        /// value itself carries no meaning.
        /// </summary>
        public bool IsChangedLanguge
        {
            get
            {
                return _isChangedLanguge;
            }
            set
            {
                _isChangedLanguge = value;
                RaisePropertyChanged("IsChangedLanguge");
            }
        }
        private RelayCommand _leftButtonSelectCommand;
        public RelayCommand LeftButtonSelectCommand
        {
            get
            {
                if (null == _leftButtonSelectCommand)
                {
                    _leftButtonSelectCommand = new RelayCommand(LeftButtonSelect);
                }

                return _leftButtonSelectCommand;
            }
        }

        /// <summary>
        /// The command parameter is ignored; the click only triggers a recount of the selection.
        /// </summary>
        private void LeftButtonSelect(object para)
        {
            UpdataCheckStatus();
        }

        /// <summary>
        /// Counts over VideoList, not the filtered Videos, so hidden items count too. Example: 5
        /// videos with 2 checked gives PartSelect; with an empty list 0 equals 0 and the first
        /// branch sets AllSelect.
        /// </summary>
        private void UpdataCheckStatus()
        {
            var typeM = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Videos);
            var selectedNum = VideoList.Count(x => x.IsSelected);
            var noSelectedNum = VideoList.Count(x => !x.IsSelected);
            int totalNum = VideoList.Count;
            if (selectedNum == totalNum)
            {
                typeM.SelectedType = DataSelectedType.AllSelect;
            }
            else if (noSelectedNum == totalNum)
            {
                typeM.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                typeM.SelectedType = DataSelectedType.PartSelect;
            }
            Common.SelectAllSelecteCtlType();
        }

        private DoubleCommand<VideoInfo> _scanImageCommand;
        public DoubleCommand<VideoInfo> ScanImageCommand
        {
            get
            {
                if (null == _scanImageCommand)
                {
                    _scanImageCommand = new DoubleCommand<VideoInfo>(ScanImage);
                }

                return _scanImageCommand;
            }
        }
        /// <summary>
        /// Copies the current filtered Videos so the preview pages through only what the view
        /// shows, starting at the clicked item.
        /// </summary>
        private void ScanImage(VideoInfo item)
        {
            List<IPreview> iPreviews = new List<IPreview>();
            foreach (var image in Videos)
            {
                iPreviews.Add(image);
            }
            // Every check change made inside the preview recounts the selection; a new handler is
            // attached to the window each call returns.
            Views.Manager.Photo.PreviewWindow.Show(iPreviews, item, false).CheckedChanged += (s, arg) =>
            {
                this.UpdataCheckStatus();
            };
        }

        private RelayCommand _selectionFilterCommand;
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                if (_selectionFilterCommand is null)
                {
                    // Can execute only with a non-null parameter; a parameter that is not a
                    // FilterModel still passes here and is turned away inside SelectionFilter.
                    _selectionFilterCommand = new RelayCommand(this.SelectionFilter, (o) =>
                    {
                        return o != null;
                    });
                }
                return _selectionFilterCommand;
            }
        }

        /// <summary>
        /// Videos is cleared before the checks, so a null filter or empty VideoList leaves the view
        /// empty. The filter code and search text are copied first, so edits made after the click
        /// do not change this run.
        /// </summary>
        private void SelectionFilter(object para)
        {
            FilterModel selectedFilterType = para as FilterModel;
            Videos?.Clear();
            if (selectedFilterType == null || VideoList == null || VideoList.Count == 0)
            {
                return;
            }

            string filter = selectedFilterType.FilterType;
            string searchKey = this.SearchKey;
            // PreferFairness asks the scheduler to run queued tasks roughly in the order they were
            // started.
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized locks on this instance, so overlapping filter runs add their results one
        /// after another rather than interleaved. Each run clears Videos again under the lock
        /// before it appends.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                Videos?.Clear();
                // Filter codes: "0" keeps all, "1" only IsDeleted items, "2" only items not
                // deleted; any other code leaves Videos empty.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        var num = VideoList.Count;
                        Videos.AddRange(VideoList, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var selectedVide0 = VideoList.Where(x => x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var selectedVide0 = VideoList.Where(x => !x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                }
                else
                {
                    // Both the key and each FileName are lowered, so the match is a
                    // case-insensitive substring test; for example "Clip" matches "MyCLIP.mp4".
                    searchKey = searchKey.ToLower();
                    // Lazy query: nothing is filtered until a branch below counts or adds the
                    // items.
                    var searchKeyItems = VideoList.Where(x => x.FileName.ToLower().Contains(searchKey));

                    if (filter.Equals("0"))
                    {
                        var num = searchKeyItems.Count();
                        Videos.AddRange(searchKeyItems, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var selectedVide0 = searchKeyItems.Where(x => x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var selectedVide0 = searchKeyItems.Where(x => !x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }



        private RelayCommand _textChangeFilterCommand;
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                if (_textChangeFilterCommand is null)
                {
                    // Same guard as SelectionFilterCommand: a null parameter disables the command.
                    _textChangeFilterCommand = new RelayCommand(this.TextChangeFilter, (o) =>
                    {
                        return o != null;
                    });
                }
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Same steps as SelectionFilter, run for search text changes: clear now, then rebuild from
        /// the copied filter code and search text on a worker task.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            FilterModel selectedFilterType = para as FilterModel;
            Videos?.Clear();
            if (selectedFilterType == null || VideoList == null || VideoList.Count == 0)
            {
                return;
            }

            string filter = selectedFilterType.FilterType;
            string searchKey = this.SearchKey;
            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filter, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }

        /// <summary>
        /// Synchronized on the same instance as OnSelectionFilter, so a text run and a filter run
        /// never fill Videos at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                Videos?.Clear();
                // Branches as OnSelectionFilter does: an empty search applies only the filter
                // code, otherwise the lowered name match is applied first.
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        var num = VideoList.Count;
                        Videos.AddRange(VideoList, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var selectedVide0 = VideoList.Where(x => x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var selectedVide0 = VideoList.Where(x => !x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                }
                else
                {
                    searchKey = searchKey.ToLower();
                    var searchKeyItems = VideoList.Where(x => x.FileName.ToLower().Contains(searchKey));

                    if (filter.Equals("0"))
                    {
                        var num = searchKeyItems.Count();
                        Videos.AddRange(searchKeyItems, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var selectedVide0 = searchKeyItems.Where(x => x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var selectedVide0 = searchKeyItems.Where(x => !x.IsDeleted);
                        var num = selectedVide0.Count();
                        Videos.AddRange(selectedVide0, -1);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
        }

        private RelayCommand _clearSearchKeyCommand;
        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                if (_clearSearchKeyCommand is null)
                {
                    _clearSearchKeyCommand = new RelayCommand(this.ClearSearchKey);
                }
                return _clearSearchKeyCommand;
            }
        }

        /// <summary>
        /// Only resets the text; Videos is not refiltered here, so the view keeps its current items
        /// until a filter command runs.
        /// </summary>
        private void ClearSearchKey(object para)
        {
            SearchKey = String.Empty;
        }

        /// <summary>
        /// Called from Instance right after _instance is assigned, so the Instance read below finds
        /// this same object and does not re-enter construction.
        /// </summary>
        private void InitFilterList()
        {
            // Checks through Instance rather than this; when called from Instance the two are the
            // same object.
            if (Instance.FiltersItems == null)
            {
                FiltersItems = new List<FilterModel>();
            }
            else
            {
                FiltersItems.Clear();
            }

            // Names are read from the language service at this moment; a language change does not
            // rebuild them, it only flips IsChangedLanguge.
            FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowAll") });
            FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = AppService.Component.Components.LanSer.GetString("ListView_filter_ShowExisted") });

            SelectedFilterItem = FiltersItems.First();

            // Removing before adding keeps a single subscription even if this method runs again.
            LanService = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
            LanService.LanguageChangedEvent -= LanService_LanguageChangedEvent;
            LanService.LanguageChangedEvent += LanService_LanguageChangedEvent;
        }

        /// <summary>
        /// Ignores the event data; only the toggle and its change notification matter.
        /// </summary>
        private void LanService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            IsChangedLanguge = !IsChangedLanguge;
        }
    }
}
