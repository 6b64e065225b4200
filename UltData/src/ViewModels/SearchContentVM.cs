/*
 * Holds a search keyword for binding. The commands trim spaces from their parameter: SearchCommand
 * stores the result without a change notification, and HightLightCommand updates the keyword only
 * when the trimmed text is empty.
 */
using AppService.VVM;
using TS.MvvmLight.Command;

namespace UltData.ViewModels
{
    public class SearchContentVM: ViewModelBase
    {
        private string searchKeyword;

        public string SearchKeyword
        {
            get { return searchKeyword; }
            set { searchKeyword = value;RaisePropertyChanged("SearchKeyword"); }
        }

        /// <summary>
        /// Each read of these properties creates a new RelayCommand instance.
        /// </summary>
        public RelayCommand ChangeFilterDataCommand => new RelayCommand(p =>
        {
        });
        public RelayCommand HightLightCommand => new RelayCommand(p =>
        {
            var s = p.ToString().TrimStart(' ');
            s = s.TrimEnd(' ');
            if (string.IsNullOrEmpty(s))
            {
                SearchKeyword = s;
            }
        });
        public RelayCommand SearchCommand => new RelayCommand(p =>
        {
            var s = p.ToString().TrimStart(' ');
            searchKeyword = s.TrimEnd(' ');
        });

    }
}
