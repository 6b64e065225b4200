namespace DeviceProcessor.Models.Converts
{
    /// <summary>
    /// A chat member's display name and head image, as the export looks them up by app and id.
    /// </summary>
    public class MemberInfo
    {
        public string Name { get; set; }

        public string HeadImg { get; set; }
    }
}
