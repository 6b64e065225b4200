/*
 * Lists Android backup model kinds, which Json.NET writes and reads by name, not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DeviceProcessor.Enums.Interlayers
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AndroidBackUpModelType
    {
        None,
        Demote,
        Google,
        Key,
        Password
    }
}
