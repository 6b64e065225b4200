// Stand-in for the maker's TS.Base library (outside code): the logger its libraries are handed.
namespace TS.Base
{
    public enum LogLevel
    {
        None,
    }

    /// <summary>The program's logger; the stand-ins that take it log nothing, so they call none of its methods.</summary>
    public interface ILogBase
    {
    }
}
