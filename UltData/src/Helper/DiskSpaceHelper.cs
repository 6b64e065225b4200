/*
 * Works out, at type initialization, where the application keeps its working folders. These are a
 * hidden save folder, history folders for backups and analyses, and iCloud temp and save folders,
 * all under the drive prefix returned by DiskHelper.GetHardDiskLargestFreeSpace(true), plus a
 * firmware folder on the drive chosen by SetFirmwareSaveDisk. The static constructor creates or
 * resets these folders and falls back to DiskHelper.GetHardDiskLargestFreeSpace(false) where
 * creation fails. Callers read the paths through the getters; GetUltdataSavePath and
 * GetUltdataAnalysisPath choose a folder from MainViewModel's recovery mode, and in Backup mode
 * the save path also needs SetBackupTime to have been called first. The remaining helpers build
 * sanitized file paths that do not yet exist inside a folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TS.Common.Helper;
using DeviceProcessor.Extends;
using DeviceProcessor.Utils;
using UltData.Enum;
using UltData.Model.iCloud;
using UltData.ViewModels;

namespace UltData.Helper
{
    public class DiskSpaceHelper
    {
        /// <summary>
        /// Root of the hidden save folder; readonly static fields can still be reassigned inside
        /// the static constructor, which is how the fallbacks below replace them.
        /// </summary>
        public static readonly string LargestDiskSpaceDirectory = string.Empty;
        private static readonly string FirmwareDownloadPath = string.Empty;
        private static readonly string BackupHistoryPath = string.Empty;
        private static readonly string AnalysisHistoryPath = string.Empty;

        private static readonly string _ultdataTempPath = string.Empty;
        private static readonly string _ultdataSavePath = string.Empty;
        /// <summary>
        /// Drive prefix from DiskHelper.GetHardDiskLargestFreeSpace(true); the paths below append
        /// folder names to it directly, so it must already end with a separator.
        /// </summary>
        private static readonly string _maxDisk = string.Empty;
        /// <summary>
        /// Stays at default(DateTime) until SetBackupTime is called; GetUltdataSavePath reads it in
        /// Backup mode.
        /// </summary>
        private static DateTime _backupTime;

        static DiskSpaceHelper()
        {
            _maxDisk = DiskHelper.GetHardDiskLargestFreeSpace(true);
            LargestDiskSpaceDirectory = _maxDisk + "TS_UltData_Save_Path\\";
            // SetFirmwareSaveDisk runs here, before any folder exists; if no drive qualifies it
            // returns an empty string, and the firmware path then becomes relative to the current
            // directory.
            FirmwareDownloadPath = SetFirmwareSaveDisk() + "Peldabex\\Firmware";
            BackupHistoryPath = _maxDisk + "TS\\Ultdata\\Backup";
            AnalysisHistoryPath = _maxDisk + "TS\\Ultdata\\Analysis";
            _ultdataTempPath = Path.Combine(_maxDisk, "UltDataiCloudTemp\\");
            _ultdataSavePath = Path.Combine(_maxDisk, "UltDataiCloudSave\\");
            // On first use the save folder is created and hidden; if it already exists, the else
            // branch replaces it with a fresh empty one.
            if (!Directory.Exists(LargestDiskSpaceDirectory))
            {
                try
                {
                    Directory.CreateDirectory(LargestDiskSpaceDirectory);
                    File.SetAttributes(LargestDiskSpaceDirectory, FileAttributes.Hidden);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("TS_UltData_Save_Path create failed. " + ex.Message);
                    // The fallback is the bare result of GetHardDiskLargestFreeSpace(false),
                    // without the folder name appended, and it is neither created nor hidden here.
                    LargestDiskSpaceDirectory = DiskHelper.GetHardDiskLargestFreeSpace(false);
                }
            }
            else
            {
                try
                {
                    string oldDirectoryName = LargestDiskSpaceDirectory.Substring(0, LargestDiskSpaceDirectory.Length - 1);
                    string newTime = DateTime.Now.ToFileTimeUtc().ToString();
                    string oriDirectoryReName = oldDirectoryName + "_" + newTime;

                    Directory.Move(oldDirectoryName, oriDirectoryReName);
                    Directory.CreateDirectory(LargestDiskSpaceDirectory);
                    File.SetAttributes(LargestDiskSpaceDirectory, FileAttributes.Hidden);
                    // Copies of the save folder on other fixed drives are deleted, so only the one
                    // on the chosen drive remains; each drive's Name is compared with
                    // GetHardDiskLargestFreeSpace(true), which is re-read for every drive.
                    var drives = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed);
                    foreach (var drive in drives)
                    {
                        var name = drive.Name;
                        if (name != DiskHelper.GetHardDiskLargestFreeSpace(true) &&
                            Directory.Exists(name + "TS_UltData_Save_Path\\"))
                        {
                            DiskHelper.DeleteDirectory(name + "TS_UltData_Save_Path\\");
                        }
                    }
                    // The renamed folder is deleted last; any failure in this branch is only
                    // written to the console, and the folders stay in whatever state was reached.
                    if (Directory.Exists(oriDirectoryReName))
                    {
                        DiskHelper.DeleteDirectory(oriDirectoryReName);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }

            // The firmware folder is created but not hidden, unlike the save and backup folders.
            if (!Directory.Exists(FirmwareDownloadPath))
            {
                try
                {
                    Directory.CreateDirectory(FirmwareDownloadPath);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("TS_UltData_Save_Path create failed. " + ex.Message);
                    FirmwareDownloadPath = DiskHelper.GetHardDiskLargestFreeSpace(false);
                }
            }

            if (!Directory.Exists(BackupHistoryPath))
            {
                try
                {
                    Directory.CreateDirectory(BackupHistoryPath);
                    File.SetAttributes(BackupHistoryPath, FileAttributes.Hidden);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("TS_UltData_Save_Path create failed. " + ex.Message);
                    // As with the save folder, a failure replaces the path with the bare
                    // GetHardDiskLargestFreeSpace(false) result.
                    BackupHistoryPath = DiskHelper.GetHardDiskLargestFreeSpace(false);
                }
            }
        }

        public static void SetBackupTime(DateTime time)
        {
            _backupTime = time;
        }

        /// <summary>
        /// Creates the iCloud temp and save folders as hidden system folders; CreateDir catches
        /// every exception, so I/O failures here are only logged.
        /// </summary>
        public static void InitiCloudTempDir()
        {
            CreateDir(_ultdataTempPath);
            CreateDir(_ultdataSavePath);
        }

        public static string GetiCloudSave()
        {
            return _ultdataSavePath;
        }

        /// <summary>
        /// Maps a file to "&lt;temp folder&gt;\&lt;extension without dot&gt;\&lt;Id&gt;.jpg" and
        /// creates the per-extension folder as hidden and system on demand; for Extension ".heic"
        /// and Id 7 the result ends in "heic\7.jpg". Any exception, including a null Extension,
        /// yields null.
        /// </summary>
        public static string GetTempFile(DiskFile file)
        {
            try
            {
                var folder = Path.Combine(_ultdataTempPath, file.Extension.TrimStart(new[] { '.' }));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                    File.SetAttributes(folder, FileAttributes.Hidden | FileAttributes.System);
                }
                return Path.Combine(folder, $"{file.Id}.jpg");
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        public static void DeleteiCloudTemp()
        {
            CmdHelper.DelDir(_ultdataTempPath);
        }

        /// <summary>
        /// Returns dir unchanged whether or not creation succeeded, so a caller cannot tell failure
        /// from the result; failures are only logged.
        /// </summary>
        public static string CreateDir(string dir)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                    File.SetAttributes(dir, FileAttributes.Hidden | FileAttributes.System);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CreateDir Failed: " + dir, ex);
            }
            return dir;
        }

        /// <summary>
        /// Outside Backup mode every caller shares the single save folder. In Backup mode the
        /// result is a subfolder of the backup history named from _backupTime.ToTimestamp(), so
        /// SetBackupTime must run first or the default DateTime is used. The folder is not created
        /// here.
        /// </summary>
        public static string GetUltdataSavePath()
        {
            return MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.Backup
                        ? LargestDiskSpaceDirectory
                        : Path.Combine(BackupHistoryPath, _backupTime.ToTimestamp().ToString());
        }

        /// <summary>
        /// In Backup mode the analysis history path, or its deviceId subfolder when deviceId is
        /// non-empty, is passed through PathUtil.GetNotExistFolderPath; otherwise the shared save
        /// folder is returned, as in GetUltdataSavePath.
        /// </summary>
        public static string GetUltdataAnalysisPath(string deviceId = null)
        {
            return MainViewModel.Instance.DataRecoveryMode != DataRecoveryMode.Backup
                ? LargestDiskSpaceDirectory
                : PathUtil.GetNotExistFolderPath(string.IsNullOrEmpty(deviceId) ? AnalysisHistoryPath : Path.Combine(AnalysisHistoryPath, deviceId));
        }

        public static string GetFirmwarePath()
        {
            return FirmwareDownloadPath;
        }

        /// <summary>
        /// Chooses the root of the ready drive with the most free space, skipping CD-ROM, network,
        /// RAM, removable and no-root drives, FAT32 volumes and any drive DiskHelper lists as
        /// external. The comparison is strictly greater, so ties keep the earlier drive and a drive
        /// with zero free space is never picked. If nothing qualifies the result is empty, and any
        /// exception gives "C:\".
        /// </summary>
        public static string SetFirmwareSaveDisk()
        {
            string fixedDrive = string.Empty;
            try
            {
                long totalFreeSpace = 0;
                List<string> externalDisks = DiskHelper.GetExternalHardDisks();
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (var drive in drives)
                {
                    if (drive.DriveType != DriveType.CDRom
                        && drive.DriveType != DriveType.Network
                        && drive.DriveType != DriveType.NoRootDirectory
                        && drive.DriveType != DriveType.Ram
                        && drive.DriveType != DriveType.Removable
                        && drive.IsReady
                        && drive.DriveFormat.ToLower() != "fat32"
                        && !externalDisks.Contains(drive.Name))
                    {
                        if (drive.TotalFreeSpace > totalFreeSpace)
                        {
                            totalFreeSpace = drive.TotalFreeSpace;
                            fixedDrive = drive.RootDirectory.Name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                fixedDrive = "C:\\";
            }
            return fixedDrive;
        }

        /// <summary>
        /// Sanitizes the name, then looks for a free name by inserting "(n)" before the extension:
        /// if "a.txt" and "a(1).txt" exist, the result is "a(2).txt". A name with no extension gets
        /// the suffix at the end, e.g. "readme(1)". Only files are checked and nothing is created,
        /// so the name is free only at the moment of the check.
        /// </summary>
        public static string GetUniqueFilePath(string rootDir, string fileName)
        {
            int i = 0;
            fileName = ReplaceInvalidChars(fileName);
            var ext = PathHelper.GetExtension(fileName);
            if (string.IsNullOrWhiteSpace(ext))
            {
                var filePath = PathHelper.Combine(rootDir, fileName);
                while (File.Exists(filePath))
                {
                    ++i;
                    filePath = PathHelper.Combine(rootDir, $"{fileName}({i})");
                }
                return filePath;
            }
            else
            {
                var nameNoExt = Path.GetFileNameWithoutExtension(fileName);
                // The extension is appended directly, so it carries its own leading dot.
                var filePath = PathHelper.Combine(rootDir, nameNoExt + ext);
                while (File.Exists(filePath))
                {
                    ++i;
                    filePath = PathHelper.Combine(rootDir, $"{nameNoExt}({i}){ext}");
                }
                return filePath;
            }
        }

        /// <summary>
        /// Same numbering as the other overload, but the caller supplies the extension, which is
        /// appended as given and is not sanitized.
        /// </summary>
        public static string GetUniqueFilePath(string rootDir, string nameNoExtension, string extension)
        {
            int i = 0;
            nameNoExtension = ReplaceInvalidChars(nameNoExtension);
            var filePath = PathHelper.Combine(rootDir, nameNoExtension + extension);
            while (File.Exists(filePath))
            {
                ++i;
                filePath = PathHelper.Combine(rootDir, $"{nameNoExtension}({i}){extension}");
            }
            return filePath;
        }

        /// <summary>
        /// Replaces every invalid file-name character with strNewChar, e.g. "a:b?.txt" becomes
        /// "a_b_.txt"; a name that is exactly "." becomes "_" whatever strNewChar is.
        /// </summary>
        private static string ReplaceInvalidChars(string strFilePath, string strNewChar = "_")
        {
            if (strFilePath.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                foreach (var c in Path.GetInvalidFileNameChars())
                {
                    strFilePath = strFilePath.Replace(c.ToString(), strNewChar);
                }
            }
            if (strFilePath.Equals("."))
            {
                strFilePath = "_";
            }
            return strFilePath;
        }
    }
}
