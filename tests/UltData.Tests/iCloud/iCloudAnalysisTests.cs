using System;
using System.Collections.Generic;
using System.IO;
using DeviceProcessor.Bases;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Factorys;
using DeviceProcessor.iCloud.Analyses;
using DeviceProcessor.iCloud.Enums.Interlayers;
using DeviceProcessor.iCloud.EventArgs;
using DeviceProcessor.Models.Infos.Interlayers;
using Xunit;

namespace UltData.Tests.iCloud
{
    public class iCloudAnalysisTests
    {
        [Fact]
        public void WithoutApplesServersSignInFailsAndAScanFinishesNamingTheKindsNotDownloaded()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var iCloud = (iCloudAnalysis)AnalysisFactory.Create(DeviceType.iCloud, new AnalysisInitInfo { AnalysisPath = folder });
            var steps = new List<iCloudLoginStepEventArgs>();
            var progress = new List<double>();
            AnalysisFinishEventArgsBase finish = null;
            bool handedOn = false;
            iCloud.LoginStepChanged += (s, e) => steps.Add(e);
            iCloud.ProgressEvent += (s, e) => progress.Add(e.ProgressValue);
            iCloud.FinishEvent += (s, e) => finish = e;
            iCloud.ContactEvent += (s, e) => handedOn = true;
            iCloud.MediaEvent += (s, e) => handedOn = true;
            try
            {
                iCloud.Login("someone@example.com", "secret");
                Assert.NotEqual(0, iCloud.LoginVerify("123456", iCloudLoginCodeType.codeDevice, 0));
                var step = Assert.Single(steps);
                Assert.Equal(iCloudLoginStepType.Error, step.InnerCurrentStep);
                Assert.Equal(iCloudLoginErrorType.NetworkError, step.InnerError);

                iCloud.Scan(new List<iCloudDataType> { iCloudDataType.Contact, iCloudDataType.Photo });
                Assert.Equal(new[] { 50d, 100d }, progress);
                Assert.NotEqual(0, finish.Code);
                Assert.Equal("Not downloaded: Contact, Photo", finish.Message);
                Assert.False(handedOn);

                iCloud.StopAnalysis();
                iCloud.Scan(new List<iCloudDataType> { iCloudDataType.Note });
                Assert.Equal(2, progress.Count);
                Assert.Equal("Stopped", finish.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
