using System.Collections.Generic;

namespace DeviceProcessor.Models.Infos.Interlayers
{
    /// <summary>
    /// A contact as an analysis reads it.
    /// </summary>
    public class AnalysisContactInfo
    {
        public string Id { get; set; }
        /// <summary>
        /// The name shown for the contact.
        /// </summary>
        public string Title { get; set; }
        public bool IsDelete { get; set; }
        public string HeadImg { get; set; }
        public string JobTitle { get; set; }
        public string NickName { get; set; }
        public string CompanyName { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// The birthday as written in the contact, such as "1990-05-01"; a birthday without a
        /// year comes as "1604-05-01".
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// The phone numbers.
        /// </summary>
        public List<AnalysisContactDetailInfo> Details { get; set; }
        public List<AnalysisContactDetailInfo> Emails { get; set; }
        public List<AnalysisContactDetailInfo> Urls { get; set; }
        public List<AnalysisContactDetailInfo> Dates { get; set; }
        public List<AnalysisContactDetailInfo> RelatedNames { get; set; }
        public List<AnalysisContactDetailInfo> IMs { get; set; }
        public List<AnalysisContactDetailInfo> Profiles { get; set; }
        public List<AnalysisContactAddressInfo> StreetAddresses { get; set; }
    }

    /// <summary>
    /// One labelled value of a contact, such as a phone number with its label.
    /// </summary>
    public class AnalysisContactDetailInfo
    {
        public string Title { get; set; }
        public string Value { get; set; }
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// A labelled street address, its parts by name (street, city, ...).
    /// </summary>
    public class AnalysisContactAddressInfo
    {
        public string Title { get; set; }
        public Dictionary<string, string> Keys { get; set; } = new Dictionary<string, string>();
    }
}
