namespace UltData.Enum
{
    /// <summary>
    /// Features that stop at the registration limit; the names are the LimitValue texts RegisterLimitDialog gets.
    /// </summary>
    public enum RegisterLimitType
    {
        RecoverToPC,
        RecoverToDevice,
        PreviewData,
        SocialAppResBack,
        DownloadFirmware,
        FormatConvert
    }
}
