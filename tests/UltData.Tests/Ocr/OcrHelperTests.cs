using System.IO;
using UltData.Helper;
using Xunit;

namespace UltData.Tests.Ocr
{
    public class OcrHelperTests
    {
        [Fact]
        public void APhotoThatCannotBeReadEndsAsAServiceFailureWithNoText()
        {
            var result = new OcrHelper().GetOcrStringAsync(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".jpg")).Result;

            Assert.Equal(-2, result.resultStatus);
            Assert.Equal("", result.ocrText);
        }
    }
}
