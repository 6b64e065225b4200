/*
 * Produces the caption for a call entry in a message list. A message with a duration always gets
 * the duration label. A message without one gets a voice or video call text chosen by the
 * call-state marker in its text. Anything unmatched, including non-MsgModel values, falls back to
 * the duration label.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UltData.Enum;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.Converters
{
    public class MessageCallConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MsgModel msgModel)
            {
                // Duration is tested first, so a call that has a duration never reaches the marker
                // switch.
                if (string.IsNullOrEmpty(msgModel.Data.duration))
                {
                    var strDataCall = msgModel.Data.text;
                    if (Equals(MsgType.Audio_Call, msgModel.MessageType))
                    {
                        // Markers are matched case-sensitively. For example, an audio call with
                        // text missed_call and no duration gets MissedVoiceCall.
                        switch (strDataCall)
                        {
                            case "start_call":
                                return App.GetLang("ListView_Messages_VoiceCall");
                            case "missed_call":
                                return App.GetLang("MissedVoiceCall");
                            case "end_call":
                                return App.GetLang("VoiceCallEnd");
                        }
                    }
                    else if (Equals(MsgType.Video_Call, msgModel.MessageType))
                    {
                        switch (strDataCall)
                        {
                            case "start_call":
                                return App.GetLang("ListView_Messages_VideoCall");
                            case "missed_call":
                                return App.GetLang("MissedVideoCall");
                            case "end_call":
                                return App.GetLang("VideoCallEnd");
                        }
                    }
                }
                else
                {
                    return App.GetLang("ListView_CallHistory_Duration");
                }
            }
            // This line is reached for unknown markers, for message types other than audio or
            // video calls, and for values that are not messages.
            return App.GetLang("ListView_CallHistory_Duration");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
