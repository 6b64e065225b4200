using System;
using System.IO;
using System.Linq;
using DeviceProcessor.Enums.Interlayers;
using Newtonsoft.Json;
using UltData.Enum;
using UltData.Helper;
using UltData.ViewModels;
using UltData.ViewModels.Manager.WeChat;
using UltDataLibs.DataAnalysis;
using Xunit;

namespace UltData.Tests.RecoverFromDevice
{
    /// <summary>
    /// A chat's export reads its messages back from the message database and keeps those whose
    /// per-message tick is set. The live scan's ChatVM constructor, which stores the messages and
    /// their ticks, measures text with WPF and does not load under Mono, so the ticks are set here
    /// as the message tick command sets them.
    /// </summary>
    public class ChatExportTests
    {
        static ChatExportTests()
        {
            // Under Mono the first compile of InitDb fails on the WPF view model its relative-path
            // branch names; the calls after it run.
            try { SqliteDBHelper.Instance.InitDb(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "messges")); } catch (TypeLoadException) { }
        }

        [Fact]
        public void APartlyTickedChatExportsItsTickedMessagesOnly()
        {
            var db = SqliteDBHelper.Instance;
            Assert.Equal(0, db.InitDb(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "messges")));
            var texts = new[] { "hello", "not this one", "bye" };
            db.InsertAll(texts.Select((text, id) => new WhatsAppMessageModel
            {
                UniqId = id, MsgKey = "chat", Content = text, SendTime = new DateTime(2024, 1, 1).AddMinutes(id),
                DataStruct = JsonConvert.SerializeObject(new StructWechatMessage { text = text, UniqueMsgId = id })
            }));
            Common.InitMessageChecked();
            Common.IMMessageCheckedStateDic[IMType.WhatsApp].AddRange(new[] { true, false, true });

            var chat = new ChatVM { ChatId = "chat", ImType = IMType.WhatsApp, SelectedType = DataSelectedType.PartSelect };
            var exported = Common.GetFullChatContentFromDB(chat, out AppType app);

            Assert.Equal(AppType.WhatsApp, app);
            Assert.Equal(new[] { "hello", "bye" }, exported.Select(x => x.Data.text));
        }
    }
}
