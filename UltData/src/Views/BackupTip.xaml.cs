/*
 * Code-behind for a tip control that loads its XAML and looks up the language service. The
 * two-argument constructor also stores templateKey on the shared MainViewModel, where
 * ContentControlTemplateSelector reads it to pick a template.
 */
using AppService.Component;
using System.Windows.Controls;
using UltData.ViewModels;

namespace UltData.Views
{
    /// <summary>
    /// BackupTip.xaml 的交互逻辑
    /// </summary>
    public partial class BackupTip : UserControl
    {
        private ILanguageService lanService = null;
        public BackupTip()
        {
            InitializeComponent();
            lanService = AppService.Core.IoC.Get<ILanguageService>();
        }

        public BackupTip(string contenttip, string templateKey) : this()
        {
            MainViewModel.Instance.DataTemplateStrKey = templateKey;
        }
    }
}
