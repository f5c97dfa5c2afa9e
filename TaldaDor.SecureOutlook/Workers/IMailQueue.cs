/*
 * Declares a mail queue that extracts by message-type priority, releases requests, and checks for
 * pending messages.
 */
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Workers
{
    public interface IMailQueue
    {
        SubmissionMailRequest Extract(string messageTypePriority);
        void Release(SubmissionMailRequest message);
        bool HasMessages();
    }
}
