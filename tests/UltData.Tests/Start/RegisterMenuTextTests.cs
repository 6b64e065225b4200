using AppService.Component;
using UltData.Helper;
using Xunit;

namespace UltData.Tests.Start
{
    public class RegisterMenuTextTests
    {
        [Fact]
        public void TheMenuShowsTheSignInTextOfTheShippedLanguage()
        {
            // The language the program starts in (App.Application_Startup).
            Components.LanSer.ChangeLanguage("en");
            // The expected text is the English resource, so the language is set before the menu
            // text is read.
            Assert.Equal("Sign in", ComRegisterHelper.GetRegMenuText());
        }
    }
}
