using UltData.Helper;
using Xunit;

namespace UltData.Tests.Register
{
    public class RegisterLimitTests
    {
        [Fact]
        public void AnICloudAccountIsRefusedWithoutALicence()
        {
            Assert.False(RegisterLimitHelper.iCloudAccountCheckLimit("someone@example.com"));
        }

        [Fact]
        public void ADeviceTheAccountCannotCheckCountsAsOverTheLimit()
        {
            // When the check cannot be made, the device counts as over the limit and
            // isNetworkError is set.
            Assert.True(ComRegisterHelper.IsExceedDeviceLimit(new[] { "00008030-000A" }, out bool isNetworkError));
            Assert.True(isNetworkError);
            Assert.False(ComRegisterHelper.CanUseFeatureAccountCenterV3(out _));
        }
    }
}
