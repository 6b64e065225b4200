/*
 * Answers whether a file can be previewed as an Office, HWP or PDF document, judged only by its
 * extension through case-insensitive comparisons and lookups. Whether the system supports HWP and
 * Office preview is asked of TS.Document.NamedPipeDoc. Each property read calls Init, which
 * queries both flags, while _isFirst is true. OfficePreviewDic lists the Office extensions
 * accepted, and OfficeXPreviewDic is a three-entry subset of it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System;

namespace UltData.Helper
{
    /// <summary>
    /// office、HWP文档辅助类
    /// </summary>
    public static class DocumentHelper
    {
        public static ConcurrentDictionary<string, string> AllDocs = new ConcurrentDictionary<string, string>();

        public static ConcurrentDictionary<string, string> FirstDocs = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 标识第一次进入
        /// </summary>
        private static bool _isFirst = true;

        // 系统支持预览文档
        public static readonly Dictionary<string, byte> OfficePreviewDic = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            [".doc"] = 0,
            [".docx"] = 0,
            [".docm"] = 0,
            [".dotm"] = 0,
            [".ppt"] = 0,
            [".pptx"] = 0,
            [".potm"] = 0,
            [".pptm"] = 0,
            [".xls"] = 0,
            [".xlsx"] = 0,
            [".xlsm"] = 0,
            [".xltm"] = 0,
            [".xlsb"] = 0
        };

        /// <summary>
        /// Office2007以上预览文档类型
        /// </summary>
        public static readonly Dictionary<string, byte> OfficeXPreviewDic = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase)
        {
            [".docx"] = 0,
            [".pptx"] = 0,
            [".xlsx"] = 0,
        };

        /// <summary>
        /// Init always queries both flags together, even when only one property was read.
        /// </summary>
        private static void Init()
        {
            _isSupportHwp = TS.Document.NamedPipeDoc.Instance.IsSupportHwp();
            _isSupportOffice = TS.Document.NamedPipeDoc.Instance.IsSupportOffice();
        }

        private static bool _isSupportHwp;

        /// <summary>
        /// Each read goes through GetIsSupportHwp, so the named-pipe check may run on every access.
        /// </summary>
        public static bool IsSupportHwp
        {
            get
            {
                return GetIsSupportHwp();
            }
        }

        /// <summary>
        /// 指示系统是否支持预览hwp文档
        /// </summary>
        /// <returns></returns>
        private static bool GetIsSupportHwp()
        {
            // While _isFirst is true, Init runs again and refreshes both support flags.
            if (_isFirst)
            {
                Init();
            }

            return _isSupportHwp;
        }

        private static bool _isSupportOffice;

        /// <summary>
        /// Each read goes through GetIsSupportOffice, so the named-pipe check may run on every
        /// access.
        /// </summary>
        public static bool IsSupportOffice
        {
            get
            {
                return GetIsSupportOffice();
            }
        }

        /// <summary>
        /// 指示系统是否支持预览office文档
        /// </summary>
        /// <returns></returns>
        private static bool GetIsSupportOffice()
        {
            // Same check as the HWP path; it also refreshes _isSupportHwp.
            if (_isFirst)
            {
                Init();
            }

            return _isSupportOffice;
        }

        /// <summary>
        /// 判断指定的文件的拓展名是否为HWP
        /// </summary>
        /// <param name="fileName">文件名或文件路径</param>
        /// <returns>是返回真，否返回假</returns>
        public static bool IsHwp(this string fileName)
        {
            // A null, empty or whitespace-only name returns false before any path parsing.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            try
            {
                // For example, "Report.HWPX" matches because the comparison ignores case. An
                // exception from GetExtension is swallowed and gives false.
                var fExtension = Path.GetExtension(fileName);
                return fExtension.Equals(".hwp", StringComparison.OrdinalIgnoreCase) || fExtension.Equals(".hwpx", StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// 判断指定的文件的拓展名是否为Pdf
        /// </summary>
        /// <param name="fileName">文件名或文件路径</param>
        /// <returns>是返回真，否返回假</returns>
        public static bool IsPdf(this string fileName)
        {
            // fileName must be non-null, because GetExtension then returns null and calling Equals
            // on it would throw. Both ".pdf" and ".ai" count as PDF.
            var fExtension = Path.GetExtension(fileName);
            return fExtension.Equals(".pdf", StringComparison.OrdinalIgnoreCase) || fExtension.Equals(".ai", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 判断指定的文件的拓展名是否为Office
        /// </summary>
        /// <param name="fileName">文件名或文件路径</param>
        /// <returns>是返回真，否返回假</returns>
        public static bool IsSupportOfficePreview(this string fileName)
        {
            // A null, empty or whitespace-only name returns false before any lookup.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            try
            {
                // The dictionary ignores case, so "a.DOCX" matches. A name with no extension gives
                // an empty string, which is not a key, so the result is false.
                var fExtension = Path.GetExtension(fileName);
                return OfficePreviewDic.ContainsKey(fExtension);
            }
            catch
            {
            }

            return false;
        }
    }
}
