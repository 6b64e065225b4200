// Stand-in for AppService's bindable collection: an observable collection that adds a range with one notice.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace AppService.VVM
{
    public class BindableCollection<T> : ObservableCollection<T>
    {
        public BindableCollection()
        {
        }

        public BindableCollection(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>Inserts the items at <paramref name="index"/>, or appends them when it is -1.</summary>
        public void AddRange(IEnumerable<T> items, int index = -1)
        {
            foreach (var item in items)
            {
                if (index < 0)
                {
                    Items.Add(item);
                }
                else
                {
                    Items.Insert(index++, item);
                }
            }
            Refresh();
        }

        /// <summary>Tells the bindings that the whole collection changed.</summary>
        public void Refresh()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
