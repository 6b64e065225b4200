using System;
using System.IO;
using Claunia.PropertyList;
using UltData.Helper;
using Xunit;

namespace UltData.Tests.iTunes
{
    /// <summary>The iTunes backup list reads each backup folder through BackupInfoHelper.</summary>
    public class BackupInfoHelperTests
    {
        private static readonly DateTime ManifestDate = new DateTime(2023, 5, 1, 8, 30, 0, DateTimeKind.Utc);

        /// <summary>
        /// Writes a binary Manifest.plist under manifestFolder and an XML Info.plist at the top.
        /// Info's date is three days later than the manifest's, so the asserts can tell which one
        /// was read.
        /// </summary>
        private static string NewBackup(string manifestFolder = "", bool lockdown = true, string options = "4095")
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, manifestFolder));
            var manifest = new NSDictionary { { "IsEncrypted", true }, { "Date", new NSDate(ManifestDate) } };
            if (lockdown)
                manifest.Add("Lockdown", new NSDictionary { { "DeviceName", "Anna's iPhone" }, { "ProductType", "iPhone10,3" }, { "ProductVersion", "12.4.1" } });
            BinaryPropertyListWriter.Write(new FileInfo(Path.Combine(folder, manifestFolder, "Manifest.plist")), manifest);
            var info = new NSDictionary { { "Last Backup Date", new NSDate(ManifestDate.AddDays(3)) }, { "Options", options }, { "IsCustomized", true } };
            PropertyListParser.SaveAsXml(info, new FileInfo(Path.Combine(folder, "Info.plist")));
            return folder;
        }

        [Fact]
        public void AnEncryptedBackupIsListedWithItsLocalLastBackupDateAndAsksForItsPassword()
        {
            var helper = new BackupInfoHelper();
            string folder = NewBackup();

            Assert.True(helper.Parse(folder));
            Assert.True(helper.IsEncrypted());
            Assert.True(helper.IsCustomized());
            Assert.Equal(DateTimeKind.Local, helper.GetDate().Kind);
            // While Info.plist exists its date is used, returned in local time.
            Assert.Equal(ManifestDate.AddDays(3), helper.GetDate().ToUniversalTime());
            Assert.Equal(4095u, helper.GetOptions());
            // Without Info.plist the date comes from the binary Manifest.plist, in local time too.
            File.Delete(Path.Combine(folder, "Info.plist"));
            Assert.True(helper.Parse(folder));
            Assert.Equal(DateTimeKind.Local, helper.GetDate().Kind);
            Assert.Equal(ManifestDate, helper.GetDate().ToUniversalTime());
        }

        [Fact]
        public void OnlyAManifestWithALockdownMakesAFolderABackup()
        {
            var helper = new BackupInfoHelper();

            // A manifest found in the "Snapshot" subfolder still makes the folder a backup.
            Assert.True(helper.Parse(NewBackup("Snapshot")));
            Assert.False(helper.Parse(NewBackup(lockdown: false)));
            string noManifest = NewBackup();
            File.Delete(Path.Combine(noManifest, "Manifest.plist"));
            Assert.False(helper.Parse(noManifest));
            // State from an earlier successful parse does not carry over: after a failed parse,
            // IsEncrypted is false.
            Assert.False(helper.IsEncrypted());
            File.WriteAllText(Path.Combine(noManifest, "Manifest.plist"), "not a property list");
            // A file that is not a property list gives false rather than an exception, and so does
            // an empty path.
            Assert.False(helper.Parse(noManifest));
            Assert.False(helper.Parse(""));
        }

        [Fact]
        public void OptionsThatAreNoNumberStayUnread()
        {
            var helper = new BackupInfoHelper();

            Assert.True(helper.Parse(NewBackup(options: "all")));
            // Options that are not a number leave GetOptions at uint.MaxValue.
            Assert.Equal(uint.MaxValue, helper.GetOptions());
        }
    }
}
