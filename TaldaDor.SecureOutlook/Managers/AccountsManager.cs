/*
 * Keeps an in-memory dictionary, keyed by mailbox address, that links each Outlook mailbox of the
 * current session to a TaldaDor account, with the IDataAccess store behind it. The constructor and
 * RefreshAccounts rebuild the dictionary from Outlook's account list. For each address they reuse
 * the stored association, or add an inactive placeholder when none is stored. Public methods take
 * _objLock before they touch the dictionary or the store, and write paths run inside
 * StartTransaction/Commit with Rollback on failure. Reads look in the dictionary first, fall back
 * to the store, and cache what they find.
 */
using TaldaDor.SecureOutlook.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldaDor.SecureOutlook.Managers
{

    /// <summary>
    /// Classe per la gestione delle associazioni tra un account di posta elettronica di Outlook
    /// e il relativo account di TaldaDor
    /// </summary>
    public class AccountsManager
    {

        #region Private fields

        /// <summary>
        /// DAO per l'accesso ai dati persistenti
        /// </summary>
        private IDataAccess _dataAccess;

        /// <summary>
        /// Oggetto di lock utilizzato da private methods
        /// </summary>
        private object _objLock;

        /// <summary>
        /// Cache delle associazioni
        /// </summary>
        private Dictionary<string, AccountAssociation> _accounts;

        #endregion

        #region Dependency

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor
        /// <summary>
        /// Costruttore. Effettua il recupero delle caselle email configurate all'avvio dell'estensione,
        /// il recupero dello stato delle associazioni e la creazione delle eventuali associazioni non presenti nei documenti di configurazione
        /// </summary>
        public AccountsManager(IDataAccess dataAcccess)
        {

            this._objLock = new object();
            this._dataAccess = dataAcccess;
            // The dictionary is filled from the Outlook session during construction, so the
            // add-in's Outlook application must already be reachable when this object is created.
            // No lock is taken here because no other caller holds a reference yet.
            this._accounts = this.retrieveAccountsFromOutlook();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Writes the association to the store, inserting or updating it by address, and then into
        /// the dictionary, both inside one transaction. Any failure is logged, rolled back and
        /// rethrown to the caller.
        /// </summary>
        public void UpdateAccount(AccountAssociation account)
        {
            lock (this._objLock)
            {
                this.log.Debug("Richiesta di aggiornamento account");
                try
                {
                    this._dataAccess.StartTransaction();

                    //aggiorna storage
                    this.saveAccountToStorage(account);

                    //aggiorna cache
                    this.saveAccountToCache(account);

                    this._dataAccess.Commit();

                }
                catch (Exception ex)
                {
                    this.log.Error(ex, "Errore durante aggiornamento account");
                    this._dataAccess.Rollback();

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Recupera l'account TaldaDor associato all'account Outlook specificato
        /// </summary>
        public AccountAssociation GetAccount(string emailAccount)
        {
            // On a cache hit the cached instance itself is returned, so changes the caller makes
            // to it show up in later reads. On a miss the caller gets the object read from the
            // store, while the dictionary keeps a separate copy made by saveAccountToCache.
            AccountAssociation account = null;

            lock (this._objLock)
            {
                try
                {
                    this._dataAccess.StartTransaction();

                    account = this.loadAccountFromCache(emailAccount);
                    this._dataAccess.Commit();

                    // Null here means the address is not in the dictionary. An address that is in
                    // neither the dictionary nor the store gives null, not an exception.
                    if (account == null)
                    {
                        this.log.Debug("Account non presente in cache: recupero dallo storage");
                        account = this.loadAccountFromStorage(emailAccount);
                        if (account != null)
                        {
                            this.saveAccountToCache(account);
                            this.log.Debug("Account salvato in cache");
                        }
                    }
                    else
                        this.log.Debug("Account recuperato dalla cache");
                }
                catch (Exception ex)
                {
                    this.log.Error(ex, "Errore durante il recupero di un account");
                    throw ex;
                }
                return account;
            }
        }

        /// <summary>
        /// The dictionary entry is removed only after Commit succeeds, so a failed delete leaves
        /// both the store and the dictionary as they were.
        /// </summary>
        internal void RemoveAccount(string emailAccount)
        {
            lock (this._objLock)
            {
                try
                {
                    this._dataAccess.StartTransaction();
                    //rimuovi da storage


                    this._dataAccess.DeleteAccountAssociation(emailAccount);

                    this._dataAccess.Commit();

                    //rimuovi da cache
                    if(this._accounts.ContainsKey(emailAccount))
                        this._accounts.Remove(emailAccount);
                }
                catch (Exception ex)
                {
                    this.log.Error(ex, "Errore durante rimozione account {0}", emailAccount);
                    this._dataAccess.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns a new list taken under the lock, so later adds or removals in the dictionary do
        /// not change it. Its elements are still the same instances held in the cache.
        /// </summary>
        public List<AccountAssociation> GetAccounts()
        {
            List<AccountAssociation> accounts = new List<AccountAssociation>();
            lock (this._objLock)
            {
                accounts = this._accounts.Select(x => x.Value).ToList<AccountAssociation>();
            }
            return accounts;
        }

        /// <summary>
        /// Replaces the whole dictionary. Entries for addresses no longer configured in Outlook
        /// disappear and DisplayName is read again. Values held only in cached objects and never
        /// written to the store are replaced by the stored ones.
        /// </summary>
        public void RefreshAccounts()
        {
            lock (this._objLock)
            {
                this._accounts = this.retrieveAccountsFromOutlook();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Aggiorna la cache con i dati dell'associazione specificata
        /// </summary>
        /// <param name="account"></param>
        private void saveAccountToCache(AccountAssociation account)
        {
            // An existing entry is updated in place, so instances already handed out by GetAccount
            // or GetAccounts see the new values. This branch copies only Active, TaldaDorAccount,
            // Token and SingleSignOn.
            if (this._accounts.ContainsKey(account.EMailAccount))
            {
                AccountAssociation accAssociation = this._accounts[account.EMailAccount];
                accAssociation.Active = account.Active;
                accAssociation.TaldaDorAccount = account.TaldaDorAccount;
                accAssociation.Token = account.Token;
                accAssociation.SingleSignOn = account.SingleSignOn;
            }
            else
            {
                // A copy is stored instead of the caller's object; DisplayName is not copied.
                AccountAssociation association = new AccountAssociation();
                association.EMailAccount = account.EMailAccount;
                association.TaldaDorAccount = account.TaldaDorAccount;
                association.Token = account.Token;
                association.Active = account.Active;
                association.SingleSignOn = account.SingleSignOn;
                association.FirstName = account.FirstName;
                association.LastName = account.LastName;
                association.Language = account.Language;

                // The key is the same EMailAccount checked above, so Add cannot meet a duplicate
                // here.
                this._accounts.Add(account.EMailAccount, association);
            }
        }

        /// <summary>
        /// Recupero delle proprietà di un'account dalla cache
        /// </summary>
        private AccountAssociation loadAccountFromCache(string emailAccount)
        {
            AccountAssociation account = null;
            // A null address makes ContainsKey throw ArgumentNullException; an unknown address
            // returns null.
            if (this._accounts.ContainsKey(emailAccount))
            {
                account = this._accounts[emailAccount];
            }

            return account;
        }

        /// <summary>
        /// Rimuovi un account dalla cache
        /// </summary>
        private void removeAccountFromCache(string emailAccount)
        {
            this._accounts.Remove(emailAccount);
        }


        /// <summary>
        /// Memorizza su file system l'account specificato
        /// </summary>
        private void saveAccountToStorage(AccountAssociation account)
        {
            // Upsert by address: an existing stored association is updated, otherwise a new one is
            // added, both with the same seven values.
            if (this._dataAccess.GetAccountAssociation(account.EMailAccount) != null)
                this._dataAccess.UpdateAccountAssociation(account.EMailAccount, account.TaldaDorAccount, account.Token, account.SingleSignOn, account.FirstName, account.LastName, account.Language);
            else
                this._dataAccess.AddAccountAssociation(account.EMailAccount, account.TaldaDorAccount, account.Token, account.SingleSignOn, account.FirstName, account.LastName, account.Language);

        }

        /// <summary>
        /// Carica un account di file system
        /// </summary>
        private AccountAssociation loadAccountFromStorage(string emailAccount)
        {
          // Callers in this class treat a null result as no stored association for that address.
          return this._dataAccess.GetAccountAssociation(emailAccount);
        }

        /// <summary>
        /// Rimuove l'account specificato dal file system
        /// </summary>
        private void removeAccountFromStorage(string emailAccount)
        {
            this._dataAccess.DeleteAccountAssociation(emailAccount);
        }

        /// <summary>
        /// Recupera tutti gli account configurati dall'utente in Outlook
        /// </summary>
        private Dictionary<string,AccountAssociation> retrieveAccountsFromOutlook() 
        {
            // Entries are assigned through the indexer rather than Add. Two Outlook accounts that
            // report the same address therefore collapse into one entry, and the later account's
            // display name wins.
            Dictionary<string, AccountAssociation> result = new Dictionary<string, AccountAssociation>();

            log.Debug("Recupero account a partire dalle caselle di posta elettronica presenti in Outlook");
            //recupero elenco caselle di posta elettronica
            List<AccountAssociation> storedAccounts = this._dataAccess.GetAccountAssociations();
            
            //recupero caselle di posta elettronica configurate
            Microsoft.Office.Interop.Outlook.NameSpace session = Globals.ThisAddIn.Application.Session;
            Microsoft.Office.Interop.Outlook.Accounts accounts =  session.Accounts;
            foreach (Microsoft.Office.Interop.Outlook.Account account in accounts)
            {
                Microsoft.Office.Interop.Outlook.Recipient currentUser =  account.CurrentUser;
                string emailAccount = currentUser.Address;
                string displayName = currentUser.Name;
                log.Debug("Casella di posta elettronica: {0} - verifica se esistono associazioni", emailAccount);
                //cerco se è presente l'account
                AccountAssociation presentAssociation = storedAccounts.Where(x => x.EMailAccount == emailAccount).FirstOrDefault();
                // Matching uses ==, an ordinal, case-sensitive comparison. A stored address that
                // differs from Outlook's only in letter case does not match, so a placeholder is
                // created instead.
                if (presentAssociation != null)
                {
                    log.Debug("Per la casella di posta elettronica {0} è presente una associazione: la inserisce nei risultati", emailAccount);
                    // The stored object itself goes into the dictionary, so later in-place cache
                    // updates change this instance.
                    result[emailAccount] = presentAssociation;
                }
                else
                {
                    log.Debug("Per la casella di posta elettronica {0} NON è presente una associazione attiva: la crea e la inserisce nei risultati", emailAccount);
                    // The placeholder exists only in memory and is not written to the store here.
                    // It is persisted only if UpdateAccount is later called for it.
                    AccountAssociation ass = new AccountAssociation()
                                    {
                                        EMailAccount = emailAccount,
                                        TaldaDorAccount = null,
                                        Token = null,
                                        Active = false
                                    };
                    result[emailAccount] = ass;
                }
                // This is the only place in this class that sets DisplayName, which is why entries
                // added by saveAccountToCache lack it.
                result[emailAccount].DisplayName = displayName;

                //rilascio oggetti di Outlook
                Utils.ReleaseCOMObject<Microsoft.Office.Interop.Outlook.Recipient>(ref currentUser);
                // Each Recipient and Account obtained in the loop is released in the same
                // iteration, before the next one is fetched.
                Utils.ReleaseCOMObject(account);
            }

            // The session and the account collection are released only after the loop, since the
            // enumeration still needs them.
            Utils.ReleaseCOMObject<Microsoft.Office.Interop.Outlook.NameSpace>(ref session);
            Utils.ReleaseCOMObject<Microsoft.Office.Interop.Outlook.Accounts>(ref accounts);
            return result;
        }

        /// <summary>
        /// Refreshes only profile fields and single sign-on; token, TaldaDor account and Active
        /// flag in the cache are left as they are.
        /// </summary>
        internal void RefreshAccount(string emailAccount)
        {
            try
            {
                lock (this._objLock)
                {
                    log.Debug("Richiesta di aggiornamento account {0} ", emailAccount);

                    AccountAssociation refreshedAccount = this.loadAccountFromStorage(emailAccount);

                    if(refreshedAccount != null)
                    {
                        // Null when the address is stored but not cached.
                        AccountAssociation accountToRefresh = this.loadAccountFromCache(emailAccount);

                        // When the address is stored but not cached, nothing is added. GetAccount,
                        // by contrast, caches what it loads.
                        if (accountToRefresh != null)
                        {
                            accountToRefresh.FirstName = refreshedAccount.FirstName;
                            accountToRefresh.LastName = refreshedAccount.LastName;
                            accountToRefresh.Language = refreshedAccount.Language;
                            accountToRefresh.SingleSignOn = refreshedAccount.SingleSignOn;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error(ex,"Errore durante refresh account");
                throw ex;
            }

        }
        #endregion
    }
}
