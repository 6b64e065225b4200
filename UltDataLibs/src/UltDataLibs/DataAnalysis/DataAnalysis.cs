/*
 * Declares passive record classes named after the kinds of data they hold, and also `iCloudNode`.
 * Each class stores values in private fields exposed through public get/set properties, with no
 * validation and no derived values. Data moves only by assignment: a producer sets properties and
 * a reader gets back exactly what was stored, including null. Several classes nest others through
 * List properties, for example contacts holding item and address lists, threads holding messages
 * that hold attachments, and notes holding items that hold media. Every List field starts null, so
 * a list must be assigned before anything is added to it.
 */
using System.Collections.Generic;

namespace UltDataLibs.DataAnalysis
{
    /// <summary>
    /// Pairs an int id with a string number. A new instance holds 0 and null, and the setters store
    /// any value unchanged, so a null or empty number is accepted.
    /// </summary>
    public class StructLoginPhone
    {
        private int _id;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _number;

        public string number
        {
            get { return _number; }
            set { _number = value; }
        }
    }

    /// <summary>
    /// iAdmin is an int rather than a bool, so this class does not limit it to two states. A reader
    /// testing it must choose its own rule, such as nonzero versus zero.
    /// </summary>
    public class StructSessionMember
    {
        private int _iAdmin;

        public int iAdmin
        {
            set { _iAdmin = value; }
            get { return _iAdmin; }
        }

        private string _strId;

        public string strId
        {
            set { _strId = value; }
            get { return _strId; }
        }

        private string _strName;

        public string strName
        {
            set { _strName = value; }
            get { return _strName; }
        }

        /// <summary>
        /// The two path strings are independent: setting one never fills or checks the other, and
        /// neither is checked for existence on disk. Both stay null until assigned.
        /// </summary>
        private string _profile_backup_path;

        public string profile_backup_path
        {
            set { _profile_backup_path = value; }
            get { return _profile_backup_path; }
        }

        private string _profile_thumb_backup_path;

        public string profile_thumb_backup_path
        {
            set { _profile_thumb_backup_path = value; }
            get { return _profile_thumb_backup_path; }
        }
    }

    /// <summary>
    /// Holds one entry as flat fields: identifiers, a date kept as text, a float duration, a long
    /// filesize, int flags, and many path and URL strings. No field is initialized, so on a new
    /// instance the strings are null and the numbers are 0 until a producer sets them.
    /// </summary>
    public class StructPhotoData
    {
        private string _uuid;

        public string uuid
        {
            set { _uuid = value; }
            get { return _uuid; }
        }

        /// <summary>
        /// Kept as a string, so this class neither parses nor checks its format. Ordering or
        /// comparing entries by date depends on whatever text the producer wrote.
        /// </summary>
        private string _date;

        public string date
        {
            set { _date = value; }
            get { return _date; }
        }

        /// <summary>
        /// A float holds about seven significant digits, so large or very fine values are rounded
        /// on assignment. For example, 16777217 is stored as 16777216.
        /// </summary>
        private float _duration;

        public float duration
        {
            set { _duration = value; }
            get { return _duration; }
        }

        /// <summary>
        /// Stored as a long, so sizes above int.MaxValue (2,147,483,647) fit here. The int
        /// file_size of StructMediaData and the int total_bytes of StructSMSItemMedia cannot hold
        /// such values.
        /// </summary>
        private long _filesize;

        public long filesize
        {
            set { _filesize = value; }
            get { return _filesize; }
        }

        /// <summary>
        /// is_deleted, is_video and has_adjustments are ints, not bools, so any integer is
        /// accepted. Nothing here restricts them to 0 and 1.
        /// </summary>
        private int _is_deleted;

        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        private int _is_video;

        public int is_video
        {
            set { _is_video = value; }
            get { return _is_video; }
        }

        private string _name;

        public string name
        {
            set { _name = value; }
            get { return _name; }
        }

        /// <summary>
        /// The id and path strings for the origin file, the other file and the thumbnail are
        /// separate fields. Nothing here keeps an id consistent with its path, so one can be set
        /// while the other stays null.
        /// </summary>
        private string _origin_file_id;

        public string origin_file_id
        {
            set { _origin_file_id = value; }
            get { return _origin_file_id; }
        }

        private string _origin_file_path;

        public string origin_file_path
        {
            set { _origin_file_path = value; }
            get { return _origin_file_path; }
        }

        private string _other_file_path;

        public string other_file_path
        {
            set { _other_file_path = value; }
            get { return _other_file_path; }
        }

        private string _path;

        public string path
        {
            set { _path = value; }
            get { return _path; }
        }

        private string _thumb_file_id;

        public string thumb_file_id
        {
            set { _thumb_file_id = value; }
            get { return _thumb_file_id; }
        }

        private string _thumb_file_path;

        public string thumb_file_path
        {
            set { _thumb_file_path = value; }
            get { return _thumb_file_path; }
        }

