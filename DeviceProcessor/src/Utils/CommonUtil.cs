/*
 * Declares a utility class that holds no state and whose only member is an empty constructor.
 */
namespace DeviceProcessor.Utils
{
    public class CommonUtil
    {
        public CommonUtil()
        {
        }
    }
}
