/*
 * Holds three strings describing a note attachment, each a private field behind a read-write
 * property that stores values unchecked.
 */
using System.Runtime;
using System.Windows.Media.Media3D;


namespace UltDataLibs.DataAnalysis
{
    public class StructNoteAttachmentData
    {
        private string backupMedia;
        private string dateTime;
        private string mediaPath;

        public string backup_media
        {
            get { return backupMedia; }
            set { backupMedia = value; }
        }

        /// <summary>
        /// Stored as plain text, so no date parsing or format check happens here.
        /// </summary>
        public string date_time
        {
            get { return dateTime; }
            set { dateTime = value; }
        }

        public string media_path
        {
            get { return mediaPath; }
            set { mediaPath = value; }
        }
    }
}
