namespace TaldaDor.Proxy.Dto
{
    /// <summary>
    /// 
    /// </summary>
    public class ResendOtpRequest
    {
        /// <summary>
        /// 
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Password { get; set; }
    }
}
