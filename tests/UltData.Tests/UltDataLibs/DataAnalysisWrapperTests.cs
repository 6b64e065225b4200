using System;
using System.Collections.Generic;
using UltDataLibs.DataAnalysis;
using Xunit;

namespace UltData.Tests.UltDataLibs
{
    public class DataAnalysisWrapperTests
    {
        [Fact]
        public void NotesReachTheGeneralEventAndTheirAppsEventThroughTheWrapper()
        {
            var wrapper = new DataAnalysisWrapper(2);
            var seen = new List<string>();
            wrapper.eventAnalysisNote += (s, d) => seen.Add("note " + d.title + (s == wrapper));
            wrapper.eventAnalysisCallRecording += (s, d) => seen.Add("recording " + d.title);
            wrapper.eventAnalysisCalculatorMathNotes += (s, d) => seen.Add("math " + d.title);

            wrapper.SendAnalysisNote(new StructNoteData { title = "call", app_type = 2 });
            wrapper.SendAnalysisNote(new StructNoteData { title = "plain", app_type = 0 });

            // A note with app_type 2 reaches the recording event as well as the general one;
            // app_type 0 reaches only the general one, and the sender is the wrapper itself.
            Assert.Equal(new[] { "note callTrue", "recording call", "note plainTrue" }, seen);
            Assert.Same(wrapper, DataAnalysisWrapper.g_instance);
        }

        [Fact]
        public void StopFlagsReachTheRegisteredWrapperAndAModeZeroWrapperClearsThem()
        {
            var scanning = new DataAnalysisWrapper(1);
            scanning.m_iUniqueIdLine = 7;
            var stopper = new DataAnalysisWrapper(0);
            // A stop from a mode-zero wrapper sets the flag on itself and on the registered
            // wrapper.
            stopper.StopAnalysis_UI();
            Assert.True(stopper.m_bStop);
            Assert.True(scanning.m_bStop);

            // A mode-zero wrapper does not replace g_instance; it clears the registered wrapper's
            // stop flag and sets m_iUniqueIdLine back to -1.
            new DataAnalysisWrapper(0);
            Assert.Same(scanning, DataAnalysisWrapper.g_instance);
            Assert.False(scanning.m_bStop);
            Assert.Equal(-1, scanning.m_iUniqueIdLine);

            new DataAnalysisWrapper(0).StopAnalysis_Dll();
            Assert.True(scanning.m_bStop);
        }

        [Fact]
        public void DownloadMediaAsksTheHostAndIsNullWithoutOne()
        {
            var wrapper = new DataAnalysisWrapper(1);
            // With no handler the result is null; an omitted path reaches the handler as null.
            Assert.Null(wrapper.SendDownloadMedia(EnumScanType.IMAGE, "u"));

            wrapper.eventDownloadMedia += (s, d) => d.Type + " " + d.Url + " " + (d.Path ?? "none");
            Assert.Equal("IMAGE u none", wrapper.SendDownloadMedia(EnumScanType.IMAGE, "u"));
            Assert.Equal("voice v p", wrapper.SendDownloadMedia(EnumScanType.voice, "v", "p"));
        }
    }
}
