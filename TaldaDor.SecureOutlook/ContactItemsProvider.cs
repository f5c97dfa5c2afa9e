/*
 * Looks up and creates contacts in the Outlook session's default Contacts folder through Outlook
 * interop. Every public method fetches that folder and its Items collection afresh and passes both
 * to Utils.ReleaseCOMObject in a finally block, so no folder reference is held between calls. Each
 * lookup goes through getContactItemByEmailAddress, which matches either of a contact's first two
 * email fields. Contact items handed back to the caller are not released here. The caller must
 * release them, as GetPhoneNumber does after reading the number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace TaldaDor.SecureOutlook
{
    public class ContactItemsProvider
        :
        IContactItemsProvider
    {
        /// <summary>
        /// Outlook session supplied by the caller. Every Contacts folder lookup goes through it.
        /// </summary>
        Microsoft.Office.Interop.Outlook.NameSpace _session;

        public ContactItemsProvider(Microsoft.Office.Interop.Outlook.NameSpace session)
        {
            this._session = session;
        }

        /// <summary>
        /// Fills the dictionary in place. Each key is an email address, and its value becomes the
        /// matching contact's mobile number, or null when no contact matches. The keys are iterated
        /// from a copied array because assigning values while enumerating Keys directly would
        /// invalidate the enumerator.
        /// </summary>
        public void GetPhoneNumbers(Dictionary<string, string> contactsPhoneNumbers)
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = null;
            Microsoft.Office.Interop.Outlook.Items contactsItems = null;
            try
            {
                Microsoft.Office.Interop.Outlook.ContactItem contactItem;

                contactsFolder = _session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
                contactsItems = contactsFolder.Items;

                foreach (var contactAddress in new List<string>(contactsPhoneNumbers.Keys).ToArray())
                {
                    contactItem = getContactItemByEmailAddress(contactsItems, contactAddress);

                    if (contactItem != null)
                    {
                        contactsPhoneNumbers[contactAddress] = contactItem.MobileTelephoneNumber;
                    }
                    else
                    {
                        contactsPhoneNumbers[contactAddress] = null;
                    }

                    // The found contact is passed for release once its number has been read, so at
                    // most one contact is held per iteration.
                    Utils.ReleaseCOMObject(ref contactItem);
                }

            }
            finally
            {
                Utils.ReleaseCOMObject(ref contactsItems);
                Utils.ReleaseCOMObject(ref contactsFolder);
            }
        }

        /// <summary>
        /// Returns null when no contact matches. When a contact matches, the result is whatever its
        /// MobileTelephoneNumber holds, which may be empty.
        /// </summary>
        public string GetPhoneNumber(string emailAddress)
        {
            string result = null;
            var contact = this.GetContactFromEmailAddress(emailAddress);
            if (contact != null)
            {
                result = contact.MobileTelephoneNumber;
                Utils.ReleaseCOMObject(ref contact);
            }
            return result;
        }

        /// <summary>
        /// Returns null if the folder or a matching contact is missing. The returned item is not
        /// released here, so the caller must release it.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.ContactItem GetContactFromEmailAddress(string emailAddress)
        {
            Microsoft.Office.Interop.Outlook.ContactItem contactItem = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = null;
            Microsoft.Office.Interop.Outlook.Items contactsItems = null;
            try
            {
                contactsFolder = _session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
                if (contactsFolder != null)
                {
                    contactsItems = contactsFolder.Items;
                    contactItem = getContactItemByEmailAddress(contactsItems, emailAddress);
                }
            }
            finally
            {
                Utils.ReleaseCOMObject(ref contactsItems);
                Utils.ReleaseCOMObject(ref contactsFolder);
            }
            return contactItem;
        }

        /// <summary>
        /// Doubles single quotes so the address cannot close the quoted literal in the filter, e.g.
        /// o'x@y becomes o''x@y. A null address is searched as an empty string. Items.Find returns
        /// the first match, or null when none matches.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.ContactItem getContactItemByEmailAddress(Microsoft.Office.Interop.Outlook.Items items, string emailAddress)
        {
            string escapedAddress = (emailAddress ?? string.Empty).Replace("'", "''");
            string filter = string.Format("[Email1Address]='{0}' or [Email2Address]='{1}'", escapedAddress, escapedAddress);
            return (Microsoft.Office.Interop.Outlook.ContactItem)items.Find(filter);
        }

        /// <summary>
        /// Creates and saves a new contact with only Email1Address set, without checking whether a
        /// contact for that address already exists. The returned item is the caller's to release.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.ContactItem AddContactFromEmailAddress(string emailAddress)
        {
            Microsoft.Office.Interop.Outlook.ContactItem contactItem = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = null;
            Microsoft.Office.Interop.Outlook.Items contactsItems = null;
            try
            {
                contactsFolder = _session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
                if (contactsFolder != null)
                {
                    contactsItems = contactsFolder.Items;
                    contactItem = (Microsoft.Office.Interop.Outlook.ContactItem)contactsItems.Add(Microsoft.Office.Interop.Outlook.OlItemType.olContactItem);

                    contactItem.Email1Address = emailAddress;

                    contactItem.Save();
                }
            }
            finally
            {
                Utils.ReleaseCOMObject(ref contactsItems);
                Utils.ReleaseCOMObject(ref contactsFolder);
            }
            return contactItem;
        }
    }
}
