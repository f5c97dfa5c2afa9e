/*
 * Maps email addresses to Outlook contacts and phone numbers, and can add a contact for an
 * address.
 */
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace TaldaDor.SecureOutlook
{
    public interface IContactItemsProvider
    {
        /// <summary>
        /// Fills the dictionary the caller passes in rather than returning a new one.
        /// </summary>
        void GetPhoneNumbers(Dictionary<string, string> contactsPhoneNumbers);
        string GetPhoneNumber(string emailAddress);

        ContactItem GetContactFromEmailAddress(string emailAddress);

        ContactItem AddContactFromEmailAddress(string emailAddress);
    }


}