        private string _tag;

        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }

        /// <summary>
        /// An int here, whereas StructMediaData.type is a string, so copying a type between the two
        /// classes needs an explicit conversion.
        /// </summary>
        private int _type;

        public int type
        {
            set { _type = value; }
            get { return _type; }
        }

        private int _has_adjustments;

        public int has_adjustments
        {
            set { _has_adjustments = value; }
            get { return _has_adjustments; }
        }

        /// <summary>
        /// mutation_backup_path and mutation_device_path are independent strings, like the origin
        /// and thumbnail pairs, and are null until assigned.
        /// </summary>
        private string _mutation_backup_path;

        public string mutation_backup_path
        {
            set { _mutation_backup_path = value; }
            get { return _mutation_backup_path; }
        }

        private string _mutation_device_path;

        public string mutation_device_path
        {
            set { _mutation_device_path = value; }
            get { return _mutation_device_path; }
        }

        /// <summary>
        /// URLs are kept as plain strings rather than Uri, so malformed text is accepted and no
        /// parsing happens on set or get.
        /// </summary>
        private string _imageUrl;

        public string imageUrl
        {
            set { _imageUrl = value; }
            get { return _imageUrl; }
        }

        private string _thumbUrl;

        public string thumbUrl
        {
            set { _thumbUrl = value; }
            get { return _thumbUrl; }
        }

        /// <summary>
        /// Unlike the other properties in this class, Album and Artist are capitalized, so any
        /// lookup by exact property name must match this casing.
        /// </summary>
        private string _Album;

        public string Album
        {
            set { _Album = value; }
            get { return _Album; }
        }

        private string _Artist;

