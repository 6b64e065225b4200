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
        public void AGivenSenderNameWinsAndAnEmptyOneFallsBackToTheMember()
        {
            // This registers member u1 for Line. An empty sender name below resolves to this
            // member's name.
            AnalysisUtil.AddOrUpldateMemberInfo(AppType.Line, "u1", new MemberInfo { Name = "Kai" });

            Assert.Equal("Kai", new AnalysisChatMessageInfo(AppType.Line, "") { SendId = "u1" }.SendName);
            Assert.Equal("Given", new AnalysisChatMessageInfo(AppType.Line, "Given") { SendId = "u1" }.SendName);
        }

        [Fact]
        public void MediaNameFallsBackToTheBackupFileAndOnlyAudioAndVideoHaveAPlayLength()
        {
            // This records size 2048 and duration 12000 for the backup path. Without a given name,
            // MediaName falls back to that path's file name.
            AnalysisUtil.SetFileSizeAndDuration("backup/ab/voice.m4a", 2048, 12000);

            var audio = new AnalysisMediaInfo { MediaType = MediaType.Audio, BackupPath = "backup/ab/voice.m4a" };
            Assert.Equal("voice.m4a", audio.MediaName);
            Assert.Equal(12000, audio.PlayTotalMilliseconds);

            var image = new AnalysisMediaInfo("shown.jpg") { MediaType = MediaType.Image, BackupPath = "backup/ab/voice.m4a" };
            Assert.Equal("shown.jpg", image.MediaName);
            // The image shares the audio file's backup path but still reports 0, because only
            // audio and video take the recorded duration.
            Assert.Equal(0, image.PlayTotalMilliseconds);
            Assert.Equal(string.Empty, new AnalysisMediaInfo().MediaName);
        }
    }
}
