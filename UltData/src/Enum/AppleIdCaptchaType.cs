namespace UltData.Enum
{
    /// <summary>
    /// Which page of the Apple ID two-factor dialog shows: the code entry or the choice of phone to send it to.
    /// </summary>
    public enum AppleIdCaptchaType
    {
        InputCaptcha,
        SelectPhone
    }
}
