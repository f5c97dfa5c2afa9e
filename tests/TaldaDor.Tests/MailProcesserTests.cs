/*
 * Exercises the add-in's queued sending from end to end. Most tests save a draft in alice's
 * mailbox tagged with a fresh queue id, hand the submission manager a request naming that id, and
 * then poll a mailbox folder until the send worker's result shows up there. The constructor starts
 * the add-in host against the shared service fixture, so ThisAddIn's managers are ready before any
 * test body runs. The mailboxes outlive single tests, so each test picks out its own mail by a
 * unique subject or by a snapshot of the folder taken beforehand.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Engine;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// Queued requests sent by the add-in's send worker (MailProcesser) from alice's drafts to bob, through the host
    /// and the service stand-ins.
    /// </summary>
    [Collection("service")]
    public class MailProcesserTests
    {
        readonly ServiceFixture _service;

        public MailProcesserTests(ServiceFixture service)
        {
            _service = service;
            // xUnit builds a new instance of the class for each test, so this runs before every
            // test.
            AddInHost.Start(service);
        }

        /// <summary>
        /// Alice's token is fetched first because the request carries it and, when encrypting, the
        /// template is looked up with it.
        /// </summary>
        string enqueue(bool encryption)
        {
            string token = new DalvovioRestApiProxy(_service.BaseAddress, ThisAddIn.WebApiKey).Login(new LoginRequest { Username = AddInHost.Alice, Password = "Alice2024!" }).Token;
            // A GUID in the subject lets the unencrypted test tell its mail apart from those of
            // earlier runs.
            string subject = "Quarterly figures " + Guid.NewGuid().ToString("N");
            string queueId = QueueItemIdUtils.GenerateMailItemQueueId(AddInHost.Alice);
            MailItem mail = OutlookHelpers.CreateMailItem(AddInHost.Alice);
            mail.To = AddInHost.Bob;
            mail.Subject = subject;
            mail.HTMLBody = "<html><body>The figures are attached.</body></html>";
            // The draft gets the same queue id that the request carries as MailId, so the request
            // and the draft refer to one another.
            Utils.SetMailPropertyValue(mail, "DRAFTGUID", queueId);
            mail.Save();

            SubmissionMailRequest request = new SubmissionMailRequest
            {
                MailId = queueId, EmailAccount = AddInHost.Alice, DalvovioAccount = AddInHost.Alice, AuthToken = token,
                Encryption = encryption, Status = "ENQUEUED", CreationDate = DateTime.Now
            };
            request.AccessType = "0";
            // Only encrypted requests get a template: the first message template of a temporary
            // session built from the token.
            if (encryption)
                request.Template = ThisAddIn.SessionsManager.CreateTemporarySessionFromToken(token, AddInHost.Alice).MessageTemplates.First();
            ThisAddIn.SubmissionsManager.AddSubmissionRequest(request);
            return subject;
        }

        static MailItem[] items(string account, OlDefaultFolders folder)
        {
            // OfType drops folder items that are not MailItem, and ToArray takes a snapshot that
            // callers can compare against later.
            return OutlookHelpers.GetOutlookAccount(account).DeliveryStore.GetDefaultFolder(folder).Items.OfType<MailItem>().ToArray();
        }

        /// <summary>The first item of the folder that matches, waiting for the send worker up to 20 seconds.</summary>
        static MailItem arrived(string account, OlDefaultFolders folder, Func<MailItem, bool> match)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                // An InvalidOperationException while reading the folder counts as not found yet,
                // so the loop waits 100 ms and tries again; after 20 seconds it returns null, and
                // the caller's Assert.NotNull then fails.
                try
                {
                    MailItem found = items(account, folder).FirstOrDefault(match);
                    if (found != null)
                        return found;
                }
                catch (InvalidOperationException)
                {
                }
                Thread.Sleep(100);
            }
            return null;
        }

        [Fact]
        public void QueuedEncryptedMailLeavesWithTheServiceNoticeInsteadOfItsContent()
        {
            // The notice arrives with the service's own subject, not the draft's, so new mail is
            // picked out against this snapshot and by the DALVOVIO-MESSAGE marker in the body.
            MailItem[] before = items(AddInHost.Bob, OlDefaultFolders.olFolderInbox);
            enqueue(true);

            MailItem received = arrived(AddInHost.Bob, OlDefaultFolders.olFolderInbox, x => !before.Contains(x) && x.HTMLBody.Contains("DALVOVIO-MESSAGE"));
            Assert.NotNull(received);
            Assert.Equal("Alice Doe sent you a protected message", received.Subject);
            Assert.DoesNotContain("The figures", received.HTMLBody);
            Assert.Equal("PRIVATE", Utils.extractMailAccessFromBody(received.HTMLBody));
            // Alice's sent copy must hold exactly the body bob received, which is the notice and
            // not the draft.
            Assert.NotNull(arrived(AddInHost.Alice, OlDefaultFolders.olFolderSentMail, x => x.HTMLBody == received.HTMLBody));
        }

        [Fact]
        public void QueuedUnencryptedMailLeavesAsWritten()
        {
            string subject = enqueue(false);

            MailItem received = arrived(AddInHost.Bob, OlDefaultFolders.olFolderInbox, x => x.Subject == subject);
            Assert.NotNull(received);
            Assert.Contains("The figures are attached.", received.HTMLBody);
        }

        [Fact]
        public void RequestWhoseMailCannotBeLookedUpFailsWithAWarningMail()
        {
            MailItem[] before = items(AddInHost.Alice, OlDefaultFolders.olFolderInbox);
            SubmissionMailRequest request = new SubmissionMailRequest
            {
                MailId = "not a queue id", EmailAccount = AddInHost.Alice, DalvovioAccount = AddInHost.Alice,
                Encryption = true, Status = "ENQUEUED", CreationDate = DateTime.Now
            };

            // The worker method is called directly and synchronously with an id that matches no
            // draft; it returns false, records one EXCEPTION error and mails alice a warning.
            Assert.False(new MailProcesser(ThisAddIn.SessionsManager).SendEncryptedMail(request));
            Assert.Equal("EXCEPTION", request.Errors.Single().Code);
            Assert.NotNull(arrived(AddInHost.Alice, OlDefaultFolders.olFolderInbox, x => !before.Contains(x) && x.Subject.Contains("could not be sent")));
        }

        [Fact]
        public void EmbeddedLogoBecomesAnInlineAttachmentAndLeavesNoTemporaryFile()
        {
            MailItem mail = OutlookHelpers.CreateMailItem(AddInHost.Alice);
            mail.HTMLBody = "<html><body><img src=\"data:image/png;base64,iVBORw0KGgo=\"></body></html>";

            new MailCustomizationProvider().CustomizeEmail(mail);

            // The data URI is swapped for a cid reference, and one attachment is added in its
            // place.
            Assert.Equal("<html><body><img src=\"cid:customLogoCid.png\"></body></html>", mail.HTMLBody);
            // The attachment's file name is checked in the temp folder both with and without its
            // extension.
            string written = Path.Combine(Path.GetTempPath(), mail.Attachments.Cast<Attachment>().Single().FileName);
            Assert.False(File.Exists(written));
            Assert.False(File.Exists(Path.ChangeExtension(written, null)));
        }
    }
}
