using Newtonsoft.Json;

namespace DeviceProcessor.Utils
{
    /// <summary>
    /// JSON text of the analysis models, for the caches the view models keep on disk.
    /// </summary>
    public static class JsonUtil
    {
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T ToObject<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
