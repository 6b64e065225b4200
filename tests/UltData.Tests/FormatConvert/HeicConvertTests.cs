using System;
using System.Diagnostics;
using System.IO;
using AppService.Core;
using TS.Service;
using UltData.Manager;
using Xunit;

namespace UltData.Tests.FormatConvert
{
    /// <summary>
    /// The conversion the format-convert list runs for each HEIC file (DeviceManager.ConverterHeicPhoto):
    /// without the in-process decoder it starts the command-line converter beside the program, and
    /// the file's result is that converter's exit code.
    /// </summary>
    public class HeicConvertTests
    {
        [Fact]
        public void WithoutTheInProcessDecoderTheCommandLineConvertersFailureIsReported()
        {
            // The container is shared across tests, so the context is registered only when
            // missing.
            if (IoC.Get<ApplicationContext>() == null)
                IoC.Register(new ApplicationContext());
            string converter = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "magick.exe");
            // The script ignores its arguments and exits with 3, which shows whether the exit code
            // reaches the caller unchanged. chmod lets Unix run it through its shebang.
            File.WriteAllText(converter, "#!/bin/sh\nexit 3\n");
            Process.Start("chmod", "+x \"" + converter + "\"").WaitForExit();
            // The folder is never created. The script never opens these paths, so they need not
            // exist.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Assert.Equal(3, DeviceManager.GetInstance().ConverterHeicPhoto(Path.Combine(folder, "IMG_0001.HEIC"), Path.Combine(folder, "IMG_0001.jpg"), 100));
            }
            finally
            {
                File.Delete(converter);
            }
        }

        [Fact]
        public void AConverterThatWritesMuchToItsErrorOutputStillEnds()
        {
            if (IoC.Get<ApplicationContext>() == null)
                IoC.Register(new ApplicationContext());
            string converter = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "magick.exe");
            // The script writes 200000 bytes to stderr, more than a typical pipe buffer holds. If
            // the caller redirects stderr and never drains it, the script blocks and never exits.
            File.WriteAllText(converter, "#!/bin/sh\nhead -c 200000 /dev/zero >&2\nexit 3\n");
            Process.Start("chmod", "+x \"" + converter + "\"").WaitForExit();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // The conversion runs on the thread pool so that a hang ends in a failed 30-second
                // Wait instead of a stuck test run.
                var conversion = System.Threading.Tasks.Task.Run(() => DeviceManager.GetInstance().ConverterHeicPhoto(Path.Combine(folder, "IMG_0001.HEIC"), Path.Combine(folder, "IMG_0001.jpg"), 100));
                Assert.True(conversion.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(3, conversion.Result);
            }
            finally
            {
                File.Delete(converter);
            }
        }
    }
}
