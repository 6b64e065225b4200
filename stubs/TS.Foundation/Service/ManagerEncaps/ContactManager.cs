// Stand-in for the maker's TS.Service library (outside code): writing contacts to an iPhone. The native
// device layer is not here, so no device takes them and every import fails (-1).
using System.Collections.Generic;
using TS.Foundation.Data.Contact;

namespace TS.Service.ManagerEncaps
{
    public class ContactManager
    {
        /// <summary>0 when every contact was written to the device.</summary>
        public int ImportContacts(string deviceID, List<ContactInfoWrapper> contacts) => -1;
    }
}
