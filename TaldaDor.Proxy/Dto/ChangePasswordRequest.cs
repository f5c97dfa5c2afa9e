namespace TaldaDor.Proxy.Dto
{
    /// <summary>
    /// 
    /// </summary>
    public class ChangePasswordRequest
    {
        /// <summary>
        /// 
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string NewPassword { get; set; }
    }
}
