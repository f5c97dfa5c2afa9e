/*
 * Outgoing message request that adds recipients as strings, attachment ids, a phone map and a
 * phone-check flag.
 */
using TaldaDor.Proxy.Dto.Commons;
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Request
{
    public class MessageRequest : Message
    {
        /// <summary>
        /// All three collections start empty, so callers can add to them without a null check.
        /// </summary>
        public MessageRequest()
        {
            Recipients = new List<string>();
            AccountPhone = new Dictionary<string, string>();
            Attachments = new List<long>();
        }

        public Dictionary<string, string> AccountPhone;
        public List<string> Recipients { get; set; }
        public List<long> Attachments { get; set; }
        public bool OnlyCheckPhone { get; set; }
    }
}
