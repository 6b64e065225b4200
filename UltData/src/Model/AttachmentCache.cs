namespace UltData.Model
{
    /// <summary>
    /// One cached scan item as JSON; TypeName is the DataCacheType it belongs to.
    /// </summary>
    public class AttachmentCache
    {
        public string TypeName { get; set; }

        public string Json { get; set; }
    }
}
