using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using CYSAREX.Analysis.iOS.iOSBackupAnalysis;
using TS.Foundation.Data.Api;
using TS.Foundation.Data.Restore;
using Xunit;

namespace UltData.Tests.Analysis
{
    public class WhatsappAnalysisTests
    {
        /// <summary>
        /// OnReceive casts data to a dictionary, so any other payload fails the test with an
        /// InvalidCastException.
        /// </summary>
        private class Receiver : IAnalysisCallback
        {
            public readonly List<(RestoreOptionType type, Dictionary<string, object> row, uint index, uint total)> Rows =
                new List<(RestoreOptionType, Dictionary<string, object>, uint, uint)>();

            public void OnReceive(RestoreOptionType type, object data, uint index, uint total) =>
                Rows.Add((type, (Dictionary<string, object>)data, index, total));
        }

        private static string MakeChatStorage()
        {
            // A random file name keeps parallel or repeated runs from sharing one database.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // Dates are stored as seconds and may carry a fraction. The expected datetime
                    // is the stored date plus 978307200, so 600000000 becomes 1578307200.
                    command.CommandText = @"
create table ZWACHATSESSION (Z_PK integer primary key, ZCONTACTJID text, ZPARTNERNAME text, ZLASTMESSAGEDATE real);
create table ZWAMESSAGE (Z_PK integer primary key, ZISFROMME integer, ZMESSAGETYPE integer, ZMESSAGEDATE real, ZFROMJID text, ZTOJID text, ZTEXT text);
create table ZWAMEDIAITEM (Z_PK integer primary key, ZMESSAGE integer, ZMEDIALOCALPATH text, ZXMPPTHUMBPATH text);
insert into ZWACHATSESSION values (1, 'anna@s.whatsapp.net', 'Anna', 600000000), (2, 'ben@s.whatsapp.net', 'Ben', 600000100);
insert into ZWAMESSAGE values (1, 0, 0, 600000000.5, 'anna@s.whatsapp.net', null, 'hi from anna');
insert into ZWAMESSAGE values (2, 1, 0, 600000010, null, 'anna@s.whatsapp.net', 'hi anna');
insert into ZWAMESSAGE values (3, 1, 1, 600000020, null, 'ben@s.whatsapp.net', null);
insert into ZWAMESSAGE values (4, 0, 0, 600000030, 'ben@s.whatsapp.net', null, null);
insert into ZWAMESSAGE values (5, 0, 0, 600000040, 'ben@s.whatsapp.net', null, 'hi from ben');
insert into ZWAMEDIAITEM values (1, 3, 'Media/photo.jpg', 'Media/photo.thumb');";
                    command.ExecuteNonQuery();
                }
            }
            return path;
        }

        [Fact]
        public void MessagesToAndFromEachContactReachTheReceiverInOrder()
        {
            string db = MakeChatStorage();
            var receiver = new Receiver();
            using (var analysis = new WhatsappAnalysis())
            {
                analysis.Analysis(db, receiver);
            }

            // Message 4 has no text and no media item and is expected to be skipped. That leaves
            // four of the five rows, numbered 1 to 4, each with total 4.
            Assert.Equal(new long[] { 1, 2, 3, 5 }, receiver.Rows.ConvertAll(r => (long)r.row["Z_PK"]));
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, receiver.Rows.ConvertAll(r => r.index));
            Assert.All(receiver.Rows, r => Assert.Equal(4u, r.total));
            Assert.All(receiver.Rows, r => Assert.Equal(RestoreOptionType.IOSWhatsapp, r.type));

            var fromAnna = receiver.Rows[0].row;
            Assert.Equal("Anna", fromAnna["name"]);
            Assert.Equal("hi from anna", fromAnna["text"]);
            Assert.Equal(600000000L + 978307200L, System.Convert.ToInt64(fromAnna["datetime"]));
            // Message 2 is sent by me and its ZFROMJID is null, so its address has to come from
            // ZTOJID.
            Assert.Equal("anna@s.whatsapp.net", receiver.Rows[1].row["address"]);

            // Message 3 is type 1 with no text. Its path and thumb come from the media item whose
            // ZMESSAGE is 3.
            var photo = receiver.Rows[2].row;
            Assert.Equal("Ben", photo["name"]);
            Assert.Equal("Media/photo.jpg", photo["path"]);
            Assert.Equal("Media/photo.thumb", photo["thumb"]);
            Assert.Null(photo["text"]);
            File.Delete(db);
        }
    }
}
