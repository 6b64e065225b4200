/*
 * Hides a message's call-time element when the message is an audio or video call whose text is one
 * of the call-state markers start_call, missed_call or end_call. Every other message, and any
 * value that is not a MsgModel, keeps the element visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using UltData.Enum;
using UltData.ViewModels.Manager.WeChat;

namespace UltData.Converters
{
    public class CallTimeVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MsgModel msgModel)
            {
                var strDataCall = msgModel.Data.text;
                if (Equals(MsgType.Audio_Call, msgModel.MessageType) || Equals(MsgType.Video_Call, msgModel.MessageType))
                {
                    // object.Equals compares the strings by value, so a null text simply fails
                    // every test.
                    if (Equals("start_call", strDataCall) || Equals("missed_call", strDataCall) || Equals("end_call", strDataCall))
                    {
                        return Visibility.Collapsed;
                    }
                }
            }


            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
