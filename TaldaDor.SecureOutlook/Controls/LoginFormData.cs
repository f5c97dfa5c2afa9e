using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Data collected by the login views and handed to LoginPanelsContainer.
    /// </summary>
    public class LoginFormData
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string Token { get; set; }
        public string AuthCode { get; set; }
        public AccountData Account { get; set; }
        public bool TrustComputer { get; set; }
    }
}
