/*
 * Runs the music list screen as one shared view model that keeps the full MusicList and the
 * displayed Musics subset, plus the filter choices and the search key. The filter commands clear
 * Musics on the calling thread, then rebuild it on a background task from MusicList by a
 * case-insensitive file name match and the IsDeleted flag. Selection changes, from the left button
 * or from the preview window, recount selection across MusicList and write an all, none or partial
 * state into the Music entry of DataManageVM. Creating the instance fills the filter list and
 * subscribes to language changes.
 */
using AppService.Component;
using AppService.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using TS.ControlLibV2.Commands;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Manager.Photo;
using AppService.VVM;
using CYSAREX.Preview.Interfaces;
namespace UltData.ViewModels.Manager.Music
{
    public class MusicManagerVM : ViewModelBase
    {
        #region 成员变量
        private ILanguageService LanService;
        /// <summary>
        /// Single shared instance, created on the first read of Instance under _lockObj.
        /// </summary>
        private static MusicManagerVM _instance;
        private static readonly object _lockObj = new object();

        private string _searchKey = string.Empty;
        private bool _isChangedLanguge;
        private RelayCommand _leftButtonSelectCommand;
        private RelayCommand<MusicInfo> _scanImageCommand;
        private RelayCommand _selectionFilterCommand;
        private bool _isAnalysisCompleted;
        private RelayCommand _textChangeFilterCommand;
        private RelayCommand _clearSearchKeyCommand;
        #endregion


        #region 属性

