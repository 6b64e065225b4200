// Stand-in for the outside control library TS.ControlLibV2: its text block and scroll viewer, WPF's own.
namespace TS.ControlLibV2.Controls
{
    public class TextBlock : System.Windows.Controls.TextBlock
    {
    }

    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
    }
}
