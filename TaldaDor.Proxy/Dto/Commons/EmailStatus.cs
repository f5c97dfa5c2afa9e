/*
 * Lifecycle states of an email, stored with explicit values 0 to 3.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public enum EmailStatus
    {
        New = 0,
        Sending = 1,
        Selected = 2,
        Opened = 3
    }
}
