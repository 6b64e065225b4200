namespace UltData.Enum
{
    /// <summary>
    /// Chat message kinds; the values are the type codes that MessageHelper.GetMessageType reads.
    /// </summary>
    public enum MsgType
    {
        Text = 0,
        Image = 1,
        Audio = 2,
        Video = 3,
        File = 4,
        Instant_Video = 5,
        Sticker = 6,
        Location = 7,
        Contact_Card = 8,
        Audio_Call = 9,
        Video_Call = 10,
        Red_Packet = 11,
        Money_Transfer = 12,
        System_Message = 13,
        Image_Text = 14,
        Video_Text = 15,
        Coupons_Card = 16,
        Emoji = 17,
        SmallApp = 18,
        SubscribeNews = 19,
        Group_ChangeGroupName = 20,
        Group_Add = 21,
        Group_OneToOneAdd = 22,
        Group_Left = 23,
        Group_CreateGroupNotice = 24,
        Group_CreateGroup = 25,
        Group_SelfAdd = 26,
        Subscription = 27,
        Group_ChangeDescription = 28,
        Group_ChangeProfile = 29,
        Url = 30,
        Notify = 31,
        Group_RemoveMember = 32,
        BuiltImage = 82,
        iCloudExpired,
        None = -1
    }
}
