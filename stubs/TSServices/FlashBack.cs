// Stand-in for the maker's crash collector TS.Common.FlashBack (outside code, analytics): it records nothing and sends nothing.
namespace TS.Common.FlashBack
{
    /// <summary>The program's log the collector writes to; the stand-in writes nothing.</summary>
    public interface IFlashBackLog
    {
    }

    /// <summary>The program's analytics sender the collector reports through; the stand-in reports nothing.</summary>
    public interface IGAManager
    {
    }

    public class FlashBackCollect
    {
        /// <summary>Told that the program closes; nothing was collected, so nothing is sent.</summary>
        public void CloseProgram()
        {
        }
    }
}
