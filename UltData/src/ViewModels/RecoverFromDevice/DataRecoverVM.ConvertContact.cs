/*
 * Turns one scanned contact record into a ContactInfoWrapper. ConvertContactStruct copies the
 * plain fields and photo, then reads the shared MainViewModel.Instance.DataRecoveryMode to pick
 * one of two converters that fill the labelled lists. The device or iTunes converter expects
 * labels wrapped as "_$!<Name>!$_" and strips the wrapper to get a type. The iCloud converter gets
 * plain names, tests them with the IsSystemLabelType_* checks and builds wrapped labels itself,
 * using GetContactRelateNameLabelInDevice for relations. Both converters add IM and social entries
 * to the one IMs list, and both finish date values with a fixed time whose form depends on
 * RecoverType.
 */
using System.Collections.Generic;
using System.Linq;
using log4net;
using TS.Service.Core;

namespace UltData.ViewModels.RecoverFromDevice
{
    internal partial class DataRecoverVM : AppService.VVM.ViewModelBase, IProgressor
    {
        /// <summary>
        /// Builds the ContactInfoWrapper of a scanned contact: its names, work, note and birthday as
        /// they are, the photo's bytes when the photo file exists, and its labelled lists, read the
        /// iCloud way in an iCloud scan and the device or iTunes way otherwise.
        /// </summary>
        private TS.Foundation.Data.Contact.ContactInfoWrapper ConvertContactStruct(UltDataLibs.DataAnalysis.StructContactData data)
        {
            // The scalar fields are copied unchanged, with no trimming or null checks, so an empty
            // or null field in the scan stays that way in the wrapper.
            var wrap = new TS.Foundation.Data.Contact.ContactInfoWrapper
            {
                Key = data.guid,
                Prefix = data.Prefix,
                FirstName = data.First,
                MiddleName = data.Middle,
                LastName = data.Last,
                Suffix = data.Suffix,
                FirstNameYomi = data.FirstPhonetic,
                MiddleNameYomi = data.MiddlePhonetic,
                LastNameYomi = data.LastPhonetic,
                NickName = data.Nickname,
                Company = data.Organization,
                Department = data.Department,
                Job = data.JobTitle,
                Note = data.Note,
                Birthday = data.birthday,
            };
            // File.Exists returns false for a null, empty or missing path, so a contact without a
            // usable photo keeps Headshot at its default instead of throwing here.
            if (System.IO.File.Exists(data.image_path))
            {
                wrap.Headshot = System.IO.File.ReadAllBytes(data.image_path);
            }
            // The mode comes from the shared main view model rather than from the record itself.
            // It must already hold the mode of the current scan, or the labels are read with the
            // wrong rules.
            if (MainViewModel.Instance.DataRecoveryMode == UltData.Enum.DataRecoveryMode.FromiCloud)
            {
                ConvertContactStructByiCloud(wrap, data);
            }
            else
            {
                ConvertContactStructByDeviceOriTunes(wrap, data);
            }
            return wrap;
        }

