// Stand-in for the maker's TS.Common library (outside code): the goods a licence covers.
namespace TS.Common.Helper
{
    public enum GoodsAuth
    {
        None,
        Month,
        Year,
        Lifetime,
    }
}
