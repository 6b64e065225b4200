using System.Windows;
using System.Windows.Controls;

namespace UltData.Controls
{
    /// <summary>
    /// 扩展Grid
    /// </summary>
    public class ExGrid: Grid
    {

    }
}