        /// <summary>
        /// Converts the contact structure of the device or iTunes to a ContactInfoWrapper.
        /// </summary>
        /// <param name="wrap">The ContactInfoWrapper object to be converted.</param>
        /// <param name="data">The StructContactData object containing the data to be converted.</param>
        private void ConvertContactStructByDeviceOriTunes(TS.Foundation.Data.Contact.ContactInfoWrapper wrap, UltDataLibs.DataAnalysis.StructContactData data)
        {
            #region //Email
            // The null-conditional makes a null list compare as false, so Emails is only assigned
            // when there is at least one entry. An empty or null source leaves Emails untouched.
            if (data.emails?.Count > 0)
            {
                // A fresh list is assigned, so anything already in wrap.Emails is replaced rather
                // than added to.
                wrap.Emails = new List<TS.Foundation.Data.Contact.EmailInfoWrapper>();
                foreach (var item in data.emails)
                {
                    TS.Foundation.Data.Contact.EmailInfoWrapper emailInfoWrapper = new TS.Foundation.Data.Contact.EmailInfoWrapper();
                    // A live entry counts as a system label only when both wrapper markers are
                    // present. Deleted entries (is_deleted not 0) and plain custom labels take the
                    // else branch and keep their full text as the label.
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        // The four-character wrapper "_$!<" and the four-character wrapper ">!$_"
                        // are cut off. For example, "_$!<Home>!$_" has length 12, Substring(4, 4)
                        // gives "Home", and lower-casing gives the type "home".
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        // School is kept under type "other", with the wrapped label left intact as
                        // the label text.
                        if (tempstr.ToLower() == "school")
                        {
                            emailInfoWrapper.Label = item.label_name;
                            emailInfoWrapper.Type = "other";
                            emailInfoWrapper.Email = item.values;
                        }
                        else
                        {
                            // Other system names become the type directly, for example
                            // "_$!<Work>!$_" becomes type "work", and the label is set empty.
                            emailInfoWrapper.Type = tempstr.ToLower();
                            emailInfoWrapper.Label = customLabel;
                            emailInfoWrapper.Email = item.values;
                        }
                    }
                    else
                    {
                        // Custom or deleted labels fall back to type "other" and carry the label
                        // text as given.
                        emailInfoWrapper.Type = "other";
                        emailInfoWrapper.Label = item.label_name;
                        emailInfoWrapper.Email = item.values;
                    }
                    wrap.Emails.Add(emailInfoWrapper);
                }
            }
            #endregion
            // Phones follow the same rules as emails. The difference is that the joined fax names
            // are turned into the two-word types "work fax" and "home fax".
            if (data.phones?.Count > 0)
            {
                wrap.PhoneNumbers = new List<TS.Foundation.Data.Contact.PhoneNumberInfoWrapper>();
                foreach (var item in data.phones)
                {
                    TS.Foundation.Data.Contact.PhoneNumberInfoWrapper phoneNumberInfoWrapper = new TS.Foundation.Data.Contact.PhoneNumberInfoWrapper();
                    // The same marker test as for emails is used here. A deleted number therefore
                    // always ends up as type "other" with its raw label.
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        // The comparison runs on the lower-cased inner name, so "_$!<School>!$_"
                        // and "_$!<school>!$_" both land here.
                        if (tempstr.ToLower() == "school")
                        {
                            phoneNumberInfoWrapper.Label = item.label_name;
                            phoneNumberInfoWrapper.Type = "other";
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else if (tempstr.ToLower() == "workfax")
                        {
                            // "_$!<WorkFAX>!$_" gives the inner name "WorkFAX", which becomes
                            // "workfax" after lower-casing and is mapped to the spaced type "work
                            // fax".
                            phoneNumberInfoWrapper.Type = "work fax";
                            phoneNumberInfoWrapper.Label = customLabel;
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else if (tempstr.ToLower() == "homefax")
                        {
                            phoneNumberInfoWrapper.Type = "home fax";
                            phoneNumberInfoWrapper.Label = customLabel;
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else
                        {
                            // Any other system name, for example "_$!<Mobile>!$_", becomes type
                            // "mobile" with an empty label.
                            phoneNumberInfoWrapper.Type = tempstr.ToLower();
                            phoneNumberInfoWrapper.Label = customLabel;
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                    }
                    else
                    {
                        // Deleted or custom phone labels become type "other" with the label text
                        // kept as it is.
                        phoneNumberInfoWrapper.Type = "other";
                        phoneNumberInfoWrapper.Label = item.label_name;
                        phoneNumberInfoWrapper.Number = item.values;
                    }
                    wrap.PhoneNumbers.Add(phoneNumberInfoWrapper);
                }
            }

            #region //url
            // URLs follow the email rules, except that homepage is also treated like school: the
            // type becomes "other" and the wrapped label is kept.
            if (data.urls?.Count > 0)
            {
                wrap.Urls = new List<TS.Foundation.Data.Contact.UrlInfoWrapper>();
                foreach (var item in data.urls)
                {
                    TS.Foundation.Data.Contact.UrlInfoWrapper urlInfoWrapper = new TS.Foundation.Data.Contact.UrlInfoWrapper();
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        // Both names are matched on the lower-cased inner text. For example,
                        // "_$!<HomePage>!$_" gives "homepage" and takes this branch.
                        if (tempstr.ToLower() == "school" || tempstr.ToLower() == "homepage")
                        {
                            urlInfoWrapper.Label = item.label_name;
                            urlInfoWrapper.Type = "other";
                            urlInfoWrapper.Url = item.values;
                        }
                        else
                        {
                            urlInfoWrapper.Type = tempstr.ToLower();
                            urlInfoWrapper.Label = customLabel;
                            urlInfoWrapper.Url = item.values;
                        }
                    }
                    else
                    {
                        urlInfoWrapper.Type = "other";
                        urlInfoWrapper.Label = item.label_name;
                        urlInfoWrapper.Url = item.values;
                    }
                    wrap.Urls.Add(urlInfoWrapper);
                }
            }
            #endregion

            #region //relatenames
            // For related names, every system label keeps its full wrapped text with the
            // capitalised type "Other". The inner name is not used as a type here.
            if (data.relatenames?.Count > 0)
            {
                wrap.Relateds = new List<TS.Foundation.Data.Contact.RelatedInfoWrapper>();
                foreach (var item in data.relatenames)
                {
                    TS.Foundation.Data.Contact.RelatedInfoWrapper relatedInfoWrapper = new TS.Foundation.Data.Contact.RelatedInfoWrapper();
                    // Deleted or custom related names go to the else branch, which sets the
                    // lower-case type "other".
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        relatedInfoWrapper.Label = item.label_name;
                        relatedInfoWrapper.Type = "Other";
                        relatedInfoWrapper.Related = item.values;
                    }
                    else
                    {
                        relatedInfoWrapper.Type = "other";
                        relatedInfoWrapper.Label = item.label_name;
                        relatedInfoWrapper.Related = item.values;
                    }
                    wrap.Relateds.Add(relatedInfoWrapper);
                }
            }
            #endregion

            #region //dates
            // Dates take their type from the inner name. Only an inner name of "other" keeps the
            // wrapped label, and every other system name gets an empty label.
            if (data.dates?.Count > 0)
            {
                wrap.Dates = new List<TS.Foundation.Data.Contact.DateInfoWrapper>();
                foreach (var item in data.dates)
                {
                    TS.Foundation.Data.Contact.DateInfoWrapper dateInfoWrapper = new TS.Foundation.Data.Contact.DateInfoWrapper();
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        dateInfoWrapper.Type = tempstr.ToLower();
                        // For example, "_$!<Anniversary>!$_" gives type "anniversary" with an
                        // empty label, while "_$!<Other>!$_" gives type "other" with the label
                        // "_$!<Other>!$_".
                        dateInfoWrapper.Label = dateInfoWrapper.Type.Equals("other") ? item.label_name : customLabel;
                    }
                    else
                    {
                        dateInfoWrapper.Type = "other";
                        dateInfoWrapper.Label = item.label_name;
                    }
                    var tempDate = string.Empty;
                    // A five-character value with no year is given one only when recovering to the
                    // device. For example, "03-15" becomes "1604-03-15 20:00:00".
                    if (item.values.Length == 5 && RecoverType == UltData.Enum.DataRecoverType.RecoverToDevice)
                    {
                        tempDate = "1604-" + item.values + " 20:00:00";
                    }
                    else
                    {
                        // In every other case the value is used as it is, and only the fixed time
                        // is appended. For example, "2001-03-15" becomes "2001-03-15 20:00:00".
                        tempDate = item.values + " 20:00:00";
                    }
                    dateInfoWrapper.Date = tempDate;
                    wrap.Dates.Add(dateInfoWrapper);
                }
            }
            #endregion

