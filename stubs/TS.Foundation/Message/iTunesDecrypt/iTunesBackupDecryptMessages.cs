// Stand-in for the maker's TS.Foundation library (outside code): the messages that the iTunes backup
// decrypter publishes on the program's event aggregator, for the view models that handle them.
namespace TS.Foundation.Message.iTunesDecrypt
{
    public class iTunesBackupDecryptBeginMessage
    {
    }

    public class iTunesBackupDecryptProgressMessage
    {
    }

    public class iTunesBackupDecryptEndMessage
    {
        /// <summary>True when the backup was decrypted into the output folder.</summary>
        public bool DecryptResult { get; set; }
    }

    public class iTunesBackupDecryptErrorMessage
    {
    }
}