        public static MusicManagerVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // Second check inside the lock, so two threads that both saw null still
                        // create only one instance.
                        if (_instance == null)
                        {
                            _instance = new MusicManagerVM();
                            // Runs after _instance is assigned and inside the lock, so the
                            // Instance read within InitFilterList returns this object instead of
                            // recursing.
                            _instance.InitFilterList();
                        }
                    }
                }

                return _instance;
            }
        }

        public bool HasDeleteData => true;

        public bool CanPrintData => false;

        public List<FilterModel> FiltersItems { get; set; }

        public FilterModel SelectedFilterItem { get; set; }
        /// <summary>
        /// Unlike SearchKey, this setter raises no change notification.
        /// </summary>
        public bool IsAnalysisCompleted { get => _isAnalysisCompleted; set => _isAnalysisCompleted = value; }
        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKey
        {
            get => _searchKey;
            set
            {
                _searchKey = value;
                this.RaisePropertyChanged("SearchKey");
            }
        }

        public bool IsChangedLanguge
        {
            get => _isChangedLanguge;
            set
            {
                _isChangedLanguge = value;
                RaisePropertyChanged("IsChangedLanguge");
            }
        }

        public RelayCommand LeftButtonSelectCommand
        {
            get
            {
                _leftButtonSelectCommand = _leftButtonSelectCommand ?? new RelayCommand(LeftButtonSelect);
                return _leftButtonSelectCommand;

            }
        }

        private void LeftButtonSelect(object para)
        {
            // The command parameter is ignored; a left-button selection only triggers a recount.
            UpdataCheckStatus();
        }

        void UpdataCheckStatus()
        {
            // Expects DataTypeItems to contain a Music entry; FirstOrDefault returns null
            // otherwise, and the SelectedType assignments below would throw.
            var datamodel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Music);
            var selItemCOunt = MusicList.Count(x => x.IsSelected);
            var unSelItemCount = MusicList.Count(x => !x.IsSelected);
            var allCount = MusicList.Count;
            // Example: 5 items with 2 selected give 2 selected and 3 unselected, so neither count
            // equals 5 and the state is PartSelect. An empty list gives 0 == 0 here first, so it
            // counts as AllSelect.
            if (selItemCOunt == allCount)
            {
                datamodel.SelectedType = DataSelectedType.AllSelect;
            }
            else if (unSelItemCount == allCount)
            {
                datamodel.SelectedType = DataSelectedType.UnSelect;
            }
            else
            {
                datamodel.SelectedType = DataSelectedType.PartSelect;
            }
            // Called after the Music entry is updated, so it sees the new SelectedType.
            Common.SelectAllSelecteCtlType();
        }

        public RelayCommand<MusicInfo> ScanImageCommand
        {
            get
            {
                if (_scanImageCommand == null)
                {
                    _scanImageCommand = new RelayCommand<MusicInfo>(ScanImage);
                }
                return _scanImageCommand;
            }
        }

        private void ScanImage(MusicInfo item)
        {
            // Copies the filtered Musics, not MusicList, so the preview can only page through what
            // is currently shown.
            List<IPreview> list = new List<IPreview>();
            foreach (var item1 in Musics)
            {
                list.Add(item1);
            }
            // Opens the preview on the clicked item within that list.
            var view = PreviewWindow.Show(list, item, false);
            // Each preview window gets its own handler, so ticking items in the preview updates
            // the summary state just as the list does.
            view.CheckedChanged += (s, arg) =>
            {
                UpdataCheckStatus();
            };
        }

        /// <summary>
        /// 筛选
        /// </summary>
        public RelayCommand SelectionFilterCommand
        {
            get
            {
                // CanExecute is false for a null parameter, so the command needs the FilterModel
                // as its argument.
                _selectionFilterCommand = _selectionFilterCommand ?? new RelayCommand(SelectionFilter,o=>o!=null);
                return _selectionFilterCommand;
            }
        }

        private void SelectionFilter(object para)
        {
            var filter = para as FilterModel;

            // Cleared right away on the calling thread, so the old results vanish even when the
            // early return below is taken.
            Musics?.Clear();


            // With no filter or an empty source, the view stays empty and no task starts.
            if (filter == null || MusicList == null || MusicList.Count == 0)
            {
                return;
            }

            // Filter type and key are read now, so the background run uses the values from when
            // the command fired, not later edits.
            var filterType = filter.FilterType;
            var searchKey = SearchKey;

            // The rebuild runs off the calling thread; OnSelectionFilter serializes overlapping
            // runs.
            Task.Factory.StartNew(() =>
            {
                OnSelectionFilter(filterType, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }


        /// <summary>
        /// Synchronized locks the instance, so overlapping filter runs take turns. Each run
        /// clears the list before appending, so only one run's results are shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnSelectionFilter(string filter, string searchKey)
        {
            try
            {
                Musics.Clear();
                if (string.IsNullOrEmpty(searchKey))
                {
                    // Codes match InitFilterList: "0" keeps everything, "1" keeps only IsDeleted
                    // items, "2" keeps only items not deleted; any other code leaves Musics empty.
                    if (filter.Equals("0"))
                    {
                        int n = MusicList.Count;
                        Musics.AddRange(MusicList, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var infos = MusicList.Where(x => x.IsDeleted == true);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var infos = MusicList.Where(x => x.IsDeleted == false);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                }
                else
                {
                    // Both sides are lowered, so the match ignores case: key "Love" becomes "love"
                    // and matches "MyLove.mp3"; with filter "1" that item stays only if IsDeleted
                    // is true.
                    searchKey = searchKey.ToLower();
                    var searchResult = MusicList.Where(x => x.FileName.ToLower().Contains(searchKey));
                    if (filter.Equals("0"))
                    {
                        int n = searchResult.Count();
                        Musics.AddRange(searchResult, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var infos = searchResult.Where(x => x.IsDeleted == true);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var infos = searchResult.Where(x => x.IsDeleted == false);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                }
            }
            catch (Exception )
            {
                
               
            }
            

        }
        /// <summary>
        /// 搜索
        /// </summary>
        public RelayCommand TextChangeFilterCommand
        {
            get
            {
                _textChangeFilterCommand = _textChangeFilterCommand ?? new RelayCommand(TextChangeFilter,o=>o!=null);
                return _textChangeFilterCommand;
            }
        }

        /// <summary>
        /// Same checks and capture as SelectionFilter, but it runs OnTextChangeFilter; the
        /// parameter must still be the current FilterModel, so a search keeps the chosen filter.
        /// </summary>
        private void TextChangeFilter(object para)
        {
            var filter = para as FilterModel;

            Musics?.Clear();

            if (filter == null || MusicList == null || MusicList.Count == 0)
            {
                return;
            }

            var filterType = filter.FilterType;
            var searchKey = SearchKey;

            Task.Factory.StartNew(() =>
            {
                OnTextChangeFilter(filterType, searchKey);
            }, TaskCreationOptions.PreferFairness);
        }


        /// <summary>
        /// Same branch table as OnSelectionFilter. Both methods lock the same instance, so a search
        /// run and a filter run also take turns with each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnTextChangeFilter(string filter, string searchKey)
        {
            try
            {
                Musics.Clear();
                if (string.IsNullOrEmpty(searchKey))
                {
                    if (filter.Equals("0"))
                    {
                        int n = MusicList.Count;
                        Musics.AddRange(MusicList, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var infos = MusicList.Where(x => x.IsDeleted == true);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var infos = MusicList.Where(x => x.IsDeleted == false);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                }
                else
                {
                    searchKey = searchKey.ToLower();
                    var searchResult = MusicList.Where(x => x.FileName.ToLower().Contains(searchKey));
                    if (filter.Equals("0"))
                    {
                        int n = searchResult.Count();
                        Musics.AddRange(searchResult, -1);
                    }
                    else if (filter.Equals("1"))
                    {
                        var infos = searchResult.Where(x => x.IsDeleted == true);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                    else if (filter.Equals("2"))
                    {
                        var infos = searchResult.Where(x => x.IsDeleted == false);
                        int n = infos.Count();
                        Musics.AddRange(infos, -1);
                    }
                }
            }
            catch (Exception)
            {


            }
        }

        public RelayCommand ClearSearchKeyCommand
        {
            get
            {
                _clearSearchKeyCommand = _clearSearchKeyCommand ?? new RelayCommand(ClearSearchKey);
                return _clearSearchKeyCommand;
            }
        }

        private void ClearSearchKey(object para)
        {
            // Only resets the key and raises its notification; this method does not itself rebuild
            // Musics.
            SearchKey = string.Empty;
        }

        #endregion
        private void InitFilterList()
        {

            // On the first call FiltersItems is null and a list is created; on later calls it is
            // cleared, so re-running never duplicates entries.
            if (MusicManagerVM.Instance.FiltersItems == null)
            {
                this.FiltersItems = new List<FilterModel>();
            }
            else
            {
                this.FiltersItems.Clear();
            }
            // The FilterType codes here are the strings the filter methods compare against.
            this.FiltersItems.Add(new FilterModel { FilterType = "0", FilterName = Components.LanSer.GetString("ListView_filter_ShowAll") });
            this.FiltersItems.Add(new FilterModel { FilterType = "1", FilterName = Components.LanSer.GetString("ListView_filter_ShowDeleted") });
            this.FiltersItems.Add(new FilterModel { FilterType = "2", FilterName = Components.LanSer.GetString("ListView_filter_ShowExisted") });


            // Starts on "0", the show-all entry.
            this.SelectedFilterItem = this.FiltersItems.First();

            this.LanService = IoC.Get<ILanguageService>();
            // Removing before adding keeps at most one subscription from this method, however
            // often it runs.
            this.LanService.LanguageChangedEvent -= LanService_LanguageChangedEvent;
            this.LanService.LanguageChangedEvent += LanService_LanguageChangedEvent;

        }

        private void LanService_LanguageChangedEvent(object sender, LanguageChangedEventArgs e)
        {
            // Each language change flips the flag, giving IsChangedLanguge a new value and raising
            // its change notification; the value itself carries no meaning.
            this.IsChangedLanguge = !this.IsChangedLanguge;

        }
        //资源列表
        public BindableCollection<MusicInfo> Musics { get; set; } = new BindableCollection<MusicInfo>();
        /// <summary>
        /// Full unfiltered source: the filters read it and write into Musics, and UpdataCheckStatus
        /// counts selection across it rather than across the filtered view.
        /// </summary>
        public List<MusicInfo> MusicList { get; set; } = new List<MusicInfo>();

    }
}
