using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Stub;
using Microsoft.Office.Tools.Outlook;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Encryptor;
using Xunit;
using static TaldaDor.Tests.Forms;

namespace TaldaDor.Tests
{
    /// <summary>
    /// Composer, readers, ribbons and ThisAddIn's handling of new inspectors, driven from the host's ribbons on the
    /// host and service stand-ins (needs a display: xvfb-run).
    /// </summary>
    [Collection("service")]
    public class RegionTests : IDisposable
    {
        /// <summary>
        /// Shared stub fixture of the "service" collection; supplies the base address and the
        /// one-time codes the stub server recorded.
        /// </summary>
        readonly ServiceFixture _service;
        /// <summary>
        /// Host started for this test instance; every explorer, inspector and folder lookup goes
        /// through it.
        /// </summary>
        readonly ApplicationClass _host;
        /// <summary>
        /// Captured when the instance is built, before any host window replaces the thread's
        /// context; Dispose restores it.
        /// </summary>
        readonly SynchronizationContext _context = SynchronizationContext.Current;

        /// <summary>
        /// xunit builds a new instance for every test, so the host is started and both accounts are
        /// signed in again before each one.
        /// </summary>
        public RegionTests(ServiceFixture service)
        {
            _service = service;
            // The encrypted reader's WebBrowser runs on the browser engine stand-in (stubs/WebBrowser).
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            _host = AddInHost.Start(service);
            // Both accounts get a session here, so tests that send or read need no sign-in of
            // their own; tests that log an account out on the service call signIn again to
            // continue.
            signIn(AddInHost.Alice, "Alice2024!");
            signIn(AddInHost.Bob, "Bob2024!");
        }

