/*
 * Maps a message or attachment type to the MessageContentType used for display, either from a
 * MIME-style string or from a numeric code. The string overload decides by the part before the
 * first "/", compared in lower case: "image/png" gives Image, "application/pdf" gives File, and an
 * unknown main type gives Text. The numeric overload maps -1, 0, 1, 2, 3, 4, 7 and 8 each to a
 * kind. Every other code, including 5, 6 and anything from 9 up, gives Text.
 */
using System.Linq;

namespace UltData.ViewModels.Manager.Message
{
    internal class MessageTypeHelper
    {
        public static Enum.MessageContentType GetMessageType(string typeStr)
        {
            // Split always returns at least one element, so a string without "/" is taken whole.
            // Lower-casing makes "Image/JPEG" match "image".
            var mainType = typeStr.Split('/').FirstOrDefault().ToLower();
            switch (mainType)
            {
                case "image":
                    return Enum.MessageContentType.Image;
                case "audio":
                    return Enum.MessageContentType.Audio;
                case "video":
                    return Enum.MessageContentType.Video;
                case "text":
                    // A "text" type with no '/' part throws IndexOutOfRangeException; "vcard" returns
                    // PersonCard, "x-vlocation" returns Location and any other subtype returns Text.
                    switch (typeStr.Split('/')[1].ToLower())
                    {
                        case "vcard":
                            return Enum.MessageContentType.PersonCard;
                        case "x-vlocation":
                            return Enum.MessageContentType.Location;
                        default:
                            return Enum.MessageContentType.Text;
                    }
                case "application":
                    return Enum.MessageContentType.File;
                default:
                    return Enum.MessageContentType.Text;
            }
        }

        public static Enum.MessageContentType GetMessageType(int type)
        {
            switch (type)
            {
                case -1:
                    return Enum.MessageContentType.None;
                case 0:
                    return Enum.MessageContentType.Text;
                case 1:
                    return Enum.MessageContentType.Image;
                case 2:
                    return Enum.MessageContentType.Audio;
                case 3:
                    return Enum.MessageContentType.Video;
                case 4:
                    return Enum.MessageContentType.File;
                case 7:
                    return Enum.MessageContentType.Location;
                case 8:
                    return Enum.MessageContentType.PersonCard;
                default:
                    return Enum.MessageContentType.Text;
            }
        }
    }
}
