namespace UltData.Enum
{
    /// <summary>
    /// GA label names for data types whose label differs from their DataManageType name; None keeps the DataManageType name.
    /// </summary>
    public enum GAShowDataType
    {
        None,
        Videos,
        OthersApps,
        OthersAppsPhotos,
        OthersAppsVideos,
        OthersAppsAudio,
        OthersAppsDoc,
        Calculator,
        CalculatorHistory,
        CalculatorNote,
        SafariBookmarks,
        ViberCallHistory
    }
}
