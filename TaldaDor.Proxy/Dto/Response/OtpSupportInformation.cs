/*
 * Whether a one-time password is required, its mode and a message.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class OtpSupportInformation
    {
        public bool OtpRequired { get; set; }
        public string OtpMode { get; set; }
        public string Message { get; set; }
    }
}
