/*
 * Wraps one parsed Safari history record for display. The constructor keeps the raw record and
 * derives the deleted flag and a sort key from its tag straight away. Setting the title and URL is
 * queued on the WPF dispatcher, so those two properties are filled in later on the UI thread.
 * IsSelected raises change notification so a bound checkbox follows selection changes made by the
 * list view model.
 */
using AppService.VVM;
using System;
using AppService.Component;
using System.Windows;
using System.Windows.Threading;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.Safari
{
    public class SafariHistoryModel : ViewModelBase
    {
        public SafariHistoryModel(StructSafariHistoryData data)
        {
            Data = data;
            // Until this queued action runs, Title and URL keep their default null values.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (data.title.Length > 0)
                {
                    Title = data.title;
                }
                else
                {
                    Title = Components.LanSer.GetString("ListView_CallHistory_Unknown");
                }
                // Vertical tab, carriage return, line feed and form feed each become a space, so
                // the URL shows as one line.
                URL = data.Url.Replace("\v", " ").Replace("\r", " ").Replace("\n", " ").Replace("\f", " ");
            }));
            // Deleted records get "a" and all others "b", so an ascending sort on SortStr puts
            // deleted entries ahead of existing ones.
            SortStr = data.tag == "deleted" ? "a" : "b";
            IsDeleted = data.tag == "deleted" ? true : false;
        }

        #region 属性
        public StructSafariHistoryData Data { get; set; }
        public bool IsDeleted { get; set; }

        private bool _isSelected;
        public bool IsSelected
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
        public string SortStr { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        #endregion
    }
}
