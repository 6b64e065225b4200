// Stand-in for the maker's TS.Document library (outside code): the document-rendering process the program
// talks to over a named pipe to preview Office and HWP files. That process is not here: no format is
// supported and no page is rendered.
namespace TS.Document
{
    public class NamedPipeDoc
    {
        public static NamedPipeDoc Instance { get; } = new NamedPipeDoc();

        public bool IsSupportHwp() => false;

        public bool IsSupportOffice() => false;

        /// <summary>Renders the document at <paramref name="path"/> into the image <paramref name="outFile"/>; false when it could not.</summary>
        public bool SaveAsImage(string path, string extension, ref string outFile, int timeOut) => false;

        public void Cancel()
        {
        }
    }
}
