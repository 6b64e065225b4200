// Stand-in for AppService's product-id helper: the product id set in the program's configuration.
using AppService.Component;

namespace AppService.Core
{
    public class MainProcessIdHelper
    {
        private static readonly MainProcessIdHelper Helper = new MainProcessIdHelper();

        public static MainProcessIdHelper Instance() => Helper;

        public int GetPID() => Components.AppConfig.Pid;
    }
}
