// Stand-in for TS.MvvmLight's commands: MVVM Light's WPF RelayCommand<T>; the plain RelayCommand takes an action
// with or without the command parameter.
using System;

namespace TS.MvvmLight.Command
{
    public class RelayCommand : GalaSoft.MvvmLight.CommandWpf.RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : base(p => execute(), canExecute == null ? (Func<object, bool>)null : p => canExecute(), true)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute == null ? (Func<object, bool>)null : p => canExecute(p), true)
        {
        }
    }

    public class RelayCommand<T> : GalaSoft.MvvmLight.CommandWpf.RelayCommand<T>
    {
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null, bool keepTargetAlive = true)
            : base(execute, canExecute, keepTargetAlive)
        {
        }
    }

    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action execute)
            : base(execute)
        {
        }
    }

    public class DelegateCommand<T> : RelayCommand<T>
    {
        public DelegateCommand(Action<T> execute)
            : base(execute)
        {
        }
    }
}
