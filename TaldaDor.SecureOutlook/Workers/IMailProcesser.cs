/*
 * Declares sending a submitted mail encrypted or unencrypted, each returning a success flag.
 */
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Workers
{
    public interface IMailProcesser
    {
        bool SendEncryptedMail(SubmissionMailRequest request);
        bool SendUnencryptedMail(SubmissionMailRequest request);
    }

}
