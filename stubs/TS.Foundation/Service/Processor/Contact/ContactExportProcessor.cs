// Stand-in for the maker's TS.Service library (outside code): contact export helpers.
using System.Linq;

namespace TS.Service.Processor.Contact
{
    public static class ContactExportProcessor
    {
        /// <summary>The name parts that are not empty, in order, joined by spaces: "Dr. Anna Maria Berg".</summary>
        public static string FormatToFull(string prefix, string firstName, string middleName, string lastName, string suffix)
        {
            return string.Join(" ", new[] { prefix, firstName, middleName, lastName, suffix }.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }
    }
}
