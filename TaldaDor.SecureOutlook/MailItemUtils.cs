/*
 * Reads and writes the mail's encrypted flag, stored through Utils as the text Yes or No in the
 * PROP_ENCRYPTED property.
 */
using Microsoft.Office.Interop.Outlook;

namespace TaldaDor.SecureOutlook
{
    public static class MailItemUtils
    {
        public static bool IsEncryptedEmail(MailItem mailItem)
        {
            string propValue = Utils.GetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_ENCRYPTED);
            // Any value other than exactly Yes, including No, counts as not encrypted.
            return propValue == "Yes";
        }
        public static void SetEncryptedEmail(MailItem mailItem, bool encrypted)
        {
            if (encrypted)
            {
                Utils.SetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_ENCRYPTED, "Yes");
            }
            else
            {
                Utils.SetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_ENCRYPTED, "No");
            }
        }
    }
}
