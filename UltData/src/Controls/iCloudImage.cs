/*
 * Shows an iCloud file thumbnail. A given image source goes to the base Image. Otherwise the
 * download URL is fetched if missing, the file is taken from its database record or downloaded
 * into a folder per DownloadID, and the view model's Path is set. Image states are copied into the
 * model's download status. A Loaded state stores the DownloadID and local path in the database,
 * which Download checks first next time.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using DeviceProcessor.Utils;
using TS.ControlLibV2.Controls;
using TS.ControlLibV2.Enums;
using UltData;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.RecoverFromiCloud;
using UltData.WebHelper;

namespace UltData.Controls
{
    public class iCloudImage : Image
    {
        private iCloudFileModel _vm;
        protected override void OnLoaded(string sourceImage, int width = 0, int height = 0)
        {
            LoadImage(sourceImage, width, height);
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="sourceImage"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void LoadImage(string sourceImage, int width = 0, int height = 0)
        {
            //为了减少cpu占用，等待0.1秒
            System.Threading.Thread.Sleep(100);
            // The wait and the later network calls can outlast the control, so _isLoaded is
            // checked again before each step.
            if (!_isLoaded) return;

            // 加载图片
            if (!string.IsNullOrEmpty(sourceImage))
            {
                base.OnLoaded(sourceImage, width, height);
                return;
            }
            //业务逻辑
            Application.Current.Dispatcher.Invoke(() =>
            {
                ImageStateChanged(ImageState.Loadding);
            });

            if (!_isLoaded || VM?.Node == null) return;//为了骦顺序

            if (string.IsNullOrEmpty(VM.Node.URL))
            {
                if (!_isLoaded) return;//为了骦顺序
                // A missing URL is requested from the iCloud service; an empty answer ends in the
                // failed state.
                VM.Node.URL = SignIniCloudVM.Instance.iCloud.DownloadDiskFile(VM.Node.DownloadID, VM.Node.Name);
                if (!string.IsNullOrEmpty(VM.Node.URL))
                {
                    //缩略图走下载相关的逻辑
                    Download();
                    return;
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ImageStateChanged(ImageState.Faild);
                    });
                    return;
                }
            }

            Download();
        }

        protected override BitmapCacheOption GetCacheOption()
        {
            // OnLoad decodes the whole image into memory when it loads, so the bitmap does not
            // keep its source open afterwards.
            return BitmapCacheOption.OnLoad;
        }

        protected override void OnUnLoaded()
        {
            base.OnUnLoaded();
        }

        protected override void ImageStateChanged(ImageState e)
        {
            base.ImageStateChanged(e);
            // Only a DataContext of type iCloudFileModel gets its status updated.
            if (DataContext is iCloudFileModel photo)
            {
                switch (e)
                {
                    case ImageState.Normal:
                        photo.Status = DownloadFileStatus.NotDownload;
                        break;

                    case ImageState.Loadding:
                        photo.Status = DownloadFileStatus.Downloading;
                        break;

                    case ImageState.Loaded:
                        photo.Status = DownloadFileStatus.DownloadSuccess;
                        // Storing the path under DownloadID lets a later Download of the same file
                        // reuse it instead of fetching it again.
                        SqliteHelperBase<NetworkFileInfoSqliteHelper>.Instance.AddOrReplace(photo.Node.DownloadID, photo.Path, null);
                        break;

                    case ImageState.Faild:
                        photo.Status = DownloadFileStatus.DownloadFailed;
                        break;
                }
            }
        }

        private void Download()
        {
            if (!_isLoaded) return;//为了骦顺序

            //查看数据库中是否有该缩略图，有则直接返回
            var model = SqliteHelperBase<NetworkFileInfoSqliteHelper>.Instance.GetItemByUrl(VM.Node.DownloadID);
            if (model != null)//有就直接从数据库返回
            {
                // A stored VideoImage path takes precedence over Path when it is not empty.
                VM.Path = (string.IsNullOrEmpty(model.VideoImage) ? model.Path : model.VideoImage);
            }
            else
            {
                // Each file is stored in a folder named after its DownloadID, so files with the same
                // cleaned name and extension keep separate local paths.
                var tempDir = Path.Combine(CommonVar.iColudSavePath, FileUtil.RemoveInvalidChar(VM.Node.DownloadID, "_"));
                Directory.CreateDirectory(tempDir);
                var tempPath = Path.Combine(tempDir, FileUtil.RemoveInvalidChar(VM.Node.Name, "_") + "." + VM.Node.Extension);
                using (WebClientPro webClient = new WebClientPro(VM.Node.Size))
                {
                    bool isSuccess = false;
                    // At most three attempts; a success sets Path and stops, and an exception
                    // stops at once.
                    for (int i = 0; i < 3; i++)
                    {
                        if (!_isLoaded) return;//为了骦顺序

                        try
                        {
                            isSuccess = webClient.Download(VM.Node.URL, tempPath, 1);
                        }
                        catch (Exception e) //出错，重新获取url
                        {
                            LogUtil.Error("Download Error:" + VM.Node.URL + "\r\n" + e.Message, e);
                            // After an exception a fresh URL is stored for the next load, and this
                            // call stops retrying and sets the failed image state.
                            VM.Node.URL = null;
                            VM.Node.URL = SignIniCloudVM.Instance.iCloud.DownloadDiskFile(VM.Node.DownloadID, VM.Node.Name);
                            break;
                        }

                        if (isSuccess)
                        {
                            if (VM != null)
                            {
                                VM.Path = tempPath;
                            }
                            break;
                        }
                        else
                        {
                            VM.Node.URL = null;
                        }
                    }
                    // Reached after success, after an exception, or after three failed attempts,
                    // so the state is Loaded only when a download succeeded.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ImageStateChanged(isSuccess ? ImageState.Loaded : ImageState.Faild);
                    });
                }
            }
        }

        private iCloudFileModel VM => GetPhoto();

        /// <summary>
        /// Reads DataContext on the UI thread and keeps the first iCloudFileModel it sees. Later
        /// DataContext changes are not seen, and until a model is found it returns null.
        /// </summary>
        private iCloudFileModel GetPhoto()
        {
            if (_vm != null) return _vm;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (DataContext is iCloudFileModel vm)
                {
                    _vm = vm;
                }
            });
            return _vm;
        }
    }
}
