// Stand-in for the outside control library TS.ControlLibV2 (also named CYSAREX.ControlLibV2): the load state of a previewed file.
namespace TS.ControlLibV2.Enums
{
    public enum FileLoadedState
    {
        /// <summary> Not loaded yet. </summary>
        Normal,
        Loading,
        Loaded,
        LoadFail,
        UnSupport,

        /// <summary> The name the document control and the preview window use for <see cref="Loaded" />. </summary>
        Success = Loaded,

        /// <summary> The name the document control uses for <see cref="LoadFail" />. </summary>
        LoadFailed = LoadFail
    }
}
