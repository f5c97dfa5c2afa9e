namespace TaldaDor.Proxy.Dto
{
    /// <summary>
    /// 
    /// </summary>
    public class CheckPasswordRequest
    {
        /// <summary>
        /// 
        /// </summary>
        public string Password { get; set; }
    }
}
