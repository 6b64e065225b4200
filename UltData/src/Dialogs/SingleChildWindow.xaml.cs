/*
 * Modal dialog that hosts any content with a title and an optional bottom bar holding Cancel and
 * OK buttons. ShowDialogBox closes any earlier dialog, builds and fills a new one, shows it
 * modally and returns the result. Click handlers on the border and the layout root set that result
 * from the Uid of the button clicked. Clicking elsewhere on the border drags the window.
 */
using System;
using AppService.Component;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UltData.Enum;
using UltData.ViewModels;

namespace UltData.Dialogs
{
    /// <summary>
    /// 单内容窗口
    /// </summary>
    public partial class SingleChildWindow : BaseWindow
    {
        /// <summary>
        /// Set only by the two click handlers. If the window closes some other way, it keeps the
        /// enum's default value.
        /// </summary>
        private WindowDialogResult result;
        /// <summary>
        /// At most one dialog is tracked. ShowDialogBox closes and replaces it.
        /// </summary>
        private static SingleChildWindow dialog;
        public SingleChildWindow()
        {
            this.InitializeComponent();
            // Removing before adding keeps the handler from being attached twice. The Unloaded
            // handler detaches it again.
            this.border.MouseLeftButtonDown -= border_PreviewMouseLeftButtonDown;
            this.border.MouseLeftButtonDown += border_PreviewMouseLeftButtonDown;
            this.Unloaded -= SingleChildWindow_Unloaded;
            this.Unloaded += SingleChildWindow_Unloaded;
        }

        private void SingleChildWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= SingleChildWindow_Unloaded;
            this.border.MouseLeftButtonDown -= border_PreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// 点击窗体，呼出移动功能，关闭按钮会关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any Button inside the border closes the window. A Uid of "CLOSE" gives Cancel, and
            // any other button gives True.
            if (e.Source is Button)
            {
                if (((Button)e.Source).Uid != null && ((Button)e.Source).Uid.Equals("CLOSE"))
                {
                    result = WindowDialogResult.Cancel;
                }
                else
                {
                    result = WindowDialogResult.True;
                }
                this.Close();
            }
            else
            {
                // A press on any non-button area starts a window drag.
                this.DragMove();
            }

        }// end border_PreviewMouseLeftButtonDown(
        /// <summary>
        /// 窗口退出状态机操作
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // When the content's DataContext is the iTunes setup view model, a flag is set on the
            // main view model before the close finishes.
            if (this.cc.Content is FrameworkElement && (this.cc.Content as FrameworkElement).DataContext is ViewModels.RecoverFromiTunes.iTunesSetUpVM)
            {
                MainViewModel.Instance.IsHideDownLoadiTunesWin = true;
            }
            base.OnClosed(e);

        }
        /// <summary>
        /// 弹窗单例,需要重新创建
        /// </summary>
        /// <param name="content"></param>
        /// <param name="title"></param>
        /// <param name="isShowBottomMenu"></param>
        /// <param name="btnCancel"></param>
        /// <param name="btnOk"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static WindowDialogResult ShowDialogBox(object content, string title, bool isShowBottomMenu, Tuple<string, bool> btnCancel, Tuple<string, bool> btnOk, System.Windows.Window owner)
        {
            // Any dialog still open is closed first, so the new one is the only one tracked.
            if (dialog != null)
            {
                dialog.Close();
                dialog = null;

            }
            dialog = new SingleChildWindow();
            dialog.Owner = owner;
            dialog.cc.Content = content;
            dialog.Title = title;
            dialog.sp.Visibility = isShowBottomMenu == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // A null tuple hides the button. Otherwise Item1 is the label and Item2 decides
            // whether the button is visible.
            if (btnCancel != null)
            {
                dialog.btnCancel.Content = btnCancel.Item1;
                dialog.btnCancel.Visibility = btnCancel.Item2 == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else
            {
                dialog.btnCancel.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (btnOk != null)
            {
                dialog.btnSure.Content = btnOk.Item1;
                dialog.btnSure.Visibility = btnOk.Item2 == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
            else
            {
                dialog.btnSure.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Blocks until the window closes, and only then is the recorded result read.
            dialog.ShowDialog();
            return dialog.result;

        }//end ShowDialogBox(
        #region 事件
        private void LayoutRoot_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sources that are not a Button give null and are ignored, so result stays unchanged.
            ButtonBase btn = e.Source as System.Windows.Controls.Button;
            if (btn != null && btn.Uid != null)
            {
                switch (btn.Uid)
                {
                    case "CANCEL":
                        result = WindowDialogResult.False;
                        // Setting DialogResult on a modal window also closes it.
                        this.DialogResult = false;
                        break;
                    case "SURE":
                        result = WindowDialogResult.True;
                        this.DialogResult = true;
                        break;
                    case "CLOSE":
                    // Any unknown Uid is treated like "CLOSE" and gives Cancel.
                    default:
                        result = WindowDialogResult.Cancel;
                        this.DialogResult = false;
                        break;
                }
            }
        }
        #endregion
    }
}
