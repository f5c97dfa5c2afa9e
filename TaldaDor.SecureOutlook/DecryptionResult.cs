/*
 * Holds the outcome of decrypting one message: the decrypted message, error details, flags saying
 * whether a personal key or public access is needed, a personal-key hint and a cachable flag.
 */
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook
{
    public class DecryptionResult
    {
        public long MessageId { get;set; }

        public ReceivedMessage DecryptedMessage { get; set; }
        /// <summary>
        /// Derived rather than stored. Any non-null ErrorMessage, even an empty string, makes this
        /// false, and ErrorCode has no effect on it.
        /// </summary>
        public bool Success { get { return this.ErrorMessage == null; } }

        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }

        public int StatusResult { get; set; }
        public bool RequirePersonalKey { get; set; }
        public bool RequirePublicAccess { get; set; }

        public string PersonalKeyHint { get; set; }

        public bool Cachable { get; set; }
    }
}
