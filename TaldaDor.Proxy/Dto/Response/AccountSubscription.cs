/*
 * Subscription details: type, start as a string, a cancelled flag, plus renewal and payment
 * records.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class AccountSubscription
    {
        public string type { get; set; }
        public string start { get; set; }
        public bool cancelled { get; set; }
        public AccountRenewal renewal { get; set; }
        public AccountPayment payment { get; set; }
    }
}
