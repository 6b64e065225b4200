// Stand-in for the maker's shared chat-data library UnionCommData (outside code): the kinds of chat message.
namespace UnionCommData.GlobalTypes
{
    public enum ChatType
    {
        None,
        Message,
        System,
        Image,
        Video,
        Location,
        Audio,
        File,
        ContactSingle,
        Url,
        AudioCall,
        VideoCall,
    }
}
