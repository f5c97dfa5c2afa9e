/*
 * Declares a check that inspects a submitted mail and returns a result.
 */
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Workers
{
    public interface IMailInspector
    {
        MailInspectorResult InspectMail(SubmissionMailRequest message);
    }
}
