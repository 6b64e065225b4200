/*
 * Wraps one raw contact record for display in the contact list. The constructor derives the
 * display name, a deleted flag and sort key, phone lists split by deletion tag and two subtitle
 * lines. It also rewrites the record's image paths: HEIC images are converted, and a large
 * thumbnail outside the application folder is replaced by a reduced JPEG copy. Selection, deletion
 * and avatar properties raise change notifications; the derived text properties are set once, in
 * the constructor. The two small classes at the end hold call history grouped by phone number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppService.Component;
using UltDataLibs.DataAnalysis;
using AppService.VVM;
using UltData.Enum;
using System.Windows.Media;
using System.IO;
using UltData.Helper;

namespace UltData.ViewModels.Manager.Contacts
{
    public class ContactModel : ViewModelBase
    {
        /// <summary>
        /// One entry per phone number, each with its own list of call details; starts empty and is
        /// not filled by this constructor.
        /// </summary>
        public List<AllRelateCalls> RelatedCalls { get; set; } = new List<AllRelateCalls>();


        /// <summary>
        /// Builds every derived value from the given record, and changes the record's image_path
        /// and thumb_path in place. isMessenger switches to token-based name merging.
        /// </summary>
        public ContactModel(StructContactData data, bool isMessenger = false)
        {
            Data = data;
            IsDeleted = data.tag == "deleted" ? true : false;
            // Deleted contacts get "a" and others "b", so an ascending sort on SortStr lists
            // deleted contacts first.
            SortStr = data.tag == "deleted" ? "a" : "b";
            // Null parts concatenate as empty text, and only the ends are trimmed. For example, ""
            // + "Ann" + "" + "Lee" + "" gives "Ann  Lee" with a double inner space.
            string str = data.Prefix + " " + data.First + " " + data.Middle + " " + data.Last + " " + data.Suffix;
            str = str.Trim(new char[] { ' ' });
            if (isMessenger)
            {
                // Split always returns at least one element, so result below is never null. Empty
                // tokens from double spaces are skipped because every string contains the empty
                // string.
                string[] strs = str.Split(' ');
                //默认长度最长的为主标识
                string result = strs.OrderByDescending(x => x.Length).FirstOrDefault();
                //拼接其他，如果没有才加
                foreach (var item in strs)
                {
                    // Each token is checked against the growing result. For "Ann Lee Annabel", the
                    // longest token "Annabel" comes first, "Ann" is skipped as a substring, and
                    // "Lee" is appended, giving "Annabel Lee".
                    if (item != result && !result.Contains(item))
                    {
                        result += " " + item;
                    }

                }

                str = result;
            }




            if (IsDeleted)
            {
                // A deleted contact with no name parts shows the localized unknown-name text
                // instead of a phone or email.
                DisplayName = string.IsNullOrWhiteSpace(str) ? Components.LanSer.GetString("ListView_CallHistory_Unknown") : str.Trim(new char[] { ' ' });
            }
            else
            {
                // Fallback order for a contact that is not deleted: first phone value, then first
                // email value, then the localized no-name text.
                string defaultName = data.phones.Count > 0 ? data.phones.First().values :
                                  (data.emails.Count > 0 ? data.emails.First().values : string.Empty);
                DisplayName = string.IsNullOrWhiteSpace(str) ? string.IsNullOrEmpty(defaultName) ? Components.LanSer.GetString("ListView_CallHistory_NoName") : defaultName : str.Trim(new char[] { ' ' });
            }
            // Phones are split by an exact "deleted" tag; together the two lists hold every phone
            // once.
            DeletePhones = data.phones.Where(x => x.tag.Equals("deleted")).ToList();
            ExistPhones = data.phones.Where(x => !x.tag.Equals("deleted")).ToList();

            Tag1 = data.FirstPhonetic + " " + data.MiddlePhonetic + " " + data.LastPhonetic;
            // The department is appended with a "- " separator only when it is present; the job
            // title is always included, even when empty.
            Tag2 = (data.JobTitle) + " " + (string.IsNullOrEmpty(data.Department) ? "" : "- " + data.Department);

            /*图标二代处理*/
            data.image_path = ImageHelper.JudgeHeicAndConvert(data.image_path);
            // Both paths are replaced by the helper's result before the file checks below, so
            // those checks see the converted paths.
            data.thumb_path = ImageHelper.JudgeHeicAndConvert(data.thumb_path);


            /*头像赋值二代：图片加载时*/
            if (File.Exists(data.thumb_path))
            {
                /*初始化*/
                bool isOut = !data.thumb_path.Contains(AppDomain.CurrentDomain.BaseDirectory);
                // Reduction is considered only for thumbnails outside the application base
                // directory.
                bool isNeedReduce = false;
                if (isOut)
                {
                    try
                    {
                        // The using block disposes the image, which releases the file lock
                        // Image.FromFile holds, before the same file is read again for the copy.
                        using (var img = System.Drawing.Image.FromFile(data.thumb_path))
                        {
                            double limit = 500;
                            // Either side above 500 pixels triggers a reduced copy; 800x400
                            // qualifies, 500x500 does not.
                            if (img.Width > limit || img.Height > limit)
                            {
                                isNeedReduce = true;
                            }
                        }

                        if (isOut && isNeedReduce)
                        {
                            // Writes the reduced copy beside the original with a ".jpg" suffix.
                            // Afterward image_path points at the original thumbnail and thumb_path
                            // at the copy.
                            ImageHelper.SaveThubmFile(data.thumb_path, data.thumb_path + ".jpg", 122, false);
                            data.image_path = data.thumb_path;
                            data.thumb_path = data.thumb_path + ".jpg";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or copying is logged; the paths are changed
                        // only after the copy call returns.
                        Logger.Info("Contact headimg load ex: " + ex.ToString());
                    }
                }
            }
        }


        public List<StructContactItem> DeletePhones { get; set; }
        public List<StructContactItem> ExistPhones { get; set; }
        private ContactRelateMode _canRelateMode;
        public ContactRelateMode CanRelateMode
        {
            get { return _canRelateMode; }
            set
            {
                _canRelateMode = value;
                RaisePropertyChanged("CanRelateMode");
            }
        }
        public string DisplayName { get; set; }
        public string SortStr { get; set; }
        public StructContactData Data { get; set; }
        public string Tag1 { get; set; }
        public string Tag2 { get; set; }
        ImageSource _headImg = null;
        public ImageSource HeadImg
        {
            get { return _headImg; }
            set
            {
                _headImg = value;
                // Freezing makes the WPF image read-only and usable from threads other than the
                // one that created it.
                if (_headImg != null) _headImg.Freeze();
                RaisePropertyChanged("HeadImg");
            }
        }
        private bool _isDeleted;
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set
            {
                _isDeleted = value;
                RaisePropertyChanged("IsDeleted");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

    }

    /// <summary>
    /// Call history for one phone number; every value is stored as preformatted text.
    /// </summary>
    public class AllRelateCalls
    {
        public string phoneNumber { get; set; }
        public List<SingleRelateCall> details { get; set; }
    }


    public class SingleRelateCall
    {
        public string dateTime { get; set; }
        public string callType { get; set; }
        public string duration { get; set; }
    }
}
