// Stand-in for SrkMimeDetective (outside code, not served): tells a file's MIME type from the
// signature at its start, for the kinds of files a phone holds.
using System.Linq;
using System.Text;

namespace SrkMimeDetective
{
    public class FileType
    {
        internal FileType(int offset, byte[] header, string mime)
        {
            Offset = offset;
            Header = header;
            Mime = mime;
        }

        internal int Offset { get; }
        internal byte[] Header { get; }
        public string Mime { get; }
    }

    public static class MimeTypes
    {
        private static readonly FileType[] Types =
        {
            new FileType(0, new byte[] { 0xFF, 0xD8, 0xFF }, "image/jpeg"),
            new FileType(0, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, "image/png"),
            Ascii(0, "GIF8", "image/gif"),
            Ascii(0, "BM", "image/bmp"),
            Ascii(0, "%PDF", "application/pdf"),
            Ascii(0, "PK\u0003\u0004", "application/zip"),
            Ascii(0, "ID3", "audio/mpeg"),
            Ascii(0, "#!AMR", "audio/amr"),
            Ascii(8, "WAVE", "audio/wav"),
            Ascii(4, "ftypheic", "image/heic"),
            Ascii(4, "ftypmif1", "image/heic"),
            Ascii(4, "ftypqt", "video/quicktime"),
            Ascii(4, "ftypM4A", "audio/mp4"),
            Ascii(4, "ftyp", "video/mp4"),
        };

        private static FileType Ascii(int offset, string header, string mime) => new FileType(offset, Encoding.ASCII.GetBytes(header), mime);

        /// <summary>The first known type whose signature the bytes carry, or null.</summary>
        public static FileType GetFileType(this byte[] file)
        {
            return Types.FirstOrDefault(t => file.Length >= t.Offset + t.Header.Length && file.Skip(t.Offset).Take(t.Header.Length).SequenceEqual(t.Header));
        }
    }
}
