/*
 * Holds one recovery status for a progress box. The RecoverSucc setter raises a change
 * notification only when the value differs, and writing the public field directly raises none.
 */
using System.Windows.Controls;
using AppService.Component.Data;
using UltData.Enum;
using UltData.Model;

namespace UltData.ViewModels
{
    public class ProgressBoxVM:NotifyPropertyChangedBase
    {
        public RecoverStatus _recoverStaus;

        public RecoverStatus RecoverSucc
        {
            get { return _recoverStaus; }
            set {
                if (_recoverStaus == value) return;
                _recoverStaus = value;
                OnPropertyChanged("RecoverSucc");
            }
        }
    }
}
