/*
 * Request naming the file id of an attachment to download.
 */
namespace TaldaDor.Proxy.Dto.Request
{
    public class AttachmentDownloadRequest
    {
        public string fileId { get; set; }
    }
}
