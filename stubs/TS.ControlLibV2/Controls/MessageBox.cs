// Stand-in for the outside control library TS.ControlLibV2: a modal message box with its own button texts, on a WPF window.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TS.ControlLibV2.Controls
{
    public static class MessageBox
    {
        private static readonly Dictionary<string, Window> Shown = new Dictionary<string, Window>();

        /// <summary>okText names the OK button, yesText and noText the Yes and No (or Cancel) buttons.</summary>
        public static MessageBoxResult Show(Window owner, string message, string caption = "", MessageBoxButton showType = MessageBoxButton.OK,
            MessageBoxImage image = MessageBoxImage.None, string okText = null, string yesText = null, string noText = null)
        {
            var first = showType == MessageBoxButton.OK || showType == MessageBoxButton.OKCancel ? okText : yesText;
            return Show(owner, out _, message, caption, showType, image, first, noText);
        }

        /// <summary>
        /// Shows the box until a button is pressed or <see cref="Close"/> gets its <paramref name="id"/>; closing it
        /// otherwise answers None. firstText names the OK or Yes button, secondText the next one.
        /// </summary>
        public static MessageBoxResult Show(Window owner, out string id, string message, string caption, MessageBoxButton showType,
            MessageBoxImage image, string firstText, string secondText)
        {
            var result = MessageBoxResult.None;
            var window = new Window
            {
                Title = caption ?? "",
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null && owner.IsLoaded ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null && owner.IsLoaded)
                window.Owner = owner;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            void Add(MessageBoxResult answer, string text)
            {
                var button = new Button { Content = text ?? answer.ToString(), MinWidth = 80, Margin = new Thickness(8, 0, 0, 0) };
                button.Click += (s, e) => { result = answer; window.Close(); };
                buttons.Children.Add(button);
            }
            switch (showType)
            {
                case MessageBoxButton.OK:
                    Add(MessageBoxResult.OK, firstText);
                    break;
                case MessageBoxButton.OKCancel:
                    Add(MessageBoxResult.OK, firstText);
                    Add(MessageBoxResult.Cancel, secondText);
                    break;
                case MessageBoxButton.YesNo:
                    Add(MessageBoxResult.Yes, firstText);
                    Add(MessageBoxResult.No, secondText);
                    break;
                default:
                    Add(MessageBoxResult.Yes, firstText);
                    Add(MessageBoxResult.No, secondText);
                    Add(MessageBoxResult.Cancel, null);
                    break;
            }
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new System.Windows.Controls.TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 420, Margin = new Thickness(0, 0, 0, 16) });
            panel.Children.Add(buttons);
            window.Content = panel;

            id = Guid.NewGuid().ToString();
            lock (Shown)
                Shown[id] = window;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                lock (Shown)
                    Shown.Remove(id);
            }
            return result;
        }

        /// <summary>Closes the box shown under <paramref name="id"/>, from any thread; an unknown id does nothing.</summary>
        public static void Close(string id)
        {
            Window window;
            lock (Shown)
                Shown.TryGetValue(id, out window);
            window?.Dispatcher.Invoke(window.Close);
        }
    }
}
