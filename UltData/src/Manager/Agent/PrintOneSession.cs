using System.Collections.Generic;
using UltData.Enum;

namespace UltData.Manager.Agent
{
    /// <summary>
    /// One conversation handed to printing: its messages in order, under the contact's name.
    /// </summary>
    public class PrintOneSession
    {
        public DataManageType session_type { get; set; }
        public string session_title { get; set; }
        public string session_name { get; set; }
        public List<PrintOneMessage> session_messages { get; set; }
    }

    public class PrintOneMessage
    {
        public MessageState msg_state { get; set; }
        public string msg_content { get; set; }
        public string msg_time { get; set; }
    }

    /// <summary>
    /// Receive (0) prints on the left, a sent message on the right.
    /// </summary>
    public enum MessageState
    {
        Receive,
        SendSuccess,
    }
}
