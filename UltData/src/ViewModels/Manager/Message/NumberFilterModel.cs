/*
 * Holds a filter's type, text, account index and search code. Only FiterStr raises a change
 * notification, and AccountIndex starts as an empty string rather than null.
 */
using AppService.VVM;

namespace UltData.ViewModels.Manager.Message
{
    public class NumberFilterModel : ViewModelBase
    {
        public string FiterType { get; set; }
        private string _fiterStr;

        public string FiterStr
        {
            get => _fiterStr;
            set
            {
                _fiterStr = value;
                this.RaisePropertyChanged("FiterStr");
            }
        }

        public string AccountIndex { get; set; } = string.Empty;

        public string SearchCode { get; set; }

        public NumberFilterModel()
        {
        }
    }
}
