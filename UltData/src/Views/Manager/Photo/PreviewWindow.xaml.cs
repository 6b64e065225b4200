/*
 * Shows a list of IPreview items in a window owned by the main window, with a PreviewViewModel as
 * its data context. Callers go through the static Show, which picks a default selection, builds
 * the window and displays it; the constructor sets the title and the caption of the recover
 * button. Each finished preview load decides whether the watermark image shows and which caption
 * the button gets, then sends reports through SendGAManager. In from-device recovery mode, photos
 * are exported from the device to a local file before they are shown. Loading and closing toggle
 * the main view model's occlusion flag, and closing also releases the view model and detaches
 * every CheckedChanged subscriber.
 */
using AppService.Component;
using AppService.Core;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using TS.ControlLibV2.Enums;
using TS.MvvmLight.Messaging;
using CYSAREX.Preview;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;
using UltData.ViewModels.FormatConvert;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Photos;

namespace UltData.Views.Manager.Photo
{
    /// <summary>
    /// PreviewWindow.xaml 的交互逻辑
    /// </summary>

    public partial class PreviewWindow : Window
    {
        private ILog _logger = LogManager.GetLogger("PreviewWindow");
        private AttachmentsModelVM _CurrentAttVm = new AttachmentsModelVM();
        private ILanguageService lang = IoC.Get<ILanguageService>();
        /// <summary>
        /// Set once from the list passed in and used as the total in the "(n/total)" position text.
        /// </summary>
        private int _fileCount;
        /// <summary>
        /// Makes the scroll-to-selection in Preview_SelectionChanged run only on the first
        /// selection change.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Maps a preview error kind to the text sent as Label5; a kind without an entry is sent as
        /// an empty string.
        /// </summary>
        private Dictionary<PreviewErrorType, string> _errorValeGa = new Dictionary<PreviewErrorType, string>
        {
            {PreviewErrorType.Unknown,"Unknown"},
            {PreviewErrorType.OverSize,"OverSize"},
            {PreviewErrorType.Unsupported,"Unsupported"},
            {PreviewErrorType.Timeout,"Timeout"},
        };

        /// <summary>
        /// CheckedChanged通知
        /// </summary>
        public event EventHandler<RoutedEventArgs> CheckedChanged;


        /// <summary>
        /// Private so that windows are created through Show; files must not be null because its
        /// Count is read here.
        /// </summary>
        private PreviewWindow(List<IPreview> files, IPreview selectedItem, bool isiCloud = false)
        {
            InitializeComponent();
            _fileCount = files.Count;
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindow));

            // Owning the window by the main window keeps it above that window.
            this.Owner = Application.Current.MainWindow;

            var vm = new PreviewViewModel(files, selectedItem, this, isiCloud);
            vm.SwitchCallBack += PreviewViewModel_SwitchCallBack;
            DataContext = vm;

            if (vm.File != null)
            {
                Title = string.Format(lang.GetString("PreviewTitle"), vm.File.FileName);
            }

            try
            {
                // The caption has three cases: an unregistered Data-type convert item gets the
                // remove-watermark-and-save text, any other convert item gets the save text, and
                // everything else gets recover-to-PC. If files is empty, selectedItem is null, the
                // exception is swallowed and the caption is left as it is.
                var isregistered = vm.IsRegistered;
                var isconvert = selectedItem is ConvertListDataStruct;
                var isdata = selectedItem.Type == FileType.Data;
                var isDataRecovery = isconvert && !isregistered && isdata;
                btn_previewRecover.Content = Components.LanSer.GetString(isDataRecovery ?
                   "text1030_btn_removewrsave" : isconvert ? "iCloud_Save" : "RecoverDevice_Analysis_RecoverPC");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 打开预览界面
        /// </summary>
        /// <param name="files"></param>
        /// <param name="selectedItem"></param>
        /// <returns></returns>
        public static PreviewWindow Show(List<IPreview> files, IPreview selectedItem = null, bool isiCloud = false)
        {
            // Defaults to the first item; an empty list leaves the selection null.
            if (selectedItem == null)
            {
                selectedItem = files.FirstOrDefault();
            }
            var win = new PreviewWindow(files, selectedItem, isiCloud);
            win.Show();
            return win;
        }

        private void PreviewViewModel_SwitchCallBack(object sender, IPreview e)
        {
        }


        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // Close raises Window_Closed, which does the cleanup, before the forced collection.
            Close();
            GC.Collect();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Set while the preview is open and cleared again in Window_Closed.
            MainViewModel.Instance.IsOcclusion = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainViewModel.Instance.IsOcclusion = false;
            if (DataContext is PreviewViewModel vm)
            {
                vm.SwitchCallBack -= PreviewViewModel_SwitchCallBack;
                // Unhooks the callback before closing, so the view model no longer calls into this
                // window.
                vm.Close();
            }

            //避免QQ截图预览界面关闭出现的问题：导致不能删除选中图片
            if(CheckedChanged != null)
            {
                // GetInvocationList returns a copy, so removing handlers inside the loop is
                // allowed; after the loop the closed window holds no references to its
                // subscribers.
                foreach (Delegate d in this.CheckedChanged.GetInvocationList())
                {
                    if (d is EventHandler<RoutedEventArgs> handler)
                    {
                        this.CheckedChanged -= handler;
                    }
                }
            }

            GC.Collect();
        }

