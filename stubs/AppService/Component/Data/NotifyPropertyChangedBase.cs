// Stand-in for AppService's property-change base of the program's data models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AppService.Component.Data
{
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
