using System;
using System.IO;
using System.Linq;
using AppService.Core;
using Claunia.PropertyList;
using TS.Service;
using UltData.Enum;
using UltData.Helper;
using UltData.Model;
using Xunit;

namespace UltData.Tests.IMBackRestore
{
    /// <summary>
    /// Each step reads the same Manifest.plist, so the asserts differ only by the social app type
    /// chosen before them.
    /// </summary>
    public class SocialAppBackupTests
    {
        [Fact]
        public void ABackupListsTheChosenAppWithTheVersionItWasBackedUpFrom()
        {
            IoC.Register(new ApplicationContext());
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Applications is keyed by bundle id and holds only the WhatsApp entry, so the Viber
            // lookup below finds nothing.
            var apps = new NSDictionary { { "net.whatsapp.WhatsApp", new NSDictionary { { "CFBundleVersion", "2.23.1" } } } };
            var lockdown = new NSDictionary { { "DeviceName", "Anna's iPhone" }, { "ProductType", "iPhone10,3" }, { "ProductVersion", "16.2" } };
            var manifest = new NSDictionary { { "Date", new NSDate(DateTime.UtcNow) }, { "Lockdown", lockdown }, { "Applications", apps } };
            BinaryPropertyListWriter.Write(new FileInfo(Path.Combine(folder, "Manifest.plist")), manifest);

            SocialAppHelper.SetCurrentSocialAppType(IMType.WhatsApp);
            var info = SocialAppHelper.AnalysisAppBackupInfo(folder);
            Assert.Equal("2.23.1", info.SocialAppVersion);
            // Model combines Lockdown's ProductType and ProductVersion: iPhone10,3 with 16.2 gives
            // "iPhone X (16.2)".
            Assert.Equal("iPhone X (16.2)", info.Model);

            SocialAppHelper.SetCurrentSocialAppType(IMType.Viber);
            // With Viber chosen, the same folder reports no app data, and version comes back as
            // the empty string, not null.
            Assert.False(SocialAppHelper.IsHasBackupAppDataFromPlist(folder, out string version));
            Assert.Equal("", version);
            // A folder that does not exist gives null rather than an empty info.
            Assert.Null(SocialAppHelper.AnalysisAppBackupInfo(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void TheBackupHistoryKeepsOneRecordPerFolder()
        {
            var history = HistoryRecordSqliteHelper.Instance;
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var record = new HistoryRecord { FolderPath = folder, Date = DateTime.Now, IsImport = true };

            record.Id = history.Insert(record);
            Assert.NotEqual(0, record.Id);
            Assert.Equal(record.Id, history.Insert(new HistoryRecord { FolderPath = folder, Date = DateTime.Now }));
            Assert.Single(history.ReadAll(), x => x.FolderPath == folder);

            Assert.True(history.Delete(record));
            Assert.False(history.Delete(record));
            Assert.DoesNotContain(history.ReadAll(), x => x.FolderPath == folder);
        }
    }
}
