// Stand-in for the outside control library TS.ControlLibV2: an item that GroupControl shows under its group.
namespace TS.ControlLibV2.Interfaces
{
    public interface IGroupSubItem
    {
        bool? IsSelected { get; set; }

        /// <summary>Items with the same name form one group.</summary>
        string GroupName { get; set; }
    }
}
