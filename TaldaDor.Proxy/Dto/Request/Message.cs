/*
 * Common message fields shared by outgoing requests and received messages: subject, text,
 * template, access mode, private key and hint, ids, and a save-as-draft flag.
 */
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Enums;

namespace TaldaDor.Proxy.Dto.Request
{
    public class Message
    {
        public bool SaveDraft { get; set; }
        public string PrivateKey { get; set; }
        public string PrivateKeyHint { get; set; }
        public long ReplyFrom { get; set; }
        public long Id { get; set; }
        public ClientShare Template { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public ShareAccessType Access { get; set; }
    }
}
