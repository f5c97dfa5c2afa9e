/*
 * Account-wide flags for sharing, custom templates, private keys, contact management and sharing
 * by mail, each false unless set.
 */
namespace TaldaDor.Proxy.Dto.Response
{
    public class AccountPermissions
    {
        public bool PublicSharing { get; set; }
        public bool CustomTemplate { get; set; }
        public bool PrivateKey { get; set; }
        public bool ContactManage { get; set; }
        public bool ExternalDomainSharing { get; set; }
        public bool PublicSharingRequiredPK { get; set; }
        public bool ShareByMail { get; set; }
    }
}
