// Stand-in for the maker's TS.Common library (outside code): the small helpers the program calls. Local
// work (JSON files, processes, opening a page in the browser) is done for real; what belongs to the
// maker's servers, installer or shop is a plain stand-in, as each says.
using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;

namespace TS.Common.Helper
{
    public static class ObjSerializer
    {
        /// <summary>Writes <paramref name="value"/> as JSON to <paramref name="path"/>, creating its folder first.</summary>
        public static void ObjectToJson(object value, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(value));
        }

        public static object JsonToObject(string path, Type type)
        {
            return JsonConvert.DeserializeObject(File.ReadAllText(path), type);
        }

        /// <summary>The object in the JSON file at <paramref name="path"/>; the type's default when there is no such file.</summary>
        public static T JsonFileToObject<T>(string path)
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }
    }

    public static class MultProcessHelper
    {
        /// <summary>Whether a process runs whose name (without ".exe") is <paramref name="processName"/>.</summary>
        public static bool ExistProcess(string processName)
        {
            return Process.GetProcessesByName(processName).Length > 0;
        }

        public static void KillProcess(string processName)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                process.Kill();
            }
        }
    }

    public static class WebSiteHelper
    {
        /// <summary>Opens <paramref name="url"/> in the user's browser.</summary>
        public static void OpenWebSite(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }

    /// <summary>Stand-in: checking the signature of a downloaded iTunes installer is not here, so no installer passes.</summary>
    public static class iTunesPackageHelper
    {
        public static bool Check(string installerPath) => false;
    }

    /// <summary>Stand-in: the record of the paid state that the maker's uninstaller reads is not kept.</summary>
    public static class UninstallerHelper
    {
        public static void UpdateUserRegistryStatus(int payStatus, string account = "")
        {
        }
    }

    /// <summary>Stand-in for the shop's switch: the in-program purchase is never hidden.</summary>
    public static class EmbeddedPurchaseHelper
    {
        public static bool IsNeedHideEmbeddedPurchase => false;
    }
}
