using UltData.ViewModels;
using Xunit;

namespace UltData.Tests.Feedback
{
    public class FeedbackEmailTests
    {
        [Theory]
        [InlineData(" user.name@mail.example.com ", true)]
        [InlineData("user@example", false)]
        [InlineData("user.@example.com", false)]
        [InlineData("", false)]
        public void OnlyAWellFormedAddressLetsFeedbackBeSent(string email, bool sendable)
        {
            Assert.Equal(sendable, FeedBackVM.IsEmail(email));
        }
    }
}
