/*
 * Declares, within the partial recovery view model, the three outcomes a recovery can report and
 * the delegate shape for handlers that receive the sender with one of those outcomes.
 */
using AppService.VVM;
using CommonRegister;
using DeviceProcessor.Bases;
using DeviceProcessor.Models;
using DeviceProcessor.Models.Converts;
using DeviceProcessor.Utils;
using Microsoft.WindowsAPICodePack.Shell;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media.Animation;
using CYSAREX.Preview.Interfaces;
using TS.Service.Core;
using UltData.Enum;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Calculator;
using UltData.Views;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.RecoverFromDevice
{
    internal partial class DataRecoverVM : ViewModelBase, IProgressor
    {
        /// <summary>
        /// Handlers get the raising object and a RecoverResult rather than an EventArgs subclass.
        /// </summary>
        public delegate void RecoverFinishEventHandler(object sender, RecoverResult result);

        /// <summary>
        /// Explicit values pin each member's integer, so casts to or from int keep their meaning
        /// even if members are reordered.
        /// </summary>
        public enum RecoverResult
        {
            Fail = 0,
            Success = 1,
            Complete = 2,
        }
    }
}
