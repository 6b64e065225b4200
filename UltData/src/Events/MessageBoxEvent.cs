/*
 * Sets the main view model's occlusion flag while a window from this resource dictionary is loaded
 * and clears it once that window closes.
 */
using AppService.Component;
using AppService.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using UltData.ViewModels;

namespace UltData.Events
{
    public partial class MessageBoxEvent : ResourceDictionary
    {
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			MainViewModel.Instance.IsOcclusion = true;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
			MainViewModel.Instance.IsOcclusion = false;
        }

    }
}
