/*
 * Adapts SubmissionsManager to IMailQueue. Extract acquires the next enqueued submission for a
 * message-type priority, Release passes it to ReleaseEnqueueSubmission, and HasMessages asks
 * whether requests remain. All queue state lives in the manager.
 */
using TaldaDor.SecureOutlook.Managers;

namespace TaldaDor.SecureOutlook.Workers
{
    public class MailQueue : IMailQueue
    {
        private SubmissionsManager _messageManager;

        public MailQueue(SubmissionsManager messageManager)
        {
            _messageManager = messageManager;
        }

        public SubmissionMailRequest Extract(string messageTypePriority)
        {
            return _messageManager.AcquireEnqueuedSubmission(messageTypePriority);
        }

        public void Release(SubmissionMailRequest message)
        {
            _messageManager.ReleaseEnqueueSubmission(message);
        }

        public bool HasMessages()
        {
            return _messageManager.HasRequests();
        }
    }
}
