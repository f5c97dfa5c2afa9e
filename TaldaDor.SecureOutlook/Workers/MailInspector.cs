/*
 * Provides the mail inspection step for submissions. InspectMail ignores the request and always
 * reports that encryption is not required, leaving the access type, template and personal-key
 * fields at their defaults.
 */
namespace TaldaDor.SecureOutlook.Workers
{
    public class MailInspector : IMailInspector
    {
        public MailInspectorResult InspectMail(SubmissionMailRequest message)
        {
            return new MailInspectorResult
            {
                EncryptionRequired = false
            };
        }
    }

    public class MailInspectorResult
    {
        public TaldaDor.Proxy.Dto.Enums.ShareAccessType Access { get; set; }

        public SecureOutlook.Domain.Template Template { get; set; }

        public bool EncryptionRequired { get; set; }

        public string PersonalKey { get; set; }
        public string PersonalKeyHint { get; set; }
    }
}
