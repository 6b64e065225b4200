// Stand-in for the outside control library TS.ControlLibV2 (also named CYSAREX.ControlLibV2): the direction a page change slides in.
namespace TS.ControlLibV2.Enums
{
    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
