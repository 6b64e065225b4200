using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.NetworkInformation;
using UltData.Helper;
using log4net;
using AppService;
using Core = AppService.Core;
using AppService.Component;
using UltData.Manager;

namespace UltData.Dialogs
{
    public partial class PhotoOcrDialog : BaseWindow
    {
        private string _photoPath = string.Empty;
        private string _photoExt = string.Empty;
        private int _failReason = 0;

        private ILog _logger = LogManager.GetLogger("PhotoOcrDialog");

        public PhotoOcrDialog()
        {
            InitializeComponent();
        }
        

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btn_copyall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.OCR, GAction.Click_Copy, "");
                // Passing true keeps the text on the clipboard after the app exits; three tries
                // 200 ms apart cover a clipboard held by another process.
                System.Windows.Forms.Clipboard.SetDataObject(txt_result?.Text, true, 3, 200);
                this.sp_copymsg.Visibility = Visibility.Visible;
                // Hides the copied notice after three seconds; the change has to go back through
                // the UI thread.
                Task.Run(() =>
                {
                    Thread.Sleep(3000);
                    Core.Execute.UIThreadBeginInvoke(() =>
                    {
                        this.sp_copymsg.Visibility = Visibility.Hidden;
                    });
                });
            }
            catch (Exception ex)
            {
                _logger.Error($"Btn_copyall_Click ex:{ex.Message}");
            }
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.ui_waiting.Visibility = Visibility.Visible;
            this.ui_result.Visibility = Visibility.Collapsed;
            Task.Factory.StartNew(async () =>
            {
                var ocrResult = await CallOcrInterfaceAsync();

                Core.Execute.UIThreadBeginInvoke(() =>
                {
                    // Connectivity is checked only after the call returns, so when offline even a
                    // 200 is reported as -1.
                    if(!NetworkInterface.GetIsNetworkAvailable())
                    {
                        ocrResult.Item1 = -1;
                    }
                    else
                    {
                        // Status 500 and above becomes -2 and any other non-200 becomes -255, so
                        // Item1 ends as 200, -1, -2 or -255.
                        if (ocrResult.Item1 >= 500)
                        {
                            ocrResult.Item1 = -2;
                        }
                        else if (ocrResult.Item1 != 200)
                        {
                            ocrResult.Item1 = -255;
                        }
                    }

                    if (ocrResult.Item1 == 200)
                    {
                        // A successful call with no text still counts as a failure and closes the
                        // dialog.
                        if (string.IsNullOrEmpty(ocrResult.Item2))
                        {
                            _logger.Info($"CallOcrInterface ok, but get no text");
                            this._failReason = -255;
                            this.Close();
                        }
                        else
                        {
                            this.ui_waiting.Visibility = Visibility.Collapsed;
                            this.ui_result.Visibility = Visibility.Visible;
                            this.sp_copymsg.Visibility = Visibility.Hidden;
                            this.txt_result.Text = ocrResult.Item2;
                            this._failReason = 0;
                        }
                    }
                    else
                    {
                        _logger.Info($"CallOcrInterface failed, result is :{ocrResult}");
                        this._failReason = ocrResult.Item1;
                        this.Close();
                    }

                    // Sent on both paths, after Close has been requested; Label3 carries the fail
                    // code only on failure.
                    SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.OCR, GAction.Result, new Dictionary<string, string>
                    { 
                        { "Label1", this._photoExt?.TrimStart('.')?.ToUpper() },
                        { "Label2", this._failReason == 0 ? "Success" : "Fail" },
                        { "Label3", this._failReason == 0 ? "" : this._failReason.ToString() }
                    });
                });
            });

            
        }

        /// <summary>
        /// Call before the window loads, since the OCR request started from Loaded reads
        /// _photoPath.
        /// </summary>
        public void SetPhotoPath(string photoPath, string photoExt)
        {
            _photoPath = photoPath;
            _photoExt = photoExt;
        }

        /// <summary>
        /// 0 on success, otherwise -1, -2 or -255 as set when the result arrived.
        /// </summary>
        public int GetFailReason()
        {
            return _failReason;
        }

        private async Task<(int, string)> CallOcrInterfaceAsync()
        {
            OcrHelper ocrHelper = new OcrHelper();
            return await ocrHelper.GetOcrStringAsync(this._photoPath, "CHN_ENG");
        }
    }
}
