namespace CYSAREX.Preview.EventArgs
{
    using System.Windows;

    using CYSAREX.Preview.Enums;
    using CYSAREX.Preview.Interfaces;

    using TS.ControlLibV2.Enums;

    /// <summary>
    ///   预览结果
    /// </summary>
    public class PreviewResultEventArgs : RoutedEventArgs
    {
        /// <summary>
        ///   构造方法
        /// </summary>
        /// <param name="routedEvent"> 路由事件 </param>
        /// <param name="item"> 预览项目 </param>
        /// <param name="state"> 加载结果 </param>
        /// <param name="error"> 错误 </param>
        /// <param name="take"> 耗时(毫秒) </param>
        public PreviewResultEventArgs(RoutedEvent routedEvent, IPreview item, FileLoadedState state, PreviewErrorType error, long take)
            : base(routedEvent)
        {
            Item = item;
            State = state;
            Error = error;
            Take = take;
        }

        public IPreview Item { get; }

        public FileLoadedState State { get; }

        public PreviewErrorType Error { get; }

        public long Take { get; }
    }
}
