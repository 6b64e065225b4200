// Stand-in for the outside control library TS.ControlLibV2: a window that pages through images by key.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TS.ControlLibV2.Controls
{
    public class ImageBrowserV2 : Window
    {
        private readonly List<string> _keys;
        private readonly Dictionary<string, string> _paths;
        private readonly Image _image = new Image();
        private int _index;

        private ImageBrowserV2(Dictionary<string, string> images, string currentKey)
        {
            _paths = new Dictionary<string, string>(images);
            _keys = _paths.Keys.ToList();
            _index = System.Math.Max(0, _keys.IndexOf(currentKey));
            var previous = new Button { Content = "<" };
            var next = new Button { Content = ">" };
            previous.Click += (s, e) => Go(-1);
            next.Click += (s, e) => Go(1);
            DockPanel.SetDock(previous, Dock.Left);
            DockPanel.SetDock(next, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(previous);
            panel.Children.Add(next);
            panel.Children.Add(_image);
            Content = panel;
            Go(0);
        }

        /// <summary>Shows the images (key to file path; an empty path is one not yet at hand), starting at currentKey.</summary>
        public static ImageBrowserV2 Show(Window owner, Dictionary<string, string> images, string currentKey)
        {
            var browser = new ImageBrowserV2(images, currentKey) { Width = 800, Height = 600 };
            if (owner != null && owner.IsLoaded)
            {
                browser.Owner = owner;
                browser.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            browser.Show();
            return browser;
        }

        /// <summary>Gives the file of an image that has arrived since.</summary>
        public void UpdateImage(string key, string path)
        {
            Dispatcher.Invoke(() =>
            {
                if (!_paths.ContainsKey(key))
                    return;
                _paths[key] = path;
                if (_keys[_index] == key)
                    Go(0);
            });
        }

        private void Go(int step)
        {
            if (_keys.Count == 0)
                return;
            _index = (_index + step + _keys.Count) % _keys.Count;
            _image.SourceImage = _paths[_keys[_index]];
        }
    }
}
