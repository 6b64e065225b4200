// Stand-in for the outside control library TS.ControlLibV2 (also named CYSAREX.ControlLibV2): the load state of its Image control.
namespace TS.ControlLibV2.Enums
{
    public enum ImageState
    {
        Normal,
        Loadding,
        Loaded,
        Faild
    }
}
