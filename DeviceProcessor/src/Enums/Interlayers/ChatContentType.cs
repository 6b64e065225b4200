namespace DeviceProcessor.Enums.Interlayers
{
    /// <summary>
    /// What a chat message holds: content, a call, or a group event.
    /// </summary>
    public enum ChatContentType
    {
        /// <summary>
        /// Stored numbers map to members by position (None 0, Text 1, Image 2), so inserting a
        /// member renumbers every later one.
        /// </summary>
        None,
        Text,
        Image,
        Sting,
        Emjo,
        Video,
        Voice,
        File,
        Position,
        LocationText,
        Profile,
        Url,
        AudioCall,
        VideoCall,
        VoiceCall,
        GroupCreated,
        GroupCreatedYourFriends,
        GroupCreatedYourName,
        GroupRenamed,
        GroupRenamedSiri,
        GroupIconChanged,
        GroupRoleChanged,
        MemberJoined,
        MemberAdded,
        MemberAddedNameCode,
        MemberAddedNameNumber,
        MemberInvited,
        MemberLeft,
        MemberLeftSiri,
        MemberRemoved,
        MemberRemovedNameCode,
        MemberRemovedNameNumber,
        NewGroupDiscussionChangeSiri,
        NewGroupDiscussionLinkCreatedSiri,
        NewGroupDiscussionRenameSiri,
        /// <summary>
        /// An alias with Emjo's value; "Emoji" and "Emjo" parse to the same member.
        /// </summary>
        Emoji = Emjo
    }
}
