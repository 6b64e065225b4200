// Stand-in for the maker's TS.Foundation library (outside code): the receiver of analysed rows.
using TS.Foundation.Data.Restore;

namespace TS.Foundation.Data.Api
{
    public interface IAnalysisCallback
    {
        /// <summary>
        /// One row of <paramref name="type"/>, at <paramref name="index"/> (from 1) of <paramref name="total"/>.
        /// </summary>
        void OnReceive(RestoreOptionType type, object data, uint index, uint total);
    }
}
