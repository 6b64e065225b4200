/*
 * An attached Command property. Once it is set on a DataGrid, releasing the right mouse button
 * over a row selects that row and runs the command with the row's item as the parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UltData.Helper
{
    public static class DataGridRowRightClickBehavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(DataGridRowRightClickBehavior), new PropertyMetadata(null, OnCommandChanged));
        public static void SetCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(CommandProperty, value);
        }
        public static ICommand GetCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(CommandProperty);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid dataGrid)
            {
                // The handler is always detached first, so setting the property again never stacks
                // a second handler, and setting it back to null leaves the grid detached; targets
                // that are not DataGrids are ignored.
                dataGrid.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;

                if (e.NewValue != null)
                {
                    dataGrid.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
                }
            }
        }

        private static void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // Hit-tests at the mouse position and looks for the DataGridRow that contains the
            // visual that was hit; when there is none, nothing happens and the event is left
            // unhandled.
            DataGridRow addedItem = VisualTreeHelperEx.GetParentObject<DataGridRow>(VisualTreeHelper.HitTest(dataGrid, e.GetPosition(dataGrid)).VisualHit);
            if(addedItem!=null)
            {
                addedItem.IsSelected = true;
                ICommand command = GetCommand(dataGrid);
                object commandParameter = addedItem.Item;
                if (command != null && command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
                // The event is marked handled whenever a row was found, even if the command was
                // null or could not execute.
                e.Handled = true;
            }
        }
    }
}
