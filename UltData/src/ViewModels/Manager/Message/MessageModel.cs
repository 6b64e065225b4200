/*
 * Holds one displayable item of a conversation. Kind, content, time strings, sender and flags are
 * plain properties that the creator fills once, and only IsSelected raises a change notification.
 * Data keeps the source record the item was built from; ChatModel passes either a message or one
 * of its attachments.
 */
using AppService.VVM;

namespace UltData.ViewModels.Manager.Message
{
    public class MessageModel : ViewModelBase
    {
        private bool _isSelected;
        public object Data { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public Enum.MessageContentType MsgType { get; set; }

        public string MsgId { get; set; }

        public bool IsiMessage { get; set; }

        public bool IsSendOrRecSuccess { get; set; }

        public string Tag { get; set; }

        public string TitleContent { get; set; }

        public string Content { get; set; } = string.Empty;

        public bool IsMine { get; set; }

        public string SendTime { get; set; }

        public string OriginTime { get; set; }

        public bool IsShowTime { get; set; }

        public bool IsDeleted { get; set; }

        public string SenderDisplayName { get; set; }

        public MessageModel(object data)
        {
            Data = data;
        }
    }
}
