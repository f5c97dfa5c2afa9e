/*
 * Status flags of a message, such as expiry, public and read state, plus expiry details and an
 * integer expiration.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class MessageProperties
    {
        public bool Expiry { get; set; }
        public MessageExpiryDetails DetailsExpiry { get; set; }
        public bool Expired { get; set; }
        public bool Public { get; set; }
        public bool IsRead { get; set; }
        public int Expiration { get; set; }
    }
}
