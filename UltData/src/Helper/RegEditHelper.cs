/*
 * Reads single values from the Windows registry, either under a caller-supplied open key or under
 * a hive opened in its 32-bit view. Missing keys and denied access give an empty result.
 */
using Microsoft.Win32;
using System;
using System.Security;

namespace UltData.Helper
{
    public class RegEditHelper
    {
        /// <summary>
        /// 读取注册表值
        /// </summary>
        /// <param name="root">根节点</param>
        /// <param name="path">路径</param>
        /// <param name="paramName">参数名</param>
        /// <returns></returns>
        public static string GetRegistryValue(RegistryKey root, string path, string paramName)
        {
            // The result is String.Empty when the subkey or the value is missing, because that is
            // the default passed to GetValue. Any exception is swallowed, and a SecurityException
            // always yields an empty result.
            string skey = String.Empty;
            try
            {
                RegistryKey r = root.OpenSubKey(path);
                if (r != null)
                {
                    skey = r.GetValue(paramName, String.Empty).ToString();
                    root.Close();
                }
            }
            catch (Exception e)
            {
                if (e is SecurityException)
                    skey = String.Empty;
            }

            return skey;
        }


        /// <summary>
        /// 读取注册表
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="paramName">参数名</param>
        /// <param name="root">根节点</param>
        /// <returns></returns>
        public static string GetRegistryValue32(RegistryHive root, string path, string paramName)
        {
            string skey = string.Empty;
            try
            {
                // The 32-bit view means that on 64-bit Windows the read goes to the keys 32-bit
                // programs see, such as the redirected SOFTWARE branch, whatever the bitness of
                // this process.
                using (var localKey = RegistryKey.OpenBaseKey(root, RegistryView.Registry32))
                {
                    using (var r = localKey.OpenSubKey(path))
                    {
                        if (r != null)
                        {
                            // The as-cast gives null, not an empty string, when the value is
                            // missing or is not a string, so this method can return null.
                            skey = r.GetValue(paramName) as string;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (ex is SecurityException)
                    skey = String.Empty;
            }
            return skey;
        }
    }
}