            #region //address
            // Addresses check is_deleted first. A deleted address (value 1) skips the label
            // parsing and the key lookup entirely.
            if (data.addresses?.Count > 0)
            {
                wrap.Addresses = new List<TS.Foundation.Data.Contact.AddressInfoWrapper>();
                foreach (var item in data.addresses)
                {
                    TS.Foundation.Data.Contact.AddressInfoWrapper addressInfoWrapper = new TS.Foundation.Data.Contact.AddressInfoWrapper();
                    if (item.is_deleted == 0)
                    {
                        // Unlike the other lists, the marker test here runs only for live entries,
                        // because the deleted case is handled separately below.
                        if (item.label_name.Contains("_$!") && item.label_name.Contains("!$_"))
                        {
                            int length = item.label_name.Length;
                            string tempstr = item.label_name.Substring(4, length - 8);
                            string customLabel = "";
                            // Inner names "school" and "other" both map to type "other" and keep
                            // the wrapped label. Names such as "home" or "work" become the type,
                            // with an empty label.
                            if (tempstr.ToLower() == "school" || tempstr.ToLower() == "other")
                            {
                                addressInfoWrapper.Type = "other";
                                addressInfoWrapper.Label = item.label_name;
                            }
                            else
                            {
                                addressInfoWrapper.Type = tempstr.ToLower();
                                addressInfoWrapper.Label = customLabel;
                            }
                        }
                        else
                        {
                            addressInfoWrapper.Type = "other";
                            addressInfoWrapper.Label = item.label_name;
                        }
                    }
                    else if (item.is_deleted == 1)
                    {
                        // A deleted address has no key list to read, so its recovered text is
                        // placed in Street. The continue keeps the key lookups below from
                        // overwriting it.
                        addressInfoWrapper.Type = "other";
                        addressInfoWrapper.Label = "other";
                        addressInfoWrapper.Street = item.deleteStr;
                        wrap.Addresses.Add(addressInfoWrapper);
                        continue;
                    }
                    // Each part is the value of the first key with that name, or "" when the key
                    // is absent. A missing key therefore never leaves a field null.
                    var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "CountryCode");
                    addressInfoWrapper.CountryCode = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "ZIP");
                    addressInfoWrapper.PostalCode = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "Country");
                    addressInfoWrapper.Country = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "State");
                    addressInfoWrapper.State = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "City");
                    addressInfoWrapper.City = keyIndex == null ? "" : keyIndex.keyValue;
                    // A sub-locality is appended to City on a new line. For example, City "Paris"
                    // with SubLocality "Marais" gives "Paris\nMarais". With no City key the result
                    // is "\nMarais", and with no sub-locality City stays as it was.
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "SubLocality");
                    addressInfoWrapper.City = addressInfoWrapper.City + (keyIndex == null ? "" : "\n" + keyIndex.keyValue);
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "Street");
                    addressInfoWrapper.Street = keyIndex == null ? "" : keyIndex.keyValue;
                    wrap.Addresses.Add(addressInfoWrapper);
                }
            }
            #endregion

            #region //ims
            // IMs is created only when it is still null. The socials block below relies on this,
            // because it appends to the same list after the IM entries.
            if (data.ims?.Count > 0)
            {
                if (wrap.IMs == null)
                {
                    wrap.IMs = new List<TS.Foundation.Data.Contact.IMInfoWrapper>();
                }
                foreach (var item in data.ims)
                {
                    TS.Foundation.Data.Contact.IMInfoWrapper iMInfoWrapper = new TS.Foundation.Data.Contact.IMInfoWrapper();
                    // Live IMs with wrapped labels get the inner name as type and an empty label.
                    // Their service and user are read after the if/else.
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        iMInfoWrapper.Type = tempstr.ToLower();
                        iMInfoWrapper.Label = customLabel;
                    }
                    else
                    {
                        // Custom or deleted IM entries get the capitalised type "Other" and keep
                        // their label text.
                        iMInfoWrapper.Type = "Other";
                        iMInfoWrapper.Label = item.label_name; var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "service");
                        // In this branch the service name is lower-cased. In the system-label path
                        // below it is copied unchanged.
                        iMInfoWrapper.Service = keyIndex == null ? "" : keyIndex.keyValue.ToLower();
                        keyIndex = item.keys.FirstOrDefault(x => x.keyName == "username");
                        iMInfoWrapper.User = keyIndex == null ? "" : keyIndex.keyValue;
                        wrap.IMs.Add(iMInfoWrapper);
                        // The continue stops this entry from being read a second time by the
                        // shared lookup below.
                        continue;
                    }
                    // Only system-labelled live IMs reach this point. They take service and
                    // username from their keys, with "" for a missing key.
                    var keyIndex1 = item.keys.FirstOrDefault(x => x.keyName == "service");
                    iMInfoWrapper.Service = keyIndex1 == null ? "" : keyIndex1.keyValue;
                    keyIndex1 = item.keys.FirstOrDefault(x => x.keyName == "username");
                    iMInfoWrapper.User = keyIndex1 == null ? "" : keyIndex1.keyValue;
                    wrap.IMs.Add(iMInfoWrapper);
                }
            }
            #endregion

            #region //socials
            // Social profiles are added to the same IMs list as the IM entries, after them, so the
            // order in the wrapper is IMs first and then socials.
            if (data.socials?.Count > 0)
            {
                if (wrap.IMs == null)
                {
                    wrap.IMs = new List<TS.Foundation.Data.Contact.IMInfoWrapper>();
                }
                foreach (var item in data.socials)
                {
                    TS.Foundation.Data.Contact.IMInfoWrapper iMInfoWrapper = new TS.Foundation.Data.Contact.IMInfoWrapper();
                    // The marker test requires is_deleted == 0, so every deleted social entry
                    // falls into the else branch, where it is picked up by the deleted check.
                    if (item.label_name.Contains("_$!") && item.is_deleted == 0 && item.label_name.Contains("!$_"))
                    {
                        int length = item.label_name.Length;
                        string tempstr = item.label_name.Substring(4, length - 8);
                        string customLabel = "";
                        iMInfoWrapper.Type = tempstr.ToLower();
                        iMInfoWrapper.Label = customLabel;
                    }
                    else
                    {
                        // Deleted social entries have no usable keys. The
                        // recovered text becomes the user name and Service is left empty.
                        iMInfoWrapper.Type = "other";
                        iMInfoWrapper.Label = item.label_name;
                        if (item.is_deleted != 0)
                        {
                            iMInfoWrapper.Service = "";
                            iMInfoWrapper.User = item.deleteStr;
                            wrap.IMs.Add(iMInfoWrapper);
                            continue;
                        }
                    }
                    // Live social entries read service and username from their
                    // keys, taking the first match and using "" when missing.
                    var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "service");
                    iMInfoWrapper.Service = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "username");
                    iMInfoWrapper.User = keyIndex == null ? "" : keyIndex.keyValue;
                    wrap.IMs.Add(iMInfoWrapper);
                }
            }
            #endregion
        }

        /// <summary>
        /// Converts the contact data structure by Device iCloud to the ContactInfoWrapper structure.
        /// </summary>
        /// <param name="wrap">The ContactInfoWrapper object to be converted.</param>
        /// <param name="data">The StructContactData object containing the contact data to be converted.</param>
        private void ConvertContactStructByiCloud(TS.Foundation.Data.Contact.ContactInfoWrapper wrap, UltDataLibs.DataAnalysis.StructContactData data)
        {
            #region //Email
            // In an iCloud scan the label arrives as a plain name, not as a wrapped one. Whether
            // it counts as a system label is decided by IsSystemLabelType_emails, and its exact
            // rules sit outside this method.
            if (data.emails?.Count > 0)
            {
                wrap.Emails = new List<TS.Foundation.Data.Contact.EmailInfoWrapper>();
                foreach (var item in data.emails)
                {
                    TS.Foundation.Data.Contact.EmailInfoWrapper emailInfoWrapper = new TS.Foundation.Data.Contact.EmailInfoWrapper();
                    if (IsSystemLabelType_emails(item.label_name))
                    {
                        // The whole label is used as the name, because there is no wrapper to
                        // strip here.
                        var tempstr = item.label_name;
                        string customLabel = "";
                        if (tempstr.ToLower() == "school")
                        {
                            // School is mapped to type "other" with the wrapped label
                            // "_$!<School>!$_", which gives the same result that a device scan
                            // produces for a school email.
                            emailInfoWrapper.Label = "_$!<School>!$_";
                            emailInfoWrapper.Type = "other";
                            emailInfoWrapper.Email = item.values;
                        }
                        else if (tempstr.ToLower() == "icloud")
                        {
                            // An "iCloud" email address keeps "iCloud" as a plain label under type
                            // "other".
                            emailInfoWrapper.Type = "other";
                            emailInfoWrapper.Label = "iCloud";
                            emailInfoWrapper.Email = item.values;
                        }
                        else if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            // An empty, "other" or "default" name becomes type "other" with the
                            // wrapped "_$!<Other>!$_" label. IsNullOrEmpty runs first, so a null
                            // name does not reach ToLower here.
                            emailInfoWrapper.Type = "other";
                            emailInfoWrapper.Label = "_$!<Other>!$_";
                            emailInfoWrapper.Email = item.values;
                        }
                        else
                        {
                            // Any remaining system name becomes the type, for example "Work"
                            // becomes "work", and the label is set empty.
                            emailInfoWrapper.Type = tempstr.ToLower();
                            emailInfoWrapper.Label = customLabel;
                            emailInfoWrapper.Email = item.values;
                        }
                    }
                    else
                    {
                        // Names the check does not accept are kept as custom labels under type
                        // "other".
                        emailInfoWrapper.Type = "other";
                        emailInfoWrapper.Label = item.label_name;
                        emailInfoWrapper.Email = item.values;
                    }
                    wrap.Emails.Add(emailInfoWrapper);
                }
            }
            #endregion

            #region //phone
            // Phones use the same iCloud rules as emails, with "iPhone" given its own plain label
            // in place of "iCloud".
            if (data.phones?.Count > 0)
            {
                wrap.PhoneNumbers = new List<TS.Foundation.Data.Contact.PhoneNumberInfoWrapper>();
                foreach (var item in data.phones)
                {
                    TS.Foundation.Data.Contact.PhoneNumberInfoWrapper phoneNumberInfoWrapper = new TS.Foundation.Data.Contact.PhoneNumberInfoWrapper();
                    if (IsSystemLabelType_phones(item.label_name))
                    {
                        var tempstr = item.label_name;
                        string customLabel = "";
                        if (tempstr.ToLower() == "school")
                        {
                            phoneNumberInfoWrapper.Type = "other";
                            phoneNumberInfoWrapper.Label = "_$!<School>!$_";
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else if (tempstr.ToLower() == "iphone")
                        {
                            // A name of "iphone" in any case is stored with the fixed spelling
                            // "iPhone" as a plain label under type "other".
                            phoneNumberInfoWrapper.Type = "other";
                            phoneNumberInfoWrapper.Label = "iPhone";
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            // Missing, "other" and "default" names all map to "_$!<Other>!$_".
                            phoneNumberInfoWrapper.Type = "other";
                            phoneNumberInfoWrapper.Label = "_$!<Other>!$_";
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                        else
                        {
                            // Any other accepted name becomes the type. For example, "Mobile"
                            // becomes "mobile", and the label is left empty.
                            phoneNumberInfoWrapper.Type = tempstr.ToLower();
                            phoneNumberInfoWrapper.Label = customLabel;
                            phoneNumberInfoWrapper.Number = item.values;
                        }
                    }
                    else
                    {
                        phoneNumberInfoWrapper.Type = "other";
                        phoneNumberInfoWrapper.Label = item.label_name;
                        phoneNumberInfoWrapper.Number = item.values;
                    }
                    wrap.PhoneNumbers.Add(phoneNumberInfoWrapper);
                }
            }
            #endregion

            #region //url
            // In URLs, school and homepage each get their own wrapped label under type "other".
            // This matches what the device path keeps for the same two names.
            if (data.urls?.Count > 0)
            {
                wrap.Urls = new List<TS.Foundation.Data.Contact.UrlInfoWrapper>();
                foreach (var item in data.urls)
                {
                    TS.Foundation.Data.Contact.UrlInfoWrapper urlInfoWrapper = new TS.Foundation.Data.Contact.UrlInfoWrapper();
                    if (IsSystemLabelType_urls(item.label_name))
                    {
                        var tempstr = item.label_name;
                        string customLabel = "";
                        if (tempstr.ToLower() == "school")
                        {
                            urlInfoWrapper.Label = "_$!<School>!$_";
                            urlInfoWrapper.Type = "other";
                            urlInfoWrapper.Url = item.values;
                        }
                        else if (tempstr.ToLower() == "homepage")
                        {
                            urlInfoWrapper.Label = "_$!<HomePage>!$_";
                            urlInfoWrapper.Type = "other";
                            urlInfoWrapper.Url = item.values;
                        }
                        else if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            // An empty, "other" or "default" URL label becomes "_$!<Other>!$_"
                            // with type "other".
                            urlInfoWrapper.Type = "other";
                            urlInfoWrapper.Label = "_$!<Other>!$_";
                            urlInfoWrapper.Url = item.values;
                        }
                        else
                        {
                            // Any other accepted name becomes the type, with an empty label.
                            urlInfoWrapper.Type = tempstr.ToLower();
                            urlInfoWrapper.Label = customLabel;
                            urlInfoWrapper.Url = item.values;
                        }
                    }
                    else
                    {
                        urlInfoWrapper.Type = "other";
                        urlInfoWrapper.Label = item.label_name;
                        urlInfoWrapper.Url = item.values;
                    }
                    wrap.Urls.Add(urlInfoWrapper);
                }
            }
            #endregion

            #region //relatenames
            // For iCloud related names, every relation accepted by the check is converted to the
            // wrapped device form through GetContactRelateNameLabelInDevice.
            if (data.relatenames?.Count > 0)
            {
                wrap.Relateds = new List<TS.Foundation.Data.Contact.RelatedInfoWrapper>();
                foreach (var item in data.relatenames)
                {
                    TS.Foundation.Data.Contact.RelatedInfoWrapper relatedInfoWrapper = new TS.Foundation.Data.Contact.RelatedInfoWrapper();
                    if (IsSystemLabelType_relatenames(item.label_name))
                    {
                        var tempstr = item.label_name;
                        // This check runs before the lookup, so the lookup is never handed a null
                        // or empty name.
                        if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            relatedInfoWrapper.Type = "other";
                            relatedInfoWrapper.Label = "_$!<Other>!$_";
                        }
                        else
                        {
                            relatedInfoWrapper.Type = "Other";
                            // For example, "Mother" gives "_$!<Mother>!$_". A name the lookup does
                            // not know gives "", so that relation keeps type "Other" with an empty
                            // label.
                            relatedInfoWrapper.Label = GetContactRelateNameLabelInDevice(tempstr);
                        }
                        relatedInfoWrapper.Related = item.values;
                    }
                    else
                    {
                        relatedInfoWrapper.Type = "other";
                        relatedInfoWrapper.Label = item.label_name;
                        relatedInfoWrapper.Related = item.values;
                    }
                    wrap.Relateds.Add(relatedInfoWrapper);
                }
            }
            #endregion

            #region //dates
            // iCloud dates take their type from the accepted name. Missing, "other" and "default"
            // names are mapped to the wrapped Other label.
            if (data.dates?.Count > 0)
            {
                wrap.Dates = new List<TS.Foundation.Data.Contact.DateInfoWrapper>();
                foreach (var item in data.dates)
                {
                    TS.Foundation.Data.Contact.DateInfoWrapper dateInfoWrapper = new TS.Foundation.Data.Contact.DateInfoWrapper();
                    if (IsSystemLabelType_dates(item.label_name))
                    {
                        var tempstr = item.label_name;
                        string customLabel = "";
                        // For example, "Anniversary" gives type "anniversary" with an empty label,
                        // while "default" gives type "other" with the label "_$!<Other>!$_".
                        if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            dateInfoWrapper.Type = "other";
                            dateInfoWrapper.Label = "_$!<Other>!$_";
                        }
                        else
                        {
                            dateInfoWrapper.Type = tempstr.ToLower();
                            dateInfoWrapper.Label = customLabel;
                        }
                    }
                    else
                    {
                        dateInfoWrapper.Type = "other";
                        dateInfoWrapper.Label = item.label_name;
                    }
                    var tempDate = string.Empty;
                    // The date value is completed exactly as in the device path: a five-character
                    // value gets the year prefix only when recovering to the device, and every
                    // value gets the fixed 20:00:00 time.
                    if (item.values.Length == 5 && RecoverType == UltData.Enum.DataRecoverType.RecoverToDevice)
                    {
                        tempDate = "1604-" + item.values + " 20:00:00";
                    }
                    else
                    {
                        tempDate = item.values + " 20:00:00";
                    }
                    dateInfoWrapper.Date = tempDate;
                    wrap.Dates.Add(dateInfoWrapper);
                }
            }
            #endregion

            #region //address
            // iCloud addresses have no deleted branch. Every entry goes through label mapping and
            // then key lookup.
            if (data.addresses?.Count > 0)
            {
                wrap.Addresses = new List<TS.Foundation.Data.Contact.AddressInfoWrapper>();
                foreach (var item in data.addresses)
                {
                    TS.Foundation.Data.Contact.AddressInfoWrapper addressInfoWrapper = new TS.Foundation.Data.Contact.AddressInfoWrapper();
                    if (IsSystemLabelType_addresses(item.label_name))
                    {
                        var tempstr = item.label_name;
                        string customLabel = "";
                        // School gets the wrapped "_$!<School>!$_" label under type "other". An
                        // empty, "other" or "default" name gets "_$!<Other>!$_".
                        if (tempstr.ToLower() == "school")
                        {
                            addressInfoWrapper.Label = "_$!<School>!$_";
                            addressInfoWrapper.Type = "other";
                        }
                        else if (string.IsNullOrEmpty(tempstr) || tempstr.ToLower() == "other" || tempstr.ToLower() == "default")
                        {
                            addressInfoWrapper.Type = "other";
                            addressInfoWrapper.Label = "_$!<Other>!$_";
                        }
                        else
                        {
                            // Any other accepted name, for example "Home", becomes type "home"
                            // with an empty label.
                            addressInfoWrapper.Type = tempstr.ToLower();
                            addressInfoWrapper.Label = customLabel;
                        }
                    }
                    else
                    {
                        addressInfoWrapper.Type = "other";
                        addressInfoWrapper.Label = item.label_name;
                    }
                    // Each address part comes from the first matching key, with "" when the key is
                    // absent.
                    var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "CountryCode");
                    addressInfoWrapper.CountryCode = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "ZIP");
                    addressInfoWrapper.PostalCode = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "Country");
                    addressInfoWrapper.Country = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "State");
                    addressInfoWrapper.State = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "City");
                    addressInfoWrapper.City = keyIndex == null ? "" : keyIndex.keyValue;
                    // The sub-locality is joined to City with a newline, exactly as in the device
                    // path.
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "SubLocality");
                    addressInfoWrapper.City = addressInfoWrapper.City + (keyIndex == null ? "" : "\n" + keyIndex.keyValue);
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "Street");
                    addressInfoWrapper.Street = keyIndex == null ? "" : keyIndex.keyValue;
                    wrap.Addresses.Add(addressInfoWrapper);
                }
            }
            #endregion

            #region //ims
            // In an iCloud scan the IM labels are not parsed. Each entry is stored with type
            // "Other" and its raw label.
            if (data.ims?.Count > 0)
            {
                // IMs is created only once, and both the IM and the social loops add to that same
                // list.
                if (wrap.IMs == null)
                {
                    wrap.IMs = new List<TS.Foundation.Data.Contact.IMInfoWrapper>();
                }
                foreach (var item in data.ims)
                {
                    TS.Foundation.Data.Contact.IMInfoWrapper iMInfoWrapper = new TS.Foundation.Data.Contact.IMInfoWrapper();
                    iMInfoWrapper.Type = "Other";
                    iMInfoWrapper.Label = item.label_name;
                    var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "service");
                    // The service is lower-cased for IM entries. Social entries below keep the
                    // service exactly as read.
                    iMInfoWrapper.Service = keyIndex == null ? "" : keyIndex.keyValue.ToLower();
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "username");
                    iMInfoWrapper.User = keyIndex == null ? "" : keyIndex.keyValue;
                    wrap.IMs.Add(iMInfoWrapper);
                }
            }
            #endregion

            #region //socials
            // Social profiles are appended after the IM entries, with type "Other" and their raw
            // label.
            if (data.socials?.Count > 0)
            {
                if (wrap.IMs == null)
                {
                    wrap.IMs = new List<TS.Foundation.Data.Contact.IMInfoWrapper>();
                }
                foreach (var item in data.socials)
                {
                    TS.Foundation.Data.Contact.IMInfoWrapper iMInfoWrapper = new TS.Foundation.Data.Contact.IMInfoWrapper();
                    iMInfoWrapper.Type = "Other";
                    iMInfoWrapper.Label = item.label_name;
                    var keyIndex = item.keys.FirstOrDefault(x => x.keyName == "service");
                    iMInfoWrapper.Service = keyIndex == null ? "" : keyIndex.keyValue;
                    keyIndex = item.keys.FirstOrDefault(x => x.keyName == "username");
                    iMInfoWrapper.User = keyIndex == null ? "" : keyIndex.keyValue;
                    wrap.IMs.Add(iMInfoWrapper);
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns the contact relate name label in the device.
        /// </summary>
        /// <param name="icloudLabel">The iCloud label.</param>
        /// <returns>The contact relate name label in the device.</returns>
        public string GetContactRelateNameLabelInDevice(string icloudLabel)
        {
            // The result starts empty and stays empty when no name matches, so callers get ""
            // rather than null for an unknown relation.
            var res = string.Empty;
            // Matching ignores case, because both sides are compared in lower case. For example,
            // "ElderBrother" and "elderbrother" both map to "_$!<ElderBrother>!$_". A null
            // argument would throw here, which is why the only caller in this class checks for
            // null or empty first.
            var icloudLabelLower = icloudLabel.ToLower();
            // Each branch maps a lower-case relation name to the same name wrapped as
            // "_$!<Name>!$_", using a fixed capitalisation. Only the first equal match applies.
            if (icloudLabelLower.Equals("parent"))
            {
                res = "_$!<Parent>!$_";
            }
            else if (icloudLabelLower.Equals("brother"))
            {
                res = "_$!<Brother>!$_";
            }
            else if (icloudLabelLower.Equals("mother"))
            {
                res = "_$!<Mother>!$_";
            }
            else if (icloudLabelLower.Equals("father"))
            {
                res = "_$!<Father>!$_";
            }
            else if (icloudLabelLower.Equals("sister"))
            {
                res = "_$!<Sister>!$_";
            }
            else if (icloudLabelLower.Equals("elderbrother"))
            {
                res = "_$!<ElderBrother>!$_";
            }
            else if (icloudLabelLower.Equals("eldersister"))
            {
                res = "_$!<ElderSister>!$_";
            }
            else if (icloudLabelLower.Equals("youngerbrother"))
            {
                res = "_$!<YoungerBrother>!$_";
            }
            else if (icloudLabelLower.Equals("youngersister"))
            {
                res = "_$!<YoungerSister>!$_";
            }
            else if (icloudLabelLower.Equals("husband"))
            {
                res = "_$!<Husband>!$_";
            }
            else if (icloudLabelLower.Equals("wife"))
            {
                res = "_$!<Wife>!$_";
            }
            else if (icloudLabelLower.Equals("colleague"))
            {
                res = "_$!<Colleague>!$_";
            }
            else if (icloudLabelLower.Equals("son"))
            {
                res = "_$!<Son>!$_";
            }
            else if (icloudLabelLower.Equals("daughter"))
            {
                res = "_$!<Daughter>!$_";
            }
            else if (icloudLabelLower.Equals("child"))
            {
                res = "_$!<Child>!$_";
            }
            else if (icloudLabelLower.Equals("friend"))
            {
                res = "_$!<Friend>!$_";
            }
            else if (icloudLabelLower.Equals("spouse"))
            {
                res = "_$!<Spouse>!$_";
            }
            else if (icloudLabelLower.Equals("partner"))
            {
                res = "_$!<Partner>!$_";
            }
            else if (icloudLabelLower.Equals("assistant"))
            {
                res = "_$!<Assistant>!$_";
            }
            else if (icloudLabelLower.Equals("manager"))
            {
                res = "_$!<Manager>!$_";
            }
            // Only the twenty names listed above produce a wrapped label, and every other input
            // returns "".
            return res;
        }
    }
}
