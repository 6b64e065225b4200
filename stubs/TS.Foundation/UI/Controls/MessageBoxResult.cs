// Stand-in for the maker's TS.UI library (outside code): the answer a message dialog gives.
namespace TS.UI.Controls
{
    public enum MessageBoxResult
    {
        /// <summary>The dialog was closed without an answer.</summary>
        None,
        OK,
        Yes,
        No,
        Commit
    }
}
