/*
 * Lazily creates one command that passes the selected list item to CheckedSelectData, enabled only
 * for a non-null parameter.
 */
using AppService.VVM;
using System;
using System.Windows;
using TS.MvvmLight.Command;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM:ViewModelBase
    {

        private RelayCommand _checkedSelectCommand;
        /// <summary>
        /// 列表某项被选中后的命令
        /// </summary>
        public RelayCommand CheckedSelectCommand
        {
            get
            {
                // Built on first read and then reused, so every binding shares one command
                // instance.
                if (_checkedSelectCommand == null)
                {
                    // CanExecute rejects null, so CheckedSelectData never receives null through
                    // this command.
                    _checkedSelectCommand = new RelayCommand(new Action<object>(CheckedSelectData), (o) => { return o != null; });
                }
                return _checkedSelectCommand;
            }
        }
    }
}
