/*
 * Message content reply: subject, text, hint, an integer duration and attachment identifiers as
 * strings.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class MessageResponse
    {
        public string msgSubj { get; set; }
        public string msgText { get; set; }
        public int duration { get; set; }
        public string msgHint { get; set; }
        public string[] attachments { get; set; }
    }
}
