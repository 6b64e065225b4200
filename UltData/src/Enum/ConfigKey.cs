namespace UltData.Enum
{
    /// <summary>
    /// Keys of the Config table; stored as numbers, so new keys go at the end.
    /// </summary>
    public enum ConfigKey
    {
        iCloudUser,
        iCloudPassword,
        iCloudRememberPassword
    }
}
