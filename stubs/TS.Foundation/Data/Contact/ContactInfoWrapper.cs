// Stand-in for the maker's TS.Foundation library (outside code): one contact as the program fills it to
// export it as a vCard or to write it back to a device. Each part carries what it is given.
using System.Collections.Generic;

namespace TS.Foundation.Data.Contact
{
    public class ContactInfoWrapper
    {
        public int ContactID { get; set; }
        /// <summary>The contact's key in its source.</summary>
        public string Key { get; set; }
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string FirstNameYomi { get; set; }
        public string MiddleNameYomi { get; set; }
        public string LastNameYomi { get; set; }
        public string NickName { get; set; }
        public string Company { get; set; }
        public string Department { get; set; }
        public string Job { get; set; }
        public string Note { get; set; }
        public string Birthday { get; set; }
        /// <summary>The picture's bytes.</summary>
        public byte[] Headshot { get; set; }
        public List<EmailInfoWrapper> Emails { get; set; }
        public List<PhoneNumberInfoWrapper> PhoneNumbers { get; set; }
        public List<UrlInfoWrapper> Urls { get; set; }
        public List<RelatedInfoWrapper> Relateds { get; set; }
        public List<DateInfoWrapper> Dates { get; set; }
        public List<AddressInfoWrapper> Addresses { get; set; }
        public List<IMInfoWrapper> IMs { get; set; }
    }

    /// <summary>One labelled value of a contact: <see cref="Type"/> is the kind ("home", "work", "other" ...), <see cref="Label"/> its own name.</summary>
    public abstract class LabeledInfoWrapper
    {
        public string Type { get; set; }
        public string Label { get; set; }
    }

    public class EmailInfoWrapper : LabeledInfoWrapper
    {
        public string Email { get; set; }
    }

    public class PhoneNumberInfoWrapper : LabeledInfoWrapper
    {
        public string Number { get; set; }
    }

    public class UrlInfoWrapper : LabeledInfoWrapper
    {
        public string Url { get; set; }
    }

    public class RelatedInfoWrapper : LabeledInfoWrapper
    {
        public string Related { get; set; }
    }

    public class DateInfoWrapper : LabeledInfoWrapper
    {
        /// <summary>"yyyy-MM-dd HH:mm:ss".</summary>
        public string Date { get; set; }
    }

    public class AddressInfoWrapper : LabeledInfoWrapper
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }

    public class IMInfoWrapper : LabeledInfoWrapper
    {
        public string Service { get; set; }
        public string User { get; set; }
    }
}
