namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Where a two-factor code was sent: by text message to a phone number, or to a trusted device.
    /// </summary>
    public enum iCloudLoginCodeType
    {
        codeDevice,
        codeMessage
    }
}