        public void Dispose()
        {
            // The host's windows install the WinForms context on the test thread; xunit needs its own back.
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        /// <summary>
        /// Logs in with the password alone. If that throws a WebException, it retries with the
        /// one-time code the stub server last recorded for the user. The token from either login is
        /// registered as the account's session in ThisAddIn.SessionsManager.
        /// </summary>
        void signIn(string user, string password)
        {
            var proxy = new DalvovioRestApiProxy(_service.BaseAddress, ThisAddIn.WebApiKey);
            string token;
            try
            {
                token = proxy.Login(new LoginRequest { Username = user, Password = password }).Token;
            }
            catch (WebException)
            {
                token = proxy.Login(new LoginRequest { Username = user, Password = password, OneTimePassword = _service.Server.LastOneTimeCode(user) }).Token;
            }
            ThisAddIn.SessionsManager.CreateSessionFromAccount(new AccountAssociation { EMailAccount = user, Token = token });
        }

        /// <summary>
        /// Single fails the test at once when no account, or more than one, has the given SMTP
        /// address.
        /// </summary>
        MAPIFolder folder(string account, OlDefaultFolders kind)
        {
            return _host.Session.Accounts.Cast<AccountObject>().Single(a => a.SmtpAddress == account).Store.GetDefaultFolder(kind);
        }

        /// <summary>
        /// Single also works as an assertion: it throws unless the add-in attached exactly one
        /// region of that type name to the inspector.
        /// </summary>
        IFormRegion region(InspectorWindow inspector, string typeName)
        {
            return inspector.FormRegionsOf(_host.AddIns.First().AddIn).Single(r => r.GetType().Name == typeName);
        }

        /// <summary>
        /// GetField returns null for an unknown field name, which makes GetValue throw; a wrong T
        /// gives an InvalidCastException. Either way the test fails at the lookup.
        /// </summary>
        static T member<T>(object region, string name)
        {
            return (T)region.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(region);
        }

        /// <summary>
        /// Selecting the account's inbox first makes the mainCompose button open a composer for
        /// that account.
        /// </summary>
        InspectorWindow compose(string account, string to, string subject, string body)
        {
            _host.Explorer.SelectFolder(folder(account, OlDefaultFolders.olFolderInbox));
            Assert.True(_host.Explorer.Ribbon.ClickControl("mainCompose"));
            var inspector = (InspectorWindow)_host.ActiveInspector();
            // The result is discarded; the call only asserts that the FormComposer region is
            // attached before the item's fields are filled.
            region(inspector, "FormComposer");
            inspector.Item.To = to;
            inspector.Item.Subject = subject;
            inspector.Item.HTMLBody = body;
            // The composer starts from the last used settings; every test starts from "login required".
            inspector.Ribbon.SelectItem("composeAccessType", 0);
            return inspector;
        }

        /// <summary>Sends from the composer's ribbon without the send-time options dialog.</summary>
        static void send(InspectorWindow composer)
        {
            // Turning this off keeps the options dialog from opening. The finally block sets it
            // back to true, not to its earlier value, even when the send throws.
            ThisAddIn.SettingsManager.InteractiveSendMode = false;
            try
            {
                Assert.False(composer.Ribbon.ExecuteCommand("SendDefault"));
            }
            finally
            {
                ThisAddIn.SettingsManager.InteractiveSendMode = true;
            }
        }

        /// <summary>Runs act and returns the mail it brings into the account's inbox.</summary>
        MailItemObject arrival(string account, Action act)
        {
            // Returns the last item in the inbox, on the basis that the new mail is appended. For
            // example, with 3 items before act, Pump runs until the count reaches 4, and the item
            // at index 3 is returned. A Pump that gives up returns false and fails the assertion.
            MAPIFolder inbox = folder(account, OlDefaultFolders.olFolderInbox);
            int before = inbox.Items.Count;
            act();
            Assert.True(Pump(() => inbox.Items.Count > before));
            return inbox.Items.Cast<MailItemObject>().Last();
        }

        /// <summary>Opens a received protected mail and waits for the encrypted reader to finish decrypting.</summary>
        InspectorWindow read(MailItemObject mail, out IFormRegion reader)
        {
            // Display(false) opens the window without blocking, so the new window becomes
            // ActiveInspector.
            mail.Display(false);
            var inspector = (InspectorWindow)_host.ActiveInspector();
            reader = region(inspector, "FormReaderEncryptedEmail");
            // Copied into a local because C# lambdas cannot capture an out parameter.
            IFormRegion shown = reader;
            // Both conditions must hold: the private completion flag, and a status that no longer
            // mentions decrypting. The test then never reads the subject, body or status
            // mid-decryption.
            Assert.True(Pump(() => member<bool>(shown, "_decryptCompleted") && !member<Control>(shown, "labelStatus").Text.Contains("decrypting")));
            return inspector;
        }

        /// <summary>Runs act while the host has no account for the mailbox: its store is one that no account delivers to.</summary>
        void withoutAccount(string account, Action act)
        {
            // The session's private AccountList is edited in place. The account is put back at its
            // old index in the finally block, so the list is restored exactly even when act
            // throws.
            var accounts = (List<AccountObject>)_host.Session.GetType().GetField("AccountList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_host.Session);
            AccountObject removed = accounts.Single(a => a.SmtpAddress == account);
            int index = accounts.IndexOf(removed);
            accounts.Remove(removed);
            try
            {
                act();
            }
            finally
            {
                accounts.Insert(index, removed);
            }
        }

        /// <summary>
        /// The out overload yields the service message id embedded in the HTML body. The non-null
        /// check asserts that the body carries the access marker.
        /// </summary>
        static long messageId(MailItemObject mail)
        {
            long id;
            Assert.NotNull(Utils.extractMailAccessFromBody(mail.HTMLBody, out id));
            return id;
        }

        [Fact]
        public void EncryptedMailComposedAndSentArrivesInTheOtherInboxReadsBackDecryptedAndItsReplyCarriesItsId()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Quarterly figures", "<html><body>The numbers are fine.</body></html>");
            MailItemObject mail = arrival(AddInHost.Bob, () => send(composer));
            // The received body must not hold the plain text, only the protected form.
            Assert.DoesNotContain("The numbers are fine.", mail.HTMLBody);
            // Access type index 0, chosen in compose, shows up as the PRIVATE marker.
            Assert.Equal("PRIVATE", Utils.extractMailAccessFromBody(mail.HTMLBody));
            // A protected send leaves no copy of the message in the sender's Drafts folder.
            Assert.DoesNotContain(folder(AddInHost.Alice, OlDefaultFolders.olFolderDrafts).Items.Cast<MailItemObject>(), m => m.Subject == "Quarterly figures");

            IFormRegion reader;
            InspectorWindow readerWindow = read(mail, out reader);
            Assert.Equal("Quarterly figures", member<Control>(reader, "lblSubjectValue").Text);
            Assert.Contains("The numbers are fine.", member<WebBrowser>(reader, "message").DocumentText);
            Assert.Equal("TaldaDor encrypted e-mail", member<Control>(reader, "labelStatus").Text);

            // Replying from the reader window opens a new composer, which becomes the active
            // inspector.
            Assert.False(readerWindow.Ribbon.ExecuteCommand("Reply"));
            var reply = (InspectorWindow)_host.ActiveInspector();
            region(reply, "FormComposer");
            Assert.Equal(AddInHost.Alice, reply.Item.To);
            // The reply quotes the decrypted text, not the protected body that arrived.
            Assert.Contains("The numbers are fine.", reply.Item.HTMLBody);
            reply.Ribbon.SelectItem("composeAccessType", 0);
            MailItemObject answer = arrival(AddInHost.Alice, () => send(reply));
            // Queried with the replying account's session. The service links the answer to the
            // original through ReplyFrom, so both ids come from the body markers.
            var proxy = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).CreateProxy();
            Assert.Equal(messageId(mail), proxy.GetMessageInfo(messageId(answer)).ReplyFrom);
        }
        [Fact]
        public void MailComposedInOneMailboxIsSentFromTheAccountChosenInItsFromField()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Alice, "From the other box", "<html><body>Sent as Bob</body></html>");
            // Changing the From selection raises a form, which the handler confirms with
            // btnConfirm.
            WithDialogs(() => Find<ComboBox>(composer, "from").SelectedItem = AddInHost.Bob, form => Click(form, "btnConfirm"));
            composer.Ribbon.SelectItem("composeAccessType", 0);
            // Composed in the first mailbox and addressed to it, yet the mail must arrive from the
            // second account, both in the header and in the service's record.
            MailItemObject mail = arrival(AddInHost.Alice, () => send(composer));
            Assert.Equal(AddInHost.Bob, mail.SenderEmailAddress);
            var proxy = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).CreateProxy();
            Assert.Equal(AddInHost.Bob, proxy.GetMessageInfo(messageId(mail)).Sender.Email);
        }

        [Fact]
        public void PlainReaderShowsTheSentTime()
        {
            // The item is created in Drafts and sent with SendItem, which bypasses the add-in's
            // composer ribbon.
            var plain = (MailItemObject)folder(AddInHost.Alice, OlDefaultFolders.olFolderDrafts).Items.Add(OlItemType.olMailItem);
            plain.To = AddInHost.Bob;
            plain.Subject = "Plain note";
            MailItemObject mail = arrival(AddInHost.Bob, plain.SendItem);
            // The setting is on only while the window opens, long enough for the unencrypted
            // reader region to be created. It goes back off in the finally block.
            ThisAddIn.SettingsManager.ShowCustomViewUnencryptedEmail = true;
            try
            {
                mail.Display(false);
            }
            finally
            {
                ThisAddIn.SettingsManager.ShowCustomViewUnencryptedEmail = false;
            }
            IFormRegion reader = region((InspectorWindow)_host.ActiveInspector(), "FormReaderUnencryptedEmail");
            // The "g" format is the current culture's short date and short time, so both sides
            // format SentOn the same way.
            Assert.Equal(mail.SentOn.ToString("g"), (string)member<OlkTextBox>(reader, "olkTextBox1").Value);
            // A mail of a store that no account delivers to is no draft.
            withoutAccount(AddInHost.Bob, () => Assert.False(OutlookHelpers.IsDraftEmail(mail)));
        }

        [Fact]
        public void FileAttachedInThePlainComposerTravelsWithTheMail()
        {
            var plain = (MailItemObject)folder(AddInHost.Alice, OlDefaultFolders.olFolderDrafts).Items.Add(OlItemType.olMailItem);
            plain.To = AddInHost.Bob;
            plain.Subject = "Plain with a file";
            plain.Display(false);
            // Asserts that FormComposer is attached to the plain draft before the file is added
            // through the item.
            region((InspectorWindow)_host.ActiveInspector(), "FormComposer");
            string path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(path, "plain data");
            plain.Attachments.Add(path, null);
            MailItemObject mail = arrival(AddInHost.Bob, plain.SendItem);
            Assert.Equal(1, mail.Attachments.Count);
        }

        [Fact]
        public void PublicMessageReadsWithThePublicTokenWhilePrivateOnesNeedAValidSession()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Public notice", "<html><body>Readable without sign-in</body></html>");
            // The composeTemplate button opens MessageSecurityOptionsDialog. The handler sets its
            // level to NoLogin directly and confirms.
            WithDialogs(() => Assert.True(composer.Ribbon.ClickControl("composeTemplate")), form =>
            {
                ((MessageSecurityOptionsDialog)form).CurrentAccessLevel = TaldaDor.Proxy.Dto.Enums.ShareAccessType.NoLogin;
                Click(form, "btnConfirm");
            });
            // The ribbon's drop-down shows the level chosen in the options dialog.
            Assert.Equal("No login", Tree(composer.Ribbon).OfType<ComboBox>().Single(c => c.Items.Contains("No login")).Text);
            MailItemObject publicMail = arrival(AddInHost.Bob, () => send(composer));
            // The second composer starts again from index 0, so this one is PRIVATE.
            InspectorWindow privateComposer = compose(AddInHost.Alice, AddInHost.Bob, "Private notice", "<html><body>Only with a session</body></html>");
            MailItemObject privateMail = arrival(AddInHost.Bob, () => send(privateComposer));
            Assert.Equal("PUBLIC", Utils.extractMailAccessFromBody(publicMail.HTMLBody));
            Assert.Equal("PRIVATE", Utils.extractMailAccessFromBody(privateMail.HTMLBody));

            // Logs the receiving account out on the service without signing it in again. The
            // public mail must still decrypt, and the private one must fail.
            ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Bob).CreateProxy().Logout();

            IFormRegion reader;
            read(publicMail, out reader);
            Assert.Equal("Public notice", member<Control>(reader, "lblSubjectValue").Text);
            Assert.Contains("Readable without sign-in", member<WebBrowser>(reader, "message").DocumentText);
            // The out variable is reused, so from here on reader is the region of the private
            // mail.
            InspectorWindow failed = read(privateMail, out reader);
            Assert.Equal("TaldaDor e-mail with errors - click for details", member<Control>(reader, "labelStatus").Text);
            Assert.DoesNotContain("Only with a session", member<WebBrowser>(reader, "message").DocumentText);
            // The mail that could not be read is forwarded as it arrived.
            Assert.False(failed.Ribbon.ExecuteCommand("Forward"));
            var forward = (InspectorWindow)_host.ActiveInspector();
            region(forward, "FormComposer");
            // The forwarded item carries the same message id, so the body marker is copied
            // unchanged.
            Assert.Equal(messageId(privateMail), messageId(forward.Item));
        }

        [Fact]
        public void FailedSendLeavesTheWarningMailAndTheErrorListOnTheReopenedDraft()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Budget", "<html><body>Numbers</body></html>");
            // The service refuses the sender's token once the user has confirmed the send-time options.
            ThisAddIn.SettingsManager.InteractiveSendMode = true;
            MailItemObject warning = arrival(AddInHost.Alice, () => WithDialogs(() => Assert.False(composer.Ribbon.ExecuteCommand("SendDefault")), form =>
            {
                // Only the options dialog is acted on. The sender logs out before confirming, so
                // the submission fails on the service side.
                if (form.GetType().Name == "MessageSecurityOptionsDialog")
                {
                    ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).CreateProxy().Logout();
                    Click(form, "btnConfirm");
                }
            }));
            // The warning mail arrives in the sender's own inbox and quotes the failed subject in
            // its body.
            Assert.Contains("could not be sent", warning.Subject);
            Assert.Contains("Budget", warning.HTMLBody);

            // Single asserts that exactly one draft with this subject is left after the failure.
            MailItemObject draft = folder(AddInHost.Alice, OlDefaultFolders.olFolderDrafts).Items.Cast<MailItemObject>().Single(m => m.Subject == "Budget");
            // The worker stores the failure once the warning mail has gone.
            string queueId = Utils.GetMailPropertyValue(draft, "DRAFTGUID");
            Assert.True(Pump(() => ThisAddIn.SubmissionsManager.GetLastSubmissionByMailEntryId(queueId).Status == "ERROR"));
            // Opening the failed draft raises a form, which is confirmed before the composer
            // region is read.
            WithDialogs(() => draft.Display(false), form => Click(form, "btnConfirm"));
            IFormRegion reopened = region((InspectorWindow)_host.ActiveInspector(), "FormComposer");
            // In this composer the status is a Forms 2.0 Label read through Caption, unlike the
            // readers' WinForms labels read through Text.
            Assert.Equal("TaldaDor e-mail with errors - click for details", member<Microsoft.Vbe.Interop.Forms.Label>(reopened, "labelStatus").Caption);
            Assert.Equal("ACCESS", member<List<MessageError>>(reopened, "_errors").Single().Code);

            // Sent again after a new sign-in, the new request takes the place of the failed one.
            long failed = ThisAddIn.SubmissionsManager.GetLastSubmissionByMailEntryId(queueId).Id;
            signIn(AddInHost.Alice, "Alice2024!");
            // The active inspector is still the reopened draft, so this resends the same message.
            arrival(AddInHost.Bob, () => send((InspectorWindow)_host.ActiveInspector()));
            Assert.False(ThisAddIn.SubmissionsManager.SubmissionExists(failed));
        }

        [Fact]
        public void SendWithATokenTheServerNoLongerAcceptsAsksForANewSignInFirst()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Minutes", "<html><body>Held back until signed in</body></html>");
            ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).CreateProxy().Logout();
            // With the token rejected, the send drops the account's session and stores no
            // DRAFTGUID on the item.
            send(composer);
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
            Assert.Null(Utils.GetMailPropertyValue(composer.Item, "DRAFTGUID"));

            // Single asserts that the failed send opened exactly one sign-in dialog.
            LoginDialog dialog = System.Windows.Forms.Application.OpenForms.OfType<LoginDialog>().Single();
            SignIn(dialog, AddInHost.Alice, "Alice2024!");
            // The dialog being disposed is the sign that sign-in finished. Only then does the same
            // composer send successfully.
            Assert.True(Pump(() => dialog.IsDisposed));
            arrival(AddInHost.Bob, () => send(composer));
        }

        [Fact]
        public void StoredFileChosenInTheFileSelectorTravelsWithTheMessage()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Report", "<html><body>See the file</body></html>");
            WithDialogs(() => Assert.True(composer.Ribbon.ClickControl("composeAddResource")), form =>
            {
                var grid = (DataGridView)form.Controls.Find("fileListView", true).Single();
                // Cleared first so that the report.pdf row is the only selected one, whatever the
                // grid selected when it opened.
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["NameColumn"].Value == "report.pdf").Selected = true;
                Click(form, "btnOk");
            });
            IFormRegion composerRegion = region(composer, "FormComposer");
            // The composer keeps the stub's id for the chosen file as a string in ObjectReference;
            // the reader sees the same id as a number on the decrypted attachment.
            Assert.Equal("5001", member<List<TaldaDor.Proxy.Dto.Commons.ObjectReference>>(composerRegion, "_resources").Single().id);
            MailItemObject mail = arrival(AddInHost.Bob, () => send(composer));

            IFormRegion reader;
            read(mail, out reader);
            Assert.Equal(5001, member<TaldaDor.Proxy.Dto.Response.ReceivedMessage>(reader, "_decryptedMessage").Attachments.Single().Id);

            // A folder that the service does not know comes back as an error.
            var provider = new TaldaDorFolderItemsProvider(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
            // The return value is not used; the outcome is read back through LastResult.
            provider.RetrieveItems(new FolderItemReference("7777", "", ""));
            Assert.Equal("GENERIC", provider.LastResult().ErrorCode);
        }

        [Fact]
        public void MessageWithAPersonalKeyReadsBackOnceTheKeyIsTypedAtThePrompt()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Salaries", "<html><body>Only with the key</body></html>");
            WithDialogs(() => Assert.True(composer.Ribbon.ClickControl("composePersonalKey")), form =>
            {
                TypeText(form, "PrivateKey", "Key12345");
                TypeText(form, "PrivateKeyConfirm", "Key12345");
                TypeText(form, "PrivateKeyHint", "my hint");
                Click(form, "btnConfirm");
            });
            // The toggle stays pressed after confirming, which shows the personal key is set on
            // this composer.
            Assert.True(composer.Ribbon.IsPressed("composePersonalKey"));
            MailItemObject mail = arrival(AddInHost.Bob, () => send(composer));

            // The reader asks on a worker thread; a wrong key asks again.
            var typed = new Queue<string>(new[] { "Wrong1234", "Key12345" });
            var hints = new List<string>();
            IFormRegion reader = null;
            WithDialogs(() => { IFormRegion shown; read(mail, out shown); reader = shown; }, form =>
            {
                hints.Add(Find<Label>(form, "lblHint").Text);
                // Every prompt takes the next key from the queue. A third prompt would make
                // Dequeue throw on the empty queue and fail the test.
                Find<TextBox>(form, "txtPersonalKey").Text = typed.Dequeue();
                Click(form, "btnConfirm");
            });
            // Exactly two prompts, the wrong key and then the right one, and each shows the hint
            // typed at compose time.
            Assert.Equal(new[] { "Hint: my hint", "Hint: my hint" }, hints);
            Assert.Equal("Salaries", member<Control>(reader, "lblSubjectValue").Text);
            Assert.Contains("Only with the key", member<WebBrowser>(reader, "message").DocumentText);
        }

        [Fact]
        public void ExpiredMessageIsHiddenInTheReader()
        {
            InspectorWindow composer = compose(AddInHost.Alice, AddInHost.Bob, "Flash offer", "<html><body>Gone in a minute</body></html>");
            WithDialogs(() => Assert.True(composer.Ribbon.ClickControl("composeTemplate")), form =>
            {
                // The handler is called for the options dialog and again for the template-options
                // form opened by btnTemplateOptions. The return keeps the options-dialog branch
                // away from the expiry steps below.
                if (form is MessageSecurityOptionsDialog)
                {
                    Click(form, "btnTemplateOptions");
                    Click(form, "btnConfirm");
                    return;
                }
                ClickLabel(form, "lblShowAllOptions");
                // Single asserts exactly one option control with id "expiry" among all the form's
                // descendants.
                var expiry = Tree(form).OfType<TemplateOptionControl>().Single(r => r.TemplateOption.Id == "expiry");
                expiry.Selected = true;
                expiry.ShowCustomProperties();
                Find<RadioButton>(expiry, "rdoPeriod").Checked = true;
                Find<TextBox>(expiry, "txtPeriodValue").Text = "1";
                Find<ComboBox>(expiry, "cmbPeriodType").SelectedIndex = 0;
                Click(form, "btnConfirm");
            });
            composer.Ribbon.SelectItem("composeAccessType", 0);
            // The one-minute template must not become the next composers' last used settings.
            bool useLast = ThisAddIn.SettingsManager.UseLastMessageSettings;
            ThisAddIn.SettingsManager.UseLastMessageSettings = false;
            MailItemObject mail;
            try
            {
                mail = arrival(AddInHost.Bob, () => send(composer));
            }
            finally
            {
                ThisAddIn.SettingsManager.UseLastMessageSettings = useLast;
            }

            IFormRegion reader;
            read(mail, out reader);
            // The content is shown at first; expiry only removes it later while the reader stays
            // open.
            Assert.Contains("Gone in a minute", member<WebBrowser>(reader, "message").DocumentText);
            // Pump gets a limit of 90 here, where the other calls use its default, so the wait can
            // cover the expiry period.
            Assert.True(Pump(() => member<Control>(reader, "labelStatus").Text == "TaldaDor encrypted e-mail - expired", 90));
            Assert.DoesNotContain("Gone in a minute", member<WebBrowser>(reader, "message").DocumentText);
            // The reader keeps its errors in _errorMessages, where the composer uses _errors.
            Assert.Equal("ACCESS", member<List<MessageError>>(reader, "_errorMessages").Single().Code);
        }
    }
}
