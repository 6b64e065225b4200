using AppService.Component;
using UltData.ViewModels;
using Xunit;

namespace UltData.Tests.Feedback
{
    public class FeedbackEmailTests
    {
        [Fact]
        public void SubmitRefusesAnAddressWithoutADomainAndSaysWhy()
        {
            // English is selected first because the assertion compares the localized message text.
            Components.LanSer.ChangeLanguage("en");
            var feedback = new FeedBackVM { FeedbackEmail = "user@example", FeedbackContent = "It stops at 50%." };

            feedback.SubmitCommand.Execute(null);

            Assert.True(feedback.IsShowEmailError);
            Assert.Equal("Please enter a valid email address.", feedback.EmailErrorinfo);
        }
    }
}
