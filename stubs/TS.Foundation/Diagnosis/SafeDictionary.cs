// Stand-in for the maker's TS.Diagnosis library (outside code): a dictionary that may be used from several
// threads at once; the framework's concurrent dictionary does the work.
using System.Collections.Concurrent;

namespace TS.Diagnosis
{
    public class SafeDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
    }
}
