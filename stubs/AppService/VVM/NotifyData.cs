// Stand-in for AppService's observable value: a value that tells its bindings when it changes.
using AppService.Component.Data;

namespace AppService.VVM
{
    public class NotifyData<T> : NotifyPropertyChangedBase
    {
        private T _value;

        public NotifyData(T value)
        {
            _value = value;
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
            }
        }
    }
}
