// Stand-in for the outside control library TS.ControlLibV2: a view model that takes files dropped on its view.
namespace TS.ControlLibV2.Interfaces
{
    public interface IDragDropFiles
    {
        void DropFiles(string name, string[] files);
    }
}
