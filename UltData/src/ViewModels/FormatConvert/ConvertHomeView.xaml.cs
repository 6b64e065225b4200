/*
 * Backs the starting page of the format conversion tool. Each of its two commands reports a click
 * event for analytics, stores the chosen conversion in ConvertAddVM.Instance.functionType and
 * switches to the add-files page. The view model is a lazily created singleton guarded by
 * double-checked locking.
 */
namespace UltData.ViewModels.FormatConvert
{
	using UltData.Enum;
	using UltData.Manager;
	using AppService;
	using System.Windows;
	using UltData.Helper;
	using UltData.ViewModels;
	using UltDataLibs;
	using UltData.Themes.Controls;
	using AppService.VVM;
	using AppService.Component;
	using System.Drawing.Drawing2D;
	using AppService.Core;
	using TS.MvvmLight.Command;
	using System.Windows.Forms;
	using UltData.ViewModels.FormatConvert;

    public class ConvertHomeVM : ViewModelBase
    {
        /// <summary>
        /// instance of vm
        /// </summary>
        private static ConvertHomeVM _instance = null;
        /// <summary>
        /// Used only while creating _instance, so that concurrent first reads of Instance share one
        /// object.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Singleton model
        /// </summary>
        public static ConvertHomeVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new ConvertHomeVM();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// convert heic button command
        /// </summary>
        private RelayCommand _convertHeicCommand;
        public RelayCommand ConvertHeicCommand
        {
            get
            {
                // Built on first access and reused afterwards.
                return _convertHeicCommand ?? (_convertHeicCommand = new RelayCommand(ConvertHeic));
            }
        }

        private void ConvertHeic(object para)
        {
            // 转换工具 Heic转换工具 开始转换
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FormatConversionHome, GAction.Click_StartHEIC, "");
            // Set before the page switch so that the add page, which reads functionType for its
            // title, dialog filter and messages, works with HEIC as soon as it is shown.
            ConvertAddVM.Instance.functionType = ConvertFunctionType.HeicToJpg;
            MainViewModel.Instance.Switch(DevicePageToken.ConvertAddView);
        }
        /// <summary>
        /// convert Epub button command
        /// </summary>
        private RelayCommand _convertEpubCommand;
        public RelayCommand ConvertEpubCommand
        {
            get
            {
                return _convertEpubCommand ?? (_convertEpubCommand = new RelayCommand(ConvertEpub));
            }
        }

        private void ConvertEpub(object para)
        {
            // 转换工具 Epub转换工具 开始转换
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.FormatConversionHome, GAction.Click_StartEPUB, "");
            // Same order as ConvertHeic; each tool choice replaces the previous one on the shared
            // ConvertAddVM.
            ConvertAddVM.Instance.functionType = ConvertFunctionType.EpubToPdf;
            MainViewModel.Instance.Switch(DevicePageToken.ConvertAddView);
        }
    }
}
