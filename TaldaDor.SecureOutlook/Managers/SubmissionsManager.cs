/*
 * Keeps a persistent queue of outgoing mail submission requests through IDataAccess. Each request
 * has a main record plus properties, errors and attachments stored separately under its id.
 * AddSubmissionRequest obtains the id from the store. AcquireEnqueuedSubmission picks the oldest
 * pending request, optionally preferring encrypted or unencrypted ones, marks it DEQUEUED and
 * records its id in _acquired. ReleaseEnqueueSubmission then either keeps the request as ERROR or
 * deletes it with its side data, and frees the id. Every method except SubmissionExists takes
 * _objLock, and write paths roll back on failure. UpdateSubmissionRequest notifies the listeners
 * registered for the request's mail id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TaldaDor.SecureOutlook.Domain;
namespace TaldaDor.SecureOutlook.Managers
{
    /// <summary>
    /// Classe per la gestione delle sottomissioni
    /// </summary>
    public class SubmissionsManager
    {

        #region Private fields



        /// <summary>
        /// Accesso ai dati persistenti
        /// </summary>
        private IDataAccess _dataAccess;

        /// <summary>
        /// Oggetto di lock interno
        /// </summary>
        private object _objLock;

        /// <summary>
        /// Cache dei listeners
        /// </summary>
        private Dictionary<string, MessageListener> _listeners;

        /// <summary>
        /// Richieste consegnate e non ancora rilasciate in questa esecuzione
        /// </summary>
        private HashSet<long> _acquired;

        #endregion

        #region Dependencies 
        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor

        /// <summary>
        /// Costruttore
        /// </summary>
        public SubmissionsManager(IDataAccess dataAcccess)
        {
            this._dataAccess = dataAcccess;
            this._objLock = new object();
            this._listeners = new Dictionary<string, MessageListener>();
            // _acquired lives only in memory. After a restart it is empty, and any request left
            // DEQUEUED becomes eligible for AcquireEnqueuedSubmission again.
            this._acquired = new HashSet<long>();

        }

        #endregion

        #region Public Methods

        public bool SubmissionExists(long requestId)
        {
            // Unlike the other methods, this one takes neither the lock nor a transaction.
            return this._dataAccess.SubmissionMailRequestExists(requestId);
        }

        /// <summary>
        /// Counts only ENQUEUED requests. A request left DEQUEUED does not make this return true,
        /// even though AcquireEnqueuedSubmission would still return it. Any error is logged, rolled
        /// back and reported as false.
        /// </summary>
        public bool HasRequests()
        {
            bool requests = false;
            try
            {

                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    requests = this._dataAccess.GetSubmissionMailRequestsCount(SubmissionMailRequestStatus.ENQUEUED) > 0;
                    this._dataAccess.Commit();
                    
                }
            }
            catch (Exception ex)
            {
                this.log.Error(ex, "Errore durante verifica presenza sottomissioni");
                this._dataAccess.Rollback();
            }

            return requests;
        }

        /// <summary>
        /// The data access layer decides which requests count as active for the account. Errors are
        /// logged, rolled back and reported as false.
        /// </summary>
        public bool HasActiveRequests(string dalvovioAccount)
        {
            bool requests = false;
            try
            {

                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    requests = this._dataAccess.GetActiveSubmissionMailRequestsCount(dalvovioAccount) > 0;
                    this._dataAccess.Commit();
                    
                }
            }
            catch (Exception ex)
            {
                this.log.Error(ex, "Errore durante verifica presenza sottomissioni");
                this._dataAccess.Rollback();
            }

            return requests;
        }

        public void AddSubmissionRequest(SubmissionMailRequest message)
        {
            try
            {

                //Creo una nuova richiesta di sottomissione ottenendo l'ID dal DB
                this.log.Info("Aggiunta di una richiesta di sottomissione email MailEntryId: {0}", message.MailId);
                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();

                    // The id comes from the store and is written back onto message before the
                    // properties, errors and attachments are stored under it, all in the same
                    // transaction.
                    long requestId = this._dataAccess.AddSubmissionMailRequest(message.MailId, message.DalvovioAccount, message.EmailAccount, message.AuthToken, 
                                                message.Encryption, message.Status, message.HasAttachments,message.CreationDate, message.ParentMessageId);
                    //Imposto l'ID della richiesta di sottomissione sull'oggetto
                    message.Id = requestId;

                    //Memorizzo la richiesta di sottomissione nel file system (mailEntity)
                    this._dataAccess.SetSubmissionMailRequestProperties(requestId, message.Properties);
                    this._dataAccess.SetSubmissionMailRequestErrors(requestId, message.Errors);
                    this._dataAccess.SetSubmissionMailRequestAttachments(requestId, message.Attachments);

                    this._dataAccess.Commit(); 

                    this.log.Debug("Richiesta aggiunta con Id: {0}", message.Id);
                }
            }
            catch (Exception ex)
            {
                this.log.Error(ex, "Errore durante aggiunta di una richiesta di sottomissione email");
                this._dataAccess.Rollback();
                throw ex;
            }
        }

        public SubmissionMailRequest GetLastSubmissionByMailEntryId(string mailId)
        {
            SubmissionMailRequest request = null;

            try
            {
                this.log.Debug("Recupero ultima sottomissione mail per mailEntryId: {0}",mailId);
                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    // Null when no request exists for the mail id; otherwise properties, errors
                    // and attachments are loaded onto the returned object.
                    request = this._dataAccess.GetLastSubmissionMailByMailEntryId(mailId);
                    if(request != null)
                    {
                        request.Properties = this._dataAccess.GetSubmissionMailRequestProperties(request.Id);
                        request.Errors = this._dataAccess.GetSubmissionMailRequestErrors(request.Id);
                        request.Attachments = this._dataAccess.GetSubmissionMailRequestAttachments(request.Id);
                        this.log.Debug("Richiesta recuperata Id: {0}", request.Id);
                    }
                    this._dataAccess.Commit();
                }
            }
            catch(Exception ex)
            {
                this.log.Error(ex, "Errore durante il recupero dell'ultima richiesta di sottomissione email per mailEntryId {0}", mailId);
                this._dataAccess.Rollback();
                throw ex;
            }

            return request;
        }

        public SubmissionMailRequest GetSubmissionRequestById(long requestId)
        {
            SubmissionMailRequest request = null;

            this.log.Debug("Recupero richiesta di sottomissione email per requestId: {0}", requestId);
            try
            {
                lock (this._objLock)
                {
                    // Runs without a transaction. Unlike GetLastSubmissionByMailEntryId and
                    // AcquireEnqueuedSubmission, it does not load properties, errors or
                    // attachments here.
                    request = this._dataAccess.GetSubmissionMailRequest(requestId);
                }
            }
            catch(Exception ex)
            {
                this.log.Error(ex, "Errore durante il recupero di richiesta sottomissione email per requestId {0}",requestId);

                throw ex;
            }

            return request;
        }

        public void UpdateSubmissionRequest(SubmissionMailRequest message)
        {
            try
            {
                this.log.Debug("Aggiorna richiesta di sottomissione requestId: {0}",message.Id);
                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    if (this._dataAccess.SubmissionMailRequestExists(message.Id))
                    {
                        // Only Status and MailId of the main record are updated. The three side
                        // collections are replaced wholesale, cleared first and then set.
                        this._dataAccess.UpdateSubmissionMailRequest(message.Id, message.Status, message.MailId);

                        this._dataAccess.ClearSubmissionMailRequestErrors(message.Id);
                        this._dataAccess.ClearSubmissionMailRequestProperties(message.Id);
                        this._dataAccess.ClearSubmissionMailRequestAttachments(message.Id);
                        this._dataAccess.SetSubmissionMailRequestErrors(message.Id, message.Errors);
                        this._dataAccess.SetSubmissionMailRequestProperties(message.Id, message.Properties);
                        this._dataAccess.SetSubmissionMailRequestAttachments(message.Id, message.Attachments);
                    }
                    else
                    {
                        // A missing id goes to the catch below, so the transaction is rolled back
                        // and the ArgumentException reaches the caller.
                        throw new ArgumentException("Messaggio non presente");
                    }

                    this._dataAccess.Commit();

                    // Listeners are notified after Commit while _objLock is still held. A callback
                    // that calls into this manager on the same thread re-enters the lock, while
                    // other threads wait until notification ends.
                    this.raiseMessageChanged(message);
                }
            }
            catch(Exception ex)
            {
                this.log.Error(ex, "Errore durante aggiornamento sottomissione requestId: {0}", message.Id);
                this._dataAccess.Rollback();
                throw ex;
            }
        }

        public void RemoveSubmissionRequest(long requestId)
        {
            try
            {
                log.Debug("Rimozione richiesta di sottomissione requestId: {0}", requestId);
                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    // Deletes the main record and its side data in one transaction.
                    this._dataAccess.DeleteSubmissionMailRequest(requestId);
                    this._dataAccess.ClearSubmissionMailRequestAttachments(requestId);
                    this._dataAccess.ClearSubmissionMailRequestProperties(requestId);
                    this._dataAccess.ClearSubmissionMailRequestErrors(requestId);
                    this._dataAccess.Commit();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore rimozione richiesta di sottomissione requestId: {0}", requestId);
                this._dataAccess.Rollback();
                throw ex;
            }
        }

        public SubmissionMailRequest AcquireEnqueuedSubmission(string priorityMessageType)
        {

            SubmissionMailRequest message = null;
            try
            {

                this.log.Debug("Acquisici richiesta di sottomissione email");
                lock (this._objLock)
                {
                    this._dataAccess.StartTransaction();
                    // DEQUEUD requests are included so that a request left in that state, for
                    // example after a crash, is picked up again; one handed out and not yet
                    // released in this run is still being processed and is skipped.
                    List<SubmissionMailRequest> allrequests = this._dataAccess.GetSubmissionMailRequests(SubmissionMailRequestStatus.DEQUEUED);
                    allrequests.AddRange(this._dataAccess.GetSubmissionMailRequests(SubmissionMailRequestStatus.ENQUEUED));
                    // Requests handed out in this run and not yet released are skipped, so two
                    // calls cannot return the same request while it is out.
                    allrequests.RemoveAll(x => this._acquired.Contains(x.Id));

                    // Example with "E": pending requests are an unencrypted one created at 09:00
                    // and an encrypted one created at 10:00, so the 10:00 one is returned. If none
                    // is encrypted, the full list is kept. Any value other than E or U, in either
                    // case, applies no preference. A null value makes ToUpper throw, which is
                    // logged, rolled back and rethrown.
                    switch(priorityMessageType.ToUpper())
                    {
                        case "E":  //prima le messaggi cifrati

                            var encryptedMesssages = allrequests.Where(x => x.Encryption == true).ToList<SubmissionMailRequest>();
                            if(encryptedMesssages.Count > 0)
                            {
                                allrequests = encryptedMesssages;
                            }
                            break;

                        case "U": //prima i messaggi non cifrati

                            var unencryptedMesssages = allrequests.Where(x => x.Encryption == false).ToList<SubmissionMailRequest>();
                            if(unencryptedMesssages.Count > 0)
                            {
                                allrequests = unencryptedMesssages;
                            }
                            break;
                    }

                    if (allrequests.Count > 0)
                    {

                        // The oldest CreationDate wins. OrderBy is stable, so on a tie a DEQUEUED
                        // request, listed first, is chosen over an ENQUEUED one.
                        message = allrequests.OrderBy(x => x.CreationDate).FirstOrDefault<SubmissionMailRequest>();

                        //Carico dal file system gli allegati, le proprietà e gli errori
                        message.Attachments = this._dataAccess.GetSubmissionMailRequestAttachments(message.Id);
                        message.Properties = this._dataAccess.GetSubmissionMailRequestProperties(message.Id);
                        message.Errors = this._dataAccess.GetSubmissionMailRequestErrors(message.Id);

                        log.Debug("Individuata richiesta ID: {0} in stato: {1}", message.Id ,message.Status);

                        //Imposto la richiesta in stato dequeued per non processare il messaggio in concomitanza
                        if (message.Status != SubmissionMailRequestStatus.DEQUEUED)
                        {
                            message.Status = SubmissionMailRequestStatus.DEQUEUED;
                            this._dataAccess.UpdateSubmissionMailRequest(message.Id, SubmissionMailRequestStatus.DEQUEUED, message.MailId);
                            
                        }

                        this.log.Debug("Richiesta di sottomissione acquisita: {0}", message.Id);
                    }

                    this._dataAccess.Commit();
                    // The id is recorded only after Commit succeeds; if any step throws, the
                    // request stays available to later calls.
                    if (message != null)
                        this._acquired.Add(message.Id);
                }
            }
            catch (Exception ex)
            {
                this.log.Error(ex, "Errore durante acquisizione richiesta di sottomissione email");
                this._dataAccess.Rollback();
                throw ex;
            }

            return message;
        }

        public void ReleaseEnqueueSubmission(SubmissionMailRequest message)
        {
            try
            {

                lock (this._objLock)
                {
                    this.log.Debug("Rilascio richiesta di sottomissione email requestId: {0} con status: {1}",message.Id, message.Status);
                    this._dataAccess.StartTransaction();
                    // ERROR keeps the request in storage with its errors replaced by
                    // message.Errors; any other status deletes the record and all its side data.
                    if (message.Status == SubmissionMailRequestStatus.ERROR)
                    {
                        this._dataAccess.UpdateSubmissionMailRequest(message.Id, SubmissionMailRequestStatus.ERROR, message.MailId);
                        this._dataAccess.ClearSubmissionMailRequestErrors(message.Id);

                        //Ri-memorizzo nel file system gli errori
                        this._dataAccess.SetSubmissionMailRequestErrors(message.Id, message.Errors);
                    }
                    else
                    {
                        //Elimino la richiesta dalla tabella delle richieste di sottomissione
                        this._dataAccess.DeleteSubmissionMailRequest(message.Id);
                        this._dataAccess.ClearSubmissionMailRequestAttachments(message.Id);
                        this._dataAccess.ClearSubmissionMailRequestErrors(message.Id);
                        this._dataAccess.ClearSubmissionMailRequestProperties(message.Id);
                    }
                    this._dataAccess.Commit();
                    // The id leaves _acquired only after Commit. If the release fails it stays
                    // there, so the request is not handed out again in this run.
                    this._acquired.Remove(message.Id);

                    this.log.Debug("Richiesta di sottomissione rilasciata: {0}", message.Id);
                }
            }
            catch (Exception ex)
            {
                this._dataAccess.Rollback();
                throw ex;
            }
        }


#endregion

        #region Private
        /// <summary>
        /// Notifica ai listeners la modifica del messaggio specificato
        /// </summary>
        /// <param name="message"></param>
        private void raiseMessageChanged(SubmissionMailRequest message)
        {
            // Only mail ids that have a listener entry are notified; others are ignored.
            if (this._listeners.ContainsKey(message.MailId))
            {
                this._listeners[message.MailId].NotifyListeners(message);
            }
        }

        #endregion

        #region  Private class


        /// <summary>
        /// Classe di supporto interna d interrogazione della SubmissionManager
        /// </summary>
        private class MessageListener
        {

            #region events

            /// <summary>
            /// A multicast delegate that holds the callbacks for one mail id; HasCallbacks reports
            /// whether at least one is registered.
            /// </summary>
            private event MessageChanged ChangedEvent;

            #endregion

            #region properties
            public string MailID { get; private set; }

            public bool HasCallbacks { get { return this.ChangedEvent != null; } }

            #endregion

            #region public methods
            public MessageListener(string mailEntryId)
            {
                this.MailID = mailEntryId;
            }

            public void AddCallback(MessageChanged callback)
            {
                this.ChangedEvent += callback;
            }

            public void RemoveCallback(MessageChanged callback)
            {
                // Removing a callback that was never added leaves the event unchanged.
                this.ChangedEvent -= callback;
            }

            public void NotifyListeners(SubmissionMailRequest message)
            {
                // Callbacks run synchronously on the caller's thread, in subscription order. One
                // that throws stops the rest, and the exception leaves UpdateSubmissionRequest
                // even though its changes are already committed.
                if (message.MailId == this.MailID)
                {
                    if (this.ChangedEvent != null)
                        this.ChangedEvent(message);
                }
            }
            #endregion
        }

        #endregion

    }

}
