/*
 * Message as received, adding the sender, the date as text, recipients as users, stored
 * attachments, embedded attachment ids, properties and tags.
 */
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Request;
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Response
{
    public class ReceivedMessage : Message
    {
        /// <summary>
        /// Only EmbeddedAttachments and Recipients start empty; Attachments and the other
        /// references stay null until assigned.
        /// </summary>
        public ReceivedMessage()
        {
            EmbeddedAttachments = new List<long>();
            Recipients = new List<User>();
        }

        public User Sender { get; set; }
        public string Date { get; set; }
        public List<long> EmbeddedAttachments { get; set; }
        public List<StoredAttachment> Attachments { get; set; }
        public MessageProperties Properties { get; set; }
        public List<User> Recipients { get; set; }
        public string Tags { get; set; }
    }
}
