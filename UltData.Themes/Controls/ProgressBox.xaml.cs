using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows;

namespace UltData.Themes.Controls
{
    /// <summary>
    /// A box that shows the progress of a long task beside its owner; the task reaches it by the
    /// id that Show returns, from any thread. The user closes it only when the task's canClose
    /// check agrees.
    /// </summary>
    public partial class ProgressBox : Window
    {
        private static readonly ConcurrentDictionary<string, ProgressBox> Boxes = new ConcurrentDictionary<string, ProgressBox>();

        private Func<bool> _canClose;
        private bool _closedByTask;

        private ProgressBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the box without waiting and returns its id; <paramref name="closed"/> runs once
        /// it has closed. <paramref name="dataContext"/> is what the box binds to.
        /// </summary>
        public static string Show(Window owner, string title, string message, double maximum, Func<bool> canClose, Action closed, object dataContext)
        {
            var box = new ProgressBox { Title = title, DataContext = dataContext, _canClose = canClose };
            box.tb_message.Text = message;
            box.pb_progress.Maximum = maximum;
            if (owner != null && owner.IsLoaded)
            {
                box.Owner = owner;
            }
            string id = Guid.NewGuid().ToString("N");
            Boxes[id] = box;
            box.Closed += (s, e) =>
            {
                Boxes.TryRemove(id, out _);
                closed?.Invoke();
            };
            box.Show();
            return id;
        }

        public static void Update(string id, double value, string message)
        {
            if (Boxes.TryGetValue(id, out var box))
            {
                box.Dispatcher.Invoke(() =>
                {
                    box.pb_progress.Value = value;
                    box.tb_message.Text = message;
                });
            }
        }

        public static void Close(string id)
        {
            if (Boxes.TryGetValue(id, out var box))
            {
                box.Dispatcher.Invoke(() =>
                {
                    box._closedByTask = true;
                    box.Close();
                });
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_closedByTask && _canClose != null && !_canClose())
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }
    }
}
