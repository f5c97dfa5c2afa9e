/*
 * Carries the parameters of one decryption request: message Id, auth token, personal key and
 * access type. A copy constructor lets a request be built from an existing one.
 */
using TaldaDor.Proxy.Dto.Enums;

namespace TaldaDor.SecureOutlook
{
    public class DecryptionRequest
    {
        /// <summary>
        /// AccessType is not assigned here, so it keeps the enum's default value.
        /// </summary>
        public DecryptionRequest()
        {
            this.MessageId = 0;
            this.AuthToken = null;
            this.PersonalKey = null;
        }

        public DecryptionRequest(DecryptionRequest other)
        {
            this.MessageId = other.MessageId;
            this.AuthToken = other.AuthToken;
            this.PersonalKey = other.PersonalKey;
            this.AccessType = other.AccessType;
        }

        public long MessageId { get; set; }
        public string AuthToken { get; set; }
        public string PersonalKey { get; set; }
        public ShareAccessType AccessType { get; set; }
    }
}
