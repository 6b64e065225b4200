/*
 * Shows an avatar for a contact, a message chat or a chat view-model. The image comes either from
 * a file on disk or from the UserDefault, GroupDefault or BroadCastDefault application resources.
 * The constructor shows the default avatar and hooks DataContextChanged. Each change queues the
 * image choice on the application dispatcher, so the image updates after the DataContext is set.
 * Files are read by GetBitmapFromFilePath, which decodes the whole file into a frozen bitmap,
 * closes it, and falls back to UserDefault on any error.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using UltData.Enum;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Contacts;
using UltDataLibs.DataAnalysis;
using AppService.Component;
using AppService.Core;
using TS.Diagnosis;
namespace UltData.Controls.MsgControls
{
    /// <summary>
    /// HeadImage.xaml 的交互逻辑
    /// </summary>
    public partial class HeadImage : UserControl
    {
        public HeadImage()
        {
            InitializeComponent();
            // The as-cast gives null, and so no image, if the resource is missing or is not a
            // BitmapImage.
            headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapImage;
            // Removing before adding keeps a single DataContextChanged subscription.
            DataContextChanged -= HeadImage_DataContextChanged;
            DataContextChanged += HeadImage_DataContextChanged;
            Unloaded += HeadImage_Unloaded;
        }

        private void HeadImage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is ChatVM chat)
                _ = chat.Info;
        }

        private void HeadImage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var hi = sender as HeadImage;
            // The queued action reads hi.DataContext when it runs rather than e.NewValue. If the
            // context changed again in between, the latest value is shown.
            Application.Current.Dispatcher.InvokeAsync(new Action(() =>
            {
                if (hi.DataContext is ContactModel contact)
                {
                    var data = contact.Data;
                    // An empty path uses the default. A non-empty path to a missing file fails
                    // inside GetBitmapFromFilePath and also ends at UserDefault.
                    if (string.IsNullOrEmpty(data.thumb_path))
                    {
                        hi.headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapSource;
                    }
                    else
                    {
                        hi.headImage.ImageSource = GetBitmapFromFilePath(data.thumb_path);
                    }
                    return;
                }

                if (hi.DataContext is ChatModel chat)
                {
                    // For a group chat, the first member whose thumbnail path is non-empty and
                    // exists on disk supplies the picture; otherwise GroupDefault is shown.
                    if (chat.Data.is_group == 1)
                    {
                        var member = chat.Data.members
                          .Where(x => !string.IsNullOrEmpty(x.thumb_path))
                          .Where(x => File.Exists(x.thumb_path))
                          .FirstOrDefault();
                        if (member is not null)
                        {
                            hi.headImage.ImageSource = GetBitmapFromFilePath(member.thumb_path);
                        }
                        else
                        {
                            hi.headImage.ImageSource = Application.Current.TryFindResource("GroupDefault") as BitmapSource;
                        }
                    }
                    else
                    {
                        // For a non-group chat, a picture is used only when there is exactly one
                        // member. Zero or several members show UserDefault.
                        if (chat.Data.members.Count == 1)
                        {
                            StructSMSMember m = chat.Data.members[0];
                            if (File.Exists(m.thumb_path))
                            {
                                hi.headImage.ImageSource = GetBitmapFromFilePath(m.thumb_path);
                            }
                            else
                            {
                                hi.headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapSource;
                            }
                        }
                        else
                        {
                            hi.headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapSource;
                        }
                    }
                    return;
                }

                if (hi.DataContext is ChatVM sessionVM)
                {
                    // DownloadSuccess.Equals returns false for a null Info, so a null Info skips
                    // both branches and keeps the current image. A successful download with its
                    // file present shows that file.
                    if (DownloadFileStatus.DownloadSuccess.Equals(sessionVM.Info?.Status))
                    {
                        if (!File.Exists(sessionVM.Info.Path))
                        {
                            // is_group "1" maps to group, "0" to user and "2" to broadcast. Any
                            // other value leaves the image unchanged.
                            if (sessionVM.Data.is_group == "1")
                            {
                                hi.headImage.ImageSource = Application.Current.TryFindResource("GroupDefault") as BitmapSource;
                            }
                            else if (sessionVM.Data.is_group == "0")
                            {
                                hi.headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapSource;
                            }
                            else if (sessionVM.Data.is_group == "2")
                            {
                                hi.headImage.ImageSource = Application.Current.TryFindResource("BroadCastDefault") as BitmapImage;
                            }
                        }
                        else
                        {
                            hi.headImage.ImageSource = GetBitmapFromFilePath(sessionVM.Info.Path);
                        }
                    }
                    else if (sessionVM.Info != null)
                    {
                        if (sessionVM.Data.is_group == "1")
                        {
                            hi.headImage.ImageSource = Application.Current.TryFindResource("GroupDefault") as BitmapSource;
                        }
                        else if (sessionVM.Data.is_group == "0")
                        {
                            hi.headImage.ImageSource = Application.Current.TryFindResource("UserDefault") as BitmapSource;
                        }
                        else if (sessionVM.Data.is_group == "2")
                        {
                            hi.headImage.ImageSource = Application.Current.TryFindResource("BroadCastDefault") as BitmapImage;
                        }
                    }
                }
            }));
        }
        private BitmapImage GetBitmapFromFilePath(string filePath)
        {
            try
            {
                Stream stream;
                // FileShare.Read lets other readers open the file while it is being read here.
                using (stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var bitmapImage = new BitmapImage();

                    bitmapImage.BeginInit();
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    // OnLoad decodes the whole stream during EndInit, so the stream can be closed
                    // when the using block ends. Without it, the image would later read from a
                    // closed stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    // Freezing makes the bitmap immutable so it can be used from threads other
                    // than the one that created it.
                    bitmapImage.Freeze();

                    return bitmapImage;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing or locked file or undecodable data, returns
                // UserDefault instead of throwing.
                return Application.Current.TryFindResource("UserDefault") as BitmapImage;
            }
        }

    }
}
