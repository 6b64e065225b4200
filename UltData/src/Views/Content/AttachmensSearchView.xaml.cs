/*
 * Clears the list filter when the search box is emptied: whenever its text becomes null or empty,
 * the code runs the filter command of whichever known view model is the DataContext, and does
 * nothing while any text is present.
 */
namespace UltData.Views.Content
{
    using System.Windows.Controls;
    using UltData.ViewModels.Manager.Attachments;

    /// <summary>
    /// AttachmensSearchView.xaml 的交互逻辑
    /// </summary>
    public partial class AttachmensSearchView : UserControl
    {
        public AttachmensSearchView()
        {
            InitializeComponent();
        }

        private void Tb_searchKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty((sender as TextBox).Text))
            {
                // The first matching type wins; AppMediaFilesVM gets a null command parameter,
                // while the other two view models receive themselves as the parameter.
                if (DataContext is AppMediaFilesVM vm)
                {
                    vm.TextChangeFilterCommand.Execute(null);
                    return;
                }

                if (DataContext is AppDataVM appvm)
                {
                    appvm.TextChangeFilterCommand.Execute(appvm);
                    return;
                }

                if (DataContext is AttachmentsModelVM avm)
                {
                    avm.TextChangeFilterCommand.Execute(avm);
                }
            }
        }
    }
}
