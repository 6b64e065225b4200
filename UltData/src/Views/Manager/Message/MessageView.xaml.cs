/*
 * Shows the message list and, on a double-click of an image, audio, video, file or location
 * message, opens a preview gallery built from every such message in the list. The clicked message
 * becomes the starting item, and the list scrolls to the bottom once its panel has loaded.
 */
using AppService.Component;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CYSAREX.Preview.Interfaces;
using UltData.Base;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.Message;
using UltData.Views.Manager.Photo;
using UltDataLibs.DataAnalysis;

namespace UltData.Views.Manager.Message
{
    /// <summary>
    /// MessageView.xaml 的交互逻辑
    /// </summary>
    public partial class MessageView : UserControl
    {
        private ILanguageService LanService = Components.LanSer;

        /// <summary>
        /// Content types that open the preview on double-click; the same list selects which
        /// messages join the gallery.
        /// </summary>
        private List<MessageContentType> _types = new List<MessageContentType> { MessageContentType.Image, MessageContentType.Audio, MessageContentType.Video, MessageContentType.File, MessageContentType.Location };

        public MessageView()
        {
            InitializeComponent();
            DataContext = MessageVM.Instance;
        }

        /// <summary>
        /// Each call attaches another handler, which re-raises the wheel input as MouseWheel on the
        /// element itself.
        /// </summary>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                MouseWheelEventArgs ex = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                ex.RoutedEvent = MouseWheelEvent;
                ex.Source = sender;
                fElement.RaiseEvent(ex);
            };
        }

        private void Ct_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A single click does nothing; only the second and later clicks of a sequence open the
            // preview.
            if (e.ClickCount < 2)
            {
                return;
            }
            Border ct = sender as Border;
            MessageModel msg = ct.DataContext as MessageModel;
            if (_types.Contains(msg.MsgType))
            {
                // The gallery holds all previewable messages in the list. The clicked one is found
                // below by its position among them.
                var resources = list.Items.Cast<MessageModel>().Where(x => _types.Contains(x.MsgType)).ToList();
                List<IPreview> photos = new List<IPreview>();
                foreach (var item in resources)
                {
                    var photo = new PreviewBase { PreviewImage = item.Content };
                    // Messages that carry media data also supply the backup path, transfer name
                    // and byte size.
                    if (item.Data is StructSMSItemMedia media)
                    {
                        photo.Path = media.media_backup_path;
                        photo.FileName = media.transfer_name;
                        photo.FileSize = media.total_bytes;
                    }
                    switch (item.MsgType)
                    {
                        case MessageContentType.Image: photo.Type = CYSAREX.Preview.Enums.FileType.IMAGE; break;
                        case MessageContentType.Audio: photo.Type = CYSAREX.Preview.Enums.FileType.AUDIO; break;
                        case MessageContentType.Video: photo.Type = CYSAREX.Preview.Enums.FileType.VIDEO; break;
                        // Location messages preview as images; File messages fall to the default
                        // and get no preview type.
                        case MessageContentType.Location: photo.Type = CYSAREX.Preview.Enums.FileType.IMAGE; break;
                        default: photo.Type = CYSAREX.Preview.Enums.FileType.NONE; break;
                    }

                    photos.Add(photo);
                }
                // Photos are built one-to-one in the same order as resources, so the message's
                // index picks its photo; for the third previewable message, index 2 selects the
                // third photo. If IndexOf returns -1, ElementAtOrDefault gives null.
                PreviewWindow.Show(photos, photos.ElementAtOrDefault(resources.IndexOf(msg)), false);
            }
        }

        private void VirtualizingStackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Queuing the scroll on the dispatcher runs it after the Loaded handler returns, once
            // the ScrollViewer can be found.
            App.Current.Dispatcher.InvokeAsync(() =>
            {
                var scrollviewer = VisualTreeHelperEx.GetChildObject<ScrollViewer>(list);
                scrollviewer?.ScrollToBottom();
            });
        }
    }
}
