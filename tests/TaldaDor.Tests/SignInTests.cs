/*
 * Drives sign-in and sign-out of the default mailbox through ThisAddIn and its LoginDialog, as
 * xUnit tests that share the "service" collection fixture. The constructor makes sure the add-in
 * is loaded and starts a timer that records each message box's text in _messages and closes the
 * box, so tests can assert on what the user was told. Dispose undoes what a test left behind: it
 * unloads the extra domains, closes open login dialogs, ends the default mailbox's session and
 * logs out, so the next test starts signed out. Checks that a later start restores the session run
 * the add-in again in a separate AppDomain through NextStart, on a copy of outlook.db. stored()
 * reads the association straight from that database.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Controls;
using Xunit;
using static TaldaDor.Tests.Forms;

namespace TaldaDor.Tests
{
    /// <summary>
    /// Sign-in and sign-out of the default mailbox (alice) through ThisAddIn and its login dialog, driven as a user
    /// would (needs a display: xvfb-run).
    /// </summary>
    [Collection("service")]
    public class SignInTests : IDisposable
    {
        readonly ServiceFixture _service;
        /// <summary>
        /// Texts of the message boxes closed so far, in the order they showed up; tests use
        /// Single() on it to require exactly one box.
        /// </summary>
        readonly List<string> _messages = new List<string>();
        /// <summary>
        /// A Windows Forms timer raises Tick through the thread's message loop, so boxes are caught
        /// only while messages are being processed, as during Pump.
        /// </summary>
        readonly System.Windows.Forms.Timer _messageCloser = new System.Windows.Forms.Timer { Interval = 50 };
        // Under Mono no domain can be created once one was unloaded: they are unloaded together at the end.
        readonly List<AppDomain> _nextStarts = new List<AppDomain>();

        public SignInTests(ServiceFixture service)
        {
            _service = service;
            // Loads the add-in only on the first call in the run; later test instances reuse the
            // same host and the static ThisAddIn state.
            AddInHost.Start(service);
            // Message boxes are modal: read and closed as they show up.
            _messageCloser.Tick += (s, e) =>
            {
                // ToList takes a snapshot first, because closing a dialog changes
                // Application.OpenForms while it is being enumerated. Only visible boxes are
                // handled.
                foreach (MessageCommonDialog dialog in Application.OpenForms.OfType<MessageCommonDialog>().Where(f => f.Visible).ToList())
                {
                    _messages.Add(dialog.DialogContent);
                    dialog.Close();
                }
            };
            _messageCloser.Start();
        }

        public void Dispose()
        {
            _nextStarts.ForEach(AppDomain.Unload);
            _messageCloser.Dispose();
            foreach (LoginDialog dialog in Application.OpenForms.OfType<LoginDialog>().ToList())
                dialog.Close();
            // Logout alone leaves a Windows sign-in session in place, as the sign-out test shows,
            // so the session is closed directly first.
            ThisAddIn.SessionsManager.CloseSession(AddInHost.Alice);
            ThisAddIn.Logout();
        }

        /// <summary>
        /// Login returns with the dialog already open. Single() fails the test if zero or several
        /// login dialogs are open after it.
        /// </summary>
        static LoginDialog openDialog()
        {
            ThisAddIn.Login();
            return Application.OpenForms.OfType<LoginDialog>().Single();
        }

        /// <summary>Alice's stored association, read on a connection of its own that is closed at once.</summary>
        static AccountAssociation stored()
        {
            using (var connection = new SQLiteConnection($"DataSource=\"{Path.Combine(AddInHost.BasePath, "outlook.db")}\";"))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT DalvovioAccount, Token FROM AccountAssociation WHERE EMailAccount=@mail", connection))
                {
                    command.Parameters.AddWithValue("@mail", AddInHost.Alice);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // With no row the result is null. The licence test reads it with ?. for
                        // that reason, while the sign-out test expects the row to remain.
                        if (!reader.Read())
                            return null;
                        // The Token column holds the protected form of the token, so it is
                        // unprotected here to compare it with the session's token. A DBNull value
                        // is not a string and gives null. The DalvovioAccount column fills
                        // TaldaDorAccount.
                        return new AccountAssociation
                        {
                            TaldaDorAccount = reader["DalvovioAccount"] as string,
                            Token = reader["Token"] is string token ? TokenProtection.Unprotect(token) : null
                        };
                    }
                }
            }
        }

        /// <summary>A new base folder with a copy of the storage, for a start that leaves this one alone.</summary>
        static string copyOfStorage()
        {
            // Each call gets its own folder, with a name made from a new GUID in "N" form.
            string basePath = Path.Combine(Path.GetTempPath(), "taldador-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(basePath);
            File.Copy(Path.Combine(AddInHost.BasePath, "outlook.db"), Path.Combine(basePath, "outlook.db"));
            return basePath;
        }

        [Fact]
        public void SignInCreatesTheSessionAndTheStoredAssociationThatTheNextStartRestores()
        {
            LoginDialog dialog = openDialog();
            SignIn(dialog, AddInHost.Alice, "Alice2024!");

            // Pump's result is asserted, so a condition that never holds fails here instead of in
            // a later assertion.
            Assert.True(Pump(() => dialog.IsDisposed));
            SessionInfo session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            Assert.Equal(AddInHost.Alice, session.DalvovioAccount);
            AccountAssociation association = stored();
            Assert.Equal(AddInHost.Alice, association.TaldaDorAccount);
            Assert.Equal(session.Token, association.Token);
            Assert.False(ThisAddIn.IsLoginDialogVisible());

            bool logoutDisabled;
            // Without Windows sign-in, the next start restores the stored token itself, and
            // sign-out stays enabled.
            Assert.Equal(session.Token, nextStart("0", out logoutDisabled));
            Assert.False(logoutDisabled);
            // With Windows sign-in the default account's session is the Windows one at every start.
            Assert.NotEqual(session.Token, nextStart("1", out logoutDisabled));
            // The Windows sign-in session is marked so that it cannot be signed out.
            Assert.True(logoutDisabled);
        }

        /// <summary>The token of the default account's session after the add-in started again on a copy of the storage.</summary>
        string nextStart(string kerberosAuth, out bool logoutDisabled)
        {
            // A fresh domain gets its own copy of ThisAddIn's static state, so the add-in can
            // start again while the first instance keeps running here. ApplicationBase points the
            // domain at the test's folder so it can load the same assemblies.
            AppDomain next = AppDomain.CreateDomain("next start", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            _nextStarts.Add(next);
            // NextStart derives from MarshalByRefObject, so the result is a proxy: RestoredToken
            // runs inside the other domain, and its string and out value are marshalled back.
            NextStart start = (NextStart)next.CreateInstanceAndUnwrap(typeof(NextStart).Assembly.FullName, typeof(NextStart).FullName);
            // Each call works on a new copy of the storage. The second start in a test therefore
            // does not see what the first one wrote.
            return start.RestoredToken(_service.BaseAddress, copyOfStorage(), kerberosAuth, out logoutDisabled);
        }

        [Fact]
        public void OneTimeCodeIsAskedAndAWrongOneRefused()
        {
            LoginDialog dialog = openDialog();
            LoginPanelsContainer container = SignIn(dialog, AddInHost.Bob, "Bob2024!");
            // The container is disabled while a request is in flight, so waiting for Enabled as
            // well means the strong-auth view is ready for input.
            Assert.True(Pump(() => container.CurrentLoginView == LoginViewType.StrongAuth && container.Enabled));
            Assert.NotNull(_service.Server.LastOneTimeCode(AddInHost.Bob));

            TypeText(container.CurrentLoginControl, "ThoLevelCode", "000000");
            container.ConfirmButton.PerformClick();
            Assert.True(Pump(() => _messages.Count > 0 && container.Enabled));
            Assert.Equal(UIUtils.GetLocalizedLabel("error_strong_auth_failed"), _messages.Single());
            // A refused code leaves the default mailbox without a session.
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));

            TypeText(container.CurrentLoginControl, "ThoLevelCode", _service.Server.LastOneTimeCode(AddInHost.Bob));
            container.ConfirmButton.PerformClick();
            Assert.True(Pump(() => dialog.IsDisposed));
            // The default mailbox is signed in with the service account that was typed, which here
            // is not its own address.
            Assert.Equal(AddInHost.Bob, ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).DalvovioAccount);
        }

        [Fact]
        public void ForcedPasswordChangeSignsInWithTheNewPassword()
        {
            LoginDialog dialog = openDialog();
            LoginPanelsContainer container = SignIn(dialog, "dave@example.com", "Dave2024!");
            // This account must change its password before it may sign in.
            Assert.True(Pump(() => container.CurrentLoginView == LoginViewType.ChangePassword && container.Enabled));

            TypeText(container.CurrentLoginControl, "newPassword", "Dave2025!");
            TypeText(container.CurrentLoginControl, "passwordConfirm", "Dave2025!");
            container.ConfirmButton.PerformClick();
            Assert.True(Pump(() => dialog.IsDisposed));
            Assert.Equal("dave@example.com", ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).DalvovioAccount);
            // A separate proxy logs in with the new password, which confirms that the service
            // itself accepted the change.
            Assert.NotNull(new TaldaDor.Proxy.DalvovioRestApiProxy(_service.BaseAddress, ThisAddIn.WebApiKey)
                .Login(new TaldaDor.Proxy.Dto.Request.LoginRequest { Username = "dave@example.com", Password = "Dave2025!" }).Token);
        }

        [Fact]
        public void LicenceRefusalIsShownAndLeavesNoSession()
        {
            LoginDialog dialog = openDialog();
            LoginPanelsContainer container = SignIn(dialog, "carol@example.com", "Carol2024!");

            Assert.True(Pump(() => _messages.Count > 0 && container.Enabled));
            Assert.Equal(UIUtils.GetLocalizedLabel("error_license_required"), _messages.Single());
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
            // ?. because a refusal may leave no row at all or a row without a token; both pass.
            Assert.Null(stored()?.Token);
            // After a refusal the dialog stays open so the user can try again.
            Assert.False(dialog.IsDisposed);
        }

        [Fact]
        public void SignOutClearsSessionAndTokenButNotAWindowsSignIn()
        {
            LoginDialog dialog = openDialog();
            SignIn(dialog, AddInHost.Alice, "Alice2024!");
            Assert.True(Pump(() => dialog.IsDisposed));

            // Signed in, the dialog opens on the sign-out view.
            dialog = openDialog();
            // Panels comes from the Forms helpers imported at the top of the file.
            LoginPanelsContainer container = Panels(dialog);
            Assert.Equal(LoginViewType.Logout, container.CurrentLoginView);
            container.ConfirmButton.PerformClick();
            Assert.True(Pump(() => dialog.IsDisposed));
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
            // After sign-out the association row remains, but its token is cleared and the account
            // is inactive.
            Assert.Null(stored().Token);
            Assert.False(ThisAddIn.AccountsManager.GetAccount(AddInHost.Alice).Active);

            AccountAssociation alice = ThisAddIn.AccountsManager.GetAccount(AddInHost.Alice);
            // A Windows sign-in session, made directly without the dialog.
            ThisAddIn.SessionsManager.CreateSessionWithKerberosAuthentication(alice);
            ThisAddIn.Logout();
            Assert.NotNull(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));

            // Nor does the sign-out view (of a stored association that a start signed in with Windows), even when the
            // user agrees to leave queued mail behind.
            alice.Token = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice).Token;
            // The status is the one AcquireEnqueuedSubmission gives a request it hands out, so
            // this mail looks as if it is being sent.
            var queued = new SubmissionMailRequest
            {
                MailId = "queued", EmailAccount = AddInHost.Alice, DalvovioAccount = alice.TaldaDorAccount, AuthToken = "token",
                Encryption = true, Status = "DEQUEUD", CreationDate = DateTime.Now, AccessType = "0"
            };
            ThisAddIn.SubmissionsManager.AddSubmissionRequest(queued);
            // Stopped so the timer does not close the sign-out confirmation itself. The handler
            // given to WithDialogs answers it by clicking btnConfirm instead.
            _messageCloser.Stop();
            dialog = openDialog();
            container = Panels(dialog);
            bool completed = false;
            // The test waits for this event, not for the dialog to be disposed.
            container.LoginOperationCompleted += (s, a) => completed = true;
            WithDialogs(() =>
            {
                container.ConfirmAction();
                Assert.True(Pump(() => completed));
            }, form => Click(form, "btnConfirm"));
            // Released without an ERROR status, the request is deleted, as the queue tests show,
            // so it does not stay queued for later tests.
            ThisAddIn.SubmissionsManager.ReleaseEnqueueSubmission(queued);
            Assert.NotNull(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
        }

        [Fact]
        public void ALoginDialogReplacedOrClosedWhileSuspendedRunsItsCloseAction()
        {
            // Suspended by a composer, then replaced by the composer's own sign-in request.
            bool closed = false;
            ThisAddIn.Login();
            ThisAddIn.SuspendLoginDialog();
            ThisAddIn.Login(AddInHost.Alice, () => closed = true);
            // Filtered on Visible because the suspended dialog may still be among the open forms.
            Application.OpenForms.OfType<LoginDialog>().Single(f => f.Visible).Close();
            // Closing the replacing dialog ran the close action that was passed to Login with the
            // mailbox.
            Assert.True(closed);
            Assert.False(ThisAddIn.IsLoginDialogVisible());

            // The same rule is checked on the container by itself, without going through
            // ThisAddIn.
            var loginUI = new NotBlockingLoginUIContainer(false);
            closed = false;
            loginUI.OpenLoginDialog(null, () => closed = true);
            loginUI.SuspendLoginDialog();
            // Closing while suspended still runs the close action and clears the suspended state.
            loginUI.CloseLoginDialog();
            Assert.True(closed);
            Assert.False(loginUI.IsLoginDialogSuspended());
        }
    }

    /// <summary>
    /// The add-in started again, in its own application domain, on (a copy of) the storage of the first start.
    /// </summary>
    public class NextStart : MarshalByRefObject
    {
        public string RestoredToken(string url, string basePath, string kerberosAuth, out bool logoutDisabled)
        {
            // The add-in reads its settings from this key when it starts. It is the same key
            // AddInHost writes for the first start.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TaldaDor\Outlook Encryptor"))
            {
                // Kept so it can be put back after this start.
                object startupLogin = key.GetValue("StartupLogin");
                key.SetValue("Url", url);
                key.SetValue("StartupLogin", "0");
                key.SetValue("KerberosAuth", kerberosAuth);
                key.SetValue("extensionBasePath", basePath);
                new Microsoft.Office.Interop.Outlook.ApplicationClass(AddInHost.Alice, AddInHost.Bob).LoadAddIn(typeof(ThisAddIn));
                // The values are removed only once initialization has finished, so the add-in has
                // read them before they go.
                ThisAddIn.WaitInitialization();
                key.DeleteValue("extensionBasePath", false);
                key.DeleteValue("KerberosAuth", false);
                // Restores the earlier StartupLogin value, or removes it if there was none.
                if (startupLogin != null)
                    key.SetValue("StartupLogin", startupLogin);
                else
                    key.DeleteValue("StartupLogin", false);
            }
            // This reads the ThisAddIn of this domain, the one started just above.
            SessionInfo session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            // With no session, logoutDisabled is false and the returned token is null.
            logoutDisabled = session != null && session.LogoutDisabled;
            return session?.Token;
        }
    }
}
