using UltData.Manager;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM
    {
        /// <summary>
        /// Thin wrapper so this partial class reports through the shared SendGAManager instance.
        /// </summary>
        private void SendGAReportAsyn(GACategory category, GAction action, string label = "")
        {
            SendGAManager.GetInstance().SendGAReportAsyn(category, action, label);
        }
    }
}
