/*
 * Builds a printable preview of chat sessions and a per-file right-click menu for the device
 * recovery data view, plus the handlers the menu items call. ExecutePrint lays out sessions and
 * their messages in a FlowDocument, writes it to a temporary XPS package and shows it in a modal
 * viewer window. JudgeAndShowMenu reads the clicked item's extension, name and path from its
 * concrete type, decides which of preview, recover, OCR and format conversion apply, and opens a
 * ContextMenu whose items route through Instance to the RightMenu_ methods. Those handlers send
 * analytics events, check registration for paid features and then open the matching dialog.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using SqlSugar;
using TS.Document;
using CYSAREX.Preview.Interfaces;
using TS.UI.Controls;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model;
using UltData.Themes.Controls;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.Photos;
using System.Collections.Generic;
using System.Text;
using UltData.Manager.Agent;
using TS.Downloader;
using DeviceProcessor.Enums.Interlayers;
using AppService.VVM;
using DeviceProcessor.Utils;
using System.Web;
namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {
        private static readonly object _objLock = new object();

        /// <summary>
        /// Renders each session as a heading followed by its messages and shows the result in a
        /// modal preview window; it returns 0 on every path that does not throw.
        /// </summary>
        public int ExecutePrint(DataManageType dataType, List<PrintOneSession> needToPrint)
        {
            // 创建 FlowDocument
            FlowDocument flowDocument = new FlowDocument();

            // 添加标题
            Paragraph header = new Paragraph(new Run(dataType.ToString()));
            header.TextAlignment = TextAlignment.Center;
            header.FontWeight = FontWeights.Bold;
            header.FontFamily = new FontFamily("Microsoft YaHei");
            flowDocument.Blocks.Add(header);

            // WPF units are 1/96 inch, so the page is 1056 by 816 units (US Letter).
            flowDocument.PageHeight = 11 * 96; // 页面高度（11英寸）
            flowDocument.PageWidth = 8.5 * 96; // 页面宽度（8.5英寸）
            flowDocument.PagePadding = new Thickness(50); // 设置页面内边距
            flowDocument.ColumnGap = 0; // 列间距设置为0
            // 816 - 50 - 50 = 716, the full text area, so the document flows in a single column
            // instead of WPF's default multi-column layout.
            flowDocument.ColumnWidth = flowDocument.PageWidth - flowDocument.PagePadding.Left - flowDocument.PagePadding.Right; // 列宽度

            double width = 200;
            // Despite its name this is a margin width: 816 - 100 - 200 = 516 units, used below to
            // push each message bubble to one side of the page.
            double fontsize = flowDocument.PageWidth - 100 - width;
            // One converter is reused to parse the hex colour strings for every paragraph.
            var brushconvert = new BrushConverter();
            foreach (var section in needToPrint)
            {
                // Session heading is the localized "To" text, a space and the session name.
                Paragraph sessionParagraph = new Paragraph(new Run(Components.LanSer.GetString("ListView_Messages_To") + " " + section.session_name));
                sessionParagraph.Margin = new Thickness(0, 0, 0, 0);
                sessionParagraph.TextAlignment = TextAlignment.Left;
                sessionParagraph.FontWeight = FontWeights.SemiBold;
                sessionParagraph.FontFamily = new FontFamily("Microsoft YaHei");
                flowDocument.Blocks.Add(sessionParagraph);
                foreach (var message in section.session_messages)
                {
                    // Each message is preceded by its timestamp, centred in light grey.
                    Paragraph timeparagraph = new Paragraph(new Run(message.msg_time));
                    timeparagraph.TextAlignment = TextAlignment.Center;
                    timeparagraph.Foreground = (Brush)brushconvert.ConvertFromString("#CCCCCC");
                    timeparagraph.FontFamily = new FontFamily("Microsoft YaHei");
                    flowDocument.Blocks.Add(timeparagraph);
                    Paragraph messageParagraph = new Paragraph(new Run(message.msg_content));
                    // A msg_state of 0 gets a 516-unit right margin so the text sits on the left;
                    // any other state gets the same margin on the left, so the text sits on the
                    // right.
                    messageParagraph.Margin = (int)message.msg_state == 0 ? new Thickness(0, 0, fontsize, 0) : new Thickness(fontsize, 0, 0, 0);
                    messageParagraph.Foreground = (Brush)brushconvert.ConvertFromString("#333333");
                    messageParagraph.FontFamily = new FontFamily("Microsoft YaHei");
                    flowDocument.Blocks.Add(messageParagraph);
                }

                // Three empty paragraphs add vertical space between one session and the next.
                flowDocument.Blocks.Add(new Paragraph(new Run("")));
                flowDocument.Blocks.Add(new Paragraph(new Run("")));
                flowDocument.Blocks.Add(new Paragraph(new Run("")));
            }

            // 将 FlowDocument 转换为 XPS 以显示
            string tempFile = Path.GetTempFileName();
            // GetTempFileName creates an empty file at the path; deleting it leaves a unique name
            // for the XpsDocument to create a new package.
            File.Delete(tempFile);

            try
            {
                using (XpsDocument xpsDocument = new XpsDocument(tempFile, FileAccess.ReadWrite))
                {
                    XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                    // Writing through the paginator splits the FlowDocument into fixed pages using
                    // the page size and padding set above.
                    writer.Write(((IDocumentPaginatorSource)flowDocument).DocumentPaginator);

                    // 显示打印预览或创建一个窗口来显示 XPS 文档
                    Window previewWindow = new Window
                    {
                        Title = Components.LanSer.GetString("text1030_print_button"),
                        Width = 800,
                        Height = 600
                    };
                    DocumentViewer viewer = new DocumentViewer();
                    // The viewer reads pages back from the package, so the package must stay open
                    // until the window closes.
                    viewer.Document = xpsDocument.GetFixedDocumentSequence();
                    previewWindow.Content = viewer;
                    previewWindow.ShowInTaskbar = false;
                    previewWindow.Owner = Application.Current.MainWindow;
                    // ShowDialog blocks until the user closes the preview, which keeps the
                    // viewer's source alive inside the using block.
                    previewWindow.ShowDialog();
                }
            }
            finally
            {
                // 清理临时文件
                if (File.Exists(tempFile))
                {
                    // A failed delete is swallowed so cleanup never masks the method's result or
                    // an earlier exception.
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch { }
                }
            }
            return 0;
        }
        /// <summary>
        /// Replaces the window's content with a DockPanel holding a toolbar for previous, next and
        /// go-to-page, with the viewer below it.
        /// </summary>
        private void AddNavigationButtons(Window window, DocumentViewer viewer)
        {
            DockPanel dockPanel = new DockPanel();
            StackPanel navigationPanel = new StackPanel { Orientation = Orientation.Horizontal };

            Button prevButton = new Button { Content = "<<" };
            prevButton.Click += (s, e) => viewer.PreviousPage();
            navigationPanel.Children.Add(prevButton);

            Button nextButton = new Button { Content = ">>" };
            nextButton.Click += (s, e) => viewer.NextPage();
            navigationPanel.Children.Add(nextButton);

            TextBox pageBox = new TextBox { Width = 50, Margin = new Thickness(5) };
            Button goToPageButton = new Button { Content = "->" };
            goToPageButton.Click += (s, e) =>
            {
                // Only whole numbers from 1 to PageCount are accepted; anything else leaves the
                // viewer where it is.
                if (int.TryParse(pageBox.Text, out int pageNumber) && pageNumber > 0 && pageNumber <= viewer.PageCount)
                {
                    viewer.GoToPage(pageNumber);
                }
            };
            navigationPanel.Children.Add(pageBox);
            navigationPanel.Children.Add(goToPageButton);

            DockPanel.SetDock(navigationPanel, Dock.Top);
            dockPanel.Children.Add(navigationPanel);
            // The viewer is added last so the DockPanel's last-child fill gives it all the space
            // under the top toolbar.
            dockPanel.Children.Add(viewer);
            window.Content = dockPanel;
        }

        /// <summary>
        /// Returns -1 without showing a menu when a local file cannot be found on disk, otherwise
        /// opens the menu and returns 0; an unrecognized para type leaves every value empty and
        /// also returns -1.
        /// </summary>
        public int JudgeAndShowMenu(object para, string icloudFileType = "")
        {
            bool previewFunctionFlag = false;          // 预览
            bool recoverFunctionFlag = true;           // 恢复
            bool ocrFunctionFlag = false;              // ocr转换
            bool convertFuncitonFlag = false;          // 格式转换
            bool isHeic = false;                       // Heic 为true / Epub 为 false
            bool isiCloudFile = false;                 // icloud备份文件
            string fileExt = string.Empty;             // 文件后缀名
            string fileName = string.Empty;            // 文件名
            string filePath = string.Empty;            // 文件路径
            IPreview ipObj = null;                     // 预览对象
            iCloudFileModel icloudModel = null;        // icloud文件模型
            if (para is PhotoModel photoModel)
            {
                // Missing paths become empty strings here so the existence check below rejects
                // them.
                fileExt = Path.GetExtension(photoModel?.FileName) ?? string.Empty;
                fileName = photoModel?.FileName ?? string.Empty;
                filePath = File.Exists(photoModel?.Path) ? photoModel.Path : string.Empty;
                ipObj = photoModel;
            }
            else if (para is AttachPhotoModel attachPhotoModel)
            {
                // The extension falls back from the stored extension to the file name's, then to
                // the image source's; the path prefers ImgSource and falls back to Path when
                // ImgSource does not exist.
                fileExt = attachPhotoModel?.FileExtention ?? Path.GetExtension(attachPhotoModel?.FileName) ?? Path.GetExtension(attachPhotoModel?.ImgSource) ?? string.Empty;
                fileName = attachPhotoModel?.FileName ?? string.Empty;
                filePath = File.Exists(attachPhotoModel?.ImgSource) ? attachPhotoModel.ImgSource : File.Exists(attachPhotoModel?.Path) ? attachPhotoModel.Path : string.Empty;
                ipObj = attachPhotoModel;
            }
            else if (para is AttachVideoModel attachVideoModel)
            {
                fileExt = attachVideoModel?.FileExtention ?? Path.GetExtension(attachVideoModel?.FileName) ?? string.Empty;
                fileName = attachVideoModel?.FileName ?? string.Empty;
                filePath = File.Exists(attachVideoModel?.Path) ? attachVideoModel.Path : string.Empty;
                ipObj = attachVideoModel;
            }
            else if (para is AttachAudioModel attachAudioModel)
            {
                fileExt = attachAudioModel?.FileExtention ?? Path.GetExtension(attachAudioModel?.FileName) ?? string.Empty;
                fileName = attachAudioModel?.FileName ?? string.Empty;
                filePath = File.Exists(attachAudioModel?.Path) ? attachAudioModel.Path : string.Empty;
                ipObj = attachAudioModel;
            }
            else if (para is AttachDocumentModel attachDocumentModel)
            {
                fileExt = attachDocumentModel?.FileExtention ?? Path.GetExtension(attachDocumentModel?.FileName) ?? string.Empty;
                fileName = attachDocumentModel?.FileName ?? string.Empty;
                filePath = File.Exists(attachDocumentModel?.Path) ? attachDocumentModel.Path : string.Empty;
                ipObj = attachDocumentModel;
            }
            else if (para is AttachOtherDocModel attachOtherDocModel)
            {
                fileExt = attachOtherDocModel?.FileExtention ?? Path.GetExtension(attachOtherDocModel?.FileName) ?? string.Empty;
                fileName = attachOtherDocModel?.FileName ?? string.Empty;
                filePath = File.Exists(attachOtherDocModel?.Path) ? attachOtherDocModel.Path : string.Empty;
                ipObj = attachOtherDocModel;
            }
            else if (para is iCloudFileModel iCloudFileModel)
            {
                // iCloud entries skip the local file checks below, so they never get preview, OCR
                // or conversion and only the recover item appears.
                isiCloudFile = true;
                fileExt = iCloudFileModel?.Node?.Extension ?? string.Empty;
                fileName = iCloudFileModel?.Node?.Name ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(fileExt))
                {
                    // The node extension is joined with a dot, so a name of "notes" with extension
                    // "pdf" becomes "notes.pdf".
                    fileName = fileName + '.' + fileExt;
                }
                filePath = iCloudFileModel?.Path ?? string.Empty;
                // A null preview object keeps the preview item hidden even if the preview flag
                // were set.
                ipObj = null;
                icloudModel = iCloudFileModel;
            }
            // 正常没备份文件
            if (!isiCloudFile)
            {
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    return -1;
                }
                // Capabilities are decided from the extension alone, not from the file contents.
                var mediaType = FileUtil.GteFileTypeByExtension(fileExt);
                // 可以预览
                if (mediaType == MediaType.Image || mediaType == MediaType.Audio || mediaType == MediaType.Video || mediaType == MediaType.Document)
                {
                    previewFunctionFlag = true;
                }
                // 可以ocr转换（jpeg/jpg/png）
                if (mediaType == MediaType.Image && (fileExt.ToLower().Equals(".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                    fileExt.ToLower().Equals(".png", StringComparison.CurrentCultureIgnoreCase) ||
                    fileExt.ToLower().Equals(".jpeg", StringComparison.CurrentCultureIgnoreCase)))
                {
                    ocrFunctionFlag = true;
                }
                // 可以格式转换（Heic 和 Epub）
                if (mediaType == MediaType.Image && fileExt.ToLower().Equals(".heic", StringComparison.CurrentCultureIgnoreCase))
                {
                    convertFuncitonFlag = true;
                    // isHeic picks both the menu caption and the conversion type; an .epub
                    // document leaves it false and maps to EPUB-to-PDF.
                    isHeic = true;
                }
                if (mediaType == MediaType.Document && fileExt.ToLower().Equals(".epub", StringComparison.CurrentCultureIgnoreCase))
                {
                    convertFuncitonFlag = true;
                }
            }
            var menu = new ContextMenu();
            // 预览
            if (previewFunctionFlag && ipObj != null)
            {
                var previewItem = new MenuItem
                {
                    Header = Components.LanSer.GetString("text1030_menu_preview")
                };
                // Handlers go through Instance and capture the local values, so each click acts on
                // the item that was right-clicked.
                previewItem.Click += (s, args) => Instance.RightMenu_Preview(ipObj);
                menu.Items.Add(previewItem);
            }
            // 恢复
            if (recoverFunctionFlag)
            {
                var recoverItem = new MenuItem
                {
                    Header = Components.LanSer.GetString("text1030_menu_recover")
                };
                recoverItem.Click += (s, args) => Instance.RightMenu_Recover(filePath, fileName, icloudModel);
                menu.Items.Add(recoverItem);
            }
            // The separator is added only when at least one of OCR or conversion follows, keeping
            // preview and recover visually apart from them.
            if ((ocrFunctionFlag || convertFuncitonFlag) == true)
            {
                var separator = new Separator();
                var resource = Application.Current.FindResource("sep_style");
                if (resource != null)
                {
                    if (resource is Style style)
                    {
                        // The shared "sep_style" style is applied only when the resource is a
                        // Style.
                        separator.Style = style;
                    }
                }
                menu.Items.Add(separator);
            }
            // OCR转换
            if (ocrFunctionFlag)
            {
                var ocrItem = new MenuItem
                {
                    Header = Components.LanSer.GetString("text1030_menu_ocr")
                };
                ocrItem.Click += (s, args) => Instance.RightMenu_OCR(filePath, fileExt);
                menu.Items.Add(ocrItem);
            }
            // 格式转换
            if (convertFuncitonFlag)
            {
                var convertItem = new MenuItem
                {
                    Header = Components.LanSer.GetString(isHeic ? "text1030_menu_tojpg" : "text1030_menu_topdf")
                };
                convertItem.Click += (s, args) => Instance.RightMenu_Convert(filePath, fileName, isHeic ? ConvertFunctionType.HeicToJpg : ConvertFunctionType.EpubToPdf);
                menu.Items.Add(convertItem);
            }
            menu.IsOpen = true;
            // The position is recorded after the menu opens; RightMenu_Preview replays a
            // double-click at this point.
            Common.recordMousePosition = MouseHelper.GetMouseScreenPosition();
            return 0;
        }
        /// <summary>
        /// Logs an analytics event, then opens the preview by simulating a double-click at the spot
        /// where the menu was opened; it always returns 0.
        /// </summary>
        public int RightMenu_Preview(IPreview previewObj)
        {
            var datatype = SelectedModel.SwitchType.ToString();
            // Label2 is the extension without its dot in upper case, so "IMG_1.jpg" gives "JPG".
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.RecoverFormDevice, GAction.RightMenu, new() {
                { "Label1", datatype }, { "Label2", Path.GetExtension(previewObj?.FileName)?.TrimStart('.')?.ToUpper() }, { "Label3", "Preview" }
            });
            MouseHelper.SimulateDoubleClick(Common.recordMousePosition, true);
            return 0;
        }
        /// <summary>
        /// Logs the recover action with the same labels as preview, then hands the path, name and
        /// iCloud model to JudgeRegisterAndRecover; it always returns 0.
        /// </summary>
        public int RightMenu_Recover(string originFilePath, string originFileName, iCloudFileModel icloudModel)
        {
            var datatype = SelectedModel.SwitchType.ToString();
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.RecoverFormDevice, GAction.RightMenu, new() {
                { "Label1", datatype }, { "Label2", Path.GetExtension(originFileName)?.TrimStart('.')?.ToUpper() }, { "Label3", "Recover" }
            });
            JudgeRegisterAndRecover(originFilePath, originFileName, icloudModel);
            return 0;
        }
        /// <summary>
        /// Returns -1 when the trial limit blocks OCR, otherwise the OCR dialog's fail reason,
        /// where 0 means success.
        /// </summary>
        public int RightMenu_OCR(string originFilePath, string fileExt)
        {
            var datatype = SelectedModel.SwitchType.ToString();
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.RecoverFormDevice, GAction.RightMenu, new() {
                { "Label1", datatype }, { "Label2", fileExt?.TrimStart('.')?.ToUpper() }, { "Label3", "OCR" }
            });
            // A second event goes to the OCR category each time this method runs, before any
            // registration check.
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.PhotoOCR, GAction.OCR_PV_Function, new() { { "Label1", fileExt?.TrimStart('.')?.ToUpper() } });
            // 判断是否可以使用
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var message))
            {
                // Unregistered users get 5 trial uses; with a count of 5 or more, the upgrade
                // dialog is shown and OCR does not start.
                var allowTrialNum = 5; var currentTrialNum = RegisterLimitHelper.GetOcrTrialNum(allowTrialNum);
                Logger.Info($"RightMenu_OCR, get trial num: {currentTrialNum}/{allowTrialNum}");
                if (currentTrialNum >= allowTrialNum)
                {
                    // The upgrade source labels are stored in shared GAHelper state before the
                    // dialog opens.
                    GAHelper.Click_Buy_Label1 = "Upgrade";
                    GAHelper.Click_Buy_Label2 = "Upgrade_Right_OCR";
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new() { { "Label1", "Upgrade" }, { "Label2", "Upgrade_Right_OCR" } });
                    RegisterLimitDialog dlg = new RegisterLimitDialog();
                    dlg.Owner = Application.Current.MainWindow;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    dlg.LimitValue = "OCR";
                    if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                    {
                        SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                    }
                    dlg.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
                    dlg.ShowDialog();

                    return -1;
                }
            }
            SendGAManager.GetInstance().SendMultiLabelGAReportAsyn(GACategory.PhotoOCR, GAction.Trigger_PV, new() { { "Label1", fileExt?.TrimStart('.')?.ToUpper() } });
            var window = new PhotoOcrDialog();
            window.SetPhotoPath(originFilePath, fileExt);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
            // -1 and -2 get their own messages; any other non-zero code shows a generic failure
            // message.
            int errCode = window.GetFailReason();
            if (errCode != 0)
            {
                if (errCode == -1)
                {
                    if (OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("text1030_networkerror"), string.Empty, Components.LanSer.GetString("text1030_reconnectnet"), MessageBoxImage.Exclamation, Application.Current.MainWindow) == TS.UI.Controls.MessageBoxResult.OK)
                    {
                        // The retry is queued back to the UI thread instead of called directly, so
                        // it runs after this call has already returned -1; the retry sends the
                        // analytics events and checks the trial limit again.
                        Task.Run(() =>
                        {
                            Execute.UIThreadBeginInvoke(() =>
                            {
                                RightMenu_OCR(originFilePath, fileExt);
                            });
                        });
                    }
                }
                else if (errCode == -2)
                {
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("text1030_curservicefail"), string.Empty, Components.LanSer.GetString("text1030_ocr_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                }
                else
                {
                    OkMessageDialogCustom.ShowMessage(Components.LanSer.GetString("text1030_ocr_failed_retry_replace"), string.Empty, Components.LanSer.GetString("text1030_ocr_ok"), MessageBoxImage.Exclamation, Application.Current.MainWindow);
                }
            }
            return errCode;
        }
        /// <summary>
        /// Logs the conversion request, blocks unregistered users with the upgrade dialog and a -1
        /// result, otherwise opens the save dialog for a single conversion and returns 0.
        /// </summary>
        public int RightMenu_Convert(string originFilePath, string originFileName, ConvertFunctionType cft)
        {
            var datatype = SelectedModel.SwitchType.ToString();
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.RecoverFormDevice, GAction.RightMenu, new() {
                { "Label1", datatype }, { "Label2", Path.GetExtension(originFileName)?.TrimStart('.')?.ToUpper() }, { "Label3", cft == ConvertFunctionType.HeicToJpg ? "HeicToJpg" : "EpubToPdf" }
            });
            // The core feature id follows the conversion type, so the HEIC and EPUB events are
            // reported separately.
            CoreFunc core = cft == ConvertFunctionType.HeicToJpg ? CoreFunc.FormatConvertHeic : CoreFunc.FormatConvertEpub;
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(core, null, 0, GACategory.FormatConversion_Right, GAction.Click_RightConvert, new() {
                { "Label1", FileSizeHelper.GetFileSize(originFilePath) }, { "Label2", datatype }
            });

            // Unlike OCR there is no trial count here: any user who cannot use the feature is sent
            // straight to the upgrade dialog.
            if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var message))
            {
                GAHelper.Click_Buy_Label1 = "Upgrade";
                GAHelper.Click_Buy_Label2 = cft == ConvertFunctionType.HeicToJpg ? "Upgrade_Right_HeicConvert" : "Upgrade_Right_EpubConvert";
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, GAction.Show_Buy, new() { { "Label1", "Upgrade" }, { "Label2", cft == ConvertFunctionType.HeicToJpg ? "Upgrade_Right_HeicConvert" : "Upgrade_Right_EpubConvert" } });
                RegisterLimitDialog dlg = new RegisterLimitDialog();
                dlg.Owner = Application.Current.MainWindow;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlg.LimitValue = "FormatConvert";
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }
                dlg.GetShowUpgradeSource = ShowUpgradeSource.ClickRecover;
                dlg.ShowDialog();
                return -1;
            }
            // This trigger event is sent only after the registration check passes, so it marks
            // conversions that actually started.
            SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(core, null, 0,
                GACategory.FormatConversion_Right,
                GAction.Trigger_Conversion,
                new() {
                                { "Label1", FileSizeHelper.GetFileSize(originFilePath) },
                                { "Label2", datatype }
                }
            );
            var window = new FormatConvertSaveDialog();
            window.SetSingleConvert(originFilePath, originFileName, cft);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
            return 0;
        }
    }
}
