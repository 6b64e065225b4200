/*
 * An IRegisters implementation that reports no registration and no phone, does not register by
 * phone, and ignores the window setters; only the email-and-code path does real work.
 */
using CommonRegister.Helpers;
using TSEmbeddedPurchase.Services;

namespace UltData.Manager
{
    public class ReigterContext : IRegisters
    {
        public bool IsRegister => false;
        public bool IsEmailRegister => false;
        public string GetRegisterPhone()
        {
            return string.Empty;
        }

        public bool IPhoneRegister(string phone)
        {
            return false;
        }

        public void SetPhoneOnRegisterWin(string phone)
        {
        }
        public void SetEmailAndCodeOnRegisterWin(string email, string code)
        {
        }

        public bool IEmailAndCodeRegister(string email, string code)
        {
            bool flag = false;
            try
            {
                // Delegates to NewRegisterBuyHelper; if that throws, the exception is logged and
                // the method returns false.
                flag = NewRegisterBuyHelper.AotoRegisterAccountSystem(email, code);
            }
            catch (System.Exception ex)
            {
                UltData.Helper.LogHelper.WriteLog("IEmailAndCodeRegister: ", ex);
            }
           
            return flag;
        }
    }
}
