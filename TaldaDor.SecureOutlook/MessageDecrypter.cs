using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Enums;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Controls;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Web;
using NLog;
using System.Threading.Tasks;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Classe osservabile per la decifratura dei messaggi.
    /// La decifratura avviene in modo asincrono e la
    /// notifica di risultato è data con l'evento Completed.
    /// </summary>
    public class MessageDecrypter
    {
        private IDecryptedMessageCache _messagesCache;
        private DecryptionResult _result;
        private bool _completed;

        public long MessageId { get; private set; }

        public event EventHandler<DecryptionResult> Completed;

        public DecryptionResult Result
        {
            // This lock guards _result and _completed, which are written by the background task
            // and read by callers.
            get { lock (this) { return _result; } }
        }

        public bool IsCompleted
        {
            get { lock (this) { return _completed; } }
        }

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public MessageDecrypter(IDecryptedMessageCache messagesCache,  DecryptionRequest request)
        {
            log.Debug("Creato decrypter per messageId: {0}", request.MessageId);
            _messagesCache = messagesCache;
            MessageId = request.MessageId;
            _result = null;
            _completed = false;
            DecryptionResult response = new DecryptionResult();
            response.MessageId = this.MessageId;
            // Work starts inside the constructor. On a cache hit, Completed fires before the
            // caller can attach a listener, so listeners must be added through AddListener.
            execute(request, response);
        }

        /// <summary>
        /// Aggiunge il metodo che verrà chiamato al termine della decifratura
        /// Se la decifratura è completata chiama immediatamente il callback.
        /// </summary>
        /// <param name="callback"></param>
        public void AddListener(EventHandler<DecryptionResult> callback)
        {
            bool completed;
            // The completion check and the subscription share the lock that completed() takes, so
            // the callback either joins the event or, if decryption already finished and the event
            // has fired, gets the stored result directly: never both.
            lock (this) { completed = _completed; if (!completed) this.Completed += callback; }
            if (completed && callback != null)
            {
                callback.Invoke(this, this.Result);
            }
        }

        public void ClearListeners() {
            if (Completed != null) {
                foreach (var d in this.Completed.GetInvocationList()) {
                    Completed -= (EventHandler<DecryptionResult>) d;
                }
            }
        }

        public void RemListener(EventHandler<DecryptionResult> callback)
        {
            this.Completed -= callback;
        }

        /// <summary>
        /// Decifra il messaggio verificando la presenza in cache.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        private void execute(DecryptionRequest request, DecryptionResult response)
        {
            var message = getMessageFromCache(request.MessageId);
            if (message == null)
            {
                log.Debug("MessageId: {0} - Messaggio non presente in cache", request.MessageId);
                // On a cache miss the backend call runs in this task, so Completed and listeners
                // may run off the thread that built the decrypter.
                Task decryptTask = new Task(() =>
                {
                    tryDecrypt(request, response);
                    return;
                });
                decryptTask.Start();
            }
            else
            {
                log.Debug("MessageId: {0} - Messaggio recuperato dalla cache", request.MessageId);
                // Setting this flag makes completed() put the message back into the cache.
                response.Cachable = true;
                response.DecryptedMessage = message;
                completed(response);
            }
        }

        private void tryDecrypt(DecryptionRequest request, DecryptionResult response)
        {
            try
            {
                var proxy = getProxy(request.AuthToken, request.MessageId, request.AccessType);
                try
                {
                    log.Debug("FASE1: tentativo di decifratura messageId: {0}", request.MessageId);
                    response.DecryptedMessage = proxy.ReadEmail(request.MessageId, request.PersonalKey);
                    // Messages read with a personal key are never cached. Only reads without a key
                    // are stored.
                    response.Cachable = request.PersonalKey == null;
                    completed(response);
                }
                catch (WebException wx)
                {
                    //Gestisco la risposta di errore da REST
                    log.Error(wx, "FASE1: WebException durante decifratura");
                    handleWebException(proxy, wx, request, response);
                }
            }
            catch (Exception x)
            {
                // This catches failures outside the WebException path, such as building the proxy,
                // and ends with the EXCEPTION code.
                log.Error(x, "Errore durante decifratura messaggio messageId: {0}", request.MessageId);
                response.ErrorMessage = "msg_error_exception";
                response.ErrorCode = "EXCEPTION";
                completed(response);
            }
        }

        private void handleWebException(DalvovioRestApiProxy proxy,  WebException wx, DecryptionRequest request, DecryptionResult response)
        {
            var httpResponse = (HttpWebResponse)wx.Response;
            // Nel caso di eccezioni relative alla Personal Key il page code non viene restituito dal backen.
            // E' quindi necessario controllare gli attributi del messaggio per comprendere il reale motivo dell'eccezione.
            // Nel caso di eccezioni relative alla personal key si controlla se è sufficiente effettuare una login.
            try
            {
                log.Debug("MessageId: {0} - Richiede informazioni riguardanti il messaggio", request.MessageId);
                var info = proxy.GetMessageInfo(this.MessageId);
                // Se l'utente non può accedere ma ha esplicitamente indicato la personal key 
                // come tipologia di accesso il sistema gli mostra la notifica che richiedeva
                // di inserire la personal key
                if (info.Access == Proxy.Dto.Enums.ShareAccessType.PrivateKey ||
                    (info.PrivateKey != null && info.PrivateKey.ToUpper() == "TRUE"))
                {
                    log.Debug("MessageId: {0} - Tipologia di accesso personal Key. ", request.MessageId);
                    log.Debug("MessageId: {0} - Invia richiesta di inserimento personal key all'utente", request.MessageId);
                    sendPrivateKeyRequiredResponse(proxy, response);
                    return;
                }
                // Without a personal-key requirement, the original WebException is mapped by
                // status. If GetMessageInfo throws, that exception is reported instead.
                handleException(wx, response);
            } catch (Exception x) {
                handleException(x, response);
            }
        }

        private void handleException(Exception ex, DecryptionResult response)
        {
            log.Error(ex, "Errore durante decifratura messaggio");
            if (ex is WebException)
            {
                var httpResponse = (HttpWebResponse)((WebException)ex).Response;
                if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    response.ErrorCode = "NOT_FOUND";
                    response.ErrorMessage = "msg_error_not_found";
                }
                else if (httpResponse.StatusCode == HttpStatusCode.Unauthorized || httpResponse.StatusCode == (HttpStatusCode)600)
                {
                    response.ErrorCode = "ACCESS";
                    response.ErrorMessage = UIUtils.GetLocalizedLabel("msg_error_access_denided");
                }
                else if (httpResponse.StatusCode == HttpStatusCode.InternalServerError)
                {
                    response.ErrorCode = "SERVER_INTERNAL";
                    response.ErrorMessage = UIUtils.GetLocalizedLabel("msg_error_server_internal");
                }
                else if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    response.ErrorCode = "SERVER_REQUEST";
                    response.ErrorMessage = UIUtils.GetLocalizedLabel("msg_error_server_request");
                }   
                else
                {
                    response.ErrorCode = "SERVER_GENERIC";
                    response.ErrorMessage = UIUtils.GetLocalizedLabel("msg_error_server_generic");
                }
            }
            else
            {
                response.ErrorCode = "EXCEPTION";
                response.ErrorMessage = UIUtils.GetLocalizedLabel("msg_error_exception");
            }
            completed(response);
        }

        /// <summary>
        /// Richiede la personal key recuperando il suggerimento immesso dal sender
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="response"></param>
        private void sendPrivateKeyRequiredResponse(DalvovioRestApiProxy proxy, DecryptionResult response)
        {
            // If the hint call throws, the catch in handleWebException reports that error on this
            // same response, with RequirePersonalKey already set.
            response.RequirePersonalKey = true;
            response.PersonalKeyHint = proxy.GetPrivateKeySuggestion(this.MessageId);
            completed(response);
        }

        /// <summary>
        /// Every path ends here exactly once per response. State and cache are updated under the
        /// lock, and the event is raised after the lock is released.
        /// </summary>
        private void completed(DecryptionResult result)
        {
            lock (this)
            {
                log.Info("MessageId: {0} - Decifratura completata", result.MessageId);
                _completed = true;
                _result = result;
                // Errors and personal-key reads never reach the cache. Cache hits are written
                // back, because they are marked cachable.
                if (result.Cachable && result.DecryptedMessage != null)
                {
                    putMessageToCache(result.DecryptedMessage);
                }
            }
            raiseCompleted(result);
        }

        private void raiseCompleted(DecryptionResult result)
        {
            if (Completed != null) 
            {
                // A listener's failure is not a decryption failure: it must not complete the
                // response a second time through the callers' catch blocks.
                try
                {
                    this.Completed.Invoke(this, result);
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante notifica risultato decifratura messageId: {0}", result.MessageId);
                }
            } 
        }

        private DalvovioRestApiProxy getProxy(string token, long messageId, ShareAccessType accessType) {
            DalvovioRestApiProxy proxy = null;
            // Free-access messages use a token built from the id instead of the user's token. For
            // example, id 42 gives "public_msg-42".
            if (accessType == ShareAccessType.NoLogin) {
                proxy = new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, ThisAddIn.WebApiKey, "public_msg-" + messageId, false);
            } else {
                proxy = new DalvovioRestApiProxy(ThisAddIn.WebApiEndPoint, ThisAddIn.WebApiKey, token, false);
            }
            return proxy;
        }

        private ReceivedMessage getMessageFromCache(long messageId) {
            ReceivedMessage message = null;
            // A null cache means every request goes to the backend and nothing is stored.
            if (_messagesCache != null) {
                message = _messagesCache.GetMessage(messageId);
            }
            return message;
        }

        private void putMessageToCache(ReceivedMessage message) {
            if (_messagesCache != null) {
                _messagesCache.PutMessage(message);
            }
        }
    }
}
