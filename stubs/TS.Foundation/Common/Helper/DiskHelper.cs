// Stand-in for the maker's TS.Common library (outside code): the file and disk helpers the program calls,
// doing the work with System.IO (and WMI for the external disks).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;

namespace TS.Common.Helper
{
    public static class DiskHelper
    {
        /// <summary>Bytes of every file under <paramref name="path"/>, subfolders included.</summary>
        public static long GetFolderSize(string path)
        {
            return new DirectoryInfo(path).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        /// <summary>Removes the folder and all it holds; a folder that is not there is no error.</summary>
        public static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                foreach (var file in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(path, true);
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
        }

        /// <summary>
        /// <paramref name="path"/> itself when nothing is there yet, else the first free "name (n).ext" beside it,
        /// counting from <paramref name="index"/>.
        /// </summary>
        public static string GenerateLoadFileName(string path, int index = 0)
        {
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = index; ; i++)
            {
                string candidate = i == 0 ? path : Path.Combine(folder, $"{name} ({i}){extension}");
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>Free bytes on the drive that holds <paramref name="path"/>.</summary>
        public static long GetSpecifyDirectoryFreeSpace(string path)
        {
            return GetHardDiskFreeSpace(Path.GetPathRoot(Path.GetFullPath(path)));
        }

        /// <summary>Free bytes on the drive whose root is <paramref name="root"/>.</summary>
        public static long GetHardDiskFreeSpace(string root)
        {
            return new DriveInfo(root).AvailableFreeSpace;
        }

        /// <summary>The root (e.g. "D:\") of the ready local disk with the most free space; external disks are left out when <paramref name="ignoreExternal"/>.</summary>
        public static string GetHardDiskLargestFreeSpace(bool ignoreExternal)
        {
            var external = ignoreExternal ? GetExternalHardDisks() : new List<string>();
            return DriveInfo.GetDrives()
                .Where(d => d.IsReady && d.DriveType == DriveType.Fixed && !external.Contains(d.Name))
                .OrderByDescending(d => d.AvailableFreeSpace)
                .Select(d => d.Name)
                .FirstOrDefault();
        }

        /// <summary>The roots of the volumes on USB-attached disks, which Windows reports as fixed drives.</summary>
        public static List<string> GetExternalHardDisks()
        {
            var roots = new List<string>();
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'"))
            {
                foreach (ManagementObject disk in searcher.Get())
                {
                    foreach (ManagementObject partition in disk.GetRelated("Win32_DiskPartition"))
                    {
                        foreach (ManagementObject volume in partition.GetRelated("Win32_LogicalDisk"))
                        {
                            roots.Add(volume["Name"] + "\\");
                        }
                    }
                }
            }
            return roots;
        }
    }

    public static class DictionaryUtil
    {
        /// <summary>The value under <paramref name="key"/>, or the type's default when there is none.</summary>
        public static TValue GetValue<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : default;
        }

        public static void AddOrReplace<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
