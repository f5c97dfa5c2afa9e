/*
 * Expiry setting of a message: an IsDate flag alongside a numeric Value.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class MessageExpiryDetails
    {
        public bool IsDate { get; set; }
        public long Value { get; set; }
    }
}
