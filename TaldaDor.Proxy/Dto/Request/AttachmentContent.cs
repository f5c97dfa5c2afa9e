/*
 * Upload payload for an attachment: file name fields, raw bytes and extra string parameters, whose
 * map starts empty rather than null.
 */
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Request
{
    public class AttachmentContent
    {
        public AttachmentContent()
        {
            fileParams = new Dictionary<string, string>();
        }

        public string file { get; set; }
        public byte[] content { get; set; }
        public string filename { get; set; }
        public Dictionary<string, string> fileParams { get; set; }
    }
}
