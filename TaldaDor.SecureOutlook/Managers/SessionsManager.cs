using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Domain;
using Template = TaldaDor.SecureOutlook.Domain.Template;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace TaldaDor.SecureOutlook.Managers
{
    public class SessionsManager
    {
        /// <summary>
        /// Static but reassigned by every constructor, so all instances share whichever lock object
        /// was created last.
        /// </summary>
        static object _objLock;
        /// <summary>
        /// Keyed by email account, yet getSession, CheckSession and ValidateSession look it up by
        /// whatever account string the caller passes.
        /// </summary>
        Dictionary<string, SessionInfo> _sessions;
        IDataAccess _dataAccess;

        Logger log = LogManager.GetCurrentClassLogger();

        internal SessionsManager(IDataAccess dataAccess)
        {
            _dataAccess = dataAccess;
            _sessions = new Dictionary<string, SessionInfo>();
            _objLock = new object();
        }

        /// <summary>
        ///  Inizializza la sessione per un account con quando l'utente effettua un login manuale.
        ///  RICORDA: E' una sessione PERMANENTE, associata ad un account di SECURE OUTLOOK
        /// </summary>
        /// <param name="AccountAssociation">Account di SECURE OUTLOOK</param>
        public void CreateSessionFromAccount(AccountAssociation account, bool useCache=false)
        {
            try
            {
                if(account == null || account.Token == null)
                {
                    log.Error("Account o token non valorizzato: impossibile proseguire");
                    return;
                }

                log.Info("*** RICHIESTA CREAZIONE SESSIONE PERMANENTE *** EmailAccount: {0}", account.EMailAccount);

                DalvovioRestApiProxy proxy = getApiProxy(account.Token);

                // The token is checked with the server before any cache or server lookup, so a
                // rejected token never creates a session.
                if(proxy.VerifyToken() == null)
                    throw new Exception("Token non valido");

                SessionInfo session = createSession(account, proxy, useCache);
                if (session != null)
                {
                    log.Info("*** SESSIONE PERMANENTE CREATA (LOGIN) *** Email Account: {0}, TaldaDor Account: {1}", account.EMailAccount, account.TaldaDorAccount);
                    log.LogSession(session);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///  Inizializza la sessione per un account utilizzando come base una sessione esistente che verrà duplicata.
        ///  RICORDA: E' una sessione PERMANENTE, associata ad un account di SECURE OUTLOOK
        /// </summary>
        /// <param name="AccountAssociation">Account di SECURE OUTLOOK</param>
        /// <param name="SessionInfo">Sessione di base</param>
        public void CreateSessionFromSession(AccountAssociation account, SessionInfo session)
        {
            // Does nothing when either argument is null.
            if (account != null && session != null)
            {
                log.Info("*** RICHIESTA CREAZIONE SESSIONE PERMANENTE  *** EmailAccount: {0}", account.EMailAccount);

                // The new session starts as a copy of the given one; only its email account is
                // replaced before it is stored.
                SessionInfo ns = new SessionInfo(session);
                ns.EmailAccount = account.EMailAccount;
                setSession(account.EMailAccount, ns);

                log.Info("*** CREATA SESSIONE PERMANENTE  *** EmailAccount: {0}, DalvovioAccount: {1}", ns.EmailAccount, ns.DalvovioAccount);
                log.LogSession(ns);
            }
        }

        /// <summary>
        /// Crea una nuova sessione basandosi sulle credenziali dell'utente associata al profilo utilizzato da windows
        /// per eseguire l'accesso. 
        /// </summary>
        /// <param name="account"></param>
        /// <param name="useCache"></param>
        public SessionInfo CreateSessionWithKerberosAuthentication(AccountAssociation account, bool useCache = true)
        {
            SessionInfo ret = null;
            try
            {
                if (account == null)
                {
                    log.Error("Account non inizializzato: impossibile proseguire");
                    return null;
                }

                log.Info("*** RICHIESTA CREAZIONE SESSIONE PERMANENTE (KERBEROS) *** EmailAccount: {0}", account.EMailAccount);

                // The first proxy has no token and uses the Windows default credentials; a second
                // proxy is then built with the token the Kerberos login returns.
                DalvovioRestApiProxy proxy = getApiProxy(null, true);
                TaldaDor.Proxy.Dto.Response.LoginResult loginResult = proxy.LoginKerberos();
                if (loginResult.Token != null)
                {
                    proxy = getApiProxy(loginResult.Token);
                    ret = createSession(account, proxy, useCache);
                    if (ret != null)
                    {
                        log.Info("*** SESSIONE PERMANENTE CREATA (LOGIN) *** Email Account: {0}, TaldaDor Account: {1}", account.EMailAccount, account.TaldaDorAccount);
                        log.Info("NB: Essendo una sessione creata con Kerberos non è possibile effettuare LOGOUT");
                        log.LogSession(ret);

                        // Kerberos sessions are marked so that logout is not offered for them.
                        account.KerberosAuth = true;
                        ret.LogoutDisabled = true;
                    }
                }
                else
                {
                    log.Error("Token non ottenuto da autenticazione Kerberos");
                    // A missing token is treated as a failed login and reaches the caller as an
                    // exception, after it has been logged.
                    throw new Exception("Autenticazione kerberos fallita");
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore autenticazione Kerberos");
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Crea una nuova sessione
        /// </summary>
        /// <param name="account"></param>
        /// <param name="proxy"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        SessionInfo createSession(AccountAssociation account, DalvovioRestApiProxy proxy, bool useCache=true)
        {
            SessionInfo session = null;
            try
            {
                // Se non necessari non effettua le query sul db ma i dati debbono essere recuperati con una query al server
                AccountData accountData = null;
                List<Template> messageTemplates = null;
                List<Template> fileTemplates = null;

                // True means the data came from the cache and still has to be checked against the
                // server later.
                bool requireValidation = retrieveSessionInfo(proxy, account, ref accountData, ref messageTemplates, ref fileTemplates, useCache);
                session = new SessionInfo(proxy.Token, account.EMailAccount, accountData, messageTemplates, fileTemplates, false, false);

                // Throws if the account data is null or UseSingleSignOn has no value, before the
                // session is stored.
                account.SingleSignOn = accountData.UseSingleSignOn.Value;
                account.Active = true;
                account.TaldaDorAccount = accountData.Username;
                setSession(account.EMailAccount, session);

                session.RequireValidation = requireValidation;

                // The cache is written only when the data came from the server; cache-derived data
                // is written back after ValidateSession.
                if(! requireValidation)
                    updateCache(session, accountData, messageTemplates, fileTemplates);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return session;
        }

        /// <summary>
        /// Chiude la sessione rappresentata dalla email indicata.
        /// </summary>
        /// <param name="AccountAssociation">Account di SECURE OUTLOOK</param>
        public void CloseSession(string emailAccount)
        {
            try
            {
                log.Info("*** RICHIESTA TERMINAZIONE SESSIONE PERMANENTE *** EmailAccount: {0}", emailAccount);

                lock (_objLock)
                {
                    SessionInfo session = null;

                    // A missing key is ignored, so closing an unknown or already closed account is
                    // harmless.
                    if (_sessions.ContainsKey(emailAccount))
                    {
                        session = _sessions[emailAccount];
                        if (session.IsAuthenticated)
                        {
                            try
                            {
                                // A failed server logout is logged only, and the local session is
                                // still removed.
                                session.CreateProxy().Logout();
                                log.Info("*** SESSIONE PERMANENTE TERMINATA (LOGOUT) **** Email Account: {0}, TaldaDor Account: {1}", session.EmailAccount, session.DalvovioAccount);
                            }
                            catch (Exception ex) { log.Error(ex, "Impossibile terminare sessione"); }
                        }

                        _sessions.Remove(emailAccount);
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Crea una nuova sessione *TEMPORANEA* a partire dal token fornito.
        /// La sessione NON è PERMANENTE e quindi NON verrà associata ad un account di SECURE OUTLOOK.
        /// Verranno recuperate direttamente dal server tutte le informazioni riguardanti l'account.
        /// </summary>
        /// <param name="token">Token associato alla sessione TaldaDor</param>
        /// <returns>Sessione inizializzata</returns>
        public SessionInfo CreateTemporarySessionFromToken(string token, string emailAccount)
        {
            SessionInfo session = null;
            try
            {
                DalvovioRestApiProxy proxy = getApiProxy(token);
                // All data comes from the server with no cache lookup; the trailing true marks the
                // session as temporary.
                AccountData accoundData = proxy.GetAccountData();

                AccountTemplates templates = proxy.GetTemplates();
                List<Domain.Template> fileTemplates = ServiceToDomainConverter.ConvertTemplates(templates, TemplateType.FILE);
                List<Domain.Template> messageTemplates = ServiceToDomainConverter.ConvertTemplates(templates, TemplateType.MESSAGE);

                session = new SessionInfo(token, emailAccount, accoundData, messageTemplates, fileTemplates, false, true);

                log.Info("*** SESSIONE TEMPORANEA CREATA (LOGIN) **** Email Account: {0}, TaldaDor Account: {1}", emailAccount, accoundData.Username);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Impossibile creare sessione temporanea");
                session = null;
            }

            return session;
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failed logout is not reported to the caller.
        /// </summary>
        public void DestroyTemporarySessionFromToken(string token, string emailAccount, string dalvovioAccount)
        {
            try
            {
                DalvovioRestApiProxy proxy = getApiProxy(token);
                proxy.Logout();

                log.Info("*** SESSIONE TEMPORANEA TERMINATA (LOGOUT) **** Email Account: {0}, Dalvovio Account: {1}", emailAccount, dalvovioAccount);
            }
            catch (Exception ex) { log.Error(ex, "Impossibile effettuare terminazione sessione temporanea"); }
        }

        /// <summary>
        /// Metodo effettuato per le sessioni create da cache per sincronizzarle con il server.
        /// </summary>
        /// <param name="emailAccount"></param>
        public void ValidateSession(string emailAccount)
        {
            // Only sessions flagged RequireValidation are refreshed; missing sessions and those
            // already in sync return at once.
            try
            {
                SessionInfo session = getSession(emailAccount);
                if(session == null || ! session.RequireValidation)
                {
                    return;
                }

                DalvovioRestApiProxy proxy = session.CreateProxy();

                AccountData accountData = null;
                List<Template> messageTemplates = null;
                List<Template> fileTemplates = null;
                
                // Account data and templates are null at this point, so both are always fetched
                // from the server.
                retrieveAccountInfoFromServer(proxy, ref accountData, ref messageTemplates, ref fileTemplates);
                // A failed fetch leaves the session as it was, still to be validated.
                if (accountData == null || messageTemplates == null)
                    throw new Exception("Informazioni account non recuperate dal server");

                // The final false clears the validation flag, so the next call returns early.
                session.Update(accountData, messageTemplates, fileTemplates, false);
                updateCache(session, accountData, messageTemplates, fileTemplates);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Restituisce la sessione associata ad una certa email
        /// </summary>
        /// <param name="emailAccount"></param>
        /// <returns></returns>
        public SessionInfo GetSessionByEmailAccount(string emailAccount)
        {
            // Linear scan over the values, matching the email stored in each session rather than
            // the dictionary key.
            lock (_objLock)
            {
                foreach (var session in _sessions.Values)
                {
                    if (session.EmailAccount == emailAccount)
                        return session;
                }
            }

            return null;
        }

        /// <summary>
        /// Verifica la sessione indicata.
        /// </summary>
        /// <param name="account">Account TaldaDor relativo alla sessione</param>
        /// <returns>
        /// True se la sessione indicata è valida.
        /// False se la sessione indicata è invalida, non esiste.
        /// </returns>
        public bool CheckSession(string account)
        {
            // Sessions that are missing or not authenticated report false without contacting the
            // server.
            SessionInfo session = getSession(account);
            if (session == null || !session.IsAuthenticated)
                return false;

            try
            {
                DalvovioRestApiProxy proxy = getApiProxy(session.Token);
                AccountData accountData = proxy.VerifyToken();
                if (accountData == null)
                {
                    // Only a token the server rejects removes the session; a network error returns
                    // false but keeps it.
                    remSession(account);
                    return false;
                }

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Restituisce la sessione associata ad un certo account.
        /// </summary>
        /// <param name="account">Account per il quale si desidera recuperare la sessione.</param>
        /// <returns>
        /// null se non c'è nessuna sessione associata all'account indicato.
        /// Se in precedenza è una sessione associata verrà restituita quella.
        /// </returns>
        internal SessionInfo GetSession(string account)
        {
            SessionInfo sess = null;

            if (account != null)
            {
                lock (_objLock)
                {
                    if (_sessions.ContainsKey(account))
                    {
                        sess = _sessions[account];
                    }
                }
            }

            return sess;
        }

        public List<string> GetSessionAccounts()
        {
            List<string> accounts = null;

            lock (_objLock)
            {
                // Returns a copy of the keys taken under the lock, so callers can iterate it while
                // sessions change.
                accounts = _sessions.Keys.ToList();
            }

            return accounts;
        }

        /// <summary>
        /// Recupera le info relative ad una sessione da cache e dal server
        /// </summary>
        /// <returns></returns>
        bool retrieveSessionInfo(DalvovioRestApiProxy taldaDorProxy, AccountAssociation account, ref AccountData accountData, ref List<Template> messageTemplates,
                                                    ref List<Template> fileTemplates, bool useCache)
        {
            // REQUIRED FLAG
            // Entrambi i template e le informazioni dell'account devono essere note, altrimenti la sessione
            // riguardante questo account non è completa e va completata
            bool requireValidation = true;

            // Verifiche in cache
            if (useCache)
            {
                log.Debug("Tentativo di recupero delle informazioni dalla cacahe");
                // This lookup always asks the server for account data; only the templates come
                // from the cache.
                retrieveAccountInfoFromCache(taldaDorProxy, account, ref accountData, ref messageTemplates, ref fileTemplates);
            }
            
            // Empty template lists count as missing, so any gap sends every missing piece to the
            // server.
            if (accountData == null || fileTemplates == null || fileTemplates.Count == 0 || messageTemplates == null || messageTemplates.Count == 0)
            {
                //
                // Le informazioni in cache non hanno soddisfatto la query
                // E' necessario effettuare interrogazione al server
                //

                log.Debug("Non è stato possibile recuperare le informazioni dalla cache. Interroga il server");
                retrieveAccountInfoFromServer(taldaDorProxy, ref accountData, ref messageTemplates, ref fileTemplates);
                // The data is now fresh from the server, so no later validation is needed.
                requireValidation = false;

                log.Debug("La sessione NON richiede validazione");
            }
            else
            {
                log.Debug("Le informazioni recuperate dalla cache sono sufficienti. La sessione RICHIEDE validazione");

                // Note: quando verrà creata la SessionInfo verrà richiesta la validazione al server token. Se
                // tale operazione avrà successo la prossima volta che verrà interrogata la sessione, se non dovesse valore
                // 'requireValidation' richiederà una nuova verifica del token e aggiornamento della cache.
            }

            return requireValidation;
        }

        /// <summary>
        /// Effettua l'aggiornamento della cache con le informazioni indicate
        /// </summary>
        /// <param name="session"></param>
        void updateCache(SessionInfo session, AccountData accountData, List<Template> messageTemplates, List<Template> fileTemplates)
        {
            log.Debug("Aggiornamento cache per account: {0}", session.DalvovioAccount);

            try
            {
                // Clear and insert run in one transaction so the cache never holds a half-replaced
                // template set.
                _dataAccess.StartTransaction();

                // Ripulisce la cache di tutti i template (fa fede al template appena ricevuto)
                _dataAccess.ClearAccountTemplates(session.DalvovioAccount);

                log.Debug("Cache ripulita");

                // Salva i template in cache
                _dataAccess.SetAccountTemplates(session.DalvovioAccount, session.FileTemplates, TemplateType.FILE);
                _dataAccess.SetAccountTemplates(session.DalvovioAccount, session.MessageTemplates, TemplateType.MESSAGE);

                log.Debug("Aggiornate cache templates");

                // Salva informazioni relative all'account
                _dataAccess.UpdateAccountAssociation(session.EmailAccount, session.DalvovioAccount, session.Token,
                                                                        accountData.UseSingleSignOn.Value, accountData.FirstName,
                                                                        accountData.LastName, accountData.Language);

                _dataAccess.Commit();

                log.Debug("Aggiornate cache informazioni account");

            }
            catch (Exception ex)
            {
                // Any failure rolls back the whole update and rethrows.
                _dataAccess.Rollback();

                throw ex;
            }
        }


        /// <summary>
        /// Recupera informazioni dell'account e dei template utilizzando le query attraverso le API Rest del server
        /// </summary>
        /// <param name="taldaDorProxy"></param>
        /// <param name="accountData"></param>
        /// <param name="messageTemplates"></param>
        /// <param name="fileTemplates"></param>
        void retrieveAccountInfoFromServer(DalvovioRestApiProxy taldaDorProxy, ref AccountData accountData, ref List<Template> messageTemplates, ref List<Template> fileTemplates)
        {
            List<Task> tasks = new List<Task>();
            AccountTemplates retrievedTemplates = null;
            AccountData retrievedAccountData = accountData;
            // Account data is fetched only when it is missing or lacks first name, last name or
            // language.
            if (accountData == null || string.IsNullOrEmpty(accountData.FirstName) ||
                string.IsNullOrEmpty(accountData.LastName) || string.IsNullOrEmpty(accountData.Language))
            {
                tasks.Add(new Task(() =>
                {
                    try
                    {
                        retrievedAccountData = taldaDorProxy.GetAccountData();
                        log.Debug("Recuperate informazioni relative all'account dal server");
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Errore durante il recupero delle informazioni dell'account");
                        // A failed fetch leaves null, not the previous value, and does not throw.
                        retrievedAccountData = null;
                    }
                }));
            }
            
            // Templates are fetched only when either list is null or empty.
            if(! templatesValorized(messageTemplates, fileTemplates))
            {
                tasks.Add(new Task(() =>
                {
                    try
                    {
                        retrievedTemplates = taldaDorProxy.GetTemplates();
                        log.Debug("Recuperate informazioni relative ai template");
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Errore durante il recupero dei template");
                        retrievedTemplates = null;
                    }
                }));
            }
                
            // Only the needed requests run, in parallel; WaitAll blocks until every one has
            // finished.
            foreach (Task task in tasks)
                task.Start();

            Task.WaitAll(tasks.ToArray());

            accountData = retrievedAccountData;

            // On a template fetch failure the caller's lists are left as they were.
            if (retrievedTemplates != null)
            {
                messageTemplates = ServiceToDomainConverter.ConvertTemplates(retrievedTemplates, TemplateType.MESSAGE);
                fileTemplates = ServiceToDomainConverter.ConvertTemplates(retrievedTemplates, TemplateType.FILE);
            }
        }

        private bool templatesValorized(List<Template> messageTemplates, List<Template> fileTemplates)
        {
            bool valorized = true;

            // False when either list is null or empty.
            if(messageTemplates == null || messageTemplates==null || messageTemplates.Count == 0 ||
               fileTemplates == null || (fileTemplates != null && fileTemplates.Count == 0))
            {
                valorized = false;
            }

            return valorized;
        }
    


        /// <summary>
        /// Recupera informazioni istanze relative all'account indicato
        /// </summary>
        /// <param name="taldaDorProxy"></param>
        /// <param name="accountAssociation"></param>
        /// <param name="accountData"></param>
        /// <param name="messageTemplates"></param>
        /// <param name="fileTemplates"></param>
        /// <returns></returns>
        bool retrieveAccountInfoFromCache(DalvovioRestApiProxy taldaDorProxy, AccountAssociation accountAssociation, ref AccountData accountData, ref List<Template> messageTemplates, ref List<Template> fileTemplates)
        {
            bool ret = true;
            try
            {
                List<Task> tasks = new List<Task>();

                AccountData rAccountData = null;
                List<Template> rFileTemplates = null;
                List<Template> rMesgTemplates = null;
                // The account data is read from the server while the templates are read from the
                // cache at the same time.
                tasks.Add(new Task(() =>
                {
                    try
                    {
                        rAccountData = taldaDorProxy.GetAccountData();
                        log.Debug("Recuperate informazioni relative all'account dal server");
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Errore durante il recupero delle informazioni dell'account");
                        rAccountData = null;
                    }
                }));

                tasks.Add(new Task(() =>
                {
                    try
                    {
                        // The cache is keyed by the account association's service account name,
                        // not the email.
                        rMesgTemplates = _dataAccess.GetAccountTemplates(accountAssociation.TaldaDorAccount, Domain.TemplateType.MESSAGE);
                        rFileTemplates = _dataAccess.GetAccountTemplates(accountAssociation.TaldaDorAccount, Domain.TemplateType.FILE);
                        log.Debug("Recuperate dalla cache informazioni relative ai template");
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Errore durante il recupero delle informazioni dei template dalla cache");
                        rFileTemplates = null;
                        rMesgTemplates = null;
                    }
                }));

                foreach (Task task in tasks)
                    task.Start();

                Task.WaitAll(tasks.ToArray());

                accountData = rAccountData;
                messageTemplates = rMesgTemplates;
                fileTemplates = rFileTemplates;
                
                // Eventualmente sarebbe possibile recuperare le info
                // dall'account ma e' comunque necessaria interrogazione
                // al server per sapore il language
            }
            catch (Exception)
            {
                // Any failure clears all three outputs and returns false.
                accountData = null;
                fileTemplates = null;
                messageTemplates = null;

                ret = false;
            }

            return ret;
        }

        void setSession(string account, SessionInfo session)
        {
            lock (_objLock)
            {
                if (account != null && session != null)
                {
                    // Adds a new entry or replaces an existing one; null account or session is
                    // ignored.
                    if (_sessions.ContainsKey(account))
                    {
                        _sessions[account] = session;
                        return;
                    }

                    _sessions.Add(account, session);
                }
            }
        }

        void remSession(string account)
        {
            lock (_objLock)
            {
                if (account != null && _sessions.ContainsKey(account))
                {
                    _sessions.Remove(account);
                }
            }
        }

        SessionInfo getSession(string account)
        {
            SessionInfo sess = null;

            lock (_objLock)
            {
                if (account != null)
                    _sessions.TryGetValue(account, out sess);
            }

            return sess;
        }

        /// <summary>
        /// Restituisce l'inizializzatore per il proxy per i servizi web  di TaldaDor
        /// </summary>
        /// <param name="token">Token da utilizzare (se null non inizializzato)</param>
        /// <returns>Initializer per proxy</returns>
        static DalvovioRestApiProxy getApiProxy(string token = null, bool useDefaultCredential = false)
        {
            return new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, ThisAddIn.WebApiKey, token, useDefaultCredential);
        }
    }
}
