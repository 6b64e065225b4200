using System.Collections.Generic;

namespace UltData.Model.iCloud
{
    /// <summary>
    /// An iCloud contact as the service sends it in DiskFile.Key.
    /// </summary>
    public class ContactBase
    {
        public string ContactId { get; set; }
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string PhoneticFirstName { get; set; }
        public string PhoneticLastName { get; set; }
        public string NickName { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Birthday { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// No list is created here, so each one stays null unless the JSON fills it.
        /// </summary>
        public List<LabelField> Phones { get; set; }
        public List<LabelField> EmailAddresses { get; set; }
        public List<LabelField> Urls { get; set; }
        public List<LabelField> RelatedNames { get; set; }
        public List<LabelField> Dates { get; set; }
        /// <summary>
        /// Address and IM entries hold a list of structured values under one label, unlike the
        /// single string of LabelField.
        /// </summary>
        public List<LabelField<StreetItem>> StreetAddresses { get; set; }
        public List<LabelField<IMItem>> IMs { get; set; }
        public List<ProfileField> Profiles { get; set; }
    }

    /// <summary>
    /// A labelled value, e.g. Label "home" and Field "a@b.com".
    /// </summary>
    public class LabelField
    {
        public string Label { get; set; }
        public string Field { get; set; }
    }

    /// <summary>
    /// Like LabelField, but one label carries several values of type T.
    /// </summary>
    public class LabelField<T>
    {
        public string Label { get; set; }
        public List<T> Field { get; set; }
    }

    public class StreetItem
    {
        public string Street { get; set; }
        public string SubLocality { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }

    public class IMItem
    {
        public string IMService { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Shaped like LabelField but with User in place of Field, so it does not derive from it.
    /// </summary>
    public class ProfileField
    {
        public string Label { get; set; }
        public string User { get; set; }
    }

    /// <summary>
    /// A part of a note; AttachmentId names the note attachment it shows.
    /// </summary>
    public class NoteLabelField : LabelField
    {
        /// <summary>
        /// Null unless the JSON sets it, which is the case for a part that shows no attachment.
        /// </summary>
        public string AttachmentId { get; set; }
    }
}
