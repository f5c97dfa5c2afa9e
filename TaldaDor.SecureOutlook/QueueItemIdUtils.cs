/*
 * Builds queue ids as the Base64 form of the UTF-8 account, a dash, then a new GUID, and recovers
 * the account from such an id.
 */
using System;
using System.Text;

namespace TaldaDor.SecureOutlook
{
    public static class QueueItemIdUtils
    {
        public static string GenerateMailItemQueueId(string emailAccount)
        {
            string uniqueId = Guid.NewGuid().ToString();
            string emailAccountCoded = encodeEmailAccount(emailAccount);
            return string.Format("{0}-{1}", emailAccountCoded, uniqueId);
        }

        public static string GetEmailAccountFromQueueId(string queueId)
        {
            // Splitting on the first dash works because the standard Base64 alphabet has no '-'.
            // The GUID's own dashes all come after the encoded account.
            return decodeEmailAccount(queueId.Split('-')[0]);
        }

        private static string encodeEmailAccount(string emailAccount)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(emailAccount);
            return Convert.ToBase64String(bytes);
        }

        private static string decodeEmailAccount(string emailAccount)
        {
            byte[] bytes = Convert.FromBase64String(emailAccount);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