        private void Preview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isFirst)
            {
                _isFirst = false;
                if (preview.SelectedItem != null)
                {
                    // On the first change the item containers may not exist yet, so the layout is
                    // updated before ScrollIntoView.
                    preview.UpdateLayout();
                    preview.ScrollIntoView(preview.SelectedItem);
                }
            }

            if (preview.SelectedItem is IPreview file)
            {
                Title = string.Format(lang.GetString("PreviewTitle"), file.FileName);
                // SelectedIndex is zero-based, so with index 2 of 10 files the text is "(3/10)".
                this.Uid = $"({preview.SelectedIndex + 1}/{_fileCount})";
            }
        }

        private void Preview_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // 通知AttachmentPhotoViewModel右边Item切换
            TS.MvvmLight.Messaging.Messenger.Default.Send(true, TypeCheckToken.Checked);
            CheckedChanged?.Invoke(sender, e);
        }

        private void Preview_PreviewResult(object sender, CYSAREX.Preview.EventArgs.PreviewResultEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            try
            {
                // The watermark shows only for an unregistered user, a successful load, a convert
                // item and FileType.Data. A failed load or a registered user hides it.
                var showWatem = false;
                var isconvert = e.Item is ConvertListDataStruct;
                if (DataContext is PreviewViewModel vm)
                {
                    showWatem = !vm.IsRegistered && Equals(FileLoadedState.Success, e.State) && isconvert && e.Item.Type == FileType.Data;
                }

                var img = VisualTreeHelperEx.GetChildObject<Image>(preview, "img_watermask");
                if (img != null)
                {
                    // The site is compared case-insensitively: two site values select one
                    // watermark image, and every other site gets the other image.
                    var site = Components.AppConfig.Site.ToLower();
                    if (site.Equals("ultfone", StringComparison.CurrentCultureIgnoreCase) || site.Equals("ultfonenet", StringComparison.CurrentCultureIgnoreCase))
                    {
                        img.Source = new BitmapImage(new Uri("/UltData;component/Themes/Images/FormatConvert/Watermark_UltFone.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        img.Source = new BitmapImage(new Uri("/UltData;component/Themes/Images/FormatConvert/Watermark_TS.png", UriKind.RelativeOrAbsolute));
                    }
                     
                    img.Visibility = showWatem ? Visibility.Visible : Visibility.Collapsed;
                }
                // Same choice as in the constructor, except that it depends on showWatem, so a
                // failed load falls back to the save text for convert items.
                btn_previewRecover.Content = Components.LanSer.GetString(
                   showWatem ? "text1030_btn_removewrsave" : isconvert ? "iCloud_Save" : "RecoverDevice_Analysis_RecoverPC");

                //获取CoreFunc
                CoreFunc source = GAHelper.GetAllCoreFuncSource();
                // Sources outside this list are reported unchanged.
                if (CoreFunc.Device_iCloud.Equals(source) || CoreFunc.Device_iTunes.Equals(source) ||
                    CoreFunc.Device_APP_WhatsApp.Equals(source) || CoreFunc.Device_APP_Line.Equals(source) ||
                    CoreFunc.Device_APP_Instagram.Equals(source) || CoreFunc.Device_APP_KakaoTalk.Equals(source)
                    || CoreFunc.Device_APP_WeChat.Equals(source))
                {
                    //获取的结果为设备的Label的时候与的GA表格对不上，统一转为设备的CoreFunc
                    source = CoreFunc.Device_iPhone;
                }

                // This first PREVIEW report is sent only when CanUseFeatureAccountCenterV3 returns
                // false; the out value is not read here.
                if (!ComRegisterHelper.CanUseFeatureAccountCenterV3(out var isFirstSyncUserinfo))
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(source, null,
                        0,
                        GACategory.PREVIEW, GAction.PREVIEW, new Dictionary<string, string>
                        {
                            { "Label1", e.Item?.FileName },
                            { "Label2", e.Item?.Type.ToString() },
                            { "Label3", System.IO.Path.GetExtension(e.Item?.FileName).TrimStart('.') }
                        });

                //设置操作的item的记录
                var filetype = System.IO.Path.GetExtension(e.Item?.FileName).TrimStart('.');
                // e.Take is divided by 1000 and rounded to two places, so 1234 becomes "1.23".
                var take = Math.Round((e.Take / 1000.0), 2).ToString();

                _logger.Info("lanel3:" + filetype + "——lanel6:" + take);
                // Records the current item's name, type and extension, without the dot, in
                // GAHelper before the completion report is sent.
                GAHelper.GetCurrentPreview(e.Item?.FileName, e.Item?.Type.ToString(), filetype);

                //发送多种附加值的GA事件
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(source, null,
                        0,
                        GACategory.PREVIEW, GAction.PREVIEW_COM, new Dictionary<string, string>
                        {
                            { "Label1", e.Item?.FileName },
                            { "Label2", e.Item?.Type.ToString() },
                            { "Label3", System.IO.Path.GetExtension(e.Item?.FileName).TrimStart('.') },
                            { "Label4", e.State.ToString() },
                            { "Label5", Equals(FileLoadedState.Success, e.State) ? "" : (_errorValeGa.TryGetValue(e.Error, out string errorDesc) ? errorDesc : "")},
                            { "Label6", Math.Round((e.Take / 1000.0), 2).ToString() }
                });
            }
            catch (Exception ex)
            {
                // Any failure while reporting is logged and swallowed, so a preview result never
                // throws out of the event handler.
                _logger.Error($"sendGA Preview_PreviewResult:{ex}");
            }
        }

        /// <summary>
        /// Runs before an item's content is shown. Setting e.IsError with an error kind marks that
        /// item as failed.
        /// </summary>
        private void Preview_ContentChanging(object sender, CYSAREX.Preview.EventArgs.ContentChangingEventArgs e)
        {
            //直接在设备上预览时，下载文件到本地
            if (MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.FromDevice)
            {
                // In other recovery modes the item's path is used as it is.
                return;
            }
            if (e.Item is PhotoModel photo)
            {
                // Nothing to do when the original file already exists on disk.
                if (File.Exists(photo.Data.origin_file_path))
                {
                    return;
                }

                // The local copy goes next to photo.Path under the photo's own name, and an
                // earlier export there is reused.
                var localFilePath = Path.Combine(Path.GetDirectoryName(photo.Path), photo.Data.name);
                if (File.Exists(localFilePath))
                {
                    photo.Path = localFilePath;
                    return;
                }

                // The limit is 30 × 1024 × 1024 = 31,457,280 bytes, so a 40 MB photo is reported
                // as OverSize without being exported.
                if (photo.FileSize > (30 * 1024 * 1024))
                {
                    e.Error = PreviewErrorType.OverSize;
                    e.IsError = true;
                    return;
                }

                // A return value of 0 counts as success, and any other value is reported as
                // Unknown.
                var exportResult = Singleton<DeviceManager>.GetInstance().ExportFileFromDevice(photo.Data.origin_file_path, localFilePath);

                if (Equals(0, exportResult))
                {
                    photo.Path = localFilePath;
                    // Both paths are updated, so the next preview of this photo returns early at
                    // the File.Exists check on origin_file_path.
                    photo.Data.origin_file_path = localFilePath;
                }
                else
                {
                    e.Error = PreviewErrorType.Unknown;
                    e.IsError = true;
                }

            }
        }

        /// <summary>
        /// Runs on the UI thread, so it can be called from any thread. It does nothing unless the
        /// watermark is visible, and otherwise hides it and resets the caption to recover-to-PC.
        /// </summary>
        public void HideWaterMark()
        {
            Execute.OnUIThread(() =>
            {
                var img = VisualTreeHelperEx.GetChildObject<Image>(preview, "img_watermask");
                if (img != null && img.Visibility == Visibility.Visible)
                {
                    img.Visibility = Visibility.Collapsed;
                    btn_previewRecover.Content = AppService.Component.Components.LanSer.GetString("RecoverDevice_Analysis_RecoverPC");
                }
            });
        }
    }
}
