/*
 * Starts the Outlook add-in and keeps its shared services in static members. Startup runs on the
 * UI thread: it reads settings and sets up logging and localisation. It prepares the SQLite
 * storage, builds the managers, each with its own data access to that file, starts the sending
 * worker and hooks new inspectors. Network work then goes to initialize on a pool thread, which
 * checks the server version, restores sessions and runs the startup login. onNewInspector chooses
 * the form class of each opened mail item, and Login and Logout act on the shared login UI and
 * session data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using NLog.Config;
using NLog.Targets;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Engine;
using TaldaDor.SecureOutlook.Managers;
using TaldaDor.SecureOutlook.Properties;
using TaldaDor.SecureOutlook.Workers;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TaldaDor.SecureOutlook
{
    public partial class ThisAddIn
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Manual reset: once set it stays set, so every later IsInitialized or WaitInitialization
        /// returns at once.
        /// </summary>
        private static ManualResetEvent _initialized = new ManualResetEvent(false);
        private static OutlookWorker _worker;
        private static NotBlockingLoginUIContainer _loginUI;
        private static SynchronizationContext _uiContext;

        public static Outlook.Application OutlookApplication { get; private set; }
        public static SettingsManager SettingsManager { get; private set; }
        public static SessionsManager SessionsManager { get; private set; }
        public static AccountsManager AccountsManager { get; private set; }
        public static SubmissionsManager SubmissionsManager { get; private set; }
        public static DecryptionManager DecryptionsManager { get; private set; }
        public static ExpirationsManager ExpirationsManager { get; private set; }
        public static PersonalConfigurationRegistry ConfigurationsRegistry { get; private set; }
        public static ServerCompatibility Compatibility { get; private set; }
        public static string DefaultAccount { get; private set; }
        public static string CurrentLocalization { get; private set; }

        public static string WebApiEndPoint
        {
            get { return SettingsManager.WebApiEndPoint; }
        }

        public static string WebApiKey
        {
            get { return SettingsManager.WebApiKey; }
        }

        public static bool IsInitialized()
        {
            // A zero timeout only polls the event and never blocks.
            return _initialized.WaitOne(0);
        }

        public static void WaitInitialization()
        {
            // Blocks the caller until initialize has finished, whether it succeeded or failed.
            _initialized.WaitOne();
        }

        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            OutlookApplication = this.Application;
            // Settings are created first because the base path, the log levels, the localisation
            // and the default account all read them.
            SettingsManager = new SettingsManager();
            string basePath = getBasePath();
            // Logging is configured before the first log call, so the startup lines reach the
            // file.
            configureLog(Path.Combine(basePath, "Logs"));
            log.Info("Add-in starting, version {0}", typeof(ThisAddIn).Assembly.GetName().Version);

            // An empty Localization setting falls back to the Outlook UI language, and to "EN"
            // when that is null.
            CurrentLocalization = SettingsManager.Localization != "" ? SettingsManager.Localization : (OutlookHelpers.GetOutlookUILanguageCode() ?? "EN");
            UIUtils.SetApplicationLocalization(CurrentLocalization);
            // An empty ForceToSingleAccount setting makes the current Outlook user's address the
            // default account.
            DefaultAccount = SettingsManager.ForceToSingleAccount != "" ? SettingsManager.ForceToSingleAccount : OutlookApplication.Session.CurrentUser.Address;

            // Each manager locks only itself and runs on threads of its own (the send worker, decryptions, the
            // UI), so each gets a connection of its own: a shared one shares its open transaction.
            string storagePath = prepareStorage(Path.Combine(basePath, "outlook.db"));
            // prepareStorage has already run, so every data access opens a file at the current
            // storage version.
            AccountsManager = new AccountsManager(new SqlLiteDataAccess(storagePath));
            SessionsManager = new SessionsManager(new SqlLiteDataAccess(storagePath));
            SubmissionsManager = new SubmissionsManager(new SqlLiteDataAccess(storagePath));
            DecryptionsManager = new DecryptionManager(new SqlLiteDataAccess(storagePath));
            ExpirationsManager = new ExpirationsManager();
            ConfigurationsRegistry = new PersonalConfigurationRegistry(new SqlLiteDataAccess(storagePath));
            // Only the registry value "1" turns multi-account mode on; a missing value reads as
            // "0".
            _loginUI = new NotBlockingLoginUIContainer(RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "1");
            // Created here on the UI thread, so startupLogin, which runs on a pool thread, can
            // post work back to it.
            _uiContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();

            // WorkerSupportsCancellation must be true because Shutdown calls CancelAsync, which
            // throws on a worker that does not support cancellation.
            _worker = new OutlookWorker(new MailQueue(SubmissionsManager), new MailProcesser(SessionsManager), new MailInspector(), SettingsManager.PriorityMessageTypeOnSend) { WorkerSupportsCancellation = true };
            _worker.RunWorkerAsync();

            // The Inspectors collection is kept in a field: a COM wrapper held only by a local can
            // be collected, and its event would stop firing.
            _inspectors = OutlookApplication.Inspectors;
            _inspectors.NewInspector += onNewInspector;

            // Not awaited, so Startup returns at once and Outlook is usable before the server
            // answers.
            Task.Run(() => initialize());
            log.Info("Add-in started, default account {0}", DefaultAccount);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            log.Info("Add-in shutting down");
            // Null when Startup failed before the worker was created.
            if (_worker != null)
                _worker.CancelAsync();
            // Writes any buffered log entries before Outlook exits.
            LogManager.Flush();
        }

        /// <summary>
        /// Runs off the UI thread: the server's version and the stored sessions need the network.
        /// </summary>
        private void initialize()
        {
            try
            {
                // If the version check throws, Compatibility stays null and sessions are neither
                // restored nor logged in; the error is only logged.
                AppVersion version = new DalvovioRestApiProxy(WebApiEndPoint, WebApiKey).CheckVersion();
                // A CurrentProtocolVersion setting of 0 or more overrides the protocol version the
                // server gives for Outlook; a negative value such as -1 keeps the server's.
                Compatibility = new ServerCompatibility(version.ServerVer, SettingsManager.CurrentProtocolVersion >= 0 ? SettingsManager.CurrentProtocolVersion : version.Outlook);
                log.LogServerCompatibility(Compatibility);

                restoreSessions();
                startupLogin();
            }
            catch (Exception ex)
            {
                log.Error(ex, "Initialization failed");
            }
            finally
            {
                // Set in finally, so threads waiting in WaitInitialization are released even after
                // a failure.
                _initialized.Set();
                log.Info("Initialization completed");
            }
        }

        private void restoreSessions()
        {
            // Only accounts with a stored token are restored. Each has its own try, so one failing
            // account does not stop the others.
            foreach (AccountAssociation account in AccountsManager.GetAccounts().Where(x => x.Token != null))
            {
                try
                {
                    // Looks for an already built session signed in to the same TaldaDor account;
                    // FirstOrDefault stops reading sessions at the first match.
                    SessionInfo session = SessionsManager.GetSessionAccounts().Select(x => SessionsManager.GetSession(x))
                                                         .FirstOrDefault(x => x.DalvovioAccount == account.TaldaDorAccount);
                    if (session != null)
                    {
                        SessionsManager.CreateSessionFromSession(account, session);
                    }
                    else
                    {
                        // Without such a session, one is built from the stored account and then
                        // validated with the server.
                        SessionsManager.CreateSessionFromAccount(account, true);
                        SessionsManager.ValidateSession(account.EMailAccount);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Session of {0} not restored", account.EMailAccount);
                }
            }
        }

        private static string getBasePath()
        {
            string basePath = SettingsManager.ExtensionBasePath;
            // An empty ExtensionBasePath setting falls back to
            // LocalApplicationData\TaldaDor\Outlook Encryptor.
            if (basePath == "")
                basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaldaDor", "Outlook Encryptor");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(basePath);
            return basePath;
        }

        private static void configureLog(string logPath)
        {
            LoggingConfiguration config = new LoggingConfiguration();
            // The log file is archived daily and the setting caps how many archives are kept. The
            // layout carries the thread id because the managers log from several threads.
            FileTarget file = new FileTarget("file")
            {
                FileName = Path.Combine(logPath, "TaldaDor.SecureOutlook.log"),
                ArchiveEvery = FileArchivePeriod.Day,
                MaxArchiveFiles = SettingsManager.MaxLogArchiveFiles,
                Layout = "${longdate} ${level:uppercase=true} [${threadid}] ${logger} ${message} ${exception:format=tostring}"
            };
            // Only levels between the two settings, inclusive, are written.
            config.AddRule(SettingsManager.MinLogLevel, SettingsManager.MaxLogLevel, file);
            LogManager.Configuration = config;
        }

        /// <summary>
        /// Creates the storage from the empty v6 image when it is missing, else brings it to the version of the code.
        /// </summary>
        private static string prepareStorage(string storagePath)
        {
            // A missing storage is written straight from the embedded version 6 image, with no
            // conversion.
            if (!File.Exists(storagePath))
            {
                log.Info("Storage {0} not found: created", storagePath);
                File.WriteAllBytes(storagePath, Resources.outlook_v6);
            }
            else
            {
                StorageConverter converter = new StorageConverter(storagePath);
                // NeedReplace is checked first, so a storage for which both answers are true is
                // replaced, not upgraded.
                if (converter.NeedReplace())
                    converter.Replace();
                else if (converter.NeedUpgrade())
                    converter.Upgrade();
            }
            return storagePath;
        }

        public static Ribbons.TaldaDorRibbon Ribbon { get; } = new Ribbons.TaldaDorRibbon();

        private static bool _normalComposerRequested;
        private Outlook.Inspectors _inspectors;

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return Ribbon;
        }

        /// <summary>
        /// The next compose item keeps the host's own form.
        /// </summary>
        public static void RequestNormalComposer()
        {
            // A flag, not a counter: two requests before the next draft still give the host's form
            // to that one draft only.
            _normalComposerRequested = true;
        }

        private void onNewInspector(Outlook.Inspector inspector)
        {
            // Items that are not mail items, or an inspector with no item, are ignored.
            Outlook.MailItem item = inspector.CurrentItem as Outlook.MailItem;
            if (item == null)
                return;
            try
            {
                // A draft gets the custom composer's message class unless a normal composer was
                // requested, and that request is then used up.
                if (OutlookHelpers.IsDraftEmail(item))
                {
                    if (_normalComposerRequested)
                        _normalComposerRequested = false;
                    else
                        item.MessageClass = "IPM.Note.DalvovioComposer";
                    return;
                }
                long messageId;
                // A non-null access value marks an encrypted message; the same call fills
                // messageId.
                string access = Utils.extractMailAccessFromBody(item.HTMLBody, out messageId);
                if (access != null)
                {
                    // Stored under the item's entry id, where the form region collects it with
                    // ExtractContext.
                    MailItemSwapContext context = SwapContexts.CreateContext(item.EntryID, false);
                    context.EncryptedEmail = true;
                    context.MessageId = messageId;
                    context.EMailAccount = OutlookHelpers.GetEmailAddressFromMailItem(item);
                    SessionInfo session = SessionsManager.GetSessionByEmailAccount(context.EMailAccount);
                    if (session != null)
                    {
                        context.DalvovioAccount = session.DalvovioAccount;
                        // Decryption starts only when the address has a session. Otherwise the
                        // context is left without a TaldaDor account. An access value of "PUBLIC"
                        // is passed on as a flag.
                        DecryptionsManager.StartMessageDecryption(messageId, session.Token, access == "PUBLIC");
                    }
                }
                else if (SettingsManager.ShowCustomViewUnencryptedEmail)
                {
                    // Plain mail gets the unencrypted reader form only when the setting enables
                    // it.
                    item.MessageClass = "IPM.Note.DalvovioUnencryptedReader";
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "New inspector not handled");
            }
        }

        /// <summary>
        /// Windows sign-in of the default account when the setting asks for it (it takes the place of a
        /// restored session), then the login dialog when the setting asks for it and the default account
        /// is still without a session.
        /// </summary>
        private static void startupLogin()
        {
            // Any setting other than the inactive constant tries Windows sign-in for the default
            // account; a failure is only logged, and the login dialog below can still open.
            if (SettingsManager.KerberosAuthentication != Constants.KERBEROS_AUTH_INACTIVE)
            {
                try
                {
                    SessionsManager.CreateSessionWithKerberosAuthentication(AccountsManager.GetAccount(DefaultAccount));
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Windows sign-in of {0} failed", DefaultAccount);
                }
            }
            // The ribbon was drawn before the sessions were known.
            _uiContext.Post(state => Ribbon.Invalidate(), null);
            // Checked after the Windows sign-in attempt, so a session it created keeps the dialog
            // closed. Posted because this runs on a pool thread.
            if (SettingsManager.LoginOnStartup && SessionsManager.GetSession(DefaultAccount) == null)
                _uiContext.Post(state => Login(), null);
        }

        /// <summary>
        /// Opens the login dialog for the given account, else for the default account (all accounts in
        /// multi-account mode); closeAction runs when it closes. In blocking mode it returns once closed.
        /// </summary>
        public static void Login(string emailAccount = null, Action closeAction = null)
        {
            _loginUI.OpenLoginDialog(emailAccount, closeAction);
            // In blocking mode it pumps messages every 20 ms so Outlook keeps responding while the
            // caller waits. The wait ends when the dialog closes or is suspended.
            while (SettingsManager.UiLoginBlockingMode && _loginUI.IsLoginDialogVisible() && !_loginUI.IsLoginDialogSuspended())
            {
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Signs the account (else the default one) out and forgets its token; a Windows sign-in can't
        /// sign out, and messages still queued ask first.
        /// </summary>
        public static void Logout(string emailAccount = null)
        {
            emailAccount = emailAccount ?? DefaultAccount;
            SessionInfo session = SessionsManager.GetSession(emailAccount);
            AccountAssociation account = AccountsManager.GetAccount(emailAccount);
            // Refused when the address has no account, when it has neither a session nor a stored
            // token, or when its session has logout disabled.
            if (account == null || (session == null && account.Token == null) || (session != null && session.LogoutDisabled))
            {
                log.Warn("Logout of {0} refused", emailAccount);
                return;
            }
            // Asks only while the TaldaDor account still has active submissions; any answer but
            // Yes cancels the logout.
            if (SubmissionsManager.HasActiveRequests(account.TaldaDorAccount) &&
                Dialogs.MessageDialogs.ShowConfirmDialog("logout_active_requests_title", "logout_active_requests_message") != System.Windows.Forms.DialogResult.Yes)
                return;
            SessionsManager.CloseSession(emailAccount);
            // Clearing the stored token keeps restoreSessions from bringing this session back at
            // the next start.
            account.Active = false;
            account.Token = null;
            account.TaldaDorAccount = null;
            AccountsManager.UpdateAccount(account);
            Ribbon.Invalidate();
        }

        /// <summary>
        /// False, after telling the user, when the account's session may not send protected mail.
        /// </summary>
        public static bool CheckMailComposePermission(string emailAccount)
        {
            SessionInfo session = SessionsManager.GetSession(emailAccount);
            // No session or no permissions counts as allowed; only ShareByMail set to false blocks
            // sending.
            if (session != null && session.Permissions != null && !session.Permissions.ShareByMail)
            {
                Dialogs.MessageDialogs.ShowErrorMessage("error_send_mail_not_allowed");
                return false;
            }
            return true;
        }

        public static bool IsLoginDialogVisible()
        {
            return _loginUI.IsLoginDialogVisible();
        }

        public static void SuspendLoginDialog()
        {
            _loginUI.SuspendLoginDialog();
        }

        public static void RestoreLoginDialog()
        {
            _loginUI.RestoreLoginDialog();
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            // Startup and Shutdown run only through these handlers.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
