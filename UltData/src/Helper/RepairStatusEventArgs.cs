/*
 * Carries the new RepairSystemStatus to RepairStatusChangedEvent listeners each time the repair
 * changes state.
 */
using TS.Foundation.Data.Device;
using UltData.Manager;
using UltData.Model;
using System;
using System.IO.Pipes;
using UltData.Helper;
using log4net;
using AppService.Core;


namespace UltData.Helper
{
    public class RepairStatusEventArgs : EventArgs
    {
        public RepairSystemStatus Statue { get; set; }
    }
}
