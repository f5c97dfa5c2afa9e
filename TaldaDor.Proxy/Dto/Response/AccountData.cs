namespace TaldaDor.Proxy.Dto.Response
{
    /// <summary>
    /// 
    /// </summary>
    public class AccountData
    {
        /// <summary>
        /// 
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public AccountPermissions Permissions { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public AccountSubscription Subscription { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string LastAccess { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsPremium { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public long UsedStorage { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public long TotalStorage { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public Option NotifyAccess { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public Option OtpRequired { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public Option UseSingleSignOn { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Language { get; set; }
    }
}
