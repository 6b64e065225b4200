/*
 * Shows a splash window with the configured application name, fills its progress bar from 1 to 100
 * on a background task, and then closes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using System.Threading;
using AppService.Core;
using log4net;
using UltData.Dialogs;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Activity;
using UltData.Views.RecoverFromiTunes;
using UltData.ViewModels.RecoverFromiTunes;
using System.Windows.Threading;
using AppService.Component;

namespace UltData
{
    /// <summary>
    /// StartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StartWindow : Dialogs.BaseWindow
    {
        public StartWindow()
        {
            InitializeComponent();
            // AppConfig is read only at run time; in the designer the text block keeps its markup
            // value.
            if (!Execute.InDesignMode)
            {
                tb_appName.Text = AppService.Component.Components.AppConfig.Name;
            }
        }

        private void LoadingTime_Loaded(object sender, RoutedEventArgs e)
        {
            //进度条 1-100
            Task.Factory.StartNew(() =>
            {
                for (int i = 1; i <= 100; i++)
                {
                    // Each step goes to the UI thread through Invoke, which waits until the value
                    // is set; 100 steps with a 20 ms sleep each keep the window open for at least
                    // about two seconds.
                    LoadingTime.Dispatcher.Invoke(new Func<double>(() => { return LoadingTime.Value = i; }));
                    Thread.Sleep(20);
                }
            }).ContinueWith(p =>
            {
                // The continuation runs off the UI thread, so Close goes back through the
                // dispatcher; it runs whether the loop finished or faulted.
                Execute.OnUIThread(() =>
                {
                    this.Close();//进度条 1-100 执行完毕，关闭启动窗口。
                });
            });
        }

    }
}
