/*
 * Login credentials: username, password and a one-time password.
 */
namespace TaldaDor.Proxy.Dto.Request
{
    public class LoginRequest
    {
        public string Password { get; set; }

        public string Username { get; set; }

        public string OneTimePassword { get; set; }
    }
}
