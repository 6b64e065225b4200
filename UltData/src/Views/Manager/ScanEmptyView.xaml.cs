/*
 * Shows the waiting texts for a scan or analysis, chosen by the current DataRecoveryMode, and
 * refreshes them when the language changes. The constructor resolves the language service from the
 * IoC container. Loaded subscribes to that service's change event and fills the texts, and
 * Unloaded unsubscribes. The texts themselves are read from Components.LanSer, and the change
 * handler reruns the same fill on the UI dispatcher.
 */
using AppService.Component;
using AppService.Core;
using System.Windows;
using System.Windows.Controls;
using UltData.Enum;
using UltData.ViewModels;
using UltData.ViewModels.Manager.IMBackRestore;

namespace UltData.Views.Manager
{
    /// <summary>
    /// ScanEmptyView.xaml 的交互逻辑
    /// </summary>
    public partial class ScanEmptyView : UserControl
    {
        // 接口.语言翻译.
        private readonly ILanguageService _languageSer;

        public ScanEmptyView()
        {
            // The service is resolved before InitializeComponent. The load and unload handlers
            // check it for null, so a missing registration only turns off refresh on language
            // change, and the texts are still filled once on load.
            this._languageSer = IoC.Get<ILanguageService>();
            this.InitializeComponent();
        }

        private void ScanEmptyView_Unloaded(object sender, RoutedEventArgs e)
        {
           
            if (this._languageSer != null)
            {
                this._languageSer.LanguageChangedEvent -= this.LanguageChangedEventHandler;
            }
        }

        private void ScanEmptyView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this._languageSer != null)
            {
                this._languageSer.LanguageChangedEvent += this.LanguageChangedEventHandler;
            }

            InitText();
        }



        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            // Invoke runs the text update on the UI dispatcher, which owns the text blocks.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InitText();
            });
        }

        private void InitText()
        {
            // Each mode sets its own keys. A mode that sets only the title, such as Backup or
            // History, leaves tbText1 and tbText2 with whatever they held before, and SystemRepair
            // or any unlisted mode changes nothing.
            switch (MainViewModel.Instance.DataRecoveryMode)
            {
                case DataRecoveryMode.FromDevice:
                    this.tbTitle.Text = Components.LanSer.GetString("RecoverDevice_Analysis_DontDisconnect");
                    this.tbText1.Text = Components.LanSer.GetString("RecoverDevice_Analysis_TackSomeTime");
                    this.tbText2.Text = Components.LanSer.GetString("RecoverDevice_Analysis_MoreTime");
                    break;
                case DataRecoveryMode.FromiTunes:
                    this.tbTitle.Text = Components.LanSer.GetString("DataAnalyse_Wait");
                    this.tbText1.Text = Components.LanSer.GetString("DataAnalyse_WaitTipiTunes");
                    this.tbText2.Text = Components.LanSer.GetString("DataAnalyse_WaitWasterTimeiTunes");
                    break;
                case DataRecoveryMode.FromiCloud:
                    this.tbTitle.Text = Components.LanSer.GetString("DataAnalyse_Wait");
                    this.tbText1.Text = Components.LanSer.GetString("DataAnalyse_WaitTipiCloud");
                    this.tbText2.Text = Components.LanSer.GetString("DataAnalyse_WaitWasteTimeiCloud");
                    break;
                case DataRecoveryMode.Backup:
                case DataRecoveryMode.History:
                    this.tbTitle.Text = Components.LanSer.GetString("DataAnalyse_Wait");
                    break;
                case DataRecoveryMode.IMBackupRestore:
                    this.tbTitle.Text = Components.LanSer.GetString("SocialApp_NotDisConnectDevice");
                    // With no selected IM item, the second line keeps its previous text instead of
                    // having the item's IMName formatted into the template.
                    if (IMBackRestoreVM.Instance.SelectedItem != null)
                        this.tbText1.Text = string.Format(Components.LanSer.GetString("SocialApp_TakesSomeTimeScan"), IMBackRestoreVM.Instance.SelectedItem.IMName);
                    this.tbText2.Text = Components.LanSer.GetString("SocialApp_TakesSomeTimeAnalyse");
                    break;
                case DataRecoveryMode.SystemRepair:
                    break;
            }
        }
    }
}
