/*
 * Response carrying an attachment's file id.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class AttachmentResponse
    {
        public string fileId { get; set; }
    }
}
