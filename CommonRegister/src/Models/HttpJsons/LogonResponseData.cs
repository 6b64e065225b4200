// Stand-in for the maker's register library (outside code): a signed-in user as the licence server
// describes it.
namespace CommonRegister.Models.HttpJsons
{
    public class LogonResponseData
    {
        public string uid { get; set; }
        public string email { get; set; }
        public string Password { get; set; }
        public AuthInfo auth { get; set; }
    }

    /// <summary>What the licence allows.</summary>
    public class AuthInfo
    {
        public int total_devices { get; set; }
        public int total_pcs { get; set; }
    }
}
