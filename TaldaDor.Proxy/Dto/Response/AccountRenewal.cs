/*
 * Renewal of a subscription: date and method, both held as strings.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class AccountRenewal
    {
        public string date { get; set; }
        public string method { get; set; }
    }
}
