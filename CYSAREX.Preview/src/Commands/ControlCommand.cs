namespace CYSAREX.Preview.Commands
{
    using System.Windows.Input;

    /// <summary>
    ///   预览控件的路由命令
    /// </summary>
    public static class ControlCommand
    {
        /// <summary>
        ///   项目的选中改变(参数为项目)
        /// </summary>
        public static RoutedCommand Checked { get; } = new RoutedCommand(nameof(Checked), typeof(ControlCommand));
    }
}
