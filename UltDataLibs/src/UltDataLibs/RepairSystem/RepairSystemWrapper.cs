// Stand-in for the native system-repair engine's wrapper, which is not rebuilt; the program only
// creates it.
namespace UltDataLibs.RepairSystem
{
    public class RepairSystemWrapper
    {
    }
}
