/*
 * Non-modal dialog that shows the number passed to Show inside a localized scan-completed tip. The
 * static Show builds it with a ScanCompletedDialogVM holding the number and the formatted tip,
 * owned by the main window. Between its Loaded and Closed events,
 * MainViewModel.Instance.IsOcclusion is true.
 */
using AppService.Component;
using AppService.Core;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using AppService.Component.Data;
using UltData.Helper;
using UltData.Manager;
using UltData.ViewModels;

namespace UltData.Dialogs
{
    public class ScanCompletedDialog : Window, IComponentConnector
    {
        private bool _contentLoaded;

        /// <summary>
        /// The constructor is private, so Show is the only way to create this dialog. string.Format
        /// fills the format items of the localized text with num.
        /// </summary>
        private ScanCompletedDialog(int num)
        {
            this.InitializeComponent();
            var languageService = IoC.Get<ILanguageService>();
            DataContext = new ScanCompletedDialogVM()
            {
                Num = num,
                Tip = string.Format(languageService.GetString("ScanCompletedTip"), num)
            };
            Owner = Application.Current.MainWindow;
            // Any control in the window that uses SystemCommands.CloseWindowCommand closes it
            // through CloseWindow.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindow));
        }

        public static void Show(int num)
        {
            // Show does not block, so the caller continues while the dialog stays open.
            new ScanCompletedDialog(num).Show();
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.IsOcclusion = true;
        }

        /// <summary>
        /// Resets the flag that Window_Loaded set, whichever way the window is closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            MainViewModel.Instance.IsOcclusion = false;
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/UltData;component/dialogs/scancompleteddialog.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Id 1 is the window itself, whose Loaded and Closed events drive IsOcclusion; any
            // other id only marks the content as loaded.
            if (connectionId == 1)
            {
                ((ScanCompletedDialog)target).Loaded += Window_Loaded;
                ((ScanCompletedDialog)target).Closed += Window_Closed;
                return;
            }
            this._contentLoaded = true;
        }
    }

    public class ScanCompletedDialogVM : NotifyPropertyChangedBase
    {
        private int _num;

        private string _tip;

        public int Num
        {
            get => _num;
            set
            {
                // The setter skips equal values, so PropertyChanged is raised only when the number
                // actually changes.
                if (_num == value)
                {
                    return;
                }

                _num = value;

                OnPropertyChanged(nameof(Num));
            }
        }

        public string Tip
        {
            get => _tip;
            set
            {
                // Uses the same rule as Num: assigning an equal string raises no PropertyChanged.
                if (_tip == value)
                {
                    return;
                }

                _tip = value;

                OnPropertyChanged(nameof(Tip));
            }
        }
    }
}
