/*
 * Sends queued Outlook mail items for a submission request, either as they are or after turning
 * them into an encrypted message through a remote REST service. SendEncryptedMail first looks up
 * the queued MailItem and opens a temporary session from the request's token. It then builds a
 * MessageRequest from the item's recipients, body and uploaded attachments, sends it with retries
 * on HTTP 400, overwrites the item with the server's response, and sends it through the matching
 * Outlook account. Failures are recorded on the request through addError, which also sets its
 * status to ERROR, and they lead to a localized warning email to the sending account. COM objects
 * obtained along the way are released with Utils.ReleaseCOMObject in finally blocks, and the mail
 * item itself is released by the public entry methods.
 */
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Enums;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Exceptions;
using TaldaDor.SecureOutlook.Managers;
using TaldaDor.SecureOutlook.Workers;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using Newtonsoft.Json;
using NLog;
using NLog.Fluent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace TaldaDor.SecureOutlook.Engine
{
    /// <summary>
    /// Holds only the sessions manager and a logger. All per-message state lives in locals and in
    /// the SubmissionMailRequest passed to each call.
    /// </summary>
    public class MailProcesser : IMailProcesser
    {
        /// <summary>
        /// Source of the temporary sessions that createTemporarySession opens from each request's
        /// auth token.
        /// </summary>
        private SessionsManager _sessionsManager;

        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Property read from each uploaded attachment through its PropertyAccessor. For image
        /// attachments with a non-blank value, it is also the key of the upload parameters sent
        /// with that attachment.
        /// </summary>
        protected const string AttachContentIdProperty = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
        /// <summary>
        /// Set to false on the item through PropertyAccessor in replaceMailContent, just before the
        /// encrypted subject and body are written.
        /// </summary>
        protected const string UseTnefProperty = "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8582000B";

        /// <summary>
        /// The sessions manager is stored as given and is first used in createTemporarySession.
        /// </summary>
        public MailProcesser(SessionsManager sessions)
        {
            _sessionsManager = sessions;
        }

        /// <summary>
        /// Metodo di invio
        /// - Recupero della mailItem dsalla coda di invio
        /// - Invio messaggio asistema Dalvovio
        /// - Salvataggio del messaggio
        /// </summary>
        /// <param name="message"></param>
        public bool SendEncryptedMail(SubmissionMailRequest message)
        {
            // Stays false unless every step up to submitToMailserver finishes. A false value is
            // what triggers the warning email after the finally block.
            bool result = false;
            MailItem mailItem = null;
            // Captured before any change to the item so the warning email can describe the
            // original message. Both stay null when the item is not found, and string.Format then
            // renders them as empty text.
            string creationDate = null;
            string subject = null;

            try
            {
                log.Info("*** RICHIESTA DI INVIO EMAIL CIFRATA *** SubmissioneMessageRequestId: {0}, MailId: {1}", message.Id, message.MailId);

                mailItem = getMailItem(message);
                // A missing item skips all work without throwing: result stays false, getMailItem
                // only logs, and the warning email lists whatever errors the request already
                // carries.
                if (mailItem != null)
                {
                    // CreationTime is converted to local time and formatted with the current
                    // culture's default date format.
                    creationDate = mailItem.CreationTime.ToLocalTime().ToString();
                    subject = mailItem.Subject;

                    // A rejected token already adds an ACCESS error inside createTemporarySession,
                    // so a null session simply falls through to the warning email.
                    SessionInfo session = createTemporarySession(message);
                    if (session != null)
                    {
                        // Order matters: encryptMessage rewrites and saves the item's subject,
                        // body and attachments before submitToMailserver sends it. An exception
                        // from either step skips the sending and lands in the catch blocks below.
                        encryptMessage(session, message, mailItem);
                        submitToMailserver(mailItem, message);

                        log.Info("*** INVIO COMPLETATO ***");
                        result = true;
                    }
                }
            }
            catch (WebException webEx)
            {
                // mailItem may still be null here if the failure happened before or during
                // getMailItem; markAsUnsubmitted then only logs its failure.
                markAsUnsubmitted(mailItem);

                // Raised by the REST calls made while encrypting, for example once
                // sendMessageMultipleTries stops retrying. handleWebException turns its HTTP
                // status into an error code.
                handleWebException(message, webEx);
            }
            catch (SubmissionEmailException seEx)
            {
                // submitToMailserver turns every failure into a SubmissionEmailException,
                // including a missing account and a failed preview copy. Those failures are
                // therefore recorded under the SUBMISSION code.
                markAsUnsubmitted(mailItem);

                log.Error(seEx, "Errore durante invio messaggio");
                addError(message, "SUBMISSION", "msg_error_submission");
            }
            catch (Exception ex)
            {
                // Covers the template check, property parsing and attachment handling.
                // WebExceptions from attachment uploads arrive here too, because
                // uploadMailAttachments wraps them in a plain Exception, so they get the EXCEPTION
                // code instead of an HTTP-based one.
                markAsUnsubmitted(mailItem);

                log.Error(ex, "Errore (Generico) durante processamento messaggio");
                addError(message, "EXCEPTION", "msg_error_exception");
            }
            finally
            {
                // The mail item is released in every outcome. creationDate and subject were captured
                // as plain strings earlier, so the warning email can still use them after the release.
                Utils.ReleaseCOMObject(ref mailItem);
            }

            // Runs after the finally block, so the mail item is already released. sendWarningEmail
            // catches its own errors, so a failed notification never changes the returned value.
            if (!result)
            {
                sendWarningEmail(creationDate, subject, message);
            }

            return result;
        }

        /// <summary>
        /// Sets the submitted flag to "1" and saves the item. It is the counterpart of
        /// markAsUnsubmitted, which writes "0".
        /// </summary>
        private void markAsSubmitted(MailItem mailItem)
        {
            Utils.SetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL, "1");
            mailItem.Save();
        }

        private void markAsUnsubmitted(MailItem mailItem)
        {
            // The "ENCRYPTED" flag is put back together with SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL = "0", so the queued item
            // is again marked for encryption on a later attempt. A missing or deleted item is only
            // logged, so the caller still records the error and sends the warning email.
            try
            {
                Utils.SetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_ENCRYPTED, "Yes"); // Ripristino della proprietà "Encrypted"
                Utils.SetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL, "0");
                mailItem.Save();
            }
            catch (Exception ex)
            {
                log.Error(ex, "Impossibile ripristinare lo stato della mail non inviata");
            }
        }

        /// <summary>
        /// Metodo di invio
        /// - Recupero della mailItem dsalla coda di invio
        /// - Invio messaggio al server di posta
        /// </summary>
        /// <param name="message"></param>
        public bool SendUnencryptedMail(SubmissionMailRequest message)
        {
            bool result = false;
            MailItem mailItem = null;

            // Unlike the encrypted path there is no session, no encryption and no warning email.
            // Any failure, including a SubmissionEmailException from submitToMailserver, only adds
            // an EXCEPTION error.
            try
            {
                log.Info("*** RICHIESTA DI INVIO EMAIL NON CIFRATA *** SubmissioneMessageRequestId: {0}, MailId: {1}", message.Id, message.MailId);

                // Ottengo un outlook MailItem partendo dalla entryId
                mailItem = OutlookHelpers.GetMailItemByQueueId(message.MailId);

                // When the item is not found, this method returns false without adding an error or
                // writing a log line of its own.
                if (mailItem != null)
                {
                    submitToMailserver(mailItem, message);

                    log.Info("*** INVIO COMPLETATO ***");
                    result = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore (Generico) durante processamento messaggio");
                addError(message, "EXCEPTION", "msg_error_exception");
            }
            finally
            {
                // Releases only this method's reference. A replacement copy made in
                // submitToMailserver is released inside that method.
                Utils.ReleaseCOMObject(ref mailItem);
            }

            return result;
        }

        /// <summary>
        /// Maps the HTTP status of a failed REST call to one error code and localized message,
        /// passing the server's error text (null if none) as the label parameter. For example, a
        /// 404 adds NOT_FOUND, a 401 adds ACCESS, and a failure with no HTTP reply adds
        /// SERVER_GENERIC.
        /// </summary>
        private void handleWebException(SubmissionMailRequest message, WebException webEx)
        {
            // Response is null when no HTTP reply was received; both the error text lookup and the
            // status branches below depend on that.
            HttpWebResponse response = (HttpWebResponse)webEx.Response;

            string errorMessage = response != null ? DalvovioRestApiProxy.GetResponseErrorMessage(response) : null;
            if (errorMessage != null)
            {
                log.Error(webEx, "Errore (WebException) durante processamento messaggio: " + errorMessage);
            }
            else
            {
                log.Error(webEx, "Errore (WebException) durante processamento messaggio");
            }

            // Each branch appends exactly one error. Statuses not listed here, such as 403 or 503,
            // fall to the final SERVER_GENERIC branch.
            if (response == null)
            {
                addError(message, "SERVER_GENERIC", "msg_error_server_generic", errorMessage);
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                addError(message, "NOT_FOUND", "msg_error_not_found", errorMessage);
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == (HttpStatusCode)600)
            {
                addError(message, "ACCESS", "msg_error_access_denided", errorMessage);
            }
            else if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                addError(message, "SERVER_INTERNAL", "msg_error_server_internal", errorMessage);
            }
            else if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                addError(message, "SERVER_REQUEST", "msg_error_server_request", errorMessage);
            }
            else
            {
                addError(message, "SERVER_GENERIC", "msg_error_server_generic", errorMessage);
            }
        }

        /// <summary>
        /// Recupera la mailItem dalla coda di invio
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private MailItem getMailItem(SubmissionMailRequest message)
        {
            // Ottengo un outlook MailItem partendo dalla entryId
            MailItem result = OutlookHelpers.GetMailItemByQueueId(message.MailId);

            // This uses the same lookup as SendUnencryptedMail, but a miss is logged here. No
            // error is added to the request.
            if (result == null)
            {
                log.Error("Impossibile recuperare mailItem");
            }

            return result;
        }

        /// <summary>
        /// Creazione sessione
        /// </summary>
        private SessionInfo createTemporarySession(SubmissionMailRequest message)
        {
            log.Debug("Tentativo di creazione sessione temporanea");

            // Returns null when the token is not accepted. In that case the ACCESS error is added
            // below, so SendEncryptedMail does not add one itself.
            SessionInfo session = _sessionsManager.CreateTemporarySessionFromToken(message.AuthToken, message.EmailAccount);

            if (session != null)
            {
                log.LogSession(session);

                log.Debug("Sessione temporanea creata con successo");
                log.Debug("ACCOUNT: {0}", session.DalvovioAccount);
            }
            else
            {
                log.Error("Impossibile creare sessione (token non valido)");
                addError(message, "ACCESS", "msg_error_access_denided");
            }

            return session;
        }

        /// <summary>
        /// Returns true only when the active explorer's inline response has the same EntryID as the
        /// item and the explorer's current folder is in the given store.
        /// </summary>
        private bool isCurrentlyPreviewed(MailItem mailItem, string storeId)
        {
            bool result = false;

            Explorer explorer = ThisAddIn.OutlookApplication.ActiveExplorer();

            var inlineResponse = explorer.ActiveInlineResponse as _MailItem;
            if (inlineResponse.EntryID == mailItem.EntryID && explorer.CurrentFolder.StoreID == storeId)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Sends the item through the Outlook account matching the request's EmailAccount,
        /// replacing a previewed item with a fresh copy first. Every failure leaves this method as
        /// a SubmissionEmailException: a missing account throws one directly, and any other
        /// exception is wrapped with its cause.
        /// </summary>
        private void submitToMailserver(MailItem mailItem, SubmissionMailRequest message)
        {
            Account account = null;
            MailItem mailCopy = null;
            try
            {
                // recupero outlook objects
                string originalMailId = mailItem.EntryID;
                string originalStoreId = OutlookHelpers.GetMailItemStoreId(mailItem);

                if (OutlookHelpers.IsPreviewedEmail(mailItem))
                {   // Il messaggio è in preview: la modifica del body non ha effetto fino a quando è in preview: occorre sostituire la mail esistente con una nuova (senza cambiare il subject)
                    log.Warn("Mail attuale in preview: creazione nuova email per sostituzione (in preview Outlook non aggiorna il messaggio)");
                    // The copy returned here is a new COM object, released in the finally block
                    // below; the caller's reference to the original is released by the caller.
                    mailItem = mailCopy = replaceMailWithCopy(mailItem, message.EmailAccount);
                }

                // Resolved from the request's EmailAccount. A null result becomes a
                // SubmissionEmailException, so the caller records a SUBMISSION error.
                account = OutlookHelpers.GetOutlookAccount(message.EmailAccount);
                if (account != null)
                {
                    // send it here
                    mailItem.SendUsingAccount = account;
                    // After a preview replacement, mailItem refers to the copy, so the copy is
                    // sent and the deleted original is not.
                    mailItem.Send();

                    log.Info("Mail spedita (MailEntryId: {0}, SubmissionRequestId: {1}", message.MailId, message.Id);
                }
                else
                {
                    log.Error("Nessun account email corrispondente al messaggio (MailEntryId, SubmissionRequestId)", message.MailId, message.Id);
                    throw new SubmissionEmailException("Impossibile recuperare account associato al messaggio");
                }
            }
            catch (SubmissionEmailException seEx)
            {
                log.Error(seEx, "Errore durante invio email verso server di posta elettronica");
                // Kept separate from the generic catch so that an exception already of this type
                // is passed on as it is, not wrapped a second time.
                throw seEx;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante invio email verso server di posta elettronica");
                throw new SubmissionEmailException("Errore invio mail", ex);
            }
            finally
            {
                Utils.ReleaseCOMObject(ref mailCopy);
                Utils.ReleaseCOMObject(ref account);
            }
        }

        /// <summary>
        /// Creates a new item for the given account, copies the previewed item's content into it
        /// with OutlookHelpers.CopyMailItem, then deletes the original so only the copy remains. A
        /// failure in any of these steps becomes a SubmissionEmailException.
        /// </summary>
        private MailItem replaceMailWithCopy(MailItem mailItem, string emailAccount)
        {
            // Creo un nuovo messaggio di tipo MailItem fuori scope del quale popolo TUTTI i campi con le proprietà del messaggio in preview.
            // In questo modo il messaggio è stato realmente modificato, dato che non è più in preview, ma la sua preview è stata solo copiata in un nuovo msg
            // (bisogna anche eliminare il messaggio originario che è in preview, per non lasciare la copia inutile in outlook).

            try
            {
                MailItem olCopy = OutlookHelpers.CreateMailItem(emailAccount);
                OutlookHelpers.CopyMailItem(mailItem, olCopy);

                // Runs only after the copy succeeded, so a failed copy leaves the original in
                // place.
                mailItem.Delete();

                return olCopy;
            }
            catch (Exception ex)
            {
                throw new SubmissionEmailException("Errore durante creazione copia email", ex);
            }
        }

        /// <summary>
        /// Builds an HTML list of the request's errors, puts it into the localized warning
        /// template, and sends it to the request's own EmailAccount address through the matching
        /// Outlook account. Any failure is logged and not rethrown, so the notification never
        /// raises an exception into SendEncryptedMail.
        /// </summary>
        private void sendWarningEmail(string creationDate, string messageSubject, SubmissionMailRequest message)
        {
            Account account = null;
            MailItem newMail = null;

            try
            {
                string errorMessages = string.Empty;
                // 1-based counter for the numbered entries. Example: two errors give "[1] ..." and
                // then "[2] ...", each followed by the detail label looked up under
                // "error_details_" plus the code, such as error_details_ACCESS.
                int ii = 1;
                foreach (var err in message.Errors)
                {
                    string content = UIUtils.GetLocalizedLabel("error_details_" + err.Code);
                    // err.Message is the localized text stored by addError; content is the longer
                    // explanation for the same error code.
                    errorMessages += string.Format("<i> [{0}] {1} </i> <br><br><span style=\"margin-left:30px\">{2}</span> <br><br>", ii, err.Message, content);

                    ii++;
                }

                // getWarningMailBody returns null when the warningEmail resource is missing, and
                // that value is assigned to HTMLBody unchanged.
                string body = getWarningMailBody(creationDate, messageSubject, errorMessages);

                account = OutlookHelpers.GetOutlookAccount(message.EmailAccount);

                if (account != null)
                {
                    newMail = ThisAddIn.OutlookApplication.CreateItem(OlItemType.olMailItem) as MailItem;
                    newMail.SendUsingAccount = account;
                    // The notification goes back to the sender's own address, with CC and BCC
                    // cleared.
                    newMail.To = message.EmailAccount;
                    newMail.CC = string.Empty;
                    newMail.BCC = string.Empty;
                    newMail.Subject = UIUtils.GetLocalizedLabel("warning_email_subject");
                    newMail.BodyFormat = OlBodyFormat.olFormatHTML;
                    newMail.HTMLBody = body;

                    newMail.Send();
                }
                else
                {
                    log.Error("Impossibile inviare email di notifica per messageId: {0}", message.Id);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante modifica draft messaggio di errore");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref newMail);
                Utils.ReleaseCOMObject(ref account);
            }
        }

        /// <summary>
        /// The resource is a composite format string: {0} receives the error list, {1} the creation
        /// date and {2} the original subject.
        /// </summary>
        private string getWarningMailBody(string creationDate, string messageSubject, string errorMessages)
        {
            string body = UIUtils.GetLocalizedResource("warningEmail");
            if (body != null)
            {
                return string.Format(body, errorMessages, creationDate, messageSubject);
            }
            return null;
        }

        /// <summary>
        /// Appends one MessageError with the code and the label localized from errMessage, filling
        /// in errParameters, then sets the request's status to ERROR. Errors accumulate, so several
        /// failures in one attempt all appear in the warning email.
        /// </summary>
        private void addError(SubmissionMailRequest message, string errCode, string errMessage, params string[] errParameters)
        {
            message.Errors.Add(new MessageError(errCode, UIUtils.GetLocalizedLabel(errMessage, errParameters)));

            if (message.Status != SubmissionMailRequestStatus.ERROR)
            {
                message.Status = SubmissionMailRequestStatus.ERROR;
            }
        }

        #region [] Encryption

        /// <summary>
        /// Gathers the encryption settings from the request (personal key and hint, access type,
        /// template, phone numbers) and the item's recipients and attachments, builds a
        /// MessageRequest, and sends it to the server. The item is then overwritten with the
        /// returned encrypted subject and body. Any exception is logged and rethrown for
        /// SendEncryptedMail to classify, and the Attachments and Recipients collections are
        /// released in every case.
        /// </summary>
        private void encryptMessage(SessionInfo session, SubmissionMailRequest message, MailItem mailItem)
        {
            Attachments attachments = null;
            Recipients mailRecipients = null;

            try
            {
                log.Debug("Cifratura messaggio");

                // Estraggo le informazioni dal messaggio
                log.Debug("Recupero informazioni dalla richiesta di sottomissione email");
                string privateKey = message.PersonalKey;
                string privateKeyHint = message.PersonalKeyHint;
                // Throws when the access property is missing or not an integer; see
                // getMessageAccessType.
                ShareAccessType access = getMessageAccessType(message);

                ClientShare template = getMessageTemplateType(message, session);
                var phoneNumbers = getMessageAccountsNumbers(message);

                // A missing template is fatal only when CheckTemplateOnSend is enabled. Otherwise
                // the request is sent with Template set to null. The plain Exception thrown here
                // is recorded by the caller under the EXCEPTION code.
                if (template == null && ThisAddIn.SettingsManager.CheckTemplateOnSend)
                {
                    log.Error("Template non trovato: impossibile proseguire");
                    throw new Exception("Nessun template valido: impossibile inviare il messaggio");
                }

                attachments = mailItem.Attachments;
                mailRecipients = mailItem.Recipients;

                // Riepilogo delle impostazioni
                log.Info("MessageAccess........: {0}", access.ToString());
                if (template != null)
                {
                    log.Info("MessageTemplate......: {0}-{1}", template.Id, template.TemplateName);
                    log.LogClientTemplate(template);
                }
                else
                {
                    log.Info("MessageTemplate......: NESSUNO");
                }
                // Total of the Outlook attachments plus the attachments that reference server
                // resources. Both kinds are sent as IDs in one list.
                log.Info("Allegati.............: {0}", attachments.Count + message.Attachments.Count);

                List<string> recipients = convertMailRecipients(mailRecipients);

                // Non posso utilizzare Enumerable perchè ho la necessità di rilasciare ogni allegato ad ogni ciclo
                List<long> attachmentIdList = getAttachmentList(session, attachments, message.Attachments);

                // Subject and HTML body are read from the item here, before replaceMailContent
                // overwrites them. ReplyFrom links the encrypted message to the request's
                // ParentMessageId.
                MessageRequest request = new MessageRequest
                {
                    Subject = mailItem.Subject,
                    Text = mailItem.HTMLBody,
                    PrivateKey = privateKey,
                    PrivateKeyHint = privateKeyHint,
                    Recipients = recipients,
                    Attachments = attachmentIdList,
                    Access = access,
                    Template = template,
                    ReplyFrom = message.ParentMessageId,
                    AccountPhone = phoneNumbers
                };

                // Esecuzione operazioni server: creazione messaggio cifrato
                MessageResponse result = sendMessageMultipleTries(session, request, ThisAddIn.SettingsManager.SenderRetriesLimit, ThisAddIn.SettingsManager.SenderRetriesDelay);

                // The send above uses the configured retry limit and delay. Only HTTP 400
                // responses are retried; any other WebException propagates at once.
                log.Debug("Cifratura completata: Sostituzione corpo messaggio originario");
                replaceMailContent(mailItem, result);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante cifratura messaggio");
                // Rethrown so the catch blocks of SendEncryptedMail still see the original
                // exception type, such as WebException.
                throw ex;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref attachments);
                Utils.ReleaseCOMObject(ref mailRecipients);
            }
        }

        /// <summary>
        /// Calls SendEmail on a proxy created for each attempt and retries only when the server
        /// answers 400, sleeping retriesDelay milliseconds between attempts. retriesLimit counts
        /// all attempts. With retriesLimit 3, a 400 on attempts 0 and 1 is retried and a 400 on
        /// attempt 2 is thrown. With retriesLimit 1 or less, the first 400 is thrown at once.
        /// </summary>
        private MessageResponse sendMessageMultipleTries(SessionInfo session, MessageRequest request, int retriesLimit, int retriesDelay)
        {
            MessageResponse result = null;
            DalvovioRestApiProxy proxy = null;

            int retryCount = 0;
            bool repeat = true;
            while (repeat)
            {
                try
                {
                    log.Debug("Tentativo di invio messaggio {0}", retryCount);

                    proxy = session.CreateProxy();
                    result = proxy.SendEmail(request);

                    log.Debug("Messaggio inviato con successo", retryCount);
                    repeat = false; // Esecuzione senza problemi: esco dal ciclo
                }
                catch (WebException webEx)
                {
                    log.Error(webEx, "Errore durante tentativo invio messaggio");

                    bool repeatException = false;
                    // Only a 400 with attempts left loops again. Anything else, including a 400 on
                    // the last allowed attempt, is rethrown and later recorded by
                    // handleWebException in SendEncryptedMail.
                    if (proxy.IsBadRequestException(webEx) && retryCount < retriesLimit - 1)
                    {
                        // Solo su questo particolare errore HTTP è necessario ripetere l'invio (il messaggio cifrato non è corretto)
                        log.Debug("Rilevato errore HTTP 400");
                        repeatException = true;
                    }

                    if (repeatException)
                    {
                        repeat = true;
                    }
                    else
                    {
                        // Uscita per tutti gli altri tipi di errori
                        // Gestiti in handleWebException
                        throw webEx;
                    }
                }

                // Reached only after a failed attempt that will be retried, since success sets
                // repeat to false and every other failure has already thrown.
                if (repeat)
                {
                    Thread.Sleep(retriesDelay);
                    retryCount++;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the status of the attached HTTP response and returns true only for 400.
        /// </summary>
        private bool isBadRequestException(WebException webEx)
        {
            return (((HttpWebResponse)webEx.Response).StatusCode == HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Reads the phone-number property as a JSON object of string pairs; an object with two
        /// string members gives a two-entry dictionary. A missing property gives null, which is
        /// passed on as AccountPhone.
        /// </summary>
        private Dictionary<string, string> getMessageAccountsNumbers(SubmissionMailRequest message)
        {
            Dictionary<string, string> result = null;
            var buff = message.GetProperty(SubmissionMailRequestProps.PROP_PHONE_NUMBERS);
            if (buff != null)
            {
                result = JsonConvert.DeserializeObject<Dictionary<string, string>>(buff);
            }
            return result;
        }

        /// <summary>
        /// Converts the request's template, then checks its Id against the session's file templates
        /// when the request has attachments, or against its message templates otherwise. A mismatch
        /// or a null conversion is only logged. The converted template is returned either way, so
        /// only a null result can stop encryptMessage.
        /// </summary>
        private ClientShare getMessageTemplateType(SubmissionMailRequest message, SessionInfo session)
        {
            ClientShare msgTemplate = DomainToServiceConverter.ConvertTemplate(message.Template);

            if (msgTemplate != null)
            {
                if(message.HasAttachments
                    ? session.FileTemplates.Where(x => x.Id == msgTemplate.Id).Count() == 0
                    : session.MessageTemplates.Where(x => x.Id == msgTemplate.Id).Count() == 0)
                {
                    log.Error("Nessun template corrispondente - Template specificato: {0}", message.TemplateId);
                }
            }
            else
            {
                log.Error("Nessun template non trovato");
            }

            return msgTemplate;
        }

        /// <summary>
        /// Turns the item into the encrypted message: removes every user property, sets HTML
        /// format, clears the TNEF property, writes the server's subject and body, removes every
        /// attachment, optionally runs the customization step, and saves.
        /// </summary>
        private void replaceMailContent(MailItem mailItem, MessageResponse result)
        {
            Attachments attachments;

            log.Debug("Rimozione di tutte le proprietà dal messaggio");
            // Rimozione di tutte le proprietà
            while (mailItem.UserProperties.Count > 0)
            {
                mailItem.UserProperties.Remove(1);
            }

            log.Debug("Modifiche sul messaggio");
            // Modifica subject, body e content type
            mailItem.BodyFormat = OlBodyFormat.olFormatHTML;
            mailItem.PropertyAccessor.SetProperty(UseTnefProperty, false);
            mailItem.Subject = result.msgSubj;
            mailItem.HTMLBody = result.msgText;

            log.Debug("Rimozione di tutti gli attachment");
            // Rimozione di tutti gli attachments
            attachments = mailItem.Attachments;
            // Same remove-first pattern. The original attachments leave the item because their
            // content now travels as server IDs inside the encrypted message.
            while (attachments.Count > 0)
            {
                attachments.Remove(1);
            }

            // Customization runs after the attachments are cleared, so anything it adds to the
            // item is kept and saved below.
            if (ThisAddIn.SettingsManager.ProcessMailCustomization)
            {
                processMailCustomization(mailItem);
            }
            Utils.ReleaseCOMObject(ref attachments);

            // Messaggio pronto per la trasmissione
            mailItem.Save();
        }

        /// <summary>
        /// Errors from the customization provider are logged and ignored, so a failed customization
        /// never stops the mail from being sent.
        /// </summary>
        private void processMailCustomization(MailItem mailItem)
        {
            try
            {
                MailCustomizationProvider customizationprov = new MailCustomizationProvider();
                customizationprov.CustomizeEmail(mailItem);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Impossibile sostituire immagine email");
            }
        }

        /// <summary>
        /// The property holds the enum's numeric value as text, so "2" becomes (ShareAccessType)2.
        /// A missing or non-numeric value makes Int32.Parse throw, and through encryptMessage this
        /// ends as an EXCEPTION error.
        /// </summary>
        private ShareAccessType getMessageAccessType(SubmissionMailRequest message)
        {
            return (ShareAccessType)Int32.Parse(message.GetProperty(SubmissionMailRequestProps.PROP_ACCESS));
        }

        /// <summary>
        /// Resolves each Outlook recipient to addresses. An Exchange distribution list expands into
        /// its members' addresses, an Exchange user gives its primary SMTP address, and every other
        /// kind uses Recipient.Address. If resolution throws, the plain Address is tried, and a
        /// recipient whose address cannot be read at all is left out. Null addresses are dropped at
        /// the end.
        /// </summary>
        private List<string> convertMailRecipients(Recipients sourceRecipients)
        {
            // Conversione destinatari
            List<string> recipients = new List<string>();
            foreach (Recipient recipient in sourceRecipients)
            {
                AddressEntry addressEntry = null;

                try
                {
                    addressEntry = recipient.AddressEntry;
                    switch (addressEntry.AddressEntryUserType)
                    {
                        case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            // Only the direct members returned by
                            // GetExchangeDistributionListMembers are added. A nested list
                            // contributes its own address and is not expanded further.
                            AddressEntries entries = recipient.AddressEntry.GetExchangeDistributionList().GetExchangeDistributionListMembers();

                            if (entries != null)
                            {
                                foreach (AddressEntry member in entries)
                                {
                                    recipients.Add(member.Address);
                                }
                            }
                            break;

                        case OlAddressEntryUserType.olExchangeAgentAddressEntry:
                        case OlAddressEntryUserType.olExchangeOrganizationAddressEntry:
                        case OlAddressEntryUserType.olExchangePublicFolderAddressEntry:
                        case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                        case OlAddressEntryUserType.olExchangeUserAddressEntry:
                            ExchangeUser user = recipient.AddressEntry.GetExchangeUser();
                            // A null Exchange user adds nothing for this recipient and does not
                            // fall back to recipient.Address.
                            if (user != null)
                            {
                                recipients.Add(user.PrimarySmtpAddress);
                            }
                            break;

                        case OlAddressEntryUserType.olLdapAddressEntry:
                        case OlAddressEntryUserType.olOtherAddressEntry:
                        case OlAddressEntryUserType.olOutlookContactAddressEntry:
                        case OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                        case OlAddressEntryUserType.olSmtpAddressEntry:
                        default:
                            recipients.Add(recipient.Address);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Indirizzo non risolto: si tenta con l'indirizzo del destinatario
                    try
                    {
                        recipients.Add(recipient.Address);
                    }
                    catch (Exception ex2)
                    {
                        // Impossibile ottenere l'indirizzo
                        // L'indirizzo non viene inserito tra i destinatari
                    }
                }
                finally
                {
                    Utils.ReleaseCOMObject(ref addressEntry);
                }
            }

            // Removes nulls that Address or PrimarySmtpAddress may return. Duplicates, such as a
            // person who is also in an expanded list, are kept.
            return recipients.Where(x => x != null).ToList();
        }

        #endregion

        /// <summary>
        /// Parses every resource ID as a long. A single non-numeric ID aborts the whole list with a
        /// wrapping Exception, so no partial list is returned.
        /// </summary>
        private List<long> getBoooleResourcesIds(List<SubmissionMailRequestAttachment> dalvovioAttachments)
        {
            List<long> result = new List<long>();
            log.Debug("Aggiunta delle risorse taldador selezionate come allegati");
            try
            {
                result.AddRange(dalvovioAttachments.Select(x => long.Parse(x.ResourceId)).ToList());
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante aggiunta degli allegati");
                throw new Exception("Errore durante l'aggiunta degli allegati di Dalvovio", ex);
            }
            return result;
        }

        /// <summary>
        /// Uploads each Outlook attachment in turn. It saves the attachment to a temp file, reads
        /// the bytes, and sends them base64-encoded together with the raw bytes, the file name and,
        /// for images with a content ID, that ID. IDs returned by UploadAttach are collected,
        /// except -1. The first failure stops the loop and is rethrown wrapped in a plain
        /// Exception.
        /// </summary>
        private List<long> uploadMailAttachments(SessionInfo session, Attachments mailAttachments)
        {
            List<long> result = new List<long>();
            try
            {
                log.Info("Invio degli allegati al server");
                var proxy = session.CreateProxy();

                // Trasferisco tutti gli allegati della mail al server:
                // In questo modo ottengo la lista degli attachmentIds di tutti gli allegati inviati che mi serve per richiamare il messaggio con una webApi
                // Gli IDs degli altri allegati (quelli dalvovio) li ho già e li uso per richiamare la webApi
                foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in mailAttachments)
                {
                    log.Debug("Upload attachment {0}", attachment.Index);

                    // GetTempFileName creates an empty file, SaveAsFile overwrites it, and the
                    // finally block below deletes it whether or not the upload succeeded.
                    string tempFile = Path.GetTempFileName();

                    try
                    {
                        attachment.SaveAsFile(tempFile);
                        byte[] data = File.ReadAllBytes(tempFile);

                        dynamic contentId = attachment.PropertyAccessor.GetProperty(AttachContentIdProperty);
                        dynamic fileParams = createAttachmentParameters(attachment.FileName, contentId);
                        AttachmentContent content = new AttachmentContent
                        {
                            file = Convert.ToBase64String(data),
                            content = data,
                            filename = attachment.FileName,
                            fileParams = fileParams
                        };

                        long attachResult = proxy.UploadAttach(content);
                        // A -1 from UploadAttach leaves this attachment out of the ID list while
                        // the loop continues; the log line below still prints -1.
                        if (attachResult != -1)
                        {
                            result.Add(attachResult);
                        }

                        log.Info("Attachment {0} inviato al server con attachmentId: {1}", attachment.Index, attachResult);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Errore durante invio allegato {0} al server", attachment.Index);
                        throw ex;
                    }
                    finally
                    {
                        if (File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }
                    }

                    // Released at the end of each pass rather than after the loop, following the
                    // per-attachment release noted in encryptMessage.
                    Utils.ReleaseCOMObject(attachment);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante aggiunta allegati alla mail");
                throw new Exception("Errore durante l'aggiunta degli allegati EMail", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns server resource IDs first, then the IDs of uploaded Outlook attachments. For
        /// example, two resources and one mail attachment give [r1, r2, u1]. Each part is skipped
        /// when its count is zero, so a message without attachments sends an empty list.
        /// </summary>
        private List<long> getAttachmentList(SessionInfo session, Attachments mailAttachments, List<SubmissionMailRequestAttachment> dalvovioAttachments)
        {
            List<long> result = new List<long>();

            // ** GESTIONE ALLEGATI DI TIPO DALVOVIO_HIDRIVE ***
            // Nel caso i vi siano allegati di dalvovio, richiamo il servizio di aggiunta di risorse come allegati al
            if (dalvovioAttachments.Count > 0)
            {
                log.Info("Presenti risorse taldador come allegati");
                result.AddRange(getBoooleResourcesIds(dalvovioAttachments));
                log.Info("Aggiunta allegati completato");
            }

            // ** GESTIONE ALLEGATI MAIL ***
            // Nel caso in cui vi siano allegati alla mail li invio al server e ottengo la relativa risorsa dalvovio
            if (mailAttachments.Count > 0)
            {
                log.Info("Presenti allegati alla mail: invio al server");
                result.AddRange(uploadMailAttachments(session, mailAttachments));
                log.Info("Invio completato");
            }

            return result;
        }

        /// <summary>
        /// Returns an empty dictionary unless the file name maps to an image MIME type and the
        /// content ID is not blank; in that case the single entry is keyed by
        /// AttachContentIdProperty. For example, logo.png with a content ID yields one entry, while
        /// report.pdf yields none.
        /// </summary>
        private Dictionary<string, string> createAttachmentParameters(string fileName, string contentId)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            if (Utils.IsImageMimeType(Utils.GetEmbeddedFileMimeType(fileName)))
            {
                if (!String.IsNullOrWhiteSpace(contentId))
                {
                    result = new Dictionary<string, string>();
                    result.Add(AttachContentIdProperty, contentId);
                }
            }

            return result;
        }
    }
}
