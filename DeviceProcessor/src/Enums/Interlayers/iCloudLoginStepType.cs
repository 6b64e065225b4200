namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Where an iCloud sign-in has got to: signed in, waiting for a two-factor code, or failed.
    /// </summary>
    public enum iCloudLoginStepType
    {
        Completed,
        VerificationCode,
        Error
    }
}
