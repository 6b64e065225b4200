using System.Windows.Controls;

namespace UltData.Controls
{
    /// <summary>
    /// The animated image of the scanning view.
    /// </summary>
    public class GifImage : Image
    {
    }
}
