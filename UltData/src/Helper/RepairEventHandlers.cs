namespace UltData.Helper
{
    /// <summary>
    /// A progress message of the repair tool; result is its step (1 when the repair proper starts).
    /// </summary>
    public delegate void RepairProgressEventHandler(object sender, int result);

    /// <summary>
    /// The repair tool has ended; arg is the argument line it ran with.
    /// </summary>
    public delegate void RepairFinishedEventHandler(object sender, string arg);

    public delegate void RepairStatusChangedEventHandle(object sender, RepairStatusEventArgs e);

    public delegate void RepairProgressChangedEventHandle(object sender, RepairProgressEventArgs e);
}
