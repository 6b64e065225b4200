// Stand-in for the maker's TS.Service library (outside code): the receiver of a long operation's progress.
namespace TS.Service.Core
{
    public interface IProgressor
    {
        void OnProgressStarted(object obj);
        void OnProgressCompleted(object obj);
        /// <summary><paramref name="dblProgress"/> runs from 0 to 1.</summary>
        void OnProgressUpdated(double dblProgress, ProgressMsgArgs args);
        void OnProgressFailured(int iError, object obj);
        void OnProgressSucceed(object obj);
        /// <summary>Polled by the operation; true stops it.</summary>
        bool OnProgressCancelled();
    }

    /// <summary>What goes with one progress step.</summary>
    public class ProgressMsgArgs : System.EventArgs
    {
    }
}
