/*
 * Names four media categories as an enum with implicit integer values.
 */
using System;

namespace UltData.Enum
{
    public enum MediaType
    {
        /// <summary>
        /// Image is 0 and each later member adds one, so reordering changes the values.
        /// </summary>
        Image,
        Audio,
        Video,
        Document
    }
}
