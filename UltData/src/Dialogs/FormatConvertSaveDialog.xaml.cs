using AppService.Component;
using AppService.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels.FormatConvert;
using System.Threading.Tasks;

namespace UltData.Dialogs
{
    /// <summary>
    /// FormatConvertSaveDialog.xaml 的交互逻辑
    /// </summary>
    public partial class FormatConvertSaveDialog : AppService.Component.BaseWindow
    {
        #region 字段

        private ConvertFunctionType _singleConvertType = ConvertFunctionType.HeicToJpg;
        private bool _userStop = false;
        private bool _allFail = false;
        private double _progressValue = 0;

        #endregion

        #region 存储信息相关字段

        /// <summary>
        /// 存储路径
        /// </summary>
        private string _targetSavePath = string.Empty;

        #endregion

        #region 单个转换信息相关字段

        /// <summary>
        /// 单个转换的原始文件路径
        /// </summary>
        private string _singleConvertPath = string.Empty;
        /// <summary>
        /// 单个转换的原始文件名
        /// </summary>
        private string _singleConvertName = string.Empty;
        /// <summary>
        /// 单个转换的最终文件路径
        /// </summary>
        private string _singleConvertFinalFile = string.Empty;

        /// <summary>
        /// 失败原因
        /// </summary>
        private string _failReason = string.Empty;

        #endregion

        #region 日志

        private log4net.ILog _logger = log4net.LogManager.GetLogger("FormatConvertSaveDialog");

        #endregion

        #region 构造函数

        public FormatConvertSaveDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region UI事件处理

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            StartFunction();
        }

        private void Btn_success_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Btn_success_view_Click(object sender, RoutedEventArgs e)
        {
            // An empty single-convert path means batch mode, so the target folder is opened;
            // otherwise Explorer opens with the converted file selected.
            if (string.IsNullOrWhiteSpace(_singleConvertPath))
            {
                if (string.IsNullOrWhiteSpace(_targetSavePath))
                    return;

                if (!Directory.Exists(_targetSavePath))
                    return;

                // The path is quoted so folders containing spaces reach Explorer as a single
                // argument.
                var psi = new ProcessStartInfo()
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + (_targetSavePath ?? "") + "\"",
                    UseShellExecute = true
                };

                Process.Start(psi);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(_singleConvertFinalFile))
                    return;

                if (!File.Exists(_singleConvertFinalFile))
                    return;

