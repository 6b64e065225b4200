namespace UltData.ViewModels.RecoverFromDevice
{
    using AppService.VVM;
    using System.Windows.Media.Effects;
    using TS.MvvmLight.Messaging;
    using System.Collections.Concurrent;
    using TS.Downloader;
    using System.Windows.Media.Animation;
    using System.Windows;
    using System.Runtime.CompilerServices;
    using UltData.ViewModels.Manager.Call;
    using UltData.ViewModels.Manager.Contacts;
    using UltData.ViewModels.Manager.Message;
    using UltData.ViewModels.Manager.Voice;
    using UltData.ViewModels.Manager.Attachments;
    using CYSAREX.Preview.Interfaces;
    using Microsoft.WindowsAPICodePack.Shell;
    using UltData.ViewModels.Manager.Reminders;
    using UltData.ViewModels.Manager.Calculator;
    using UltData.ViewModels.Manager.Music;
    using UltData.ViewModels.Manager.Photos;
    using UltData.ViewModels.Manager.WeChat;
    using UltData.ViewModels.Manager.Videos;
    using UltData.ViewModels.Manager.Safari;
    using UltData.ViewModels.Manager.Calendar;
    using System.Windows.Controls;

    public partial class DataManageVM : ViewModelBase
    {
    }
}
