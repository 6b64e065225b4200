// Stand-in for the outside control library TS.ControlLibV2 (also named CYSAREX.ControlLibV2): its double-click command.
using System;

namespace TS.ControlLibV2.Commands
{
    /// <summary>
    /// The command a list binds to an item's double click; it runs its action with the item.
    /// </summary>
    public class DoubleCommand<T> : TS.MvvmLight.Command.RelayCommand<T>
    {
        public DoubleCommand(Action<T> execute) : base(execute)
        {
        }
    }
}
