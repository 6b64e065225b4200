// Stand-in for the maker's TS.Service library (outside code): writes contacts into an iPhone's address book.
// No device is ever found here, so every import fails (-1).
using System.Collections.Generic;
using TS.Foundation.Data.Contact;

namespace TS.Service.ManagerEncaps
{
    public class ContactManager
    {
        /// <summary>Adds <paramref name="contacts"/> to the device's contacts; 0 on success.</summary>
        public int ImportContacts(string deviceID, List<ContactInfoWrapper> contacts) => -1;
    }
}
