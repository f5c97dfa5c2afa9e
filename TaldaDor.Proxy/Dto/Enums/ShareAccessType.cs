/*
 * Access modes of a share, stored with explicit values 0 to 5.
 */
namespace TaldaDor.Proxy.Dto.Enums
{
    public enum ShareAccessType
    {
        LoginRequired = 0,
        Anonymous = 1,
        PrivateKey = 2,
        NoLogin = 3,
        PinMail = 4,
        PinSMS = 5
    }
}
