// Stand-in for the maker's TS.Foundation library (outside code): one SMS conversation to write back to a
// device, as the program fills it.
using System;
using System.Collections.Generic;

namespace TS.Foundation.Data.Message
{
    public class MessageInfoWrapper
    {
        public string Phone { get; set; }
        public string Email { get; set; }
        public string LocalAccount { get; set; }
        public string Name { get; set; }
        public List<MessageContentWrapper> Contents { get; set; }
    }

    public class MessageContentWrapper
    {
        public string Content { get; set; }
        public string Title { get; set; }
        public MessageType Type { get; set; }
        public MessageContentType ContentTypeFlag { get; set; }
        /// <summary>When it was sent, in UTC.</summary>
        public DateTime Date { get; set; }
    }

    /// <summary>A message's direction and state, and its kind.</summary>
    public enum MessageType
    {
        In,
        Out,
        Failed,
        Text,
        Picture,
        Video,
        SystemMsg,
        ServiceMeesage
    }

    public enum MessageContentType
    {
        Text
    }
}
