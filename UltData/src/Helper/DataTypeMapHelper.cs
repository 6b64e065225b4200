/*
 * Translates a DataManageType into the GAShowDataType used for display. Nine source types have an
 * explicit entry, and every other value falls back to GAShowDataType.None.
 */
using System.Collections.Generic;
using UltData.Enum;

namespace UltData.Helper
{
    public class DataTypeMapHelper
    {
        /// <summary>
        /// Only the nine keys listed here are mapped. Because the dictionary is public, entries
        /// added elsewhere also take effect in ThereMap.
        /// </summary>
        public static readonly Dictionary<DataManageType, GAShowDataType> _Theremap = new Dictionary<DataManageType, GAShowDataType>
        {
            {DataManageType.PhotoVideo, GAShowDataType.Videos},
            {DataManageType.Bookmarks, GAShowDataType.SafariBookmarks},
            {DataManageType.Calculator, GAShowDataType.CalculatorHistory},
            {DataManageType.CalculatorMathNotes, GAShowDataType.CalculatorNote},
            {DataManageType.AppPhotos, GAShowDataType.OthersAppsPhotos},
            {DataManageType.AppVideos, GAShowDataType.OthersAppsVideos},
            {DataManageType.AppAudios, GAShowDataType.OthersAppsAudio},
            {DataManageType.AppDocuments, GAShowDataType.OthersAppsDoc},
            {DataManageType.ViberCall, GAShowDataType.ViberCallHistory},
        };

        /// <summary>
        /// For example, DataManageType.ViberCall gives ViberCallHistory, while any value not in the
        /// table gives GAShowDataType.None rather than throwing.
        /// </summary>
        public static GAShowDataType ThereMap(DataManageType sources)
        {
            if (_Theremap.TryGetValue(sources, out var value))
            {
                return value;
            }

            return GAShowDataType.None;
        }
    }
}
