using SqlSugar;

namespace UltData.Model
{
    /// <summary>
    /// One cached scan item as JSON; TypeName is the DataCacheType it belongs to.
    /// </summary>
    public class AttachmentCache
    {
        [SugarColumn(IsNullable = true)]
        public string TypeName { get; set; }

        public string Json { get; set; }
    }
}
