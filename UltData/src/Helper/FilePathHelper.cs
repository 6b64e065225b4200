using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UltData.Enum;
using UltData.ViewModels.Manager.Attachments;
using UltDataLibs.iCloudWrapper;

namespace UltData.Helper
{
    public static class FilePathHelper
    {
        /// <summary>
        /// Replaces every character not allowed in a file name, e.g. "a/b:c" gives "a_b_c".
        /// </summary>
        public static string ReplaceInvalidChars(string name, string replacement = "_")
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            var invalid = Path.GetInvalidFileNameChars();
            return string.Concat(name.Select(c => invalid.Contains(c) ? replacement : c.ToString()));
        }

        public static FileAttributes GetAttibuteByInt(int value)
        {
            return (FileAttributes)value;
        }

        /// <summary>
        /// Adds every file under dir (all levels) to files as a downloaded iCloud file of the
        /// group parentKey; parentId is the node id of dir, null for the top folder.
        /// </summary>
        public static void GetDirector(string dir, string parentId, string parentKey, ref List<iCloudFileModel> files)
        {
            foreach (var path in Directory.GetFiles(dir))
            {
                var info = new FileInfo(path);
                files.Add(new iCloudFileModel
                {
                    Path = path,
                    GroupName = parentKey,
                    Status = DownloadFileStatus.DownloadSuccess,
                    Node = new iCloudNode
                    {
                        ID = path,
                        Name = info.Name,
                        Extension = info.Extension.TrimStart('.').ToLower(),
                        Size = info.Length,
                        URL = path
                    }
                });
            }
            foreach (var sub in Directory.GetDirectories(dir))
            {
                GetDirector(sub, dir, parentKey, ref files);
            }
        }

        /// <summary>
        /// True when the text holds the replacement character or control characters other than
        /// white space, which is what undecodable bytes leave behind.
        /// </summary>
        public static bool IsTextCorrupted(string text)
        {
            return !string.IsNullOrEmpty(text) && text.Any(c => c == '\uFFFD' || (char.IsControl(c) && !char.IsWhiteSpace(c)));
        }

        /// <summary>
        /// True when the file is well-formed XML with an svg root element.
        /// </summary>
        public static bool IsSvgValid(string path)
        {
            try
            {
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(path);
                return doc.DocumentElement?.LocalName == "svg";
            }
            catch
            {
                return false;
            }
        }
    }
}
