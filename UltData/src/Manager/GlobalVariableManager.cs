using TS.Common.FlashBack;

namespace UltData.Manager
{
    /// <summary>
    /// 用于保存整个程序中使用的全局变量
    /// </summary>
    public class GlobalVariableManager
    {
        /// <summary>
        /// 监测回溯对象
        /// </summary>
        public static FlashBackCollect FlashBack;
    }
}
