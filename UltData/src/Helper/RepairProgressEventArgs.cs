/*
 * Carries a message code and a percentage, already rescaled for retries, to
 * RepairProgressChangedEvent listeners.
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
    public class RepairProgressEventArgs : EventArgs
    {
        public string Code { get; set; }
        public double Progress { get; set; }
    }
}
