/*
 * Plain data holders for chat, call and voice records, one family of types per messaging app,
 * arranged as account, session, member and message levels. A StructWechatData holds sessions and
 * SubscribeSessions, and each StructWechatSession holds its own messages and members.
 * StructLineData holds sessions that carry messages, plus a separate users list, while
 * StructWhatsappData and StructViberMsgData each carry members and messages directly. No type here
 * does more than store values: the WeChat constructors give strings empty text and a few flags
 * "0", 0 or -1, and every other type starts with null strings and zero numbers and enums. No
 * constructor creates any list, so code that fills a container must assign each list before adding
 * to it.
 */
namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// One chat message in the WeChat tree; the constructor gives every string field except alias a
    /// non-null value, so reads see "" or "0" until a caller stores something else.
    /// </summary>
    public class StructWechatMessage
    {
        /// <summary>
        /// Gives most string fields the empty string, content_type and is_from_other the text "0",
        /// GroupEventType, MessageType and wcpay_status 0, and SocialAppType and UniqueMsgId -1.
        /// </summary>
        public StructWechatMessage()
        {
            // One empty string instance is shared by many fields; strings are immutable, so a
            // later assignment to one field never shows up in another.
            string text = "";
            this.MesLocalID = text;
            string text2 = "0";
            this.content_type = text2;
            this.data_time = text;
            this.is_from_other = text2;
            this.msg_local_id = text;
            this.send_state = text;
            // Inside this constructor the local named text hides the text property, so the this.
            // qualifier is what reaches the property; a bare text = text would assign the local to
            // itself and leave the property null.
            this.text = text;
            this.url = text;
            this.from_id = text;
            this.file_size = text;
            this.media_backup = text;
            this.media_path = text;
            this.media_type = text;
            this.title = text;
            this.sub_title = text;
            this.contact_name = text;
            this.duration = text;
            this.tag = text;
            this.other_media_backup = text;
            this.other_media_path = text;
            this.other_thumb_backup = text;
            this.other_thumb_path = text;
            this.thumb_backup = text;
            this.thumb_path = text;
            this.GroupEventType = 0;
            this.MessageType = 0;
            this.to_id = text;
            this.name_id = text;
            this.wcpay_status = 0;
            // These two start at -1 rather than 0, so a stored 0 can be told apart from the
            // default; for example UniqueMsgId < 0 is true on a fresh message and false once a
            // non-negative id is assigned.
            this.SocialAppType = -1;
            this.UniqueMsgId = -1;
        }
        /// <summary>
        /// Each property in this namespace only reads or writes its private backing field, with no
        /// validation, trimming or conversion, so whatever a caller stores, null included, comes
        /// back unchanged.
        /// </summary>
        private string _MesLocalID;
        public string MesLocalID { get { return _MesLocalID; } set { _MesLocalID = value; } }
        private string _content_type;
        /// <summary>
        /// content_type is text even though its default is the digit "0", so a check must compare
        /// strings, such as content_type == "0", not an int.
        /// </summary>
        public string content_type { get { return _content_type; } set { _content_type = value; } }
        private string _data_time;
        public string data_time { get { return _data_time; } set { _data_time = value; } }
        private string _is_from_other;
        /// <summary>
        /// is_from_other is also a string flag, "0" on a fresh message; any numeric meaning comes
        /// from the caller parsing it.
        /// </summary>
        public string is_from_other { get { return _is_from_other; } set { _is_from_other = value; } }
        private string _msg_local_id;
        public string msg_local_id { get { return _msg_local_id; } set { _msg_local_id = value; } }
        private string _send_state;
        public string send_state { get { return _send_state; } set { _send_state = value; } }
        private string _text;
        public string text { get { return _text; } set { _text = value; } }
        private string _url;
        public string url { get { return _url; } set { _url = value; } }
        private string _from_id;
        public string from_id { get { return _from_id; } set { _from_id = value; } }
        /// <summary>
        /// file_size is a string, unlike the int sizes in StructVoiceMemoData and
        /// StructWhatsappMessage, so arithmetic needs a parse first, and int.Parse on the ""
        /// default throws a FormatException.
        /// </summary>
        private string _file_size;
        public string file_size { get { return _file_size; } set { _file_size = value; } }
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        private string _media_type;
        public string media_type { get { return _media_type; } set { _media_type = value; } }
        private string _title;
        public string title { get { return _title; } set { _title = value; } }
        private string _sub_title;
        public string sub_title { get { return _sub_title; } set { _sub_title = value; } }
        private string _contact_name;
        public string contact_name { get { return _contact_name; } set { _contact_name = value; } }
        /// <summary>
        /// alias is the one string the constructor leaves unset, so a new message has null here
        /// while its neighbouring strings hold "".
        /// </summary>
        private string _alias;
        public string alias { get { return _alias; } set { _alias = value; } }
        private string _duration;
        public string duration { get { return _duration; } set { _duration = value; } }
        private string _tag;
        public string tag { get { return _tag; } set { _tag = value; } }
        private string _other_media_backup;
        public string other_media_backup { get { return _other_media_backup; } set { _other_media_backup = value; } }
        private string _other_media_path;
        public string other_media_path { get { return _other_media_path; } set { _other_media_path = value; } }
        private string _other_thumb_backup;
        public string other_thumb_backup { get { return _other_thumb_backup; } set { _other_thumb_backup = value; } }
        private string _other_thumb_path;
        public string other_thumb_path { get { return _other_thumb_path; } set { _other_thumb_path = value; } }
        private string _thumb_backup;
        public string thumb_backup { get { return _thumb_backup; } set { _thumb_backup = value; } }
        private string _thumb_path;
        public string thumb_path { get { return _thumb_path; } set { _thumb_path = value; } }
        private int _GroupEventType;
        public int GroupEventType { get { return _GroupEventType; } set { _GroupEventType = value; } }
        private int _MessageType;
        public int MessageType { get { return _MessageType; } set { _MessageType = value; } }
        private string _to_id;
        public string to_id { get { return _to_id; } set { _to_id = value; } }
        private string _name_id;
        public string name_id { get { return _name_id; } set { _name_id = value; } }
        private int _wcpay_status;
        /// <summary>
        /// wcpay_status is an int that starts at 0 like MessageType, so a filled value of 0 looks
        /// the same as an unset one.
        /// </summary>
        public int wcpay_status { get { return _wcpay_status; } set { _wcpay_status = value; } }
        private int _SocialAppType;
        public int SocialAppType { get { return _SocialAppType; } set { _SocialAppType = value; } }
        private int _UniqueMsgId;
        public int UniqueMsgId { get { return _UniqueMsgId; } set { _UniqueMsgId = value; } }
    }
    /// <summary>
    /// One conversation in the WeChat tree with its id, display strings, messages and members; the
    /// constructor fills the strings but leaves both lists null.
    /// </summary>
    public class StructWechatSession
    {
        public StructWechatSession()
        {
            string text = "";
            this.head_backup = text;
            this.head_img = text;
            this.id = text;
            // is_group starts as the string "0" while the other strings start empty, so is_group
            // == "0" is true on a fresh session.
            this.is_group = "0";
            this.name = text;
            this.MyOwn = text;
        }
        private string _head_backup;
        public string head_backup { get { return _head_backup; } set { _head_backup = value; } }
        private string _head_img;
        public string head_img { get { return _head_img; } set { _head_img = value; } }
        private string _id;
        public string id { get { return _id; } set { _id = value; } }
        private string _is_group;
        public string is_group { get { return _is_group; } set { _is_group = value; } }
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
        private string _MyOwn;
        public string MyOwn { get { return _MyOwn; } set { _MyOwn = value; } }
        /// <summary>
        /// messages is null until a caller assigns a list; calling Add on a new session's messages
        /// throws a NullReferenceException.
        /// </summary>
        private System.Collections.Generic.List<StructWechatMessage> _messages;
        public System.Collections.Generic.List<StructWechatMessage> messages
        {
            get { return _messages; }
            set { _messages = value; }
        }
        /// <summary>
        /// members is likewise null on a new session, and it is set independently of messages, so
        /// one can be filled while the other stays null.
        /// </summary>
        private System.Collections.Generic.List<StructSessionMember> _members;
        public System.Collections.Generic.List<StructSessionMember> members { get { return _members; } set { _members = value; } }
    }
    /// <summary>
    /// Pairs a scan type with a Url and a Path as public fields; with no constructor, a new
    /// instance has Type at its enum's zero value and both strings null.
    /// </summary>
    public class DownloadMedia
    {
        public EnumScanType Type;
        public string Url;
        public string Path;
    }
    /// <summary>
    /// Top of the WeChat tree: one account's identity strings, a session count and two session
    /// lists, with the strings set to "" and the count to 0 by the constructor.
    /// </summary>
    public class StructWechatData
    {
        public StructWechatData()
        {
            string text = "";
            this.user_md5 = text;
            this.wx_id = text;
            this.wx_name = text;
            this.phone = text;
            // session_size is a separate counter that nothing here updates when sessions changes;
            // after three sessions are added it still reads 0 until a caller sets it to 3.
            this.session_size = 0;
        }
        private string _user_md5;
        public string user_md5 { get { return _user_md5; } set { _user_md5 = value; } }
        private string _wx_id;
        public string wx_id { get { return _wx_id; } set { _wx_id = value; } }
        private string _wx_name;
        public string wx_name { get { return _wx_name; } set { _wx_name = value; } }
        private string _phone;
        public string phone { get { return _phone; } set { _phone = value; } }
        private int _session_size;
        public int session_size { get { return _session_size; } set { _session_size = value; } }
        /// <summary>
        /// sessions and SubscribeSessions both hold StructWechatSession and both start null;
        /// nothing here stops the same session object from being added to both lists.
        /// </summary>
        private System.Collections.Generic.List<StructWechatSession> _sessions;
        public System.Collections.Generic.List<StructWechatSession> sessions
        {
            get { return _sessions; }
            set { _sessions = value; }
        }

        private System.Collections.Generic.List<StructWechatSession> _SubscribeSessions;
        public System.Collections.Generic.List<StructWechatSession> SubscribeSessions
        {
            get { return _SubscribeSessions; }
            set { _SubscribeSessions = value; }
        }
    }

    /// <summary>
    /// A single voice recording entry; with no constructor, every string starts null and filesize
    /// starts at 0.
    /// </summary>
    public class StructVoiceMemoData
    {
        private string _datetime;
        public string datetime { get { return _datetime; } set { _datetime = value; } }
        private string _duration;
        public string duration { get { return _duration; } set { _duration = value; } }
        private string _label;
        public string label { get { return _label; } set { _label = value; } }
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        /// <summary>
        /// filesize is an int, so it holds at most 2,147,483,647; a larger size read from a source
        /// cannot be stored here without overflow.
        /// </summary>
        private int _filesize;
        public int filesize { get { return _filesize; } set { _filesize = value; } }
        private string _tag;
        public string tag { get { return _tag; } set { _tag = value; } }
        private string _uniqueId;
        public string uniqueId { get { return _uniqueId; } set { _uniqueId = value; } }
    }
    /// <summary>
    /// A contact entry whose two token lists are null until assigned; each list holds any number of
    /// separate strings in the order they are added.
    /// </summary>
    public class StructMessengerData
    {
        private string _primary_key;
        public string primary_key { get { return _primary_key; } set { _primary_key = value; } }
        private string _username;
        public string username { get { return _username; } set { _username = value; } }
        private System.Collections.Generic.List<string> _name_search_tokens;
        public System.Collections.Generic.List<string> name_search_tokens { get { return _name_search_tokens; } set { _name_search_tokens = value; } }
        private System.Collections.Generic.List<string> _phone_number_tokens;
        public System.Collections.Generic.List<string> phone_number_tokens { get { return _phone_number_tokens; } set { _phone_number_tokens = value; } }
    }
    /// <summary>
    /// One call record; duration, flags and type are ints that start at 0, so a filled record with
    /// a zero duration looks the same as an unset one.
    /// </summary>
    public class StructViberCallData
    {
        private string _call_time;
        public string call_time { get { return _call_time; } set { _call_time = value; } }
        /// <summary>
        /// call_type is a string here but an int in StructViberMessage, so moving a call between
        /// the two types needs a conversion.
        /// </summary>
        private string _call_type;
        public string call_type { get { return _call_type; } set { _call_type = value; } }
        private int _duration;
        public int duration { get { return _duration; } set { _duration = value; } }
        private int _flags;
        public int flags { get { return _flags; } set { _flags = value; } }
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
        private string _phone_number;
        public string phone_number { get { return _phone_number; } set { _phone_number = value; } }
        private int _type;
        public int type { get { return _type; } set { _type = value; } }
    }
    /// <summary>
    /// One participant of a Viber conversation: a name plus media path strings, all null until
    /// assigned.
    /// </summary>
    public class StructViberMember
    {
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        private string _member_name;
        public string member_name { get { return _member_name; } set { _member_name = value; } }
        private string _other_media_backup;
        public string other_media_backup { get { return _other_media_backup; } set { _other_media_backup = value; } }
    }
    /// <summary>
    /// One message in a Viber conversation, carrying text, media, contact, location and call fields
    /// side by side; the fields that a given entry leaves unfilled stay null or 0.
    /// </summary>
    public class StructViberMessage
    {
        /// <summary>
        /// is_from_me is an int here, while the WeChat flag is_from_other is a string, so code
        /// handling both types must convert one of them.
        /// </summary>
        private int _is_from_me;
        public int is_from_me { get { return _is_from_me; } set { _is_from_me = value; } }
        private string _send_date;
        public string send_date { get { return _send_date; } set { _send_date = value; } }
        private string _send_state;
        public string send_state { get { return _send_state; } set { _send_state = value; } }
        private string _text;
        public string text { get { return _text; } set { _text = value; } }
        private int _type;
        public int type { get { return _type; } set { _type = value; } }
        private string _backup_media;
        public string backup_media { get { return _backup_media; } set { _backup_media = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        private int _media_type;
        /// <summary>
        /// media_type is an int here but a string on StructWechatMessage, so the two cannot be
        /// compared directly.
        /// </summary>
        public int media_type { get { return _media_type; } set { _media_type = value; } }
        private string _from_id;
        public string from_id { get { return _from_id; } set { _from_id = value; } }
        private string _phone_number;
        public string phone_number { get { return _phone_number; } set { _phone_number = value; } }
        private string _location_info;
        public string location_info { get { return _location_info; } set { _location_info = value; } }
        private string _contact_name;
        public string contact_name { get { return _contact_name; } set { _contact_name = value; } }
        private string _contact_number;
        public string contact_number { get { return _contact_number; } set { _contact_number = value; } }
        private string _call_time;
        public string call_time { get { return _call_time; } set { _call_time = value; } }
        private int _call_type;
        public int call_type { get { return _call_type; } set { _call_type = value; } }
        private int _duration;
        public int duration { get { return _duration; } set { _duration = value; } }
    }
    /// <summary>
    /// One Viber conversation: is_group as an int, its own media and name strings, and members and
    /// messages lists that both start null.
    /// </summary>
    public class StructViberMsgData
    {
        private int _is_group;
        public int is_group { get { return _is_group; } set { _is_group = value; } }
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        private string _member_name;
        public string member_name { get { return _member_name; } set { _member_name = value; } }
        private string _other_media_backup;
        public string other_media_backup { get { return _other_media_backup; } set { _other_media_backup = value; } }
        private string _session_name;
        public string session_name { get { return _session_name; } set { _session_name = value; } }
        private System.Collections.Generic.List<StructViberMember> _members;
        public System.Collections.Generic.List<StructViberMember> members { get { return _members; } set { _members = value; } }
        private System.Collections.Generic.List<StructViberMessage> _messages;
        public System.Collections.Generic.List<StructViberMessage> messages { get { return _messages; } set { _messages = value; } }
    }
    /// <summary>
    /// One voicemail entry; ROWID is an int starting at 0, and duration is a string here, unlike
    /// the int duration on the Viber types.
    /// </summary>
    public class StructVoiceMailData
    {
        private int _ROWID;
        public int ROWID { get { return _ROWID; } set { _ROWID = value; } }
        private string _duration;
        public string duration { get { return _duration; } set { _duration = value; } }
        private string _datetime;
        public string datetime { get { return _datetime; } set { _datetime = value; } }
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _sender;
        public string sender { get { return _sender; } set { _sender = value; } }
    }
    /// <summary>
    /// One group member in the WhatsApp tree with contact, picture and profile path fields; all
    /// strings start null and all ints start at 0.
    /// </summary>
    public class StructWhatsappMember
    {
        private string _ZCONTACTIDENTIFIER;
        public string ZCONTACTIDENTIFIER { get { return _ZCONTACTIDENTIFIER; } set { _ZCONTACTIDENTIFIER = value; } }
        private string _ZPATH;
        public string ZPATH { get { return _ZPATH; } set { _ZPATH = value; } }
        private string _ZPICTUREID;
        public string ZPICTUREID { get { return _ZPICTUREID; } set { _ZPICTUREID = value; } }
        /// <summary>
        /// Z_ENT and Z_OPT are stored independently of profile_ent and profile_opt; nothing here
        /// keeps either pair in step with the other.
        /// </summary>
        private int _Z_ENT;
        public int Z_ENT { get { return _Z_ENT; } set { _Z_ENT = value; } }
        private int _Z_OPT;
        public int Z_OPT { get { return _Z_OPT; } set { _Z_OPT = value; } }
        private string _member_jid;
        public string member_jid { get { return _member_jid; } set { _member_jid = value; } }
        private string _profile_backup_path;
        public string profile_backup_path { get { return _profile_backup_path; } set { _profile_backup_path = value; } }
        private int _profile_ent;
        public int profile_ent { get { return _profile_ent; } set { _profile_ent = value; } }
        private int _profile_opt;
        public int profile_opt { get { return _profile_opt; } set { _profile_opt = value; } }
        private string _profile_path;
        public string profile_path { get { return _profile_path; } set { _profile_path = value; } }
        private string _profile_thumb_backup_path;
        public string profile_thumb_backup_path { get { return _profile_thumb_backup_path; } set { _profile_thumb_backup_path = value; } }
        private string _profile_thumb_path;
        public string profile_thumb_path { get { return _profile_thumb_path; } set { _profile_thumb_path = value; } }
    }
    /// <summary>
    /// Message record. ZMESSAGEDATE and send_date are doubles, so a timestamp in seconds keeps
    /// its last units.
    /// </summary>
    public class StructWhatsappMessage
    {
        private int _ZCLOUDSTATUS;
        public int ZCLOUDSTATUS { get { return _ZCLOUDSTATUS; } set { _ZCLOUDSTATUS = value; } }
        /// <summary>
        /// ZFILESIZE is an int, so sizes above 2,147,483,647 cannot be held without overflow.
        /// </summary>
        private int _ZFILESIZE;
        public int ZFILESIZE { get { return _ZFILESIZE; } set { _ZFILESIZE = value; } }
        private int _ZFLAGS;
        public int ZFLAGS { get { return _ZFLAGS; } set { _ZFLAGS = value; } }
        private int _ZISFROMME;
        public int ZISFROMME { get { return _ZISFROMME; } set { _ZISFROMME = value; } }
        private int _ZMEDIAITEM;
        public int ZMEDIAITEM { get { return _ZMEDIAITEM; } set { _ZMEDIAITEM = value; } }
        private string _ZMEDIALOCALPATH;
        public string ZMEDIALOCALPATH { get { return _ZMEDIALOCALPATH; } set { _ZMEDIALOCALPATH = value; } }
        private string _ZMEDIAURL;
        public string ZMEDIAURL { get { return _ZMEDIAURL; } set { _ZMEDIAURL = value; } }
        private double _ZMESSAGEDATE;
        public double ZMESSAGEDATE { get { return _ZMESSAGEDATE; } set { _ZMESSAGEDATE = value; } }
        private int _ZMESSAGEERRORSTATUS;
        public int ZMESSAGEERRORSTATUS { get { return _ZMESSAGEERRORSTATUS; } set { _ZMESSAGEERRORSTATUS = value; } }
        private int _ZMESSAGESTATUS;
        public int ZMESSAGESTATUS { get { return _ZMESSAGESTATUS; } set { _ZMESSAGESTATUS = value; } }
        private int _ZMESSAGETYPE;
        public int ZMESSAGETYPE { get { return _ZMESSAGETYPE; } set { _ZMESSAGETYPE = value; } }
        private string _ZVCARDNAME;
        public string ZVCARDNAME { get { return _ZVCARDNAME; } set { _ZVCARDNAME = value; } }
        private string _ZVCARDSTRING;
        public string ZVCARDSTRING { get { return _ZVCARDSTRING; } set { _ZVCARDSTRING = value; } }
        private int _duration;
        public int duration { get { return _duration; } set { _duration = value; } }
        private int _has_msg_info;
        public int has_msg_info { get { return _has_msg_info; } set { _has_msg_info = value; } }
        private string _media_backup;
        public string media_backup { get { return _media_backup; } set { _media_backup = value; } }
        private string _media_path;
        public string media_path { get { return _media_path; } set { _media_path = value; } }
        private string _media_thumb_backup;
        public string media_thumb_backup { get { return _media_thumb_backup; } set { _media_thumb_backup = value; } }
        private string _media_thumb_path;
        public string media_thumb_path { get { return _media_thumb_path; } set { _media_thumb_path = value; } }
        private double _send_date;
        public double send_date { get { return _send_date; } set { _send_date = value; } }
        private string _text;
        public string text { get { return _text; } set { _text = value; } }
        private string _from_id;
        public string from_id { get { return _from_id; } set { _from_id = value; } }
        private string _to_id;
        public string to_id { get { return _to_id; } set { _to_id = value; } }
        /// <summary>
        /// type is a string while ZMESSAGETYPE is an int, and nothing here keeps the two in
        /// agreement, so code reading one should not assume the other matches.
        /// </summary>
        private string _type;
        public string type { get { return _type; } set { _type = value; } }
        private string _ZTITLE;
        public string ZTITLE { get { return _ZTITLE; } set { _ZTITLE = value; } }
        private string _ZXMPPTHUMBPATH;
        public string ZXMPPTHUMBPATH { get { return _ZXMPPTHUMBPATH; } set { _ZXMPPTHUMBPATH = value; } }
    }
    /// <summary>
    /// One WhatsApp chat: state, group and profile fields plus members and messages lists, both
    /// null until assigned.
    /// </summary>
    public class StructWhatsappData
    {
        private int _ZGROUPINFO;
        public int ZGROUPINFO { get { return _ZGROUPINFO; } set { _ZGROUPINFO = value; } }
        private int _ZREMOVED;
        public int ZREMOVED { get { return _ZREMOVED; } set { _ZREMOVED = value; } }
        private int _ZSTATE;
        public int ZSTATE { get { return _ZSTATE; } set { _ZSTATE = value; } }
        private int _group_info_ent;
        public int group_info_ent { get { return _group_info_ent; } set { _group_info_ent = value; } }
        private int _group_info_opt;
        public int group_info_opt { get { return _group_info_opt; } set { _group_info_opt = value; } }
        /// <summary>
        /// session_type is an int that starts at 0, while StructWechatSession marks groups with a
        /// string; a zero here also looks the same as an unset value.
        /// </summary>
        private int _session_type;
        public int session_type { get { return _session_type; } set { _session_type = value; } }
        private string _contact_identifier;
        public string contact_identifier { get { return _contact_identifier; } set { _contact_identifier = value; } }
        private string _group_picture_id;
        public string group_picture_id { get { return _group_picture_id; } set { _group_picture_id = value; } }
        private string _jid;
        public string jid { get { return _jid; } set { _jid = value; } }
        private string _name;
        public string name { get { return _name; } set { _name = value; } }
        private string _ZPATH;
        public string ZPATH { get { return _ZPATH; } set { _ZPATH = value; } }
        private string _profile_backup_path;
        public string profile_backup_path { get { return _profile_backup_path; } set { _profile_backup_path = value; } }
        private int _profile_ent;
        public int profile_ent { get { return _profile_ent; } set { _profile_ent = value; } }
        private int _profile_opt;
        public int profile_opt { get { return _profile_opt; } set { _profile_opt = value; } }
        private string _profile_path;
        public string profile_path { get { return _profile_path; } set { _profile_path = value; } }
        private string _profile_thumb_backup_path;
        public string profile_thumb_backup_path { get { return _profile_thumb_backup_path; } set { _profile_thumb_backup_path = value; } }
        private string _profile_thumb_path;
        public string profile_thumb_path { get { return _profile_thumb_path; } set { _profile_thumb_path = value; } }
        /// <summary>
        /// members may stay null even for a chat whose ZGROUPINFO is filled, since nothing here
        /// ties the two together.
        /// </summary>
        private System.Collections.Generic.List<StructWhatsappMember> _members;
        public System.Collections.Generic.List<StructWhatsappMember> members
        {
            get { return _members; }
            set { _members = value; }
        }
        private System.Collections.Generic.List<StructWhatsappMessage> _messages;
        public System.Collections.Generic.List<StructWhatsappMessage> messages
        {
            get { return _messages; }
            set { _messages = value; }
        }
    }

    /// <summary>
    /// One user in the Line tree with int type fields, an int key iPK and string id and name
    /// fields, all zero or null until assigned.
    /// </summary>
    public class StructLineMember
    {
        private int _iContactType;
        public int iContactType { get { return _iContactType; } set { _iContactType = value; } }
        private int _iUserType;
        public int iUserType { get { return _iUserType; } set { _iUserType = value; } }
        private int _iPK;
        public int iPK { get { return _iPK; } set { _iPK = value; } }
        private string _strAddrBookName;
        public string strAddrBookName { get { return _strAddrBookName; } set { _strAddrBookName = value; } }
        private string _strMid;
        public string strMid { get { return _strMid; } set { _strMid = value; } }
        private string _strName;
        public string strName { get { return _strName; } set { _strName = value; } }
    }
    /// <summary>
    /// One Line message; the sender is stored both as an int iSender and as a string strFromId, and
    /// the time both as a long iTime and as a string strSendDate, each pair set independently.
    /// </summary>
    public class StructLineMessage
    {
        private string _strZID;
        public string strZID { get { return _strZID; } set { _strZID = value; } }
        private string _strZMID;
        public string strZMID { get { return _strZMID; } set { _strZMID = value; } }
        private string _strBackupMedia;
        public string strBackupMedia { get { return _strBackupMedia; } set { _strBackupMedia = value; } }
        private string _strBackupThumb;
        public string strBackupThumb { get { return _strBackupThumb; } set { _strBackupThumb = value; } }
        private string _strFromId;
        public string strFromId { get { return _strFromId; } set { _strFromId = value; } }
        private string _strMediaPath;
        public string strMediaPath { get { return _strMediaPath; } set { _strMediaPath = value; } }
        private string _strSendDate;
        public string strSendDate { get { return _strSendDate; } set { _strSendDate = value; } }
        private string _strText;
        public string strText { get { return _strText; } set { _strText = value; } }
        private string _strThumbPath;
        public string strThumbPath { get { return _strThumbPath; } set { _strThumbPath = value; } }
        private int _iSender;
        public int iSender { get { return _iSender; } set { _iSender = value; } }
        /// <summary>
        /// iTime is a long, so values above 2,147,483,647 fit here; copying it into an int field
        /// would overflow.
        /// </summary>
        private long _iTime;
        public long iTime { get { return _iTime; } set { _iTime = value; } }
        private int _iFromMe;
        public int iFromMe { get { return _iFromMe; } set { _iFromMe = value; } }
        private int _iSendStatus;
        public int iSendStatus { get { return _iSendStatus; } set { _iSendStatus = value; } }
        private int _iMsgType;
        public int iMsgType { get { return _iMsgType; } set { _iMsgType = value; } }
    }
    /// <summary>
    /// One Line conversation with int ids and flags, a double last-update value, display strings
    /// and a messages list that starts null.
    /// </summary>
    public class StructLineSession
    {
        private int _iContactType;
        public int iContactType { get { return _iContactType; } set { _iContactType = value; } }
        private int _iSessionId;
        public int iSessionId { get { return _iSessionId; } set { _iSessionId = value; } }
        private int _iType;
        public int iType { get { return _iType; } set { _iType = value; } }
        private int _iUserType;
        public int iUserType { get { return _iUserType; } set { _iUserType = value; } }
        private int _iChatId;
        public int iChatId { get { return _iChatId; } set { _iChatId = value; } }
        private int _iGroupFlag;
        public int iGroupFlag { get { return _iGroupFlag; } set { _iGroupFlag = value; } }
        /// <summary>
        /// dbLastUpdate is a double while messages use the long iTime, so comparing a session's
        /// update value with its messages' times needs a conversion.
        /// </summary>
        private double _dbLastUpdate;
        public double dbLastUpdate { get { return _dbLastUpdate; } set { _dbLastUpdate = value; } }

        private string _strLastMsg;
        public string strLastMsg { get { return _strLastMsg; } set { _strLastMsg = value; } }
        private string _strMid;
        public string strMid { get { return _strMid; } set { _strMid = value; } }
        private string _strSessionName;
        public string strSessionName { get { return _strSessionName; } set { _strSessionName = value; } }
        private string _strContactName;
        public string strContactName { get { return _strContactName; } set { _strContactName = value; } }

        /// <summary>
        /// messages is null on a new session; a caller must assign a List&lt;StructLineMessage&gt;
        /// before adding entries.
        /// </summary>
        private System.Collections.Generic.List<StructLineMessage> _messages;
        public System.Collections.Generic.List<StructLineMessage> messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

    }
    /// <summary>
    /// Top of the Line tree: an account id, a sessions list and a separate users list, all null
    /// until assigned; nothing here links a StructLineMember to the sessions or messages, so any
    /// lookup between them is done by calling code.
    /// </summary>
    public class StructLineData
    {
        private string _account_id;
        public string account_id { get { return _account_id; } set { _account_id = value; } }
        private System.Collections.Generic.List<StructLineSession> _sessions;
        public System.Collections.Generic.List<StructLineSession> sessions
        {
            get { return _sessions; }
            set { _sessions = value; }
        }
        private System.Collections.Generic.List<StructLineMember> _users;
        public System.Collections.Generic.List<StructLineMember> users
        {
            get { return _users; }
            set { _users = value; }
        }
    }
}
