// Stand-in for the outside control library TS.ControlLibV2 (also named CYSAREX.ControlLibV2): the kind of a grouped list's sub-item (the program names no value).
namespace TS.ControlLibV2.Enums
{
    public enum GroupSubItemType
    {
    }
}
