namespace DeviceProcessor.iCloud.Models.Underlyings
{
    /// <summary>
    /// A trusted phone number of an Apple ID, that a two-factor code can be sent to.
    /// </summary>
    public class PhoneNumberInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// The number as shown, with its dialling code, such as "+86 •••• ••12".
        /// </summary>
        public string NumberWithDialCode { get; set; }
    }
}
