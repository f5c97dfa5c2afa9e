/*
 * Wraps a received message for the decrypted-message cache by copying its fields into a subclass
 * that adds an optional expiry time. The copying constructor is how cache entries are built from a
 * plain ReceivedMessage.
 */
using System;
using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook
{
    public class CachedReceivedMessage : ReceivedMessage
    {
        public CachedReceivedMessage()
        { }

        /// <summary>
        /// Assigns each listed property from src one by one. ExpiryTime is not set here, so it
        /// stays null.
        /// </summary>
        public CachedReceivedMessage(ReceivedMessage src)
        {
            this.Id = src.Id;
            this.Access = src.Access;
            this.Attachments = src.Attachments;
            this.Date = src.Date;
            this.EmbeddedAttachments = src.EmbeddedAttachments;
            this.PrivateKey = src.PrivateKey;
            this.PrivateKeyHint = src.PrivateKeyHint;
            this.Properties = src.Properties;
            this.Recipients = src.Recipients;
            this.ReplyFrom = src.ReplyFrom;
            this.SaveDraft = src.SaveDraft;
            this.Sender = src.Sender;
            this.Tags = src.Tags;
            this.Subject = src.Subject;
            this.Template = src.Template;
            this.Text = src.Text;
        }

        public DateTime? ExpiryTime { get; set; }
    }
}
