using System.Windows.Controls;

namespace UltData.Controls
{
    /// <summary>
    /// The image of a file in a list; its DataContext is the file's model.
    /// </summary>
    public class FileImage : Image
    {
    }
}
