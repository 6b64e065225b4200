using System.Collections.Generic;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.iCloud.Models.Underlyings;

namespace DeviceProcessor.iCloud.EventArgs
{
    /// <summary>
    /// A step of an iCloud sign-in: signed in, a two-factor code wanted (with the phone numbers it
    /// can be sent to), or failed and why.
    /// </summary>
    public class iCloudLoginStepEventArgs : System.EventArgs
    {
        public iCloudLoginStepEventArgs(iCloudLoginStepType step, iCloudLoginErrorType error = iCloudLoginErrorType.None, List<PhoneNumberInfo> phoneNumbers = null)
        {
            InnerCurrentStep = step;
            InnerError = error;
            PhoneNumbers = phoneNumbers ?? new List<PhoneNumberInfo>();
        }

        public iCloudLoginStepType InnerCurrentStep { get; }

        public iCloudLoginErrorType InnerError { get; }

        public List<PhoneNumberInfo> PhoneNumbers { get; }
    }
}