        public string Artist
        {
            set { _Artist = value; }
            get { return _Artist; }
        }
    }

    /// <summary>
    /// Describes one media file through backup and relative paths, a type string plus an int
    /// media_type, an int size and a suffix. download_url, extraId and mediaId start as empty
    /// strings, while backup_path, relative_path, type and file_suffix start null. A fresh instance
    /// therefore mixes empty and null strings, and readers must test for both.
    /// </summary>
    public class StructMediaData
    {
        private string _backup_path;

        public string backup_path
        {
            set { _backup_path = value; }
            get { return _backup_path; }
        }

        private string _relative_path;

        public string relative_path
        {
            set { _relative_path = value; }
            get { return _relative_path; }
        }

        /// <summary>
        /// The string type and the int media_type are separate fields. Setting one never updates
        /// the other, so the two can disagree.
        /// </summary>
        private string _type;

        public string type
        {
            set { _type = value; }
            get { return _type; }
        }

        private string _download_url = "";

        public string download_url
        {
            set { _download_url = value; }
            get { return _download_url; }
        }

        private string _extraId = "";

        public string extraId
        {
            set { _extraId = value; }
            get { return _extraId; }
        }

        private string _mediaId = "";

        public string mediaId
        {
            set { _mediaId = value; }
            get { return _mediaId; }
        }

        private int _media_type;

        public int media_type
        {
            set { _media_type = value; }
            get { return _media_type; }
        }

        /// <summary>
        /// An int, so the largest storable value is 2,147,483,647. A long value above that must be
        /// narrowed by the caller, and an unchecked cast wraps it: 2,147,483,648 becomes
        /// -2,147,483,648.
        /// </summary>
        private int _file_size = 0;
        public int file_size
        {
            set { _file_size = value; }
            get { return _file_size; }
        }

        private string _file_suffix;

        public string file_suffix
        {
            set { _file_suffix = value; }
            get { return _file_suffix; }
        }
    }

    /// <summary>
    /// Holds one entry with address and location strings; int answered, call_type, flags,
    /// is_deleted and connect_type; a datetime string; a float duration; and first, last, belong
    /// and tag strings. Nothing is initialized, so a new instance has null strings and zero
    /// numbers.
    /// </summary>
    public class StructCallData
    {
        private string _address;
        public string address
        {
            set { _address = value; }
            get { return _address; }
        }

        private int _answered;
        public int answered
        {
            set { _answered = value; }
            get { return _answered; }
        }

        private int _call_type;
        public int call_type
        {
            set { _call_type = value; }
            get { return _call_type; }
        }

        /// <summary>
        /// Stored as text with no parsing, whereas StructSMSItem keeps its date as a long.
        /// Converting between the two forms is left to callers.
        /// </summary>
        private string _datetime;
        public string datetime
        {
            set { _datetime = value; }
            get { return _datetime; }
        }

        /// <summary>
        /// A float like StructPhotoData.duration, while StructNoteItem uses a double. Copying a
        /// note duration into this field can therefore lose precision.
        /// </summary>
        private float _duration;
        public float duration
        {
            set { _duration = value; }
            get { return _duration; }
        }

        /// <summary>
        /// An int with no named values defined in this class. Any integer is stored as given.
        /// </summary>
        private int _flags;
        public int flags
        {
            set { _flags = value; }
            get { return _flags; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        private string _location;
        public string location
        {
            set { _location = value; }
            get { return _location; }
        }

        private string _service_provider;
        public string service_provider
        {
            set { _service_provider = value; }
            get { return _service_provider; }
        }

        private string _uuid;
        public string uuid
        {
            set { _uuid = value; }
            get { return _uuid; }
        }

        /// <summary>
        /// Name parts are stored separately and never joined here. A display name must be built by
        /// the reader, who must also handle either part being null.
        /// </summary>
        private string _first;

        public string first
        {
            set { _first = value; }
            get { return _first; }
        }

        private string _last;

        public string last
        {
            set { _last = value; }
            get { return _last; }
        }

        private string _belong;
        public string belong
        {
            set { _belong = value; }
            get { return _belong; }
        }

        private int _connect_type;
        public int connect_type
        {
            set { _connect_type = value; }
            get { return _connect_type; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }
    }

    /// <summary>
    /// Holds a URL, a folder, a title, an int type and a tag. The property utf_Title reads and
    /// writes the field _utf8Title, and Url is capitalized over the field _url, so searching by
    /// field name will not find the property by the same text.
    /// </summary>
    public class StructSafariBookmarkData
    {
        private string _url;
        public string Url
        {
            set { _url = value; }
            get { return _url; }
        }

        private string _folder;
        public string folder
        {
            set { _folder = value; }
            get { return _folder; }
        }

        private string _utf8Title;
        public string utf_Title
        {
            set { _utf8Title = value; }
            get { return _utf8Title; }
        }

        private int _type;
        public int type
        {
            set { _type = value; }
            get { return _type; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }
    }


    /// <summary>
    /// A single name/value pair of strings. StructContactAddress keeps a list of these in place of
    /// one value string, so one entry can carry several named parts. Duplicate keyName values are
    /// not prevented.
    /// </summary>
    public class StructContactKeys
    {
        private string _keyName;
        public string keyName
        {
            set { _keyName = value; }
            get { return _keyName; }
        }

        private string _keyValue;
        public string keyValue
        {
            set { _keyValue = value; }
            get { return _keyValue; }
        }
    }


    /// <summary>
    /// Shares label, label_name, prop and is_deleted with StructContactItem, but replaces its
    /// single values string with a keys list and adds deleteStr and UID. StructContactData uses
    /// this class for its addresses, ims and socials lists. No field is initialized, so keys is
    /// null on a new instance.
    /// </summary>
    public class StructContactAddress
    {
        /// <summary>
        /// Backs the property deleteStr. This string is separate from the int is_deleted below, so
        /// the two can disagree.
        /// </summary>
        private string _delete;
        public string deleteStr
        {
            set { _delete = value; }
            get { return _delete; }
        }

        /// <summary>
        /// label is an int and label_name is a string, stored separately. Setting one never fills
        /// the other, so a reader may find a number with a null name.
        /// </summary>
        private int _label;
        public int label
        {
            set { _label = value; }
            get { return _label; }
        }

        private string _label_name;
        public string label_name
        {
            set { _label_name = value; }
            get { return _label_name; }
        }

        private int _prop;
        public int prop
        {
            set { _prop = value; }
            get { return _prop; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        private int _UID;
        public int UID
        {
            set { _UID = value; }
            get { return _UID; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding to what it returns changes this
        /// object. While keys is still null, calling Add on the result throws
        /// NullReferenceException.
        /// </summary>
        private List<StructContactKeys> _keys;
        public List<StructContactKeys> keys
        {
            set { _keys = value; }
            get { return _keys; }
        }
    }

    /// <summary>
    /// One labelled string value, used by StructContactData for its emails, phones, urls, dates and
    /// relatenames lists. Every field is initialized (ints to 0, strings to empty), so no getter
    /// returns null until a setter stores one.
    /// </summary>
    public class StructContactItem
    {
        /// <summary>
        /// As in StructContactAddress, the int label and the string label_name are independent.
        /// Here, though, an unset name reads as empty rather than null.
        /// </summary>
        private int _label = 0;
        public int label
        {
            set { _label = value; }
            get { return _label; }
        }

        private string _label_name = "";
        public string label_name
        {
            set { _label_name = value; }
            get { return _label_name; }
        }

        private int _prop = 0;
        public int prop
        {
            set { _prop = value; }
            get { return _prop; }
        }

        /// <summary>
        /// Holds one string, never a list. StructContactAddress is the shape used where several
        /// named parts are needed.
        /// </summary>
        private string _values = "";
        public string values
        {
            set { _values = value; }
            get { return _values; }
        }

        private int _is_deleted = 0;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }
        private string _tag = "";
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }
    }

    /// <summary>
    /// The contact record: twenty name and detail strings, ROWID and is_deleted ints, and eight
    /// lists of StructContactItem or StructContactAddress. The constructor sets every string to
    /// string.Empty and both ints to 0, but leaves all eight lists null. A reader can therefore
    /// format the strings without null checks, yet must check or assign each list first.
    /// </summary>
    public class StructContactData
    {
        /// <summary>
        /// Because strings are set to string.Empty here, a property returns null only if a caller
        /// later assigns null. A string field added without a matching line here would stay null,
        /// unlike the rest.
        /// </summary>
        public StructContactData()
        {
            #region ContactData 实例化

            _first = string.Empty;
            _last = string.Empty;
            _middle = string.Empty;
            _note = string.Empty;
            _organization = string.Empty;
            _tag = string.Empty;
            _guid = string.Empty;
            _birthday = string.Empty;
            _alternateBirthday = string.Empty;
            _firstPhonetic = string.Empty;
            _middlePhonetic = string.Empty;
            _lastPhonetic = string.Empty;
            _department = string.Empty;
            _jobTitle = string.Empty;
            _nickname = string.Empty;
            _prefix = string.Empty;
            _suffix = string.Empty;
            _previousFamilyName = string.Empty;
            _image_path = string.Empty;
            _thumb_path = string.Empty;
            // Ints already default to 0, so these two assignments change nothing and only make the
            // starting values explicit.
            _ROWID = 0;
            _is_deleted = 0;
            #endregion
        }

        private string _first;
        /// <summary>
        /// Most properties here are capitalized (First, Last, Note), but tag, guid, birthday,
        /// image_path, thumb_path, ROWID and the lists use other casings. Code that maps by name
        /// must use each exact spelling.
        /// </summary>
        public string First
        {
            set { _first = value; }
            get { return _first; }
        }

        private string _last;
        public string Last
        {
            set { _last = value; }
            get { return _last; }
        }

        private string _middle;
        public string Middle
        {
            set { _middle = value; }
            get { return _middle; }
        }

        private string _note;
        public string Note
        {
            set { _note = value; }
            get { return _note; }
        }

        private string _organization;
        public string Organization
        {
            set { _organization = value; }
            get { return _organization; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }

        private string _guid;
        public string guid
        {
            set { _guid = value; }
            get { return _guid; }
        }

        /// <summary>
        /// Both birthday strings start empty and are never parsed or checked for a valid date here.
        /// </summary>
        private string _birthday;
        public string birthday
        {
            set { _birthday = value; }
            get { return _birthday; }
        }

        private string _alternateBirthday;
        public string AlternateBirthday
        {
            set { _alternateBirthday = value; }
            get { return _alternateBirthday; }
        }

        private string _firstPhonetic;
        public string FirstPhonetic
        {
            set { _firstPhonetic = value; }
            get { return _firstPhonetic; }
        }

        private string _middlePhonetic;
        public string MiddlePhonetic
        {
            set { _middlePhonetic = value; }
            get { return _middlePhonetic; }
        }

        private string _lastPhonetic;
        public string LastPhonetic
        {
            set { _lastPhonetic = value; }
            get { return _lastPhonetic; }
        }

        private string _department;
        public string Department
        {
            set { _department = value; }
            get { return _department; }
        }

        private string _jobTitle;
        public string JobTitle
        {
            set { _jobTitle = value; }
            get { return _jobTitle; }
        }

        private string _nickname;
        public string Nickname
        {
            set { _nickname = value; }
            get { return _nickname; }
        }

        private string _prefix;
        public string Prefix
        {
            set { _prefix = value; }
            get { return _prefix; }
        }

        private string _suffix;
        public string Suffix
        {
            set { _suffix = value; }
            get { return _suffix; }
        }

        private string _previousFamilyName;
        public string PreviousFamilyName
        {
            set { _previousFamilyName = value; }
            get { return _previousFamilyName; }
        }

        private string _image_path;
        public string image_path
        {
            set { _image_path = value; }
            get { return _image_path; }
        }

        private string _thumb_path;

        public string thumb_path
        {
            set { _thumb_path = value; }
            get { return _thumb_path; }
        }


        /// <summary>
        /// Starts at 0 from the constructor, so this class alone cannot tell an unset ROWID from a
        /// real 0.
        /// </summary>
        private int _ROWID;
        public int ROWID
        {
            set { _ROWID = value; }
            get { return _ROWID; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        /// <summary>
        /// Every list from here down is null after construction. Each getter returns the stored
        /// reference, so a caller must assign a list before adding to it, and items added through
        /// the returned list belong to this contact.
        /// </summary>
        private List<StructContactItem> _emails;
        public List<StructContactItem> emails
        {
            set { _emails = value; }
            get { return _emails; }
        }

        private List<StructContactItem> _phones;
        public List<StructContactItem> phones
        {
            set { _phones = value; }
            get { return _phones; }
        }

        private List<StructContactItem> _urls;
        public List<StructContactItem> urls
        {
            set { _urls = value; }
            get { return _urls; }
        }

        private List<StructContactItem> _dates;
        public List<StructContactItem> dates
        {
            set { _dates = value; }
            get { return _dates; }
        }

        /// <summary>
        /// addresses, ims and socials use StructContactAddress, whose keys list holds several
        /// name/value parts. The other lists use StructContactItem, which has a single values
        /// string.
        /// </summary>
        private List<StructContactAddress> _addresses;
        public List<StructContactAddress> addresses
        {
            set { _addresses = value; }
            get { return _addresses; }
        }

        private List<StructContactAddress> _ims;
        public List<StructContactAddress> ims
        {
            set { _ims = value; }
            get { return _ims; }
        }

        private List<StructContactAddress> _socials;
        public List<StructContactAddress> socials
        {
            set { _socials = value; }
            get { return _socials; }
        }

        private List<StructContactItem> _relatenames;
        public List<StructContactItem> relatenames
        {
            set { _relatenames = value; }
            get { return _relatenames; }
        }
    }

    /// <summary>
    /// One participant: an int handle_id, phone_number, service, first and last names, and two
    /// image paths. StructSMSItem also has an int handle_id, but this class stores no link to
    /// messages, so matching members to messages is left to callers comparing the two values.
    /// </summary>
    public class StructSMSMember
    {
        private int _handle_id;
        public int handle_id
        {
            set { _handle_id = value; }
            get { return _handle_id; }
        }

        private string _phone_number;
        public string phone_number
        {
            set { _phone_number = value; }
            get { return _phone_number; }
        }

        private string _service;
        public string service
        {
            set { _service = value; }
            get { return _service; }
        }

        private string _first;
        public string first
        {
            set { _first = value; }
            get { return _first; }
        }

        private string _last;
        public string last
        {
            set { _last = value; }
            get { return _last; }
        }

        private string _image_path;
        public string image_path
        {
            set { _image_path = value; }
            get { return _image_path; }
        }


        private string _thumb_path;
        public string thumb_path
        {
            set { _thumb_path = value; }
            get { return _thumb_path; }
        }
    }

    /// <summary>
    /// One attachment: a file name, a backup path, a MIME type, an int size, a transfer name and an
    /// int mediaType. A new instance has null strings and zero ints.
    /// </summary>
    public class StructSMSItemMedia
    {
        private string _filename;
        public string filename
        {
            set { _filename = value; }
            get { return _filename; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        private string _media_backup_path;
        public string media_backup_path
        {
            set { _media_backup_path = value; }
            get { return _media_backup_path; }
        }

        private string _mime_type;
        public string mime_type
        {
            set { _mime_type = value; }
            get { return _mime_type; }
        }

        /// <summary>
        /// An int capped at 2,147,483,647, like StructMediaData.file_size, whereas
        /// StructPhotoData.filesize is a long.
        /// </summary>
        private int _total_bytes;
        public int total_bytes
        {
            set { _total_bytes = value; }
            get { return _total_bytes; }
        }

        private string _transfer_name;
        public string transfer_name
        {
            set { _transfer_name = value; }
            get { return _transfer_name; }
        }

        private int _mediaType;
        public int mediaType
        {
            set { _mediaType = value; }
            get { return _mediaType; }
        }
    }

    /// <summary>
    /// One message with ROWID, handle_id and other_handle ints, text and subject, int flags and an
    /// optional medias list. date is a long while send_date is a string; the class keeps both as
    /// given and never derives one from the other.
    /// </summary>
    public class StructSMSItem
    {
        private int _ROWID;
        public int ROWID
        {
            set { _ROWID = value; }
            get { return _ROWID; }
        }

        private string _belong_number;
        public string belong_number
        {
            set { _belong_number = value; }
            get { return _belong_number; }
        }

        /// <summary>
        /// A long, so it holds values beyond int range. This class sets no unit or epoch for it.
        /// </summary>
        private long _date;
        public long date
        {
            set { _date = value; }
            get { return _date; }
        }

        private string _guid;
        public string guid
        {
            set { _guid = value; }
            get { return _guid; }
        }

        private int _handle_id;
        public int handle_id
        {
            set { _handle_id = value; }
            get { return _handle_id; }
        }

        private int _is_from_me;
        public int is_from_me
        {
            set { _is_from_me = value; }
            get { return _is_from_me; }
        }

        private string _send_date;
        public string send_date
        {
            set { _send_date = value; }
            get { return _send_date; }
        }

        private int _send_status;
        public int send_status
        {
            set { _send_status = value; }
            get { return _send_status; }
        }

        private string _text;
        public string text
        {
            set { _text = value; }
            get { return _text; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        private string _subject;
        public string subject
        {
            set { _subject = value; }
            get { return _subject; }
        }

        /// <summary>
        /// A second int handle alongside handle_id. Nothing here checks either value against the
        /// members of the enclosing StructSMSData.
        /// </summary>
        private int _other_handle;
        public int other_handle
        {
            set { _other_handle = value; }
            get { return _other_handle; }
        }

        private string _service;
        public string service
        {
            set { _service = value; }
            get { return _service; }
        }

        private string _sender_name;
        public string sender_name
        {
            set { _sender_name = value; }
            get { return _sender_name; }
        }

        /// <summary>
        /// Null until assigned. The class allows both null and an empty list for a message without
        /// attachments, so readers should handle both.
        /// </summary>
        private List<StructSMSItemMedia> _medias;
        public List<StructSMSItemMedia> medias
        {
            set { _medias = value; }
            get { return _medias; }
        }
    }

    /// <summary>
    /// One conversation: chat_id, chat_identifier, an is_group int, a room name, and members and
    /// messages lists. It is the top of a three-level tree of thread, message and attachment. Both
    /// lists start null and are never filled by this class.
    /// </summary>
    public class StructSMSData
    {
        private int _chat_id;
        public int chat_id
        {
            set { _chat_id = value; }
            get { return _chat_id; }
        }

        private string _chat_identifier;
        public string chat_identifier
        {
            set { _chat_identifier = value; }
            get { return _chat_identifier; }
        }

        private int _is_deleted;
        public int is_deleted
        {
            set { _is_deleted = value; }
            get { return _is_deleted; }
        }

        /// <summary>
        /// Stored as given, not derived from members.Count. A thread with several members is not
        /// marked as a group unless a producer sets this field.
        /// </summary>
        private int _is_group;
        public int is_group
        {
            set { _is_group = value; }
            get { return _is_group; }
        }

        private string _room_name;
        public string room_name
        {
            set { _room_name = value; }
            get { return _room_name; }
        }

        private List<StructSMSMember> _members;
        public List<StructSMSMember> members
        {
            set { _members = value; }
            get { return _members; }
        }

        private List<StructSMSItem> _messages;
        public List<StructSMSItem> messages
        {
            set { _messages = value; }
            get { return _messages; }
        }
    }

    /// <summary>
    /// A record whose six fields are all strings, including CreateTime, InputValue and ResultValue.
    /// No number or date is parsed here, so any arithmetic or sorting on them needs conversion by
    /// the caller.
    /// </summary>
    public class StructCalculatorRecord
    {
        private string _CreateTime;
        public string CreateTime
        {
            set { _CreateTime = value; }
            get { return _CreateTime; }
        }

        private string _InputValue;
        public string InputValue
        {
            set { _InputValue = value; }
            get { return _InputValue; }
        }

        private string _Mode;
        public string Mode
        {
            set { _Mode = value; }
            get { return _Mode; }
        }

        private string _ResultValue;
        public string ResultValue
        {
            set { _ResultValue = value; }
            get { return _ResultValue; }
        }

        private string _InputUnit;
        public string InputUnit
        {
            set { _InputUnit = value; }
            get { return _InputUnit; }
        }

        private string _ResultUnit;
        public string ResultUnit
        {
            set { _ResultUnit = value; }
            get { return _ResultUnit; }
        }
    }
    /// <summary>
    /// Wraps a single list of StructCalculatorRecord. The list starts null, so an instance with
    /// nothing assigned returns null rather than an empty list.
    /// </summary>
    public class StructCalculatorData
    {
        private List<StructCalculatorRecord> _CalculatorRecords;
        public List<StructCalculatorRecord> CalculatorRecords
        {
            set { _CalculatorRecords = value; }
            get { return _CalculatorRecords; }
        }
    }

    /// <summary>
    /// Holds four pairs of path strings: jpg and png added media, drawing media and video media,
    /// each pair with a backup_ string and a media_ path string. The pairs are independent fields,
    /// so one side can be set while its partner stays null.
    /// </summary>
    public class StructNoteMedia
    {
        private string _backup_add_media_jpg;
        public string backup_add_media_jpg
        {
            set { _backup_add_media_jpg = value; }
            get { return _backup_add_media_jpg; }
        }

        private string _backup_add_media_png;
        public string backup_add_media_png
        {
            set { _backup_add_media_png = value; }
            get { return _backup_add_media_png; }
        }

        private string _backup_draw_media;
        public string backup_draw_media
        {
            set { _backup_draw_media = value; }
            get { return _backup_draw_media; }
        }

        private string _media_add_path_jpg;
        public string media_add_path_jpg
        {
            set { _media_add_path_jpg = value; }
            get { return _media_add_path_jpg; }
        }

        private string _media_add_path_png;
        public string media_add_path_png
        {
            set { _media_add_path_png = value; }
            get { return _media_add_path_png; }
        }

        private string _media_draw_path;
        public string media_draw_path
        {
            set { _media_draw_path = value; }
            get { return _media_draw_path; }
        }

        private string _backup_video_media;
        public string backup_video_media
        {
            set { _backup_video_media = value; }
            get { return _backup_video_media; }
        }

        private string _media_video_path;
        public string media_video_path
        {
            set { _media_video_path = value; }
            get { return _media_video_path; }
        }
    }
    /// <summary>
    /// One part of a note: content and indexable text, row_id and type as strings, an audio path, a
    /// timestamp string, a double duration and file_size, file names, an int media_type, and a
    /// medias list.
    /// </summary>
    public class StructNoteItem
    {
        private string _content_data;
        public string content_data
        {
            set { _content_data = value; }
            get { return _content_data; }
        }

        /// <summary>
        /// A string here, unlike the int ROWID of StructContactData and StructSMSItem, so comparing
        /// ids across these classes needs conversion.
        /// </summary>
        private string _row_id;
        public string row_id
        {
            set { _row_id = value; }
            get { return _row_id; }
        }
        
        private string _type;
        public string type
        {
            set { _type = value; }
            get { return _type; }
        }

        private string _tableStr;
        public string tableStr
        {
            set { _tableStr = value; }
            get { return _tableStr; }
        }

        private string _additional_indexable_text;
        public string additional_indexable_text
        {
            set { _additional_indexable_text = value; }
            get { return _additional_indexable_text; }
        }

        private string _backup_audio_path;
        public string backup_audio_path
        {
            set { _backup_audio_path = value; }
            get { return _backup_audio_path; }
        }

        private string _timestamp;
        public string timestamp
        {
            set { _timestamp = value; }
            get { return _timestamp; }
        }

        /// <summary>
        /// A double keeps about 15 to 16 significant digits, so copying it into the float duration
        /// of StructCallData or StructPhotoData rounds it. For example, 0.1 becomes about
        /// 0.100000001490116.
        /// </summary>
        private double _duration;
        public double duration
        {
            set { _duration = value; }
            get { return _duration; }
        }

        /// <summary>
        /// A double, unlike the int and long sizes elsewhere. Converting it to an int needs an
        /// explicit cast, which drops any fraction, so 12.9 becomes 12.
        /// </summary>
        private double _file_size;
        public double file_size
        {
            set { _file_size = value; }
            get { return _file_size; }
        }

        private string _media_filename;
        public string media_filename
        {
            set { _media_filename = value; }
            get { return _media_filename; }
        }

        private string _origin_filename;
        public string origin_filename
        {
            set { _origin_filename = value; }
            get { return _origin_filename; }
        }

        /// <summary>
        /// Independent of the medias list, so an item can hold a media_type while medias is null.
        /// </summary>
        private int _media_type;
        public int media_type
        {
            set { _media_type = value; }
            get { return _media_type; }
        }

        private List<StructNoteMedia> _medias;
        public List<StructNoteMedia> medias
        {
            set { _medias = value; }
            get { return _medias; }
        }
    }
    /// <summary>
    /// One note: an identifier, a datetime string, folder, account, snippet, title and tag, the
    /// ints app_type, id and is_lock, and an items list. Notes form a tree of note, item and media,
    /// and every list in it starts null.
    /// </summary>
    public class StructNoteData
    {
        private string _ZIDENTIFIER;
        public string ZIDENTIFIER
        {
            set { _ZIDENTIFIER = value; }
            get { return _ZIDENTIFIER; }
        }

        private string _datetime;
        public string datetime
        {
            set { _datetime = value; }
            get { return _datetime; }
        }

        private string _folder;
        public string folder
        {
            set { _folder = value; }
            get { return _folder; }
        }

        private string _account;
        public string account
        {
            set { _account = value; }
            get { return _account; }
        }

        private string _snippet;
        public string snippet
        {
            set { _snippet = value; }
            get { return _snippet; }
        }

        private string _title;
        public string title
        {
            set { _title = value; }
            get { return _title; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }

        private int _app_type;
        public int app_type
        {
            set { _app_type = value; }
            get { return _app_type; }
        }

        private int _id;
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }

        private int _is_lock;
        public int is_lock
        {
            set { _is_lock = value; }
            get { return _is_lock; }
        }

        private List<StructNoteItem> _items;
        public List<StructNoteItem> items
        {
            set { _items = value; }
            get { return _items; }
        }
    }

    /// <summary>
    /// One event: all_day, status and is_reminder ints; dates, title, address, description and url
    /// as strings; a participants list of names; and an attachs list of StructMediaData.
    /// </summary>
    public class StructCalendarData
    {
        private int _all_day;
        public int all_day
        {
            set { _all_day = value; }
            get { return _all_day; }
        }

        private string _calendar;
        public string calendar
        {
            set { _calendar = value; }
            get { return _calendar; }
        }

        /// <summary>
        /// Both dates are strings. The class checks neither that they parse nor that the end comes
        /// after the start.
        /// </summary>
        private string _end_date;
        public string end_date
        {
            set { _end_date = value; }
            get { return _end_date; }
        }

        private string _start_date;
        public string start_date
        {
            set { _start_date = value; }
            get { return _start_date; }
        }

        private int _status;
        public int status
        {
            set { _status = value; }
            get { return _status; }
        }

        private string _unique_identifier;
        public string unique_identifier
        {
            set { _unique_identifier = value; }
            get { return _unique_identifier; }
        }

        private string _utf_Title;
        public string utf_Title
        {
            set { _utf_Title = value; }
            get { return _utf_Title; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }

        private string _address;//事件发生地
        public string address
        {
            set { _address = value; }
            get { return _address; }
        }

        private string _description;
        public string description
        {
            set { _description = value; }
            get { return _description; }
        }

        private string _url;
        public string url
        {
            set { _url = value; }
            get { return _url; }
        }

        /// <summary>
        /// Plain strings rather than member objects, and null until assigned.
        /// </summary>
        private List<string> _participants;//人员名单
        public List<string> participants
        {
            set { _participants = value; }
            get { return _participants; }
        }

        private List<StructMediaData> _attachs;
        public List<StructMediaData> attachs
        {
            set { _attachs = value; }
            get { return _attachs; }
        }

        /// <summary>
        /// attachNum, attachInvalidNum and attachNoPathNum are stored counts, not computed from
        /// attachs. Nothing here keeps them equal to attachs.Count or to any subset of it, so they
        /// must be updated together with the list.
        /// </summary>
        private int _attachNum;
        public int attachNum
        {
            set { _attachNum = value; }
            get { return _attachNum; }
        }

        private int _attachInvalidNum;
        public int attachInvalidNum
        {
            set { _attachInvalidNum = value; }
            get { return _attachInvalidNum; }
        }

        private int _attachNoPathNum;
        public int attachNoPathNum
        {
            set { _attachNoPathNum = value; }
            get { return _attachNoPathNum; }
        }

        private int _is_reminder;
        public int is_reminder
        {
            set { _is_reminder = value; }
            get { return _is_reminder; }
        }
    }

    /// <summary>
    /// One entry with int priority, status and flagged; start_date as a string; identifier,
    /// address, list, title, tag, description and url strings; an attachments list of
    /// StructMediaData; and subTaks and labels lists of strings. Unlike StructCalendarData, it
    /// keeps no attachment counts and has no end date field.
    /// </summary>
    public class StructReminderData
    {
        private int _priority;
        public int priority
        {
            set { _priority = value; }
            get { return _priority; }
        }

        private string _start_date;
        public string start_date
        {
            set { _start_date = value; }
            get { return _start_date; }
        }

        private int _status;
        public int status
        {
            set { _status = value; }
            get { return _status; }
        }

        private string _unique_identifier;
        public string unique_identifier
        {
            set { _unique_identifier = value; }
            get { return _unique_identifier; }
        }

        private string _utf_Address;
        public string utf_Address
        {
            set { _utf_Address = value; }
            get { return _utf_Address; }
        }

        private string _utf_List;
        public string utf_List
        {
            set { _utf_List = value; }
            get { return _utf_List; }
        }

        private string _utf_Title;
        public string utf_Title
        {
            set { _utf_Title = value; }
            get { return _utf_Title; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }

        private string _description;
        public string description
        {
            set { _description = value; }
            get { return _description; }
        }

        private string _url;
        public string url
        {
            set { _url = value; }
            get { return _url; }
        }

        private int _flagged;
        public int flagged
        {
            set { _flagged = value; }
            get { return _flagged; }
        }

        private List<StructMediaData> _attachments;
        public List<StructMediaData> attachments
        {
            set { _attachments = value; }
            get { return _attachments; }
        }

        /// <summary>
        /// Items are plain strings, so they carry no state beyond their text and their position in
        /// the list.
        /// </summary>
        private List<string> _subTaks;
        public List<string> subTaks
        {
            set { _subTaks = value; }
            get { return _subTaks; }
        }

        private List<string> _labels;
        public List<string> labels
        {
            set { _labels = value; }
            get { return _labels; }
        }
    }

    /// <summary>
    /// Holds a URL, domain, title, int type and tag. The domain is a separate field, not derived
    /// from Url, so the two can disagree.
    /// </summary>
    public class StructSafariHistoryData
    {
        private string _url;
        public string Url
        {
            set { _url = value; }
            get { return _url; }
        }

        private string _domain;
        public string domain
        {
            set { _domain = value; }
            get { return _domain; }
        }

        private string _title;
        public string title
        {
            set { _title = value; }
            get { return _title; }
        }

        private int _type;
        public int type
        {
            set { _type = value; }
            get { return _type; }
        }

        private string _tag;
        public string tag
        {
            set { _tag = value; }
            get { return _tag; }
        }
    }
}
