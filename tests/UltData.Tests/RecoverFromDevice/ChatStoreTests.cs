using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels.Manager.WeChat;
using UltDataLibs.DataAnalysis;
using Xunit;

namespace UltData.Tests.RecoverFromDevice
{
    /// <summary>The scan's chat messages in the program's message database, as the chat views, selection and export read them.</summary>
    public class ChatStoreTests
    {
        static ChatStoreTests()
        {
            // Under Mono the first call of InitDb throws TypeLoadException while the method is
            // compiled, as its relative-path branch names DataSelectVM, whose WPF field types do not
            // load here; the calls after it run. Without this the first test to open a store fails.
            try { NewStore(); } catch (TypeLoadException) { }
        }

        /// <summary>
        /// Every call opens a new file under a random temp folder, so counts in each test start at
        /// zero.
        /// </summary>
        private static SqliteDBHelper NewStore()
        {
            var db = SqliteDBHelper.Instance;
            Assert.Equal(0, db.InitDb(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "messges")));
            return db;
        }

        /// <summary>
        /// DataStruct holds the serialized record that the reads below return as Data; SendTime
        /// grows one minute per id, so id order and time order agree.
        /// </summary>
        private static WhatsAppMessageModel Msg(int id, string chat, string text, MsgType type = MsgType.Text)
        {
            var record = new StructWechatMessage { text = text, UniqueMsgId = id };
            return new WhatsAppMessageModel { UniqId = id, MsgKey = chat, Content = text, MessageType = type, SendTime = new DateTime(2024, 1, 1).AddMinutes(id), DataStruct = JsonConvert.SerializeObject(record) };
        }

        [Fact]
        public void StoredMessagesAreSelectedByChatAndReadBackForExport()
        {
            var db = NewStore();
            db.InsertAll(new[] { Msg(1, "chatA", "see you at noon"), Msg(2, "chatA", "missed call", MsgType.Notify), Msg(3, "chatB", "Noon is fine"), Msg(4, "chatB", "bye") });

            // After chatA is selected, the chat holds 2 messages, 1 without the notify message,
            // and 1 counts as selected; chatB stays at 0.
            db.UpdateChat("chatA", typeof(WhatsAppMessageModel), 1);
            Assert.Equal(2, db.GetChatMessageCountByChatId("chatA", typeof(WhatsAppMessageModel)));
            Assert.Equal(1, db.GetMessageCountIgnorNotify("chatA", typeof(WhatsAppMessageModel)));
            Assert.Equal(1, db.GetSelectedMessageCount("chatA", typeof(WhatsAppMessageModel)));
            Assert.Equal(0, db.GetSelectedMessageCount("chatB", typeof(WhatsAppMessageModel)));
            Assert.Equal(new[] { 1 }, db.GetMsgIdsIgnorNotifyByChatId("chatA", typeof(WhatsAppMessageModel)));

            var exported = db.GetMessageListByChatId("chatB", typeof(WhatsAppMessageModel));
            // The list order is not relied on, so the test sorts by UniqId.
            Assert.Equal(new[] { "Noon is fine", "bye" }, exported.OrderBy(x => x.UniqId).Select(x => x.Data.text));
            // Asking with a model type other than the one the rows were stored as gives null, not
            // an empty list.
            Assert.Null(db.GetMessageListByChatId("chatB", typeof(MsgModel)));
        }

        [Fact]
        public void SelectionChangesByMessageAndByChatListAndAnEmptyListChangesNothing()
        {
            var db = NewStore();
            db.InsertAll(new[] { Msg(1, "a", "x"), Msg(2, "b", "y"), Msg(3, "c", "z") });
            // UpdateMessage takes the row's Id, not the message's UniqId.
            long second = db.GetMessageListByChatId("b", typeof(WhatsAppMessageModel)).Single().Id;

            db.UpdateMessage((int)second, typeof(WhatsAppMessageModel), 1);
            db.UpdateChats(new System.Collections.Generic.List<string> { "a", "c" }, typeof(WhatsAppMessageModel), 1);
            // An empty chat list changes nothing, even with the value 0, so each chat still counts
            // one selected message.
            db.UpdateChats(new System.Collections.Generic.List<string>(), typeof(WhatsAppMessageModel), 0);

            Assert.All(new[] { "a", "b", "c" }, chat => Assert.Equal(1, db.GetSelectedMessageCount(chat, typeof(WhatsAppMessageModel))));
        }

        [Fact]
        public void ReopeningAHistoryDatabaseKeepsItsMessages()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "messges");
            var db = SqliteDBHelper.Instance;
            db.InitDb(file);
            db.InsertAll(new[] { Msg(1, "chat", "old") });

            // Opening the same file again returns 0 and keeps the row written before.
            Assert.Equal(0, db.InitDb(file));
            Assert.Equal(1, db.GetChatMessageCountByChatId("chat", typeof(WhatsAppMessageModel)));
        }

        [Fact]
        public void AMessageWithoutASendDateStillLetsItsChatLoad()
        {
            var chat = new UltData.ViewModels.Manager.Message.ChatModel(new StructSMSData
            {
                room_name = "Family",
                members = new System.Collections.Generic.List<StructSMSMember> { new StructSMSMember { first = "Ann" }, new StructSMSMember { first = "Bob" } },
                messages = new System.Collections.Generic.List<StructSMSItem>
                {
                    new StructSMSItem { send_date = "2024-01-01 10:00:00", text = "see you", service = "SMS", medias = new System.Collections.Generic.List<StructSMSItemMedia>() },
                    new StructSMSItem { send_date = "", text = "hello", service = "SMS", medias = new System.Collections.Generic.List<StructSMSItemMedia>() }
                }
            });

            // The message with an empty send_date comes first and the dated one last, so the chat
            // still loads and its last content is "see you".
            Assert.Equal(new[] { "hello", "see you" }, chat.Messages.Select(x => x.Content));
            Assert.Equal("see you", chat.LastMsgContent);
        }
    }
}
