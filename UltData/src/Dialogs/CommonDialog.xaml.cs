using System.Windows;

namespace UltData.Dialogs
{
    /// <summary>
    /// A window around a view, one at a time: showing another closes the one before.
    /// </summary>
    public partial class CommonDialog : Window
    {
        private static CommonDialog _current;

        private CommonDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows <paramref name="content"/> at the given width beside <paramref name="owner"/>, or
        /// beside the main window when it is null, without waiting.
        /// </summary>
        public static void ShowContent(object content, double width, Window owner)
        {
            CloseWin();
            _current = new CommonDialog { Width = width };
            _current.cc.Content = content;
            owner = owner ?? Application.Current.MainWindow;
            if (owner != null && owner.IsLoaded)
            {
                _current.Owner = owner;
            }
            _current.Closed += (s, e) => _current = null;
            _current.Show();
        }

        /// <summary>
        /// Closes the open window, if any; callable from any thread.
        /// </summary>
        public static void CloseWin()
        {
            Application.Current?.Dispatcher.Invoke(() => _current?.Close());
        }
    }
}
