using System;

namespace DeviceProcessor.Bases
{
    /// <summary>
    /// How an analysis ended: 0 when it read everything, else an error code, with a message and
    /// the time it took.
    /// </summary>
    public class AnalysisFinishEventArgsBase : System.EventArgs
    {
        public AnalysisFinishEventArgsBase(int code, string message, TimeSpan take)
        {
            Code = code;
            Message = message;
            Take = take;
        }

        public int Code { get; }

        public string Message { get; }

        public TimeSpan Take { get; }
    }
}