                try
                {
                    Process.Start("explorer.exe", $"/select,\"{_singleConvertFinalFile}\"");
                }
                catch (Exception ex)
                {
                    _logger.Info("Open single convert final file ex: " + ex.Message);
                }
            }
        }

        private void Btn_fail_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Btn_stop_Click(object sender, RoutedEventArgs e)
        {
            // Only sets a flag; the batch loop checks it before each file, and a single conversion
            // in progress is not interrupted.
            _userStop = true;
        }

        #endregion

        #region 显示和更新

        private void ShowSaving()
        {
            img_finish.Visibility = Visibility.Collapsed;
            sp_finish.Visibility = Visibility.Collapsed;
            btn_success_close.Visibility = Visibility.Collapsed;
            btn_success_view.Visibility = Visibility.Collapsed;
            btn_fail_close.Visibility = Visibility.Collapsed;
            img_fail.Visibility = Visibility.Collapsed;
            btn_retry.Visibility = Visibility.Collapsed;

            // Converting text is used for single conversion and saving text for the batch,
            // matching the branch StartFunction takes.
            txt_doing.Text = Components.LanSer.GetString(string.IsNullOrWhiteSpace(_targetSavePath) ? "text1030_converting" : "text1030_savingnumber");

            gif_saving.Visibility = Visibility.Visible;
            sp_saving.Visibility = Visibility.Visible;
            btn_stop.Visibility = Visibility.Visible;
        }

        private void ShowFinish(int successNum, int failNum, string failReason)
        {
            // Stored before the UI dispatch so GetFailReason returns it as soon as the work
            // finishes.
            _failReason = failReason;
            Execute.OnUIThread(() =>
            {
                // A run with no success counts as all failed, whatever the fail count is.
                bool allFail = (successNum == 0);

                img_finish.Visibility = Visibility.Visible;
                sp_finish.Visibility = Visibility.Visible;
                btn_success_close.Visibility = allFail ? Visibility.Collapsed : Visibility.Visible;
                btn_success_view.Visibility = allFail ? Visibility.Collapsed : Visibility.Visible;
                btn_fail_close.Visibility = allFail ? Visibility.Visible : Visibility.Collapsed;

                if (string.IsNullOrWhiteSpace(_singleConvertPath))
                {
                    var successLabel = Components.LanSer.GetString("text1030_savesuccesscount");
                    var failLabel = Components.LanSer.GetString("text1030_savefailcount");

                    txt_success.Text = successNum > 0 ? string.Format(successLabel, successNum) : "";
                    // The fail label takes two placeholders: the count and the reason.
                    txt_fail.Text = failNum > 0 ? string.Format(failLabel, failNum, failReason) : "";
                }
                else
                {
                    txt_finishTitle.Text = Components.LanSer.GetString(allFail ? "text1030_convertfail" : "text1030_convertfinish");

                    txt_success.Visibility = Visibility.Collapsed;
                    txt_fail.Visibility = Visibility.Collapsed;
                    img_fail.Visibility = allFail ? Visibility.Visible : Visibility.Collapsed;
                    img_finish.Visibility = allFail ? Visibility.Collapsed : Visibility.Visible;

                    // A failed single conversion offers Retry in place of Close; Retry reruns
                    // StartFunction with the same inputs.
                    if (allFail)
                    {
                        btn_fail_close.Visibility = Visibility.Collapsed;
                        btn_retry.Visibility = Visibility.Visible;
                    }
                }

                gif_saving.Visibility = Visibility.Collapsed;
                sp_saving.Visibility = Visibility.Collapsed;
                btn_stop.Visibility = Visibility.Collapsed;
            });
        }

        private void UpdateProgress(int current, int total)
        {
            Execute.OnUIThread(() =>
            {
                txt_numinfo.Text = string.Format("({0}/{1})", current, total);
                // total is never 0 here, because the batch loop only calls this when it has at
                // least one item.
                _progressValue = (double)current / (double)total;
                SaveProgress.Value = _progressValue;
            });
        }

        #endregion

        #region 公共

        /// <summary>
        /// 目标保存路径
        /// </summary>
        /// <param name="targetPath"></param>
        public void SetTargetPath(string targetPath)
        {
            _targetSavePath = targetPath;
        }

        /// <summary>
        /// 单个转换
        /// </summary>
        public void SetSingleConvert(string originFilePath, string originFileName, ConvertFunctionType cft)
        {
            _singleConvertPath = originFilePath;
            _singleConvertName = originFileName;
            _singleConvertType = cft;
        }

        /// <summary>
        /// 是否全部失败
        /// </summary>
        /// <returns></returns>
        public bool IsAllFail()
        {
            return _allFail;
        }

        /// <summary>
        /// 获取失败原因
        /// </summary>
        /// <returns></returns>
        public string GetFailReason()
        {
            return _failReason;
        }

        #endregion

        #region 开始

        private void StartFunction()
        {
            // Reset on every start so Retry begins with no stop request, no failure flag and zero
            // progress.
            _userStop = false;
            _allFail = false;
            _progressValue = 0;

            ShowSaving();

            // Work runs off the UI thread; every control update below goes through
            // Execute.OnUIThread. An empty save path selects the single-file conversion, otherwise
            // the batch copy runs.
            Task.Factory.StartNew(() =>
            {
                if (string.IsNullOrWhiteSpace(_targetSavePath))
                {
                    DateTime startTime = DateTime.Now;

                    // The converter calls give no progress, so this timer adds one point per
                    // second as an estimate until the call returns.
                    Timer progressTimer = new Timer(1000);
                    progressTimer.Elapsed += (x, y) =>
                    {
                        Execute.OnUIThread(() =>
                        {
                            txt_numinfo.Text = _progressValue.ToString("0") + "%";
                            // The post-increment shows the current value and then raises it for
                            // the next tick.
                            SaveProgress.Value = _progressValue++;
                        });
                    };
                    progressTimer.AutoReset = true;
                    progressTimer.Enabled = true;
                    progressTimer.Start();

                    // Output goes to a fixed folder on the drive root of the UltData save path,
                    // not beside the source file.
                    string fileSavePath = Path.Combine(Path.GetPathRoot(DiskSpaceHelper.GetUltdataSavePath()), "Peldabex UltData", "MenuConvert");
                    if (!Directory.Exists(fileSavePath))
                        Directory.CreateDirectory(fileSavePath);
                    // The folder attribute is reapplied on every run, including when the folder
                    // already existed.
                    File.SetAttributes(fileSavePath, FilePathHelper.GetAttibuteByInt(2));

                    string df = "";
                    string fp = "";
                    string err = "";
                    int outputCode = 0;

                    switch (_singleConvertType)
                    {
                        case ConvertFunctionType.HeicToJpg:
                            df = ".jpg";
                            // Only the base name of the original is kept and the new extension is
                            // added before invalid characters are replaced with "_", so "a:b.heic"
                            // becomes "a_b.jpg".
                            fp = Path.Combine(fileSavePath, FilePathHelper.ReplaceInvalidChars(Path.GetFileNameWithoutExtension(_singleConvertName) + df, "_"));
                            outputCode = DeviceManager.GetInstance().ConverterHeicPhoto(_singleConvertPath, fp, 100);
                            if (outputCode != 0)
                            {
                                err = Components.LanSer.GetString("text1030_convertfailretry");
                            }
                            break;
                        default:
                            df = ".pdf";
                            fp = Path.Combine(fileSavePath, FilePathHelper.ReplaceInvalidChars(Path.GetFileNameWithoutExtension(_singleConvertName) + df, "_"));
                            string outputStr;
                            string errorStr;
                            // Exit code 0 is success. Codes 1 and 2 get their own messages; any
                            // other code falls back to the generic retry message.
                            outputCode = CallCmdHelper.CallEpub2Pdf(_singleConvertPath, fp, out outputStr, out errorStr);
                            switch (outputCode)
                            {
                                default:
                                    err = Components.LanSer.GetString("text1030_convertfailretry"); break;
                                case 0:
                                    break;
                                case 2:
                                    err = Components.LanSer.GetString("text1030_openinputfail");
                                    break;
                                case 1:
                                    err = Components.LanSer.GetString("text1030_readfilefail");
                                    break;
                            }
                            break;
                    }

                    // Stop the estimate timer before ShowFinish so a late tick cannot overwrite
                    // the finished view.
                    progressTimer.Stop();
                    progressTimer.Close();
                    // Kept even on failure; the view button checks File.Exists before opening
                    // Explorer.
                    _singleConvertFinalFile = fp;

                    bool success = (outputCode == 0);
                    double totalSec = (DateTime.Now - startTime).TotalSeconds;
                    CoreFunc conf = (_singleConvertType == ConvertFunctionType.HeicToJpg) ? CoreFunc.Tool_Demo_HEIC_to_jpeg : CoreFunc.Tool_Demo_epub_to_pdf;
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(conf, null, 0, GACategory.FormatConversion_Right, GAction.Result_Conversion, new Dictionary<string, string>()
                    {
                        { "Label1", totalSec.ToString("0") }, { "Label2", success ? "Success" : "Fail" }, { "Label3", err }
                    });
                    // A single conversion is reported as one success or one failure.
                    ShowFinish(success ? 1 : 0, success ? 0 : 1, err);
                }
                else
                {
                    int successNum = 0;
                    // Starts at 1 because the progress text shows the item about to be processed,
                    // e.g. "(1/5)" before the first file.
                    int currentNum = 1;
                    int totalNum = ConvertListVM.Instance.AllFiles.Count;
                    string failReason = "";
                    List<string> failKeys = new List<string>();
                    foreach (var oneData in ConvertListVM.Instance.AllFiles)
                    {
                        // Progress is updated before the stop check, so a stop shows the count of
                        // the item that was not processed.
                        UpdateProgress(currentNum++, totalNum);
                        if (_userStop)
                        {
                            totalNum = currentNum - 2;
                            break;
                        }

                        // Files whose conversion did not succeed are not copied. In this loop
                        // successNum is incremented for each file that is not saved, so it counts
                        // failures.
                        if (oneData.procedureType != ConvertProcedureType.ConvertSuccess)
                        {
                            failKeys.Add("text1030_savefailretry");
                            successNum++;
                            continue;
                        }

                        if (string.IsNullOrWhiteSpace(oneData.targetPath) || !File.Exists(oneData.targetPath))
                        {
                            failKeys.Add("text1030_savefailretry");
                            successNum++;
                            continue;
                        }

                        try
                        {
                            string fileName = Path.GetFileName(oneData.targetPath);
                            string newFilePath = Path.Combine(_targetSavePath, fileName);

                            // An existing file of the same name in the target folder is
                            // overwritten.
                            File.Copy(oneData.targetPath, newFilePath, true);
                        }
                        catch (Exception ex)
                        {
                            if (ex is UnauthorizedAccessException)
                            {
                                failKeys.Add("text1030_savefailnopermission");
                            }
                            else if (ex is IOException)
                            {
                                // The low 16 bits of the HRESULT hold the Win32 error code. Codes
                                // 112 and 39 get the not-enough-space message.
                                int ConvertResult = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                                if (ConvertResult == 112 || ConvertResult == 39)
                                    failKeys.Add("text1030_savefailspaceless");
                                else
                                    failKeys.Add("text1030_savefailretry");
                            }
                            else
                            {
                                failKeys.Add("text1030_savefailretry");
                            }
                            successNum++;
                            _logger.Info("SaveAll ex: " + oneData.sourcePath + ", " + _targetSavePath + ", " + ex.ToString());
                        }
                    }
                    // With an empty AllFiles list, 0 >= 0 makes this true, and the dialog shows
                    // the all-fail buttons with no counts.
                    _allFail = (successNum >= totalNum);

                    // A single distinct reason is shown as is. Mixed reasons collapse to the
                    // generic retry message.
                    var uniqueKeys = failKeys.Distinct();
                    if (uniqueKeys.Count() == 0)
                        failReason = "";
                    else if (uniqueKeys.Count() == 1)
                        failReason = Components.LanSer.GetString(uniqueKeys.First());
                    else
                        failReason = Components.LanSer.GetString("text1030_savefailretry");
                    // The arguments are the saved count and then the unsaved count; e.g. 5 files
                    // with 2 failures give ShowFinish(3, 2, reason).
                    ShowFinish(totalNum - successNum, successNum, failReason);
                }
            });
        }

        #endregion

        private void Btn_retry_Click(object sender, RoutedEventArgs e)
        {
            StartFunction();
        }
    }
}
