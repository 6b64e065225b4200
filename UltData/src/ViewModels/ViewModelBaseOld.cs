using System.ComponentModel;

namespace UltData.ViewModels
{
    /// <summary>
    /// Plain change-notifying base of the older view models and list items.
    /// </summary>
    public class ViewModelBaseOld : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
        }
    }
}
