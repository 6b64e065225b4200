// Stand-in for the maker's TS.Common library (outside code): its 7-Zip wrapper, as the program uses it to
// unpack a firmware file (.ipsw, a zip archive). The framework's zip reader does the work; the 7-Zip
// library itself is not needed for zip.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace TS.Common.SevenZip
{
    public abstract class SevenZipBase
    {
        private static string _libraryPath;

        /// <summary>Where the 7-Zip library is; zip archives are read without it.</summary>
        public static void SetLibraryPath(string path)
        {
            _libraryPath = path;
        }
    }

    public class ProgressEventArgs : EventArgs
    {
    }

    public class FileInfoEventArgs : EventArgs
    {
    }

    public class FileOverwriteEventArgs : EventArgs
    {
    }

    public class SevenZipExtractor : SevenZipBase
    {
        private readonly string _archive;

        public event EventHandler<ProgressEventArgs> Extracting;
        public event EventHandler<FileInfoEventArgs> FileExtractionStarted;
        /// <summary>Raised before a file that is already there is replaced.</summary>
        public event EventHandler<FileOverwriteEventArgs> FileExists;
        public event EventHandler<EventArgs> ExtractionFinished;

        /// <summary>Opens <paramref name="archive"/>; throws when it is not a readable archive.</summary>
        public SevenZipExtractor(string archive)
        {
            using (ZipFile.OpenRead(archive))
            {
            }
            _archive = archive;
        }

        /// <summary>Unpacks every file into <paramref name="directory"/> on a worker thread, raising the events as it goes.</summary>
        public void BeginExtractArchive(string directory, DispatcherPriority priority)
        {
            Task.Run(() =>
            {
                using (var zip = ZipFile.OpenRead(_archive))
                {
                    foreach (var entry in zip.Entries)
                    {
                        string target = Path.Combine(directory, entry.FullName);
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        FileExtractionStarted?.Invoke(this, new FileInfoEventArgs());
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        if (File.Exists(target))
                        {
                            FileExists?.Invoke(this, new FileOverwriteEventArgs());
                        }
                        entry.ExtractToFile(target, true);
                        Extracting?.Invoke(this, new ProgressEventArgs());
                    }
                }
                ExtractionFinished?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
