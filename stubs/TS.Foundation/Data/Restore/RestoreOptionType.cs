// Stand-in for the maker's TS.Foundation library (outside code): the kinds of data an analysis reports.
namespace TS.Foundation.Data.Restore
{
    public enum RestoreOptionType
    {
        IOSWhatsapp
    }
}
