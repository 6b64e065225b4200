// Stand-in for the maker's register library (outside code): the sign-in, register and buy flow of
// the maker's licence servers. No server is reached and there is no key: nobody is registered or
// signed in, a register code is refused and the windows do not open.
using CommonRegister.Models.HttpJsons;

namespace CommonRegister.Helpers
{
    public static class NewRegisterBuyHelper
    {
        public const string OutsideDomain = "outside";
        public const string CnDomain = "cn";

        /// <summary>The account servers the flow would use, <see cref="OutsideDomain"/> or <see cref="CnDomain"/>.</summary>
        public static string AccountDomain { get; set; } = OutsideDomain;

        public static bool IsRegisted => false;

        /// <summary>The signed-in user; nobody is signed in.</summary>
        public static LogonResponseData UserInfo => null;

        public static LogonResponseData GetCachedUserInfoFromRegedit() => null;

        public static LogonResponseData RefreshAuth() => null;

        /// <summary>Registering needs the licence servers, so the code is refused.</summary>
        public static bool AotoRegisterAccountSystem(string email, string code) => false;

        /// <summary>Without the licence servers no device can be allowed, so every list is over the limit.</summary>
        public static bool IsExceedDeviceLimit(string[] deviceIds) => true;

        public static void AutoLogon()
        {
        }

        public static void ShowRegister()
        {
        }

        public static void ShowDeviceLimitDialog()
        {
        }

        public static void CloseRegisterWin()
        {
        }

        public static void LogoutAndClearAccountInfo()
        {
        }
    }

    public static class RegisterHelper
    {
        public static bool IsRegsitered() => false;
    }
}
