/*
 * Hosts the recovery settings window, bound to the RecoverSettingVM singleton. The view model
 * closes it through CloseAction, and the handler sets the dialog result and detaches itself. The
 * title-bar close button calls LoadSettings(true) on the view model before closing.
 */
namespace UltData.Dialogs
{
    using log4net;
    using System.Windows;
    using System.Windows.Controls;
    using UltData.Helper;
    using UltData.ViewModels;
    using AppService;
    using AppService.Component;

    /// <summary>
    /// RecoverySettingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RecoverSettingDialog : BaseWindow
    {
        private ILog _logger = LogManager.GetLogger(typeof(RecoverSettingDialog).Name);
        public RecoverSettingDialog()
        {
            InitializeComponent();
            this.DataContext = RecoverSettingVM.Instance;
            RecoverSettingVM.Instance.CloseAction -= CloseFunc;
            RecoverSettingVM.Instance.CloseAction += CloseFunc;
        }

        /// <summary>
        /// DialogResult is set only once the window is loaded and only if it has not been set yet;
        /// the handler is removed after closing so the singleton stops calling a closed window.
        /// </summary>
        private void CloseFunc(bool? obj)
        {
            if (this.IsLoaded)
            {
                if (!this.DialogResult.HasValue)
                    this.DialogResult = obj;
            }
            this.Close();
            RecoverSettingVM.Instance.CloseAction -= CloseFunc;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // LoadSettings(true) runs on the shared view model before the window closes, and no
            // dialog result is set on this path.
            RecoverSettingVM.Instance.LoadSettings(true);

            this.Close();
        }
    }
}
