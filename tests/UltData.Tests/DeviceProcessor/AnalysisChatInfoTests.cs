using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Models.Converts;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;
using Xunit;

namespace UltData.Tests.DeviceProcessor
{
    public class AnalysisChatInfoTests
    {
        [Fact]
        public void MembersAndSendersAreLookedUpByAppAndId()
        {
            AnalysisUtil.AddOrUpldateMemberInfo(AppType.Line, "u1", new MemberInfo { Name = "Kai", HeadImg = "kai.png" });

            var member = new AnalysisChatMemberInfo(AppType.Line, "u1");
            Assert.Equal("Kai", member.Name);
            Assert.Equal("kai.png", member.HeadImg);
            Assert.Null(new AnalysisChatMemberInfo(AppType.Kik, "u1").Name);

            Assert.Equal("Kai", new AnalysisChatMessageInfo(AppType.Line, "") { SendId = "u1" }.SendName);
            Assert.Equal("Given", new AnalysisChatMessageInfo(AppType.Line, "Given") { SendId = "u1" }.SendName);
            Assert.Equal("kai.png", new AnalysisChatMessageInfo(AppType.Line) { SendId = "u1" }.HeadImg);
        }

        [Fact]
        public void MediaNameSizeAndPlayLengthFollowTheMediaType()
        {
            AnalysisUtil.SetFileSizeAndDuration("backup/ab/voice.m4a", 2048, 12000);

            var audio = new AnalysisMediaInfo { MediaType = MediaType.Audio, BackupPath = "backup/ab/voice.m4a" };
            Assert.Equal("voice.m4a", audio.MediaName);
            Assert.Equal(2048, audio.FileSize);
            Assert.Equal(12000, audio.PlayTotalMilliseconds);
            Assert.Null(audio.VideoImage);

            var image = new AnalysisMediaInfo("shown.jpg") { MediaType = MediaType.Image, BackupPath = "backup/ab/voice.m4a" };
            Assert.Equal("shown.jpg", image.MediaName);
            Assert.Equal(0, image.PlayTotalMilliseconds);
            Assert.Equal(string.Empty, new AnalysisMediaInfo().MediaName);

            var message = new AnalysisChatMessageInfo(AppType.WhatsApp) { MediaBackup = "backup/ab/voice.m4a" };
            Assert.Equal(2048, message.FileSize);
            Assert.Equal(12000, message.PlayTotalMilliseconds);
        }
    }
}
