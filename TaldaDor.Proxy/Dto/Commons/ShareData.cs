/*
 * Sharing state of an object: its share type and share options.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ShareData
    {
        public ShareType type { get; set; }
        public ShareOptions Options { get; set; }
    }
}
