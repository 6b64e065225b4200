// Stand-in for the native media core's managed base class, which is not rebuilt; MediaWrapper uses
// none of its members.
namespace UltDataLibs
{
    public class MediaWrapperBase
    {
    }
}
