/*
 * Tracks decryptions in progress as a list of MessageDecrypter objects, one created for each
 * StartMessageDecryption call. All of them share one decrypted-message cache sized from the add-in
 * settings. Callers attach result callbacks by message id with AddDecryptionListener, and drop the
 * decrypter for that id with RemDecryptionListener. Every access to the list is made under
 * lock(this), so these calls may come from different threads.
 */
using System;
using TaldaDor.SecureOutlook.Managers;
using TaldaDor.Proxy.Dto.Enums;
using System.Collections.Generic;
using TaldaDor.SecureOutlook.Domain;
namespace TaldaDor.SecureOutlook.Managers
{
    public class DecryptionManager
    {


        #region Private fields


        /// <summary>
        /// Data Access Object per l'accesso ai dati persistenti
        /// </summary>
        private IDataAccess _dataAccess;

        /// <summary>
        /// Lista dei decrittori attivi
        /// </summary>
        private List<MessageDecrypter> _decryptors;


        /// <summary>
        /// Relativa cache dei messaggi
        /// </summary>
        private IDecryptedMessageCache _messagesCache;
        #endregion

        #region Dependency 
        private NLog.Logger log;
        #endregion



        #region Constructor
        /// <summary>
        /// Costruttore
        /// </summary>
        public DecryptionManager(IDataAccess dataAccess)
        {

            this.log = NLog.LogManager.GetCurrentClassLogger();

            this._dataAccess = dataAccess;
            this._decryptors = new List<MessageDecrypter>();
            // A size of zero or less disables caching, and decrypters then receive a null cache.
            int cacheSize = ThisAddIn.SettingsManager.DecrypterCacheSize;
            if(cacheSize > 0)
            {
                this._messagesCache = new DecryptedMessagesCache(cacheSize);
            }
            else
            {
                this._messagesCache = null;
            }

        }

        #endregion

        #region Public methods
        /// <summary>
        /// Avvia processo di decifratura
        /// </summary>
        public void StartMessageDecryption(long messageId, string token, bool publicAccess = false, string personalKey = null)
        {

            this.log.Info("Avviata decifratura messaggio: {0}", messageId);
            //definisco la richiesta di decifratura
            DecryptionRequest request = new DecryptionRequest();
            request.MessageId = messageId;
            request.AuthToken = token;
            request.PersonalKey = personalKey;

            // Without publicAccess the request keeps the default AccessType of DecryptionRequest.
            if (publicAccess)
                request.AccessType = ShareAccessType.NoLogin;


            MessageDecrypter decrypter = new MessageDecrypter( this._messagesCache, request);
            // Added under the lock that the listener methods use on this list.
            lock (this)
            {
                this._decryptors.Add(decrypter);
            }
        }

        public void AddDecryptionListener(long messageId, EventHandler<DecryptionResult> callback)
        {
            lock (this)
            {
                this.log.Debug("Aggiunto listener decifratura messageId: {0}", messageId);
                // Only the first decrypter with a matching id receives the callback. If
                // StartMessageDecryption has not yet been called for that id, the callback is
                // dropped without error, so start must come before listen.
                foreach (MessageDecrypter d in this._decryptors)
                {
                    if (d.MessageId == messageId)
                    {
                        d.AddListener(callback);
                        break;
                    }
                }
            }
        }

        public void RemDecryptionListener(long messageId)
        {
            this.log.Debug("Rimosizione listener per messageId {0}", messageId);
            this.remListeners(messageId);
        }
        #endregion

        #region Private methods

        private void remListeners(long messageId)
        {
            lock (this)
            {
                for (int i = 0; i < this._decryptors.Count; i++)
                {
                    // Stops after the first match. This limits removal to one decrypter per call
                    // and ends the index loop over a list that has just shifted.
                    if (this._decryptors[i].MessageId == messageId)
                    {
                        MessageDecrypter decrypter = this._decryptors[i];
                        this._decryptors.Remove(decrypter);
                        break;
                    }
                }
            }
        }
        #endregion
    }


}
