// Stand-in for the outside control library TS.ControlLibV2: the drawer panel of the main window.
namespace TS.ControlLibV2.Controls
{
    public class Drawer : System.Windows.Controls.ContentControl
    {
    }
}
