/*
 * Exercises SubmissionsManager on a fresh temporary database for each test. The enqueue helper
 * adds an ENQUEUED request for one mailbox with a chosen encryption flag and creation time. The
 * tests check which request AcquireEnqueuedSubmission hands out and what ReleaseEnqueueSubmission
 * keeps in storage afterwards.
 */
using System;
using System.IO;
using System.Linq;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Managers;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The send queue: SubmissionsManager on its own storage.
    /// </summary>
    public class SubmissionsTests : IDisposable
    {
        readonly string _path = Path.Combine(Path.GetTempPath(), "taldador-queue-" + Guid.NewGuid().ToString("N") + ".db");
        readonly SqlLiteDataAccess _data;
        readonly SubmissionsManager _submissions;

        public SubmissionsTests()
        {
            new StorageConverter(_path).Replace();
            _data = new SqlLiteDataAccess(_path);
            // The manager shares _data. The first test later builds a second manager on the same
            // data.
            _submissions = new SubmissionsManager(_data);
        }

        public void Dispose()
        {
            _data.Destroy();
            File.Delete(_path);
        }

        SubmissionMailRequest enqueue(string mailId, bool encryption, DateTime created)
        {
            SubmissionMailRequest request = new SubmissionMailRequest
            {
                MailId = mailId, EmailAccount = "alice@example.com", DalvovioAccount = "alice@example.com", AuthToken = "token",
                Encryption = encryption, Status = "ENQUEUED", CreationDate = created
            };
            // Read back unchanged when the request is handed out.
            request.AccessType = "0";
            _submissions.AddSubmissionRequest(request);
            return request;
        }

        [Fact]
        public void QueueHandsOutThePreferredTypeOldestFirstAndKeepsOnlyFailedRequests()
        {
            enqueue("plain-old", false, new DateTime(2026, 1, 1));
            enqueue("secure-new", true, new DateTime(2026, 1, 3));
            enqueue("secure-old", true, new DateTime(2026, 1, 2));
            Assert.True(_submissions.HasRequests());

            // "E" returns the oldest encrypted request: "secure-old", which was created a day
            // before "secure-new". The older "plain-old" is not encrypted and is passed over.
            SubmissionMailRequest first = _submissions.AcquireEnqueuedSubmission("E");
            Assert.Equal("secure-old", first.MailId);
            Assert.Equal("DEQUEUD", first.Status);
            Assert.Equal("0", first.AccessType);
            _submissions.ReleaseEnqueueSubmission(first);
            // A request released without an error is deleted from storage.
            Assert.False(_submissions.SubmissionExists(first.Id));

            SubmissionMailRequest second = _submissions.AcquireEnqueuedSubmission("");
            Assert.Equal("plain-old", second.MailId);
            second.Status = "ERROR";
            second.Errors.Add(new MessageError("ACCESS", "denied"));
            // Released with the ERROR status and an error, the request stays stored together with
            // that error.
            _submissions.ReleaseEnqueueSubmission(second);
            SubmissionMailRequest kept = _submissions.GetLastSubmissionByMailEntryId("plain-old");
            Assert.Equal("ERROR", kept.Status);
            Assert.Equal("ACCESS", kept.Errors.Single().Code);

            // With "U", the only request left is still handed out, though it is encrypted, so the
            // argument sets a preference rather than a filter.
            SubmissionMailRequest third = _submissions.AcquireEnqueuedSubmission("U");
            Assert.Equal("secure-new", third.MailId);
            // Still being processed: not handed out again, unless a new run finds it left behind.
            Assert.Null(_submissions.AcquireEnqueuedSubmission("E"));
            // The new manager uses the same data, so the record of what is being processed lives
            // in the manager instance, not in storage.
            Assert.Equal("secure-new", new SubmissionsManager(_data).AcquireEnqueuedSubmission("E").MailId);
            _submissions.ReleaseEnqueueSubmission(third);
            // The ERROR request kept earlier is not handed out again, so the queue is now empty.
            Assert.Null(_submissions.AcquireEnqueuedSubmission("E"));
        }

        [Fact]
        public void UpdateReplacesTheStoredRequestAndRefusesAnUnknownOne()
        {
            SubmissionMailRequest request = enqueue("draft", true, DateTime.Now);
            request.Status = "ERROR";
            request.AccessType = "5";
            request.Errors.Add(new MessageError("SUBMISSION", "failed"));
            // Update overwrites the status, AccessType and errors of the stored request.
            _submissions.UpdateSubmissionRequest(request);

            SubmissionMailRequest stored = _submissions.GetLastSubmissionByMailEntryId("draft");
            Assert.Equal("ERROR", stored.Status);
            Assert.Equal("5", stored.AccessType);
            Assert.Equal("failed", stored.Errors[0].Message);

            // An id that is not stored makes the update throw ArgumentException.
            Assert.Throws<ArgumentException>(() => _submissions.UpdateSubmissionRequest(new SubmissionMailRequest { Id = 999, MailId = "none" }));
        }
    }
}
