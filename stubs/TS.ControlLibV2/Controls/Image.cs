// Stand-in for the outside control library TS.ControlLibV2: an image that loads its file off the UI thread once loaded
// and reports the load result.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TS.ControlLibV2.Enums;

namespace TS.ControlLibV2.Controls
{
    public class Image : System.Windows.Controls.Image
    {
        public static readonly DependencyProperty SourceImageProperty = DependencyProperty.Register(nameof(SourceImage), typeof(string), typeof(Image),
            new PropertyMetadata(null, (d, e) => ((Image)d).Load()));

        /// <summary>Path of the image file.</summary>
        public string SourceImage
        {
            get { return (string)GetValue(SourceImageProperty); }
            set { SetValue(SourceImageProperty, value); }
        }

        public static readonly DependencyProperty LoadResultCmdProperty = DependencyProperty.Register(nameof(LoadResultCmd), typeof(ICommand), typeof(Image));

        /// <summary>Run with the load result (<see cref="FileLoadedState.Loaded" /> or <see cref="FileLoadedState.LoadFail" />) once the file has been read.</summary>
        public ICommand LoadResultCmd
        {
            get { return (ICommand)GetValue(LoadResultCmdProperty); }
            set { SetValue(LoadResultCmdProperty, value); }
        }

        /// <summary>True between Loaded and Unloaded; work started while loaded stops when it turns false.</summary>
        protected bool _isLoaded;

        public Image()
        {
            Loaded += (s, e) => { _isLoaded = true; Load(); };
            Unloaded += (s, e) => { _isLoaded = false; OnUnLoaded(); };
        }

        private void Load()
        {
            if (!_isLoaded)
                return;
            var path = SourceImage;
            var width = (int)(double.IsNaN(Width) ? 0 : Width);
            var height = (int)(double.IsNaN(Height) ? 0 : Height);
            Task.Run(() => OnLoaded(path, width, height));
        }

        /// <summary>Runs off the UI thread: reads the file, then shows it (a width or height above 0 decodes it smaller).</summary>
        protected virtual void OnLoaded(string sourceImage, int width = 0, int height = 0)
        {
            Dispatcher.Invoke(() => ImageStateChanged(ImageState.Loadding));
            BitmapImage bitmap = null;
            try
            {
                bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = GetCacheOption();
                bitmap.UriSource = new Uri(sourceImage, UriKind.RelativeOrAbsolute);
                if (width > 0)
                    bitmap.DecodePixelWidth = width;
                else if (height > 0)
                    bitmap.DecodePixelHeight = height;
                bitmap.EndInit();
                bitmap.Freeze();
            }
            catch (Exception)
            {
                bitmap = null;
            }
            Dispatcher.Invoke(() =>
            {
                if (!_isLoaded)
                    return;
                Source = bitmap;
                ImageStateChanged(bitmap == null ? ImageState.Faild : ImageState.Loaded);
            });
        }

        protected virtual BitmapCacheOption GetCacheOption()
        {
            return BitmapCacheOption.Default;
        }

        protected virtual void OnUnLoaded()
        {
        }

        protected virtual void ImageStateChanged(ImageState e)
        {
            if (e == ImageState.Loaded || e == ImageState.Faild)
                LoadResultCmd?.Execute(e == ImageState.Loaded ? FileLoadedState.Loaded : FileLoadedState.LoadFail);
        }
    }
}
