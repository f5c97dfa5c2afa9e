/*
 * Runs the login, password change, one-time-password and logout steps for the current Outlook
 * account against the REST API proxy, and shows one view per step. ConfirmAction starts a
 * background task that validates the visible view and sends its form data to the matching execute
 * method. The finalization and error handlers move back to the UI thread with Invoke before they
 * show dialogs, change views, close sessions or write the SingleSignOn registry key. The shared
 * state is CurrentAccount, which these steps fill on success and clear on failure. Listeners
 * follow each operation through the events: start, completion, and then success, failure or
 * logout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Windows.Forms;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Managers;
using NLog;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Web;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Panel container whose views are LoginControl instances. CurrentLoginView converts between
    /// LoginViewType and the base int view index with a plain cast, so both use the same numbering.
    /// </summary>
    public class LoginPanelsContainer : PanelsContainer {

        #region Logger

        /// <summary>
        /// Static logger shared by every instance of the container.
        /// </summary>
        private static Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// The three managers are read from static ThisAddIn members once, in the constructor.
        /// </summary>
        private SessionsManager _SessionsManager;
        private AccountsManager _AccountsManager;
        private SubmissionsManager _SubmissionsManager;

        public LoginPanelsContainer()
        {
            _SessionsManager = ThisAddIn.SessionsManager;
            _AccountsManager = ThisAddIn.AccountsManager;
            _SubmissionsManager = ThisAddIn.SubmissionsManager;
            // Builds the four views with standard headers and selects normal login. CurrentAccount
            // is still null at this point, so every view starts with a null AccountInfo.
            regenerateControls(false);
        }

        [System.ComponentModel.Description("Restituisce/Imposta la vista corrente di login")]
        [System.ComponentModel.Category("Misc")]
        [System.ComponentModel.Browsable(true)]
        public LoginViewType CurrentLoginView
        {
            get { return (LoginViewType)base.CurrentView; }
            set { base.CurrentView = (int)value; }
        }

        public LoginControl CurrentLoginControl
        {
            get
            {
                return (LoginControl)base.GetCurrentControl();
            }
        }

        /// <summary>
        /// Backing field for CurrentAccount. It stays null until a caller assigns an account, and
        /// most handlers below dereference it.
        /// </summary>
        private AccountAssociation _currentAccount;
        public AccountAssociation CurrentAccount {
            get { return getCurrentAccount(); }
            set { setCurrentAccount(value); }
        }

        private AccountAssociation getCurrentAccount()
        {
            return _currentAccount;
        }

        private void setCurrentAccount(AccountAssociation account)
        {
            _currentAccount = account;
            // Only the control shown at this moment receives the account. The other views keep the
            // AccountInfo they were built with. This needs a current control, or the property
            // assignment throws.
            CurrentLoginControl.AccountInfo = account;
        }

        /// <summary>
        /// Switches the view, then lets the new control choose the confirm button caption. A null
        /// caption hides the button.
        /// </summary>
        public void ChangeLoginView(LoginViewType viewType)
        {
            base.CurrentView = (int)viewType;
            LoginControl ctrl = CurrentLoginControl;
            if (ctrl.GetConfirmButtonText(base.ConfirmButton) != null)
            {
                base.ConfirmButton.Text = ctrl.GetConfirmButtonText(base.ConfirmButton);
            } else
            {
                base.ConfirmButton.Hide();
            }
        }

        /// <summary>
        /// Ordering kept by the raise helpers: LoginOperationCompleted always fires before
        /// LoginSuccess, LoginFailed or LogoutCompleted. The events fire on whichever thread raises
        /// them, which is the background task for start, validation failure and logout, and the UI
        /// thread for finalization and failures.
        /// </summary>
        public event EventHandler<AccountAssociation> LoginSuccess;
        public event EventHandler<AccountAssociation> LoginFailed;
        public event EventHandler<AccountAssociation> LogoutCompleted;
        public event EventHandler<AccountAssociation> LoginOperationStart;
        public event EventHandler<AccountAssociation> LoginOperationCompleted;

        public void ConfirmAction()
        {
            // The task is started and not awaited, so ConfirmAction returns at once and the work
            // runs on a thread-pool thread.
            Task t = new Task(() =>
            {
                raiseLoginOperationStarted();
                LoginControl ctrl = base.GetCurrentControl();
                if (ctrl != null)
                {
                    // The control is disabled before validation. It is re-enabled here only when
                    // validation fails; the other paths end in views, resets or events.
                    ctrl.Disable();
                    if (ctrl.FormValidate())
                    {
                        // Three views cast their form data to LoginFormData. The logout view
                        // ignores its data.
                        object data = ctrl.GetFormData();
                        switch ((LoginViewType)base.CurrentView)
                        {
                            case LoginViewType.NormalLogin:
                                executeNormalLogin((LoginFormData)data);
                                break;
                            case LoginViewType.ChangePassword:
                                executeChangePassword((LoginFormData)data);
                                break;
                            case LoginViewType.StrongAuth:
                                executeStrongAuthentication((LoginFormData)data);
                                break;
                            case LoginViewType.Logout:
                                executeLogout();
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // A validation failure ends the operation without a server call, so only
                        // the completion event is raised.
                        ctrl.Enable();
                        raiseLoginOperationCompleted();
                    }
                }
            });
            t.Start();
        }

        public void CancelAction()
        {
        }

        /// <summary>
        /// Effettua il login utilizzando le credenziali fornite
        /// </summary>
        /// <param name="loginData">Oggetto contenente i dati del form di login</param>
        private void executeNormalLogin(LoginFormData loginData)
        {
            // Sends username and password. A success either requires a password change, which goes
            // to that view, or finishes the login. A WebException with a response is checked for a
            // license error or an OTP request before it falls back to the generic failure.
            log.Debug("Richiesta di login normale");

            // The proxy is built outside the try, so a failure here is not handled by this
            // method's catch blocks.
            DalvovioRestApiProxy proxy = getApiProxy();

            try
            {
                LoginRequest request = new LoginRequest() { Username = loginData.UserName, Password = loginData.Password };
                log.Debug("Chiamata LOGIN verso il server");
                LoginResult loginResult = proxy.Login(request);
                // Logs only whether a token arrived, never the token itself.
                log.Debug("Ottenuto token..........: {0}", Utils.LogBoolValue(loginResult.Token != null));
                log.Debug("Force change password...: {0}", Utils.LogBoolValue(loginResult.ForcePasswordChange));

                if (loginResult.ForcePasswordChange)
                {
                    // The token and account are stored in the form data because
                    // executeChangePassword later builds its proxy from loginData.Token and
                    // finishes the login with loginData.Account.
                    loginData.Token = loginResult.Token;
                    loginData.Account = loginResult.Account;
                    showChangePassword(loginData);
                }
                else
                {
                    loginFinalization(loginResult);
                }
            }
            catch (WebException wex)
            {
                log.Error(wex, "Errore web durante la fase di login {0}", wex.Message);
                // Response is null when the request got no HTTP response, for example a connection
                // failure. That case skips both checks and reaches genericLoginFailure.
                HttpWebResponse errorResponse = (HttpWebResponse)wex.Response;

                if (errorResponse != null)
                {
                    // Only the header values "free" and "false" count as license errors. Any other
                    // value falls through to the OTP check.
                    if (errorResponse.Headers["license"] == "free" || errorResponse.Headers["license"] == "false")
                    {
                        log.Debug("Rilevato errore di licenza: impossibile proseguire");
                        showLicenseError(errorResponse.Headers["license"]);
                        return;
                    }
                    else if (errorResponse.StatusDescription.Contains("One time password required"))
                    {
                        log.Debug("Richiesto one time password: cambia vista corrente");
                        OtpSupportInformation otpData = getOtpSupportInformation(errorResponse.GetContent());
                        showTwoFactorAuth(loginData, otpData);
                        return;
                    }
                }

                // Every WebException that matched neither special case ends here, including those
                // with no response.
                genericLoginFailure(wex);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore generico durante la fase di login {0}", ex.Message);
                genericLoginFailure(ex);
            }
        }

        /// <summary>
        /// Parses the OTP details from the error body. Any exception during parsing yields a
        /// default with OtpMode "SMS".
        /// </summary>
        private OtpSupportInformation getOtpSupportInformation(string otpResponseData)
        {
            OtpSupportInformation otpData = null;

            try
            {
                otpData = JsonConvert.DeserializeObject<OtpSupportInformation>(otpResponseData);
            }
            catch (Exception)
            {
                otpData = new OtpSupportInformation() { OtpMode = "SMS" };
            }

            return otpData;
        }

        /// <summary>
        /// Gestisce l'errore restituito dal server relativo alla licenza
        /// </summary>
        /// <param name="responseHeader">Header "license" restituito dal server. I valori possibili sono: "false" o "free"</param>
        private void showLicenseError(string responseHeader)
        {
            // "free" shows the license-required message. Every other value, in practice "false",
            // shows the option-disabled message.
            log.Debug("E' stato rilevato un errore di licenza");
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                // Invoke runs the same method again on the thread that created the control and
                // blocks the background task until it returns, including while the dialog is open.
                // The same pattern is used by the other handlers below.
                Invoke(new MethodInvoker(delegate ()
                {
                    showLicenseError(responseHeader);
                }));
                return;
            }

            if (responseHeader == "free")
            {
                MessageDialogs.ShowErrorMessageWithParent(this, "error_license_required");
            }
            else
            {
                MessageDialogs.ShowErrorMessageWithParent(this, "error_license_option_disabled");
            }

            // Needs CurrentAccount to be set, because its EMailAccount selects the session to
            // close.
            _SessionsManager.CloseSession(this.CurrentAccount.EMailAccount);
            loginFailure();

        }

        /// <summary>
        /// Mostra il pannello del two factors auth (SMS / App)
        /// </summary>
        /// <param name="loginData"></param>
        private void showTwoFactorAuth(LoginFormData loginData, OtpSupportInformation otpSupport)
        {
            // Moves to the strong-auth view and hands it the credentials, because
            // executeStrongAuthentication sends UserName and Password again together with
            // AuthCode.
            log.Debug("Richiesto one time password: cambia vista corrente");
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate ()
                {
                    showTwoFactorAuth(loginData, otpSupport);
                }));
                return;
            }

            // passa alla vista del panelcontainer corrispondente
            this.CurrentLoginView = LoginViewType.StrongAuth;

            // imposta i dati del controllo
            var control = base.GetCurrentControl<StrongAuthenticationControl>();
            control.UserName = loginData.UserName;
            control.Password = loginData.Password;
            // Only the exact value "SMS" turns on SMS mode. Any other mode leaves it false.
            control.SmsAuthMode = (otpSupport.OtpMode == "SMS" ? true : false);

            // Raises only the completion event: the operation ends with the user on the OTP view,
            // neither succeeded nor failed.
            raiseLoginOperationCompleted();
        }

        /// <summary>
        /// Mostra il form per il cambio password
        /// </summary>
        /// <param name="loginData">Oggetto contenente i dati raccolti durante il form di login</param>
        private void showChangePassword(LoginFormData loginData)
        {
            // Opens the change-password view, already filled, after a login that requires a
            // password change.
            log.Debug("Richiesto cambio password: mostra vista cambio password");
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate ()
                {
                    showChangePassword(loginData);
                }));
                return;
            }
            // passa alla vista del panelcontainer corrispondente
            this.CurrentLoginView = LoginViewType.ChangePassword;

            // imposta i dati del controllo
            var control = base.GetCurrentControl<ChangePasswordControl>();
            // The current password, token and account from the first login are handed to the
            // control. executeChangePassword expects Password, Token and Account back in its form
            // data.
            control.CurrentPassword = loginData.Password;
            control.CurrentToken = loginData.Token;
            control.CurrentAccount = loginData.Account;

            // As with the OTP view, only completion is raised because the login continues in the
            // next view.
            raiseLoginOperationCompleted();

        }

        /// <summary>
        /// Gestione di fallimento generico di login
        /// </summary>
        /// <param name="ex">Eccezione che ha interrotto il login</param>
        private void genericLoginFailure(Exception ex)
        {
            // Shows the exception message, closes the account's session, clears the normal login
            // form and ends in loginFailure.
            log.Debug("Gestione generica eccezione durante login");
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate () {
                    genericLoginFailure(ex);
                }));
                return;
            }

            MessageDialogs.ShowErrorMessageWithParent(this, "error_auth_failed", ex.Message);
            _SessionsManager.CloseSession(this.CurrentAccount.EMailAccount);

            // e' un brutto modo di cancellare i dati di autenticazione visto che non funziona se ci sono più classi che ereditano da LoginControl.
            // bisognerebbe lavorare su un'interfaccia degli oggetti dati di Login ma per ora va bene così.
            log.Debug("Gestione errore generico: resettata vista corrente");
            base.GetCurrentControl<NormalAuthenticationControl>().Reset();

            loginFailure();
        }

        /// <summary>
        /// Esegue la procedura di strong authentication
        /// </summary>
        /// <param name="loginData">Oggetto contenente il codice OTP</param>
        private void executeStrongAuthentication(LoginFormData loginData)
        {
            // Sends the OTP code with the original credentials in a fresh Login call. Unlike the
            // normal login, every exception here, web or not, goes to the same handler with no
            // license or OTP inspection.
            try
            {
                DalvovioRestApiProxy proxy = getApiProxy();
                LoginRequest request = new LoginRequest()
                {
                    OneTimePassword = loginData.AuthCode,
                    Username = loginData.UserName,
                    Password = loginData.Password
                };
                LoginResult response = proxy.Login(request);
                loginFinalization(response);
            }
            catch (Exception ex)
            {
                strongAuthErrorHandling(ex);
            }
        }

        /// <summary>
        /// Gestisce gli errori di autenticazione forte (o di autenticazione in 2 passi)
        /// </summary>
        /// <param name="ex"></param>
        private void strongAuthErrorHandling(Exception ex)
        {
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate ()
                {
                    strongAuthErrorHandling(ex);
                }));
                return;
            }

            // Closes the session and resets the current control, which here is the strong-auth
            // view, so the user can enter a new code.
            MessageDialogs.ShowErrorMessageWithParent(this, "error_strong_auth_failed");
            _SessionsManager.CloseSession(this.CurrentAccount.EMailAccount);
            base.GetCurrentControl().Reset();
            loginFailure();
        }

        private void executeChangePassword(LoginFormData loginData)
        {
            try
            {
                // The proxy carries the token from the first login, so ChangePassword is an
                // authenticated call.
                DalvovioRestApiProxy proxy = getApiProxy(loginData.Token);
                proxy.ChangePassword(loginData.Password, loginData.NewPassword);
                // ChangePassword's result is not used. A LoginResult is built from the stored
                // token and account so that the normal finalization runs unchanged.
                LoginResult result = new LoginResult() { Token = loginData.Token, Account = loginData.Account };
                loginFinalization(result);
            }
            catch (Exception ex)
            {
                changePasswordErrorHandling(ex);
            }
        }

        /// <summary>
        /// Handles a failed password change on the UI thread.
        /// </summary>
        private void changePasswordErrorHandling(Exception ex)
        {
            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate ()
                {
                    changePasswordErrorHandling(ex);
                }));
                return;
            }

            // A 400 response is read as an ErrorResponse. Its message is HTML-decoded and "<br>"
            // removed, for example "Too short&lt;br&gt;" becomes "Too short<br>" and then "Too
            // short". The form is reset and the session stays open, so the user can retry.
            if (ex is WebException)
            {
                HttpWebResponse webResponse = (HttpWebResponse)((WebException)ex).Response;
                if (webResponse != null && webResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    string message = HttpUtility.HtmlDecode(ApiHelper.Deserialize<ErrorResponse>(webResponse.GetContent()).Message).Replace("<br>", string.Empty);
                    MessageDialogs.ShowErrorMessageWithParent(this, message);
                    base.GetCurrentControl<ChangePasswordControl>().Reset();
                    loginFailure();
                    return;
                }
            }
            // Any other failure uses the generic message and closes the session.
            MessageDialogs.ShowErrorMessageWithParent(this, "error_auth_failed");
            _SessionsManager.CloseSession(this.CurrentAccount.EMailAccount);
            loginFailure();
        }

        private void executeLogout()
        {
            // Runs on the task's thread without Invoke, and its confirmation dialog is opened
            // without a parent.
            bool proceed = true;

            // With no token the logout is not attempted and no event is raised.
            if (string.IsNullOrEmpty(CurrentAccount.Token))
            {
                log.Error($"Token non valorizzato. Impossibile procedere");
                return;
            }

            SessionInfo session = _SessionsManager.GetSession(CurrentAccount.EMailAccount);
            // A missing session does not block the logout. Only a session flagged LogoutDisabled
            // stops it.
            if ((session != null) && session.LogoutDisabled)
            {
                log.Error("Impossibile recuperare session o logout disabilitato");
                proceed = false;
            }

            if (proceed && _SubmissionsManager.HasActiveRequests(CurrentAccount.TaldaDorAccount))
            {
                log.Info("Sono presenti delle richieste in corso: richiesto intervento utente");
                // Any answer other than Yes cancels the logout.
                proceed = (MessageDialogs.ShowConfirmDialog("logout_active_requests_title", "logout_active_requests_message") == DialogResult.Yes);
                if (proceed)
                {
                    log.Info("L'utente ha data conferma a procedere con il logout");
                }
            }

            if (proceed)
            {
                try
                {
                    // Closes the session, clears the account's login fields, persists them, then
                    // raises the events. If any of these steps throws, the error is only logged
                    // and no event fires.
                    _SessionsManager.CloseSession(CurrentAccount.EMailAccount);
                    CurrentAccount.Active = false;
                    CurrentAccount.Token = null;
                    CurrentAccount.TaldaDorAccount = null;
                    _AccountsManager.UpdateAccount(CurrentAccount);
                    raiseLoginOperationCompleted();
                    raiseLogoutCompleted();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante logout");
                }
            }
            else
            {
                // A refused or cancelled logout still raises completion, so listeners see the
                // operation end.
                raiseLoginOperationCompleted();
            }
        }

        /// <summary>
        /// Finalizza la procedura di login
        /// </summary>
        /// <param name="result">Oggetto restituito dal server</param>
        private void loginFinalization(LoginResult result)
        {

            // agisci sul thread che ha costruito il controllo.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate () {
                    loginFinalization(result);
                }));
                return;
            }

            try
            {
                log.Info("Login completato con successo");
                // Copies the token and profile fields into the account before the session is
                // created from it, then persists the account.
                CurrentAccount.Token = result.Token;
                CurrentAccount.Active = true;
                CurrentAccount.TaldaDorAccount = result.Account.Username;
                CurrentAccount.FirstName = result.Account.FirstName;
                CurrentAccount.LastName = result.Account.LastName;
                CurrentAccount.Language = result.Account.Language;
                _SessionsManager.CreateSessionFromAccount(CurrentAccount, false);
                _AccountsManager.UpdateAccount(CurrentAccount);
                log.Info("Creata sessione account taldador: {0}", CurrentAccount.TaldaDorAccount);

                // Quando si esegue il test di login l'indicatore multiaccount non esiste nel registry
                if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
                {
                    // Se non è abilitato il multi account allora si modifica la sso a seconda dell'impostazione fatta dall'utente
                    if (result.Account.UseSingleSignOn.Value)
                    {
                        RegistryHelper.WriteTaldaDorKey("SingleSignOn", "1");
                    }
                    else
                    {
                        RegistryHelper.WriteTaldaDorKey("SingleSignOn", "0");
                    }
                }

                // Completion fires before success, as in every path.
                raiseLoginOperationCompleted();
                raiseLoginSuccess();
            }
            catch (Exception ex)
            {
                // Finalization failure: closes the session, clears the in-memory login fields and
                // reports a failure.
                log.Info(ex, "Completamento login fallito");
                MessageDialogs.ShowErrorMessageWithParent(this, "error_auth_failed");
                _SessionsManager.CloseSession(this.CurrentAccount.EMailAccount);
                CurrentAccount.Token = null;
                CurrentAccount.Active = false;
                CurrentAccount.TaldaDorAccount = null;
                loginFailure();
            }
        }

        /// <summary>
        /// Every error handler ends here. In single-account mode it turns SingleSignOn off, then
        /// raises completion and failure in that order.
        /// </summary>
        private void loginFailure()
        {
            if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
            {
                RegistryHelper.WriteTaldaDorKey("SingleSignOn", "0");
            }

            raiseLoginOperationCompleted();
            raiseLoginFailed();
        }

        /// <summary>
        /// Without a token the proxy serves login calls. With one, it serves authenticated calls
        /// such as ChangePassword.
        /// </summary>
        private DalvovioRestApiProxy getApiProxy(string token = null)
        {
            string apiKey = ThisAddIn.WebApiKey;
            return new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, apiKey, token);
        }

        /// <summary>
        /// Clears the views and adds them in the order normal, change password, strong auth,
        /// logout. Each view gets the AccountInfo that CurrentAccount holds at this moment.
        /// </summary>
        private void regenerateControls(bool alternativeHeaders)
        {
            this.resetViews();
            this.addView(new NormalAuthenticationControl() { AlternativeHeader = alternativeHeaders, AccountInfo = this.CurrentAccount });
            this.addView(new ChangePasswordControl() { AlternativeHeader = alternativeHeaders, AccountInfo = this.CurrentAccount });
            this.addView(new StrongAuthenticationControl() { AlternativeHeader = alternativeHeaders, AccountInfo = this.CurrentAccount });
            this.addView(new LogOutControl() { AlternativeHeader = alternativeHeaders, AccountInfo = this.CurrentAccount });
            this.CurrentLoginView = LoginViewType.NormalLogin;
        }

        /// <summary>
        /// Each raise helper checks for subscribers, then calls them synchronously on the current
        /// thread with CurrentAccount as the argument.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void raiseLoginSuccess()
        {
            if (this.LoginSuccess != null)
            {
                this.LoginSuccess(this, CurrentAccount);
            }
        }

        /// <summary>
        /// Raised only from loginFailure, after LoginOperationCompleted.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void raiseLoginFailed()
        {
            if (this.LoginFailed != null)
            {
                this.LoginFailed(this, CurrentAccount);
            }
        }

        /// <summary>
        /// Raised only after a logout has been persisted.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void raiseLogoutCompleted()
        {
            if (this.LogoutCompleted != null)
            {
                this.LogoutCompleted(this, CurrentAccount);
            }
        }

        /// <summary>
        /// Raised at the start of every ConfirmAction task, before validation.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void raiseLoginOperationStarted()
        {
            if (this.LoginOperationStart != null)
            {
                this.LoginOperationStart(this, CurrentAccount);
            }
        }

        /// <summary>
        /// Fires for every finished operation, including validation failures and views that hand
        /// over to a next step.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected void raiseLoginOperationCompleted()
        {
            if (this.LoginOperationCompleted != null)
            {
                this.LoginOperationCompleted(this, CurrentAccount);
            }
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginPanelsContainer));
            this.SuspendLayout();
            // 
            // LoginPanelsContainer
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "LoginPanelsContainer";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
