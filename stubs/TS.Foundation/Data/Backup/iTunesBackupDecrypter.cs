// Stand-in for the maker's TS.Foundation library (outside code): the engine that decrypts an encrypted
// iTunes backup and reports on the event aggregator with the iTunesBackupDecrypt messages. The engine
// itself is not here.
namespace TS.Foundation.Data.Backup
{
    public class iTunesBackupDecrypter
    {
        /// <summary>Decrypts the backup into the folder; without the engine none is decrypted.</summary>
        public bool Decrypt(string backupPath, string password, string folder) => false;
    }
}
