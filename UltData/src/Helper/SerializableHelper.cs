/*
 * Adds extension methods that turn objects into protobuf bytes or ServiceStack JSON and back, as
 * strings or as files, with camelCase variants for JSON output.
 */
using ProtoBuf;
using System;
using System.IO;
using System.Linq;
using System.Text;
using ServiceStack;
using ServiceStack.Text;

namespace UltData.Helper
{
    /// <summary>
    /// Extension helpers for JSON (ServiceStack.Text) and protobuf-net; the JSON file helpers swallow every
    /// exception and report failure as false or null.
    /// </summary>
    public static class SerializableHelper
    {
        /// <summary>
        /// The static constructor runs before any member here is used, so these JSON calls write
        /// null members and write enums as integers. JsConfig is global, so other ServiceStack
        /// users in the process get the same settings.
        /// </summary>
        static SerializableHelper()
        {
            JsConfig.IncludeNullValues = true;
            JsConfig.TreatEnumAsInteger = true;
        }

        /// <summary>
        /// protobuf序列化 二进制
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] ProtoBufSerialize<T>(this T obj)
        {
            // ToArray copies the whole stream regardless of position, so no rewind is needed after
            // Serialize.
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// protobuf反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static T ProtoBufDerialize<T>(this byte[] buffer) where T : class
        {
            using (var stream = new MemoryStream(buffer))
            {
                // A stream built over a byte array already starts at position 0; the Seek only
                // restates that.
                stream.Seek(0, SeekOrigin.Begin);
                return Serializer.Deserialize<T>(stream);
            }
        }

        /// <summary>
        /// json序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string JsonSerialize(this object obj)
        {
            // A null input gives a null string, not the JSON text null.
            if (obj == null)
            {
                return null;
            }

            return obj.ToJson();
        }

        public static bool JsonSerializeToFile(this object obj, string jsonFile)
        {
            if (obj == null)
            {
                return false;
            }

            try
            {
                // The directory is created if missing. A bare file name yields an empty directory
                // name, which makes CreateDirectory throw and the method return false.
                var dir = Path.GetDirectoryName(jsonFile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // FileMode.Create truncates an existing file, so it holds only the new JSON.
                using (var fs = new FileStream(jsonFile, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.Write(obj.ToJson());
                }

                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        public static string JsonSerializeCaseName(this object obj)
        {
            Config config = new Config();
            config.TextCase = TextCase.CamelCase;
            // The camelCase setting applies only inside this using scope; afterwards the global
            // settings from the static constructor are in force again.
            using (JsConfig.With(config))
            {
                if (obj == null)
                {
                    return null;
                }
                else
                {
                    return obj.ToJson();
                }
            }
        }

        public static bool JsonSerializeCaseNameToFile(this object obj, string jsonFile)
        {
            if (obj == null)
            {
                return false;
            }

            try
            {
                var dir = Path.GetDirectoryName(jsonFile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (var fs = new FileStream(jsonFile, FileMode.Create, FileAccess.Write, FileShare.Write))
                using (var sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    Config config = new Config();
                    config.TextCase = TextCase.CamelCase;
                    // The camelCase scope covers only the ToJson call. The file is already opened
                    // and truncated, so a serialization error leaves it empty and returns false.
                    using (JsConfig.With(config))
                    {
                        sw.Write(obj.ToJson());
                    }
                }
                return true;
            }
            catch (Exception)
            {

            }

            return false;
        }

        /// <summary>
        /// json反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T JsonDerialize<T>(this string json) where T : class
        {
            // A null string gives null rather than throwing.
            if (json == null)
            {
                return null;
            }

            return json.FromJson<T>();
        }

        public static T JsonFileDerialize<T>(this string jsonFile) where T : class
        {
            try
            {
                // A missing file, an I/O error and a parse error all return null, so callers
                // cannot tell them apart.
                if (!File.Exists(jsonFile))
                {
                    return null;
                }

                using (var fs = new FileStream(jsonFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var sw = new StreamReader(fs, Encoding.UTF8))
                {
                    string txt = sw.ReadToEnd();
                    if (txt == null)
                    {
                        return null;
                    }

                    return txt.FromJson<T>();
                }
            }
            catch (Exception)
            {

            }

            return null;
        }
    }
}
