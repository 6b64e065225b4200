/*
 * Builds a view used for two data types: it binds to ContactsVM.Instance when the item selected in
 * DataManageVM is Contacts, and otherwise to MessengerVM.Instance.
 */
using System.Windows.Controls;
using UltData.Enum;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.Views.Manager.Contact
{
    /// <summary>
    /// ContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsView
    {
        public ContactsView()
        {
            InitializeComponent();

            // A null SelectedModel makes this comparison false, so the view falls back to
            // MessengerVM.
            if (DataManageVM.Instance.SelectedModel?.SwitchType == DataManageType.Contacts)
            {
                this.DataContext = ContactsVM.Instance;
            }
            else
            {
                this.DataContext = MessengerVM.Instance;
            }
        }
        
    }
}
