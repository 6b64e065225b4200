// Stand-in for the outside control library TS.ControlLibV2: its log, written to the trace listeners.
using System.Diagnostics;

namespace TS.ControlLibV2.Utils
{
    public static class LogUtil
    {
        public static void Info(string message)
        {
            Trace.TraceInformation(message);
        }
    }
}
