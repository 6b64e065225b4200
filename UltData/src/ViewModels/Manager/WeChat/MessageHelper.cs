/*
 * Translates message-type codes stored as strings into MsgType values, so message records can be
 * classified for display and preview. It is a single exact string match that falls back to
 * MsgType.None for any unrecognized code.
 */
using System.IO;
using UltData.Enum;
using UltDataLibs.DataAnalysis;

namespace UltData.ViewModels.Manager.WeChat
{
    /// <summary>
    /// Stateless helper whose only member is static, so callers use it without creating an
    /// instance.
    /// </summary>
    class MessageHelper
    {
        /// <summary>
        /// 获取消息类型
        /// </summary>
        public static MsgType GetMessageType(string type)
        {
            // Matching is exact and case-sensitive on the raw string, with no trimming or numeric
            // parsing. So "01", " 1" or "1.0" fall through to None, and a null type matches no
            // case rather than throwing.
            switch (type)
            {
                case "0":
                    return MsgType.Text;
                case "1":
                    return MsgType.Image;
                case "2":
                    return MsgType.Audio;
                case "3":
                    return MsgType.Video;
                case "4":
                    return MsgType.File;
                case "5":
                    return MsgType.Instant_Video;
                case "6":
                    return MsgType.Sticker;
                case "7":
                    return MsgType.Location;
                case "8":
                    return MsgType.Contact_Card;
                case "9":
                    return MsgType.Audio_Call;
                case "10":
                    return MsgType.Video_Call;
                case "11":
                    return MsgType.Red_Packet;
                case "12":
                    return MsgType.Money_Transfer;
                case "13":
                    return MsgType.System_Message;
                case "14":
                    return MsgType.Image_Text;
                case "15":
                    return MsgType.Video_Text;
                case "16":
                    return MsgType.Coupons_Card;
                case "17":
                    return MsgType.Emoji;
                case "18":
                    return MsgType.SmallApp;
                case "19":
                    return MsgType.SubscribeNews;
                case "20":
                    return MsgType.Group_ChangeGroupName;
                case "21":
                    return MsgType.Group_Add;
                case "22":
                    return MsgType.Group_OneToOneAdd;
                case "23":
                    return MsgType.Group_Left;
                case "24":
                    return MsgType.Group_CreateGroupNotice;
                case "25":
                    return MsgType.Group_CreateGroup;
                case "26":
                    return MsgType.Group_SelfAdd;
                case "27":
                    return MsgType.Subscription;
                case "28":
                    return MsgType.Group_ChangeDescription;
                case "29":
                    return MsgType.Group_ChangeProfile;
                case "30":
                    return MsgType.Url;
                case "31":
                    return MsgType.Notify;
                case "32":
                    return MsgType.Group_RemoveMember;
                // Codes 33 through 81 have no case, so for example "40" yields None; 82 is the
                // only mapped code above 32.
                case "82":
                    return MsgType.BuiltImage;
            }
            // Reached for null, empty or any unmapped code, so callers get MsgType.None instead of
            // an exception and must treat None as unknown.
            return MsgType.None;
        }
    }
}
