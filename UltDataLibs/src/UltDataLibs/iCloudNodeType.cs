namespace UltDataLibs
{
    /// <summary>
    /// Kind of a cloud storage entry, numbered as the engine numbers it. The program names no kind
    /// and stores the default for every entry it builds.
    /// </summary>
    public enum iCloudNodeType
    {
    }
}
