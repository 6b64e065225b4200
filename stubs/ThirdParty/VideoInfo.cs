// Stand-in for NReco.VideoInfo (outside code, not served; the real one runs ffprobe): reads a video's
// length from the movie header of an MP4 or QuickTime file, which is what iPhone videos are.
using System;
using System.IO;
using System.Text;

namespace NReco.VideoInfo
{
    public class MediaInfo
    {
        internal MediaInfo(TimeSpan duration)
        {
            Duration = duration;
        }

        public TimeSpan Duration { get; }
    }

    public class FFProbe
    {
        /// <summary>Throws when the file has no movie header.</summary>
        public MediaInfo GetMediaInfo(string inputFile)
        {
            using (var reader = new BinaryReader(File.OpenRead(inputFile)))
            {
                var duration = FindDuration(reader, 0, reader.BaseStream.Length);
                if (duration == null) throw new InvalidDataException("No movie header in " + inputFile);
                return new MediaInfo(duration.Value);
            }
        }

        /// <summary>Walks the boxes between <paramref name="start"/> and <paramref name="end"/> down to moov/mvhd.</summary>
        private static TimeSpan? FindDuration(BinaryReader reader, long start, long end)
        {
            for (long position = start; position + 8 <= end;)
            {
                reader.BaseStream.Position = position;
                long size = ReadUInt(reader, 4);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long header = 8;
                if (size == 1)
                {
                    size = ReadUInt(reader, 8);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < header) return null;
                if (type == "moov") return FindDuration(reader, position + header, position + size);
                if (type == "mvhd")
                {
                    bool wide = reader.ReadByte() == 1;
                    reader.ReadBytes(3 + (wide ? 16 : 8));
                    long timescale = ReadUInt(reader, 4);
                    long units = ReadUInt(reader, wide ? 8 : 4);
                    return timescale == 0 ? (TimeSpan?)null : TimeSpan.FromSeconds((double)units / timescale);
                }
                position += size;
            }
            return null;
        }

        private static long ReadUInt(BinaryReader reader, int bytes)
        {
            long value = 0;
            foreach (var b in reader.ReadBytes(bytes)) value = (value << 8) | b;
            return value;
        }
    }
}
