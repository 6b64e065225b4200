// Stand-in for the maker's TS.Foundation library (outside code): one backup as the program lists it.
namespace TS.Foundation.Data.Backup
{
    public class BackupFileInfo
    {
        /// <summary>The backup's folder.</summary>
        public string Path { get; set; }
        /// <summary>The device name.</summary>
        public string Name { get; set; }
        /// <summary>The device model and iOS version, e.g. "iPhone X (16.1)".</summary>
        public string Model { get; set; }
        /// <summary>When it was made, as the program formats it.</summary>
        public string Date { get; set; }
        /// <summary>Which program made it.</summary>
        public string Owner { get; set; }
        /// <summary>Bytes on disk.</summary>
        public ulong Size { get; set; }
        /// <summary>The <see cref="BackupOptionType"/> bits the backup holds.</summary>
        public uint Options { get; set; }
        public bool IsEncrypted { get; set; }
        /// <summary>The device's unique ID.</summary>
        public string Uuid { get; set; }
        /// <summary>The version of the chat app in an app backup.</summary>
        public string SocialAppVersion { get; set; }
    }
}
