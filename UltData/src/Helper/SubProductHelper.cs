// Stand-in for the offer of the maker's other products inside the program (their download,
// install and start): no sub-product is offered, so nothing is fetched or started.
namespace UltData.Helper
{
    public enum SubProductType
    {
        SP_4DDIG,
        SP_TELRIREL
    }

    /// <summary>
    /// Stages of the sub-product page; NotStart (0) when none is offered.
    /// </summary>
    public enum SubProductStage
    {
        NotStart,
        Fixing,
        SP_Init,
        SP_Start,
        SP_Download,
        SP_Error
    }

    public static class SubProductHelper
    {
        public static void Init()
        {
        }

        public static bool HaveSubProduct() => false;

        public static void DealWithSubProduct(SubProductType type)
        {
        }

        public static string GetSubProductIcon(SubProductType type) => null;
    }
}
