/*
 * Login reply: a token, account data and a forced password change flag.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class LoginResult
    {
        public string Token { get; set; }
        public AccountData Account { get; set; }
        public bool ForcePasswordChange { get; set; }
    }
}
