namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// Why an iCloud sign-in failed.
    /// </summary>
    public enum iCloudLoginErrorType
    {
        None,
        AccountOrPasswordError,
        AccountLocked,
        /// <summary>Apple's servers could not be reached.</summary>
        NetworkError
    }
}
