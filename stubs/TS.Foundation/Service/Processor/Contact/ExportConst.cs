// Stand-in for the maker's TS.Service library (outside code): the separators of the vCard text the
// program writes (RFC 6350: lines end in CRLF, a property's name and value are split by a colon, the
// parts of a value by semicolons).
namespace TS.Service.Processor.Contact
{
    public static class ExportConst
    {
        public const string NEWLINE = "\r\n";
        public const string COLON = ":";
        public const string SEMICOLON = ";";
    }
}
