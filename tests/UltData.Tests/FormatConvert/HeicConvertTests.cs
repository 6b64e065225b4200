using System.IO;
using AppService.Core;
using TS.Service;
using UltData.Manager;
using Xunit;

namespace UltData.Tests.FormatConvert
{
    /// <summary>
    /// The conversion the format-convert list runs for each HEIC file (DeviceManager.ConverterHeicPhoto):
    /// with neither the in-process decoder nor the command-line converter present it must report
    /// failure, so the list marks the file failed instead of offering a JPEG that is not there.
    /// </summary>
    public class HeicConvertTests
    {
        [Fact]
        public void HeicWithoutAConverterFailsAndWritesNoJpeg()
        {
            if (IoC.Get<ApplicationContext>() == null)
                IoC.Register(new ApplicationContext());
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string heic = Path.Combine(folder, "IMG_0001.HEIC");
            File.WriteAllBytes(heic, new byte[] { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'h', (byte)'e', (byte)'i', (byte)'c' });
            string jpg = Path.Combine(folder, "IMG_0001.jpg");

            Assert.NotEqual(0, DeviceManager.GetInstance().ConverterHeicPhoto(heic, jpg, 100));
            Assert.False(File.Exists(jpg));
        }
    }
}
