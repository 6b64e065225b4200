using System;
using System.IO;
using Claunia.PropertyList;
using TS.Common.Helper;
using TS.Common.PList.Nodes;
using Xunit;
using PListReader = TS.Common.PList.PList;

namespace UltData.Tests.Backup
{
    /// <summary>Reads a backup folder the way the program's BackupInfoHelper does.</summary>
    public class BackupFolderTests
    {
        private static string NewBackupFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static PNode Load(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return PListReader.Load(stream);
            }
        }

        [Fact]
        public void BinaryManifestGivesTheDeviceFromItsLockdownDictionary()
        {
            string folder = NewBackupFolder();
            var lockdown = new NSDictionary { { "DeviceName", "Anna's iPhone" }, { "ProductType", "iPhone10,3" }, { "UniqueDeviceID", "00008020-0012" } };
            var manifest = new NSDictionary { { "IsEncrypted", true }, { "Date", new NSDate(new DateTime(2023, 5, 1, 8, 30, 0, DateTimeKind.Utc)) }, { "Lockdown", lockdown } };
            BinaryPropertyListWriter.Write(new FileInfo(Path.Combine(folder, "Manifest.plist")), manifest);

            var root = (DictionaryNode)Load(Path.Combine(folder, "Manifest.plist"));

            Assert.True(root.TryGetValue("Lockdown", out PNode found));
            Assert.True(((DictionaryNode)found).TryGetValue("ProductType", out PNode productType));
            Assert.Equal("iPhone10,3", ((StringNode)productType).Value);
            Assert.True(root.TryGetValue("IsEncrypted", out PNode encrypted));
            Assert.True(((BooleanNode)encrypted).Value);
            Assert.True(root.TryGetValue("Date", out PNode date));
            Assert.Equal(new DateTime(2023, 5, 1, 8, 30, 0, DateTimeKind.Utc), ((DateNode)date).Value.ToUniversalTime());
        }

        [Fact]
        public void XmlInfoKeepsOptionsAsTextAndAnAbsentKeyGivesNothing()
        {
            string folder = NewBackupFolder();
            File.WriteAllText(Path.Combine(folder, "Info.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n" +
                "<plist version=\"1.0\"><dict><key>Options</key><string>4095</string><key>IsCustomized</key><false/></dict></plist>");

            var root = (DictionaryNode)Load(Path.Combine(folder, "Info.plist"));

            Assert.True(root.TryGetValue("Options", out PNode options));
            Assert.IsType<StringNode>(options);
            Assert.IsType<BooleanNode>(root.TryGetValue("IsCustomized", out PNode customized) ? customized : null);
            Assert.False(root.TryGetValue("Last Backup Date", out PNode absent));
            Assert.Null(absent);
        }

        [Fact]
        public void AFileThatIsNoPropertyListIsRefused()
        {
            string folder = NewBackupFolder();
            File.WriteAllText(Path.Combine(folder, "Manifest.plist"), "not a property list");

            Assert.ThrowsAny<Exception>(() => Load(Path.Combine(folder, "Manifest.plist")));
        }

        [Fact]
        public void BackupSizeCountsTheFilesInItsSubfolders()
        {
            string folder = NewBackupFolder();
            Directory.CreateDirectory(Path.Combine(folder, "3d"));
            File.WriteAllBytes(Path.Combine(folder, "Info.plist"), new byte[100]);
            File.WriteAllBytes(Path.Combine(folder, "3d", "3d0d7e5fb2ce288813306e4d4636395e047a3d28"), new byte[250]);

            Assert.Equal(350, DiskHelper.GetFolderSize(folder));
        }

        [Fact]
        public void ExportNameStepsPastFilesAlreadyThere()
        {
            string folder = NewBackupFolder();
            string target = Path.Combine(folder, "photo.jpg");

            Assert.Equal(target, DiskHelper.GenerateLoadFileName(target, 0));
            File.WriteAllText(target, "");
            File.WriteAllText(Path.Combine(folder, "photo (1).jpg"), "");
            Assert.Equal(Path.Combine(folder, "photo (2).jpg"), DiskHelper.GenerateLoadFileName(target, 0));
        }
    }
}
