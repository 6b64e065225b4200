namespace UltData.ViewModels
{
    /// <summary>
    /// A single bindable value that notifies when it changes.
    /// </summary>
    public class NotifyData<T> : ViewModelBaseOld
    {
        private T _value;

        public NotifyData(T value)
        {
            _value = value;
        }

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
