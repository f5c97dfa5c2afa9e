/*
 * Color, expiry flag and read-only flag of a share.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ShareOptions
    {
        public string Color { get; set; }
        public bool HasExpiry { get; set; }
        public bool ReadOnly { get; set; }
    }
}
