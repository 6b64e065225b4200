/*
 * Lazily creates one view model for the iCloud recovery module and shares it process-wide.
 */
using System.Windows;
using AppService.VVM;
using UltData.Views.RecoverFromiTunes;

namespace UltData.ViewModels.RecoverFromiCloud
{
    public class iCloudModuleVM : ViewModelBase
    {
        private static iCloudModuleVM _instance = null;
        public static iCloudModuleVM Instance
        {
            get 
            {
                // The outer check skips locking once created; the inner check stops two threads
                // that both passed it from each constructing an instance.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new iCloudModuleVM();
                        }
                    }
                }
                return _instance;
            }
        }

        public iCloudModuleVM()
        {
        }

        private static readonly object _lockObj = new object();
    }
}
