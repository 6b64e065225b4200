using System;

namespace UltData.Base
{
    /// <summary>
    /// Progress of a job made of several items: how many are done, failed and in all, and the
    /// share done in percent.
    /// </summary>
    public abstract class ProgressChangedEventArgsBase : EventArgs
    {
        public abstract int CurrentProgress { get; }

        public abstract int FailProgress { get; }

        public abstract int TotalProgress { get; }

        public abstract double ProgressValue { get; }
    }
}
