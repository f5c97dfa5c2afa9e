/*
 * Shows an encrypted Outlook mail in a form region and replaces its content with the decrypted
 * text once decryption finishes. onFormRegionShowing caches the item's EntryID and StoreID, shows
 * the still-encrypted content, reads the swap context and session for the account, and subscribes
 * onDecryptCompleted. That handler may ask for a personal key and restart decryption, or render
 * the cleaned HTML, fetch embedded images on a background task and then start the expiry countdown
 * shown in the status bar. Reply, ReplyAll and Forward briefly put the plaintext into the source
 * item so Outlook builds the new mail, copy it into a draft, then restore and save the encrypted
 * content. Decryption flags are shared under _objLock, and UI updates go through dispacther.Invoke
 * or Invoke because callbacks arrive on other threads.
 */
using Ganss.Xss;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.Proxy.Dto.Response;
using TaldaDor.SecureOutlook.Dialogs;
using NLog;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TaldaDor.SecureOutlook
{
    partial class FormReaderEncryptedEmail
    {
        /// <summary>
        /// Reads the markup back from the live browser DOM, which includes attributes changed
        /// through HtmlElement such as the image data URIs set by replaceEmbeddedImage. It returns
        /// null when the control, its document or an html element is missing. DocumentText is used
        /// only when the DOM access throws.
        /// </summary>
        private string getHtmlMessage()
        {
            string htmlMessage = null;
            try
            {
                if (message != null)
                {
                    HtmlDocument document = message.Document;
                    if (document != null)
                    {
                        //Ottiene l'HTML body del documento
                        HtmlElementCollection collection = document.GetElementsByTagName("html");
                        if (collection.Count > 0)
                        {
                            // Only the first html element is used; OuterHtml includes the html tag
                            // itself, so the result can be assigned back to DocumentText as a
                            // whole page.
                            htmlMessage = collection[0].OuterHtml;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Fallback get HTML body
                htmlMessage = message.DocumentText;
            }

            return htmlMessage;
        }

        /// <summary>
        /// Inserts an empty span with id BBOriginalBody just before the body's first child. The
        /// body needs at least one child: with an empty body FirstChild is null and the insertion
        /// call throws.
        /// </summary>
        private void createOriginalBodyPlaceHolder(HtmlDocument document)
        {
            //Creo place-holder per contenuto nuova mail

            //Identifico elemento <HTML> come 1° figlio di <BODY>
            HtmlElement placeHolder = document.Body.FirstChild;

            //Creo container per nuovo contenuto
            HtmlElement originalBody = message.Document.CreateElement("span");
            originalBody.SetAttribute("Id", "BBOriginalBody");

            //inserisco place-holder prima di nodo HTML
            placeHolder.InsertAdjacentElement(
                    HtmlElementInsertionOrientation.BeforeBegin,
                    originalBody);
        }

        /// <summary>
        /// Richiede la creazione di una risposta al messaggio cifrato.
        /// </summary>
        public void Reply()
        {
            // Builds a reply to the decrypted mail. Outlook's Reply quotes the item's current body
            // and subject, so the source item carries the plaintext only for the moment the reply
            // is created, and its encrypted content is written back and saved straight after.
            log.Info("Richiesta di creazione risposta a un messaggio cifrato");

            // Both guards must pass: a cached session for the account (validSession shows an error
            // dialog when it is missing) and a finished decryption. Otherwise the request is only
            // logged.
            if (validSession())
            {
                if (isDecryptCompleted())
                {
                    // getMailItem fetches a fresh proxy from the cached ids. If it fails it
                    // returns null; the using accepts null, the first property read then throws
                    // into the catch below, and nothing has been changed yet.
                    using (MailItemProxy mailItem = getMailItem())
                    {
                        Outlook.MailItem newMessage = null;
                        // Left null until the original is read, so restoreEncryptedContent can
                        // tell whether the item was ever modified.
                        string encryptedBody = null;
                        string encryptedSubject = null;

                        try
                        {
                            log.Debug("Modifica temporanea del messaggio originale. Imposta contenuto NON CIFRATO");
                            // The encrypted body and subject are kept before the swap. The
                            // plaintext comes from the browser's DocumentText and the subject
                            // label that onDecryptCompleted filled.
                            encryptedBody = mailItem.HTMLBody;
                            encryptedSubject = mailItem.Subject;
                            mailItem.HTMLBody = message.DocumentText;
                            mailItem.Subject = lblSubjectValue.Text;  //restore unencrypted Subject

                            log.Debug("Crea mail TEMPORANEA di risposta alla mail originale (contenuto in chiaro)");
                            // This reply is temporary. createDraftFromExistant copies it into a
                            // new item in the account's Drafts folder, and it is then deleted and
                            // released.
                            Outlook.MailItem inReplyToMail = mailItem.Reply();

                            log.Debug("Crea nella bozze una mail di copia della risposta");
                            newMessage = createDraftFromExistant(_mailAccount, inReplyToMail);
                            // The copy does not bring the sending account across, so it is set
                            // explicitly from the temporary reply.
                            newMessage.SendUsingAccount = inReplyToMail.SendUsingAccount;

                            log.Debug("Rimozione mail TEMPORANEA");
                            inReplyToMail.Delete();
                            Utils.ReleaseCOMObject(ref inReplyToMail);

                            log.Debug("Ripristina contenuto originale email sorgente");
                            // The encrypted content goes back before any save, so a successful
                            // save stores the encrypted version and not the plaintext.
                            mailItem.HTMLBody = encryptedBody;
                            mailItem.Subject = encryptedSubject;

                            log.Debug("Tenta di salvare email sorgente (per il ripristno del contenuto cifrato)");
                            // The save result is kept and acted on only after the reply is
                            // displayed; a failed save closes the source with olDiscard at the
                            // end.
                            bool saveMailResult = saveMailItem(mailItem);

                            log.Debug("Imposta proprietà mail di risposta");
                            // Switches the draft to the add-in's composer message class, so
                            // Outlook opens it with that form and not the standard note, and makes
                            // sure it is HTML.
                            newMessage.MessageClass = "IPM.Note.DalvovioComposer";
                            newMessage.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;

                            // The swap context is keyed by the new draft's EntryID and carries
                            // whether the source mail was encrypted, so the composer can read it
                            // when it opens.
                            var swapContext = SwapContexts.CreateContext(newMessage.EntryID, true);
                            swapContext.EncryptedEmail = _encryptedEmail;

                            log.Debug("Imposta mail parent");
                            string parentEntryId = mailItem.EntryID;
                            // The parent is identified by EntryID plus store id, the same pair
                            // getMailItem uses to look items up.
                            string parentStoreId = OutlookHelpers.GetMailItemStoreId(mailItem.Reference);
                            SwapContexts.AssignEmailParent(parentEntryId, parentStoreId);

                            //Store parent messageId x loading attachments
                            if (_encryptedEmail)
                            {
                                // For unencrypted sources no message id is passed on, so the draft
                                // has no server message to load attachments from.
                                swapContext.ParentMessageId = _messageId;
                            }

                            log.Debug("Richiede visualizzazione mail di risposta");
                            // Displayed non-modally, so this method returns while the draft stays
                            // open.
                            newMessage.Display(false);

                            if (!saveMailResult)
                            {
                                log.Debug("Il salvataggio della mail originale con il contenuto cifrato è andato " +
                                          "in errore. Chiude inspector con opzione 'DISCARD'");
                                // By this point the reply already exists; closing with olDiscard
                                // drops the source item's unsaved in-memory changes.
                                closeMailItem(mailItem);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Errore durante creazione risposta messaggio");
                            // Puts the encrypted content back if the failure happened after the
                            // swap; if it happened before, encryptedBody is still null and nothing
                            // is written.
                            restoreEncryptedContent(mailItem, encryptedBody, encryptedSubject);
                        }
                        finally
                        {
                            // newMessage is owned here: the draft returned by
                            // createDraftFromExistant is released on both the success and the
                            // failure path.
                            Utils.ReleaseCOMObject(ref newMessage);
                        }
                    }
                }
                else
                {
                    log.Info("Decifratura non completata. Ignora richiesta");
                }
            }
            else
            {
                log.Info("Nessuna session esistente. Ignora richiesta");
            }
        }

        /// <summary>
        /// Closing the source item is best effort: a failure is logged and never reaches the
        /// caller.
        /// </summary>
        private void closeMailItem(MailItemProxy mailItem)
        {
            try
            {
                mailItem.Close(Outlook.OlInspectorClose.olDiscard);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante chiusura email originale");
            }
        }

        /// <summary>
        /// Puts back the encrypted content that a failed reply or forward replaced with the decrypted one.
        /// </summary>
        private void restoreEncryptedContent(MailItemProxy mailItem, string encryptedBody, string encryptedSubject)
        {
            // A null encryptedBody means the original was never read, so the item still holds its
            // own content. The result of this save is ignored, because it already runs on an error
            // path.
            if (encryptedBody != null)
            {
                mailItem.HTMLBody = encryptedBody;
                mailItem.Subject = encryptedSubject;
                saveMailItem(mailItem);
            }
        }

        /// <summary>
        /// Turns a save exception into false so callers can decide what to do after the new mail is
        /// shown, instead of aborting the whole reply.
        /// </summary>
        private bool saveMailItem(MailItemProxy mailItem)
        {
            try
            {
                mailItem.Save();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore salvataggio mail item");
            }
            return false;
        }

        /// <summary>
        /// Only tests the cached _localSession for null; unlike onAccountClick it does not call
        /// Check() on it. A missing session also shows the login-required error dialog as a side
        /// effect.
        /// </summary>
        private bool validSession()
        {
            bool validSession = true;
            if (_localSession == null)
            {
                MessageDialogs.ShowErrorMessage("error_login_required");
                validSession = false;
            }

            return validSession;
        }

        /// <summary>
        /// Same sequence as Reply, but Outlook builds a reply to all recipients from the
        /// temporarily decrypted source; only the Outlook call and the log texts differ.
        /// </summary>
        public void ReplyAll()
        {
            log.Info("Richiesta di creazione risposta (a tutti) di un messaggio cifrato");

            if (validSession())
            {
                if (isDecryptCompleted())
                {
                    using (MailItemProxy mailItem = getMailItem())
                    {
                        Outlook.MailItem newMessage = null;
                        string encryptedBody = null;
                        string encryptedSubject = null;

                        try
                        {
                            log.Debug("Modifica temporanea del messaggio originale. Imposta contenuto NON CIFRATO");
                            encryptedBody = mailItem.HTMLBody;
                            encryptedSubject = mailItem.Subject;
                            mailItem.HTMLBody = message.DocumentText;
                            mailItem.Subject = lblSubjectValue.Text;  //restore unencrypted Subject

                            log.Debug("Crea mail TEMPORANEA di risposta alla mail originale (contenuto in chiaro)");
                            // The reply-to-all item is also temporary and is deleted once its
                            // content is copied into the draft.
                            Outlook.MailItem replyToAllMail = mailItem.ReplyAll();

                            log.Debug("Crea nella bozze una mail di copia della risposta");
                            newMessage = createDraftFromExistant(_mailAccount, replyToAllMail);
                            newMessage.SendUsingAccount = replyToAllMail.SendUsingAccount;

                            log.Debug("Rimozione mail TEMPORANEA");
                            replyToAllMail.Delete();
                            Utils.ReleaseCOMObject(ref replyToAllMail);

                            log.Debug("Ripristina contenuto originale email sorgente");
                            mailItem.HTMLBody = encryptedBody;
                            mailItem.Subject = encryptedSubject;

                            log.Debug("Tenta di salvare email sorgente (per il ripristno del contenuto cifrato)");
                            bool saveMailResult = saveMailItem(mailItem);

                            log.Debug("Imposta proprietà mail di risposta");
                            newMessage.MessageClass = "IPM.Note.DalvovioComposer";
                            newMessage.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;

                            var swapContext = SwapContexts.CreateContext(newMessage.EntryID, true);
                            swapContext.EncryptedEmail = _encryptedEmail;

                            log.Debug("Imposta mail parent");
                            // Same parent registration as in Reply: source EntryID plus its store
                            // id.
                            SwapContexts.AssignEmailParent(mailItem.EntryID, OutlookHelpers.GetMailItemStoreId(mailItem.Reference));
                            //Store parent messageId x loading attachments
                            if (_encryptedEmail)
                            {
                                swapContext.ParentMessageId = _messageId;
                            }

                            log.Debug("Richiede visualizzazione mail di risposta");
                            newMessage.Display(false);

                            if (!saveMailResult)
                            {
                                log.Debug("Il salvataggio della mail originale con il contenuto cifrato è andato " +
                                          "in errore. Chiude inspector con opzione 'DISCARD'");
                                // Same discard close as in Reply when the encrypted content could
                                // not be saved back.
                                closeMailItem(mailItem);
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Errore durante creazione risposta messaggio - tutti destinatari");
                            restoreEncryptedContent(mailItem, encryptedBody, encryptedSubject);

                        }
                        finally
                        {
                            Utils.ReleaseCOMObject(ref newMessage);

                        }
                    }
                }
                else
                {
                    log.Info("Decifratura non completata. Ignora richiesta");
                }
            }
            else
            {
                log.Info("Nessuna session esistente. Ignora richiesta");
            }
        }

        /// <summary>
        /// Same sequence as Reply using Outlook's Forward, with one extra check: an encrypted mail
        /// whose decrypted message has attachments is never forwarded.
        /// </summary>
        public void Forward()
        {
            log.Info("Richiesta di inoltro di un messaggio cifrato");

            if (validSession())
            {
                if (isDecryptCompleted())
                {
                    //Check attachments

                    if (_encryptedEmail && _decryptedMessage != null && _decryptedMessage.Attachments.Count > 0)
                    {
                        // The refusal applies only to encrypted mails with decrypted attachments.
                        // Unencrypted mails, or mails not yet holding a decrypted message, go on
                        // to the forward path.
                        log.Info("La mail presenta allegati non è possibile effettuare inoltro");
                        MessageDialogs.ShowErrorMessage("warning_forward_message");
                    }
                    else
                    {
                        using (MailItemProxy mailItem = getMailItem())
                        {
                            Outlook.MailItem newMessage = null;
                            string encryptedBody = null;
                            string encryptedSubject = null;
                            try
                            {
                                log.Debug("Modifica temporanea del messaggio originale. Imposta contenuto NON CIFRATO");
                                encryptedBody = mailItem.HTMLBody;
                                encryptedSubject = mailItem.Subject;
                                mailItem.HTMLBody = message.DocumentText;
                                mailItem.Subject = lblSubjectValue.Text;  //restore unencrypted Subject

                                log.Debug("Crea mail TEMPORANEA di inoltro alla mail originale (contenuto in chiaro)");
                                // Forward quotes the current, temporarily decrypted body; the
                                // forwarded item is deleted after its content is copied.
                                Outlook.MailItem forwardedMail = mailItem.Forward();

                                log.Debug("Crea nella bozze una mail di copia della risposta");
                                newMessage = createDraftFromExistant(_mailAccount, forwardedMail);
                                newMessage.SendUsingAccount = forwardedMail.SendUsingAccount;

                                // Here the temporary is deleted before the log line, unlike in
                                // Reply; the order has no effect on the result.
                                forwardedMail.Delete();
                                log.Debug("Rimozione mail TEMPORANEA");
                                Utils.ReleaseCOMObject(ref forwardedMail);

                                log.Debug("Ripristina contenuto originale email sorgente");
                                mailItem.HTMLBody = encryptedBody;
                                mailItem.Subject = encryptedSubject;


                                log.Debug("Tenta di salvare email sorgente (per il ripristno del contenuto cifrato)");
                                bool saveMailResult = saveMailItem(mailItem);

                                log.Debug("Imposta proprietà nuova email");
                                newMessage.MessageClass = "IPM.Note.DalvovioComposer";
                                newMessage.BodyFormat = Outlook.OlBodyFormat.olFormatHTML;

                                var swapContext = SwapContexts.CreateContext(newMessage.EntryID, true);
                                swapContext.EncryptedEmail = _encryptedEmail;

                                log.Debug("Imposta mail parent");
                                SwapContexts.AssignEmailParent(mailItem.EntryID, OutlookHelpers.GetMailItemStoreId(mailItem.Reference));

                                //Store parent messageId x loading attachments
                                if (_encryptedEmail)
                                {
                                    // The parent message id lets the forwarded draft refer back to
                                    // the encrypted original's server message.
                                    swapContext.ParentMessageId = _messageId;
                                }

                                log.Debug("Mostra nuova email");
                                newMessage.Display(false);

                                if (!saveMailResult)
                                {
                                    log.Debug("Il salvataggio della mail originale con il contenuto cifrato è andato " +
                                              "in errore. Chiude inspector con opzione 'DISCARD'");
                                    closeMailItem(mailItem);
                                }

                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "Errore durante inoltro messaggio");
                                restoreEncryptedContent(mailItem, encryptedBody, encryptedSubject);

                            }
                            finally
                            {
                                Utils.ReleaseCOMObject(ref newMessage);

                            }
                        }
                    }
                }
                else
                {
                    log.Info("Decifratura non completata. Ignora richiesta");
                }
            }
            else
            {
                log.Info("Nessuna session esistente. Ignora richiesta");
            }
        }

        /// <summary>
        /// Creates a plain IPM.Note in the Drafts folder of the given account, copies the original
        /// into it, and stamps a queue id in the draft GUID property. The caller owns the returned
        /// item and must release it. If the folder lookup or Add fails, null is returned and the
        /// caller's next property access throws into its catch. If only the copy or stamping fails,
        /// the partly filled draft is still returned.
        /// </summary>
        private Outlook.MailItem createDraftFromExistant(string emailAccount, Outlook.MailItem original)
        {
            Outlook.MailItem draft = null;
            Outlook.MAPIFolder draftFolder = null;
            try
            {
                draftFolder = OutlookHelpers.GetDraftFolderFromAccount(emailAccount);
                draft = draftFolder.Items.Add("IPM.Note");

                OutlookHelpers.CopyMailItem(original, draft);

                // The queue id is generated from the account and stored as a mail property, so the
                // draft carries an identifier of its own.
                string queueId = QueueItemIdUtils.GenerateMailItemQueueId(emailAccount);
                Utils.SetMailPropertyValue(draft, SubmissionMailRequestProps.PROP_DRAFT_GUID, queueId);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante creazione draft da un messaggio esistente");
            }
            finally
            {
                // Only the folder is released here; the draft is handed to the caller.
                Utils.ReleaseCOMObject(ref draftFolder);
            }
            return draft;
        }


        /// <summary>
        /// Occurs before the form region is displayed.
        /// Use this.OutlookItem to get a reference to the current Outlook item.
        /// </summary>
        private void onFormRegionShowing(object sender, System.EventArgs e)
        {
            //Cache message item Id - Locate mail errors on SENT folder
            _mailItemId = ((Outlook.MailItem)OutlookItem).EntryID;
            // The store id comes from the parent folder. Both ids must be cached before anything
            // else, because every getMailItem call re-fetches the item from them.
            _storeId = ((Outlook.MAPIFolder)((Outlook.MailItem)OutlookItem).Parent).StoreID;

            using (MailItemProxy mail = getMailItem())
            {
                try
                {
                    // Starts from a clean error state, since the same form object can be shown
                    // again.
                    resetErrors();

                    // Header labels are filled straight from the Outlook item and are never
                    // replaced by decrypted values; only the subject and body change after
                    // decryption.
                    lblFromValue.Text = mail.Reference.SenderName;
                    lblCCValue.Text = mail.Reference.CC;
                    lblSentValue.Text = mail.Reference.ReceivedTime.ToString();
                    lblToValue.Text = mail.Reference.To;

                    // First shows the still-encrypted subject and body; onDecryptCompleted
                    // replaces them once the decrypted text arrives.
                    updateContent(mail.Subject, mail.HTMLBody);

                    // The swap context for this item supplies the encrypted flag, the mail account
                    // and the message id. With no session for the account, _localSession stays
                    // null and the view switches to its login-required state.
                    var mailContext = SwapContexts.ExtractContext(mail.EntryID);
                    _encryptedEmail = mailContext.EncryptedEmail;
                    _mailAccount = mailContext.EMailAccount;
                    _localSession = ThisAddIn.SessionsManager.GetSessionByEmailAccount(_mailAccount);

                    // Must run after _localSession is set, because it chooses between the
                    // decrypting view and the login-required view from it.
                    initEncryptedEmailView(mailContext);
                    initListeners();

                    //Restore suspended login dialog
                    if (mailContext.LoginDialogSuspended)
                    {
                        // A login dialog paused while this mail was opened is shown again once the
                        // form is ready.
                        ThisAddIn.RestoreLoginDialog();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante inizializzazione form");
                }
            }
        }

        /// <summary>
        /// Assigns a new list instead of clearing the old one, so a list already handed to an
        /// errors dialog is left untouched.
        /// </summary>
        private void resetErrors()
        {
            _errorMode = false;
            _errorMessages = new List<MessageError>();
        }

        /// <summary>
        /// Clicks on the bar do something only in error mode; in normal mode the bar is just a
        /// label.
        /// </summary>
        private void onMessageBarClick(object sender, EventArgs e)
        {
            if (_errorMode)
            {
                showErrorsDialog();
            }
        }

        /// <summary>
        /// Three cases: no session, or one failing Check(), starts a login with loginCloseAction as
        /// callback; a valid session this form has not yet taken up runs the callback at once;
        /// otherwise nothing happens. The ribbon is refreshed in every case.
        /// </summary>
        private void onAccountClick(object sender, EventArgs e)
        {
            var session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(_mailAccount);
            if (session == null || !session.Check())
            {
                //Apro OTT Login
                ThisAddIn.Login(_mailAccount, loginCloseAction);
            }
            else if (_localSession == null)
            {
                loginCloseAction();
            }
            ThisAddIn.Ribbon.Invalidate();
        }

        /// <summary>
        /// The login can finish off the UI thread, so the method re-enters itself through Invoke.
        /// It then refreshes the account panel and starts decryption when nothing is decrypted and
        /// no decryption is running.
        /// </summary>
        private void loginCloseAction()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(loginCloseAction));
            }
            else
            {
                updateAccount(_mailAccount);

                //Check Decrypt & Email-OPEN
                if (message != null && _decryptedMessage == null)
                {
                    //Check if decrypt in progress
                    if (!isDecrypting())
                    {
                        // After a failed run both flags are set, so isDecrypting is false and a
                        // new decryption with the refreshed session is allowed.
                        startMessageDecrypting(_messageId);
                    }
                }
            }
        }

        /// <summary>
        /// True only between setDecrypting and setDecryptCompleted. For example, with started true
        /// and completed false it returns true and loginCloseAction does not start a second
        /// decryption.
        /// </summary>
        private bool isDecrypting()
        {
            lock (_objLock)
            {
                return (_decryptStarted && !_decryptCompleted);
            }
        }

        /// <summary>
        /// The flags are read and written from the UI thread and from background tasks such as
        /// requestPersonalKey, so every access goes through _objLock.
        /// </summary>
        private void setDecrypting()
        {
            lock (_objLock)
            {
                _decryptStarted = true;
            }
        }

        /// <summary>
        /// Does nothing without a session. It shows the decrypting status, works out public access
        /// from the marker in the stored body, marks decryption as started, asks the manager to
        /// decrypt with no personal key, and subscribes onDecryptCompleted for this message id.
        /// </summary>
        private void startMessageDecrypting(long messageId)
        {
            if (_localSession != null)
            {
                using (MailItemProxy mailItem = getMailItem())
                {
                    try
                    {
                        //Set account status
                        this.updateStatus("dalvovio_encrypted_email_decrypting");

                        //Check Access
                        var publicAccess = Utils.extractMailAccessFromBody(mailItem.HTMLBody) == "PUBLIC";

                        // Marked as started before the request, so a second login callback
                        // arriving meanwhile sees isDecrypting as true.
                        setDecrypting();
                        ThisAddIn.DecryptionsManager.StartMessageDecryption(
                            messageId, _localSession.Token, publicAccess, null);
                        ThisAddIn.DecryptionsManager.AddDecryptionListener(messageId, onDecryptCompleted);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Errore durante avvio decifratura messaggio");
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the session for the account and redraws the panel, status and bar. With a
        /// session, the bar colour is left alone while in error mode so the error colour stays
        /// visible; without one, the login-required colour always replaces it.
        /// </summary>
        private void updateAccount(string mailAccount)
        {
            _localSession = ThisAddIn.SessionsManager.GetSessionByEmailAccount(mailAccount);
            if (_localSession != null)
            {
                updateAccountPanel(_localSession.DalvovioAccount);
                updateStatus("dalvovio_encrypted_email");

                if (!_errorMode)
                {
                    updateBarColor(ThisAddIn.SettingsManager.EncryptedMailBarColor);
                }
            }
            else
            {
                updateAccountPanel(null);
                updateStatus("dalvovio_encrypted_email_login_required");
                updateBarColor(ThisAddIn.SettingsManager.EncryptedMailLoginRequiredBarColor);
            }
        }

        /// <summary>
        /// Undoes initListeners, stops the expiry checker when one was set up, and disposes the
        /// browser. message is set to null so background callbacks arriving after close skip their
        /// browser work, since most of them test message for null.
        /// </summary>
        private void onFormRegionClosed(object sender, EventArgs e)
        {
            labelStatus.Click -= onMessageBarClick;
            labelUser.Click -= onAccountClick;
            panelBar.Click -= onMessageBarClick;

            Outlook.MailItem outlookMailItem = OutlookItem as Outlook.MailItem;

            // _originalMessage is set only in initEncryptedEmailView, so an expiry checker is
            // removed only when that setup ran.
            if (_originalMessage != null)
            {
                try
                {
                    if (_hasExpiration)
                    {
                        ThisAddIn.ExpirationsManager.RemExpirarionChecker(_messageId);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante chiusura form");
                }
            }
            // The browser is disposed even when the expiry cleanup fails, because that failure is
            // caught and only logged.
            message.Dispose();
            message = null;

            // The form region's item reference is released here; the local is nulled as well,
            // though it goes out of scope.
            Utils.ReleaseCOMObject(ref outlookMailItem);
            outlookMailItem = null;
        }

        /// <summary>
        /// Set on every result, including failures and personal-key requests, so isDecryptCompleted
        /// reports only that a result arrived, not that it succeeded.
        /// </summary>
        private void setDecryptCompleted()
        {
            lock (_objLock)
            {
                _decryptCompleted = true;
            }
        }

        private bool isDecryptCompleted()
        {
            lock (_objLock)
            {
                return _decryptCompleted;
            }
        }

        /// <summary>
        /// Called by the decryption manager, possibly off the UI thread, so all work runs inside
        /// dispacther.Invoke. The listener is removed first, so each subscription handles one
        /// result; a personal-key retry subscribes again. There are three outcomes: a key is
        /// needed, the text is rendered, or the encrypted content is shown again with an error.
        /// </summary>
        private void onDecryptCompleted(object sender, DecryptionResult result)
        {
            dispacther.Invoke(() => {
                try
                {
                    ThisAddIn.DecryptionsManager.RemDecryptionListener(result.MessageId);

                    setDecryptCompleted();
                    // Errors from a previous attempt, such as a wrong personal key, are dropped
                    // before the new result is handled.
                    resetErrors();

                    if (result.Success)
                    {
                        //Verifico richiesta User-Password
                        if (result.RequirePersonalKey)
                        {
                            //Richiesta personal key
                            requestPersonalKey(result.PersonalKeyHint);
                        }
                        else
                        {
                            _decryptedMessage = result.DecryptedMessage;
                            //Decrypt messaggio completata
                            var cleanedBody = cleanHtmlBody(_decryptedMessage.Text);

                            updateContent(_decryptedMessage.Subject, cleanedBody);

                            //check for embedded images
                            if (hasEmbeddedImages(_decryptedMessage))
                            {
                                updateEmbeddedImages(_decryptedMessage);
                            }
                            else
                            {
                                finalizeMessageDecryption(_decryptedMessage);
                            }
                        }
                    }
                    else
                    {
                        log.Error("Errore decodifica messaggio: {0}-{1}", result.ErrorCode, result.ErrorMessage);
                        // switchToErrorMode clears the error list, so the error must be added
                        // after it or it would be wiped.
                        switchToErrorMode();
                        addError(result.ErrorCode, result.ErrorMessage);
                        //Ripristino contenuto incifrato
                        updateContent(_originalSubject, _originalMessage);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore elaborazione risultato decifratura");
                    switchToErrorMode();
                    addError("EXCEPTION", UIUtils.GetLocalizedLabel("msg_error_exception"));
                    //Ripristino contenuto incifrato
                    updateContent(_originalSubject, _originalMessage);
                }
            });
        }

        /// <summary>
        /// Only embedded attachments count; a message with ordinary attachments only gives false.
        /// </summary>
        private bool hasEmbeddedImages(ReceivedMessage decryptedMessage)
        {
            return decryptedMessage.EmbeddedAttachments.Count > 0;
        }

        /// <summary>
        /// Also called from the image-download task, so it marshals itself to the UI thread. A
        /// flagged expiry starts the countdown; otherwise the expiry state is cleared and the
        /// normal status is shown.
        /// </summary>
        private void finalizeMessageDecryption(ReceivedMessage decryptedMessage)
        {
            dispacther.Invoke(() =>
            {
                try
                {
                    //Verifico scadenza E-Mail
                    if (messageHasExpiration(decryptedMessage))
                    {
                        //E-Mail con scadenza
                        handleEmailWithExpiration(decryptedMessage);
                    }
                    else
                    {
                        //E-Mail senza scadenza
                        handleEmailWithoutExpiration();
                    }

                }
                catch (Exception ex)
                {
                    // Error mode comes before addError for the same reason as in
                    // onDecryptCompleted: switching clears the list.
                    switchToErrorMode();
                    addError("EXCEPTION", UIUtils.GetLocalizedLabel("msg_error_exception"));
                    log.Error(ex, "Errore elaborazione risultato decifratura");
                }
            });
        }

        /// <summary>
        /// Downloads every embedded attachment on a background task so the UI stays responsive.
        /// Each image is put into the page as it arrives, then the whole page is reloaded from its
        /// updated DOM and decryption is finalized. A failed download is logged and the loop moves
        /// on to the next image.
        /// </summary>
        private void updateEmbeddedImages(ReceivedMessage decryptedMessage)
        {
            if (message != null)
            {
                if (message.Document != null)
                {
                    //Eseguo download immagini in background 
                    Task task = new Task(() =>
                    {
                        log.Info("Scaricamento immagini embedded");
                        foreach (var embedded in decryptedMessage.EmbeddedAttachments)
                        {
                            try
                            {
                                // A proxy is created from the session for each image, inside the
                                // try, so a failure creating one skips only that image.
                                var proxy = _localSession.CreateProxy();
                                log.Info("Download immagine: {0}", embedded);

                                //Eseguo download allegati inline
                                var imgContent = proxy.DownloadAttach(embedded);

                                //Sostituisco immagine su browser
                                replaceEmbeddedImage(imgContent);
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "Errore durante download immagine embedded");
                            }
                        }

                        // Reads the DOM back, with img src attributes now holding data URIs, and
                        // reloads the browser with that markup on the UI thread.
                        dispacther.Invoke(() =>
                        {
                            try
                            {
                                //Aggiorno su browser
                                var decodedBody = getHtmlMessage();
                                message.DocumentText = decodedBody;
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "Errore durante aggiornamento messaggio");
                            }
                        });

                        // Runs after the reload call returns, so the expiry status appears once
                        // the images are in the page.
                        finalizeMessageDecryption(decryptedMessage);
                    });
                    // The task is created cold and then started, so the closure is fully built
                    // before the background work runs.
                    task.Start();
                }
            }
            else
            {
                log.Error("Errore durante aggiornamento embedded images: message non presente");
            }
        }

        /// <summary>
        /// Finds the img whose cid reference matches the attachment's content id and points it to
        /// an inline data URI. An attachment with no content id in fileParams, or with no matching
        /// img, leaves the page unchanged. It runs on the UI thread because it is called from the
        /// download task.
        /// </summary>
        private void replaceEmbeddedImage(AttachmentContent content)
        {
            dispacther.Invoke(() =>
            {
                try
                {
                    if (message != null)
                    {
                        HtmlElementCollection imagesCollection = message.Document.Images;
                        //Elenco tutte le immagini
                        if (content.fileParams.ContainsKey(Constants.AttachContentIdProperty))
                        {
                            string contentId = content.fileParams[Constants.AttachContentIdProperty];

                            //Elemento con immagine da sostituire
                            HtmlElement imgElement = getImageElement(imagesCollection, contentId);
                            if (imgElement != null)
                            {
                                // content.file goes into the URI unchanged, so it must already be
                                // base64 text.
                                string srcAttribute = createBase64SrcAttribute(contentId, content.file);
                                //Update <img> attribute "src" value
                                imgElement.SetAttribute("src", srcAttribute);

                                //Save embedded file name for restoring later
                                imgElement.SetAttribute("filename", contentId);

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante sostituzione immagine embedded");
                }
            });
        }

        /// <summary>
        /// Returns the first img whose src, with the cid prefix removed, equals the resource name,
        /// or null when none matches. For example, src "cid:logo" matches the name "logo", and only
        /// the first of two such images is returned.
        /// </summary>
        private HtmlElement getImageElement(HtmlElementCollection imagesCollection, string embeddedResourceName)
        {
            HtmlElement imageElement = null;
            foreach (HtmlElement element in imagesCollection)
            {
                //<img src="cid:myPicInConf">
                string src = element.GetAttribute("src");

                //Verifica "src" presente ed elemento embedded
                if (!String.IsNullOrEmpty(src) && isEmbeddedAttachment(src, embeddedResourceName))
                {
                    //Embedded image trovata
                    imageElement = element;
                    break;
                }
            }
            return imageElement;
        }

        /// <summary>
        /// Update messagge content and subject
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        private void updateContent(string subject, string body)
        {
            // Marshals to the UI thread, then sets the subject and reloads the browser with the
            // body. Link handlers are removed from the old document first, and added again to the
            // new one, because the new elements have none. If the browser has been disposed, only
            // the subject changes.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => updateContent(subject, body)));
            }
            else
            {
                //Update subject
                lblSubjectValue.Text = subject;

                try
                {
                    if (message != null)
                    {
                        //Deregistro eventi precedenti
                        unregistryAllLinksEvent();

                        //Clear
                        message.Navigate("about:blank");

                        //Wait for loading 
                        while (message.Document == null || message.Document.Body == null)
                        {
                            // Navigate is asynchronous, so messages are pumped every 10 ms until
                            // the blank document and its body exist; OpenNew needs a loaded
                            // document to replace.
                            Application.DoEvents();
                            Thread.Sleep(10);
                        }

                        //Load content
                        message.Document.OpenNew(true).Write(body);

                        //Registro eventi su nuovo contenuto
                        registryAllLinksEvent();
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante caricamento documento");
                }
            }
        }
        private string cleanHtmlBody(string htmlBody)
        {
            // Any setting value other than the simple or drastic constant leaves the body
            // unchanged.
            string mode = ThisAddIn.SettingsManager.FormReaderCleanHtmlMode;
            switch (mode)
            {
                case Constants.FORM_READER_CLEAN_HTML_SIMPLE:
                    return cleanHtmlSimpleMode(htmlBody);

                case Constants.FORM_READER_CLEAN_HTML_DRASTIC:
                    return cleanHtmlDrasticMode(htmlBody);
            }
            return htmlBody;
        }

        private string cleanHtmlSimpleMode(string htmlBody)
        {
            try
            { 
                // The simple mode only strips the VML blocks; any failure returns the original
                // body.
                return removeVmlFromHtmlForMailSign(htmlBody);
            }
            catch (Exception)
            {
                //Fallback
                return htmlBody;
            }
        }


        /// <summary>
        /// HtmlSanitizer strips elements, attributes and URL schemes outside its allow list. cid is
        /// added so img src values like "cid:logo" survive; otherwise replaceEmbeddedImage would
        /// find no image to fill. Any failure returns the original, unsanitized body.
        /// </summary>
        private string cleanHtmlDrasticMode(string htmlBody)
        {
            try
            {
                //Also allow "cid" scheme
                var sanitizer = new HtmlSanitizer
                {
                    AllowedSchemes = {"cid"}
                };
                return sanitizer.Sanitize(htmlBody);
            }
            catch (Exception)
            {
                //Fallback
                return htmlBody;
            }

        }

        /// <summary>
        /// Removes only the first VML conditional block, and only then unwraps the first non-VML
        /// block, keeping its inner content. For example, "a&lt;!--[if gte vml
        /// 1]&gt;X&lt;![endif]--&gt;b&lt;![if !vml]&gt;Y&lt;![endif]&gt;c" gives "ab&lt;![if
        /// !vml]&gt;Y&lt;![endif]&gt;c" and then "abYc". A body with no VML block is returned
        /// unchanged.
        /// </summary>
        private string removeVmlFromHtmlForMailSign(string body)
        {
            string htmlBodySanitized = body;
            try
            {
                int index;
                int count;

                //Remove <!--[if gte vml 1]>%VML_STRING%<![endif]-->
                if (searchStringPairs(htmlBodySanitized, "<!--[if gte vml 1]>", "<![endif]-->", out index, out count))
                {
                    htmlBodySanitized = htmlBodySanitized.Remove(index, count);

                    //Remove <![if !vml]>STRING<![endif]>
                    if (searchStringPairs(htmlBodySanitized, "<![if !vml]>", "<![endif]>", out index, out count))
                    {
                        // The whole span is cut out, both markers are removed from it, and what is
                        // left goes back at the same index, so only the wrapper is lost.
                        string newStr = htmlBodySanitized.Substring(index, count);
                        newStr = newStr.Replace("<![if !vml]>", string.Empty);
                        newStr = newStr.Replace("<![endif]>", string.Empty);

                        htmlBodySanitized = htmlBodySanitized.Remove(index, count);
                        htmlBodySanitized = htmlBodySanitized.Insert(index, newStr);

                    }
                }
            }
            catch (Exception)
            {
                //Fallback
                htmlBodySanitized = body;

            }
            return htmlBodySanitized;
        }

        /// <summary>
        /// The end marker is searched from the start marker's position, and count includes the end
        /// marker. For example, in "xx&lt;a&gt;yy&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;":
        /// start is 2, end is 7, count is 7-2+4 = 9, which covers "&lt;a&gt;yy&lt;/a&gt;". When
        /// either marker is missing both outputs are -1 and false is returned.
        /// </summary>
        private bool searchStringPairs(string content, string strStart, string strEnd, out int index, out int count)
        {
            var idxStart = content.IndexOf(strStart);
            if (idxStart != -1)
            {
                var idxEnd = content.IndexOf(strEnd, idxStart);
                if (idxEnd != -1)
                {
                    count = idxEnd - idxStart + strEnd.Length;
                    index = idxStart;
                    return true;
                }
            }
            count = index = -1;
            return false;

        }

        /// <summary>
        /// Builds a data URI from the MIME type looked up by file name plus the base64 payload. For
        /// example, a name mapped to image/png gives a value starting with
        /// "data:image/png;base64,".
        /// </summary>
        private string createBase64SrcAttribute(string embeddedFileName, string base64Content)
        {
            string mimeType = Utils.GetEmbeddedFileMimeType(embeddedFileName);
            return string.Format("data:{0};base64,{1}", mimeType, base64Content);
        }

        /// <summary>
        /// Removes every "cid:" occurrence and compares the rest exactly. String.Replace is ordinal
        /// and case-sensitive, so "CID:logo" does not match "logo".
        /// </summary>
        private bool isEmbeddedAttachment(string srcAttribute, string embeddedResourePath)
        {
            //Clean cid notation
            string cleanSrc = srcAttribute.Replace("cid:", string.Empty);
            return embeddedResourePath == cleanSrc;
        }

        /// <summary>
        /// Removing a handler that was never added does nothing, so this is harmless on a document
        /// whose links were never registered.
        /// </summary>
        private void unregistryAllLinksEvent()
        {
            if (message.Document != null)
            {
                //Update all LINK
                foreach (HtmlElement elem in message.Document.Links)
                {
                    try
                    {
                        elem.Click -= onLinkClick;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Errore alla deregistrazione evento click link");
                    }
                }
            }
        }

        /// <summary>
        /// Each link gets its own try, so one failing element does not stop the rest from being
        /// registered.
        /// </summary>
        private void registryAllLinksEvent()
        {
            if (message.Document != null)
            {
                //Update all LINK
                foreach (HtmlElement elem in message.Document.Links)
                {
                    try
                    {
                        elem.Click += onLinkClick;
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Errore alla registrazione evento click link");
                    }
                }
            }
        }

        /// <summary>
        /// Opens absolute http, https and mailto links with the system's default handler; any other
        /// href is only logged.
        /// </summary>
        private void onLinkClick(object sender, HtmlElementEventArgs e)
        {
            string url = null;

            try
            {
                url = (sender as HtmlElement).GetAttribute("href");
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore gestore link attachment");
            }

            try
            {
                if (url != null)
                {
                    if (isWebLink(url))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                    else
                    {
                        log.Info("Link ignorato: {0}", url);
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception wex)
            {
                // Only this one error code shows a message box; any other Win32Exception is
                // silently ignored, while other exception types always show their message.
                if (wex.ErrorCode == -2147467259)
                {
                    MessageBox.Show(wex.Message);
                }
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private bool isWebLink(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp
                    || uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeMailto);
        }

        /// <summary>
        /// Clears the expiry flag so onFormRegionClosed has no checker to remove, and shows the
        /// plain encrypted-mail status.
        /// </summary>
        private void handleEmailWithoutExpiration()
        {
            _hasExpiration = false;
            this.updateStatus("dalvovio_encrypted_email");
        }

        /// <summary>
        /// Registers an expiry checker that calls onExpirationCheckMessage with the seconds left.
        /// DetailsExpiry holds either an absolute date as ticks, or a number of seconds counted
        /// from now in UTC; for example, a non-date value of 3600 expires one hour after the mail
        /// is opened.
        /// </summary>
        private void handleEmailWithExpiration(ReceivedMessage message)
        {
            _hasExpiration = true;

            //Verifico differenza scadenza

            DateTime expirationDate;
            if (message.Properties.DetailsExpiry.IsDate)
            {
                //Esiste una data di scadenza. Utilizzo quella
                expirationDate = new DateTime(message.Properties.DetailsExpiry.Value);

                //Setup timer
                ThisAddIn.ExpirationsManager.AddExpirationChecker(message.Id,
                        expirationDate, onExpirationCheckMessage, ThisAddIn.SettingsManager.MailExpirationShowSeconds);
            }
            else
            {
                //Esiste un timeout in secondi
                expirationDate = DateTime.UtcNow.AddSeconds(message.Properties.DetailsExpiry.Value);

                //Setup timer
                ThisAddIn.ExpirationsManager.AddExpirationChecker(message.Id,
                        expirationDate, onExpirationCheckMessage, ThisAddIn.SettingsManager.MailExpirationShowSeconds);
            }
        }



        private bool messageHasExpiration(ReceivedMessage message)
        {
            // Only the Expiry flag decides; DetailsExpiry is read only in
            // handleEmailWithExpiration.
            return message.Properties.Expiry;
        }

        /// <summary>
        /// Called by the expirations manager with the seconds left; the status text is built on the
        /// UI thread. At 0 or less the view shows the stored encrypted content and enters error
        /// mode. Otherwise the text is chosen by range, in seconds, minutes, hours or days.
        /// </summary>
        private void onExpirationCheckMessage(long messageId, long remainsSeconds)
        {
            dispacther.Invoke(() =>
            {
                try
                {
                    if (remainsSeconds <= 0)
                    {
                        //Messaggio terminato
                        //Decrypt terminato. Ripristino contenuto worked
                        using (MailItemProxy mailItem = getMailItem())
                        {
                            // Shows the item's stored subject and body again, which is the
                            // encrypted version, because Reply and Forward always write it back.
                            try
                            {
                                restoreOriginalContent(mailItem);

                                // The terminated status is set before the error is added, because
                                // switchToErrorMode clears the list.
                                switchToErrorMode("dalvovio_encrypted_email_terminated_time");
                                addError("ACCESS", "expired_email_error");
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "Errore durante verifica terminazione mail");
                            }
                        }
                    }
                    else
                    {
                        #region Status bar scadenza mail

                        // Up to 60 seconds: with seconds shown, 45 gives the seconds text with 45;
                        // without them it gives "one minute", as does exactly 60.
                        if (remainsSeconds <= 60)
                        {
                            #region 00:01-00:59 (seconds, singular/plural)

                            if (ThisAddIn.SettingsManager.MailExpirationShowSeconds)
                            {
                                updateStatus("dalvovio_encrypted_email_seconds_remaining", remainsSeconds);
                            }

                            #endregion
                            else
                            {
                                updateStatus("dalvovio_encrypted_email_one_minute_remaining");
                            }
                        }
                        else if (remainsSeconds <= 60 * 60)
                        {
                            #region 01:00-59:59 (minutes AND seconds, singular/plural)

                            // From 61 s to 3000 s. For example, 125 gives minutes 2 and seconds 5:
                            // the minutes-and-seconds text if seconds are shown, otherwise minutes
                            // only. 3000 gives 50 minutes with no seconds part.
                            if (remainsSeconds <= 50 * 60)
                            {
                                int minutes = (int)remainsSeconds / 60;
                                int seconds = (int)remainsSeconds % 60;

                                if (seconds != 0)
                                {
                                    if (ThisAddIn.SettingsManager.MailExpirationShowSeconds)
                                    {
                                        updateStatus("dalvovio_encrypted_email_minutes_seconds_remaining", minutes, seconds);
                                    }
                                    else
                                    {
                                        updateStatus("dalvovio_encrypted_email_minutes_remaining", minutes);
                                    }
                                }
                                else
                                {
                                    updateStatus("dalvovio_encrypted_email_minutes_remaining", minutes);
                                }
                            }
                            #endregion
                            else
                            {
                                // From 3001 s up to 3600 s, the status rounds up to one hour.
                                updateStatus("dalvovio_encrypted_email_one_hour_remaining");
                            }
                        }
                        else if (remainsSeconds < 24 * 60 * 60)
                        {
                            #region (01 hours AND minutes , singular/plural)

                            // Up to one day. For example, 3661 gives hours 1 and minutes 1; 7200
                            // gives hours 2 with no minutes; 86399 gives hours 23 and minutes 59.
                            int hours = (int)((double)remainsSeconds / (60 * 60));
                            int minutes = (int)remainsSeconds % (60 * 60) / 60 ;

                            if (minutes != 0)
                            {
                                updateStatus("dalvovio_encrypted_email_hours_minutes_remaining", hours, minutes);
                            }
                            else
                            {
                                updateStatus("dalvovio_encrypted_email_hours_remaining", hours);
                            }
                            #endregion
                        }
                        else
                        {
                            #region (01 days or more), singular/plural

                            // From 86400 s on. For example, 86400 gives days 1 with no hours;
                            // 90000 gives days 1 and 3600 % 86400 / 3600 = hours 1.
                            int days = (int)(remainsSeconds / (24 * 60 * 60));
                            int hours = (int)remainsSeconds % (24 * 60 * 60) / (60 * 60);

                            if (hours != 0)
                            {
                                updateStatus("dalvovio_encrypted_email_days_hours_remaining", days, hours);
                            }
                            else
                            {
                                updateStatus("dalvovio_encrypted_email_days_remaining", days);
                            }
                            #endregion
                        }
                    }

                        #endregion

                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante ricezione notifica scadenza email");
                }
            });
        }

        private void showErrorsDialog()
        {
            // Keeps the first error for each code. For example, two ACCESS errors and one
            // EXCEPTION give two entries. The dialog is modal.
            var list = _errorMessages.GroupBy(x => x.Code).Select(x => x.FirstOrDefault()).ToList();

            NotificationsDialog dialog = new NotificationsDialog(list);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Marshalled because it is also called from background tasks. The list is cleared, so
        /// callers add their error afterwards. The hand cursor shows that the status now opens the
        /// errors dialog.
        /// </summary>
        private void switchToErrorMode(string errorStatus = "dalvovio_encrypted_email_errors")
        {
            dispacther.Invoke(() =>
            {
                _errorMode = true;
                clearErrors();
                updateStatus(errorStatus);
                updateStatusCursor(true);
                updateBarColor(ThisAddIn.SettingsManager.EncryptedMailErrorBarColor);
            });
        }

        private void updateStatusCursor(bool clickableStatus)
        {
            labelStatus.Cursor = clickableStatus ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// Leaves error mode. Bar visibility and colour come from the encrypted or unencrypted
        /// settings depending on _encryptedEmail, and the cursor goes back to default.
        /// </summary>
        private void switchToNormalMode()
        {
            _errorMode = false;

            if (_encryptedEmail)
            {
                setStatusBarVisible(ThisAddIn.SettingsManager.ShowEncryptedMailBar);
                updateBarColor(ThisAddIn.SettingsManager.EncryptedMailBarColor);
                updateStatus("dalvovio_encrypted_email");
            }
            else
            {
                setStatusBarVisible(ThisAddIn.SettingsManager.ShowUnencryptedMailBar);
                updateBarColor(ThisAddIn.SettingsManager.UncryptedMailBarColor);
                updateStatus("dalvovio_encrypted_email");
            }

            updateStatusCursor(false);
        }

        private void clearErrors()
        {
            _errorMessages.Clear();
        }

        private void addError(string errCode, string errMessage)
        {
            // errMessage is a label key and is localized here; for example "expired_email_error"
            // is shown in the current UI language.
            var err = new MessageError();
            err.Code = errCode;
            err.Message = UIUtils.GetLocalizedLabel(errMessage);

            _errorMessages.Add(err);

        }

        /// <summary>
        /// Shows the personal-key dialog on a background task. On OK, decryption restarts with the
        /// typed key and onDecryptCompleted is subscribed again, since it removed itself. On any
        /// other result the view enters error mode with the invalid-key status.
        /// </summary>
        private void requestPersonalKey(string keyHint)
        {
            //Show dialog user-password
            Task task = new Task(() =>
            {
                //Show personal key dialog
                PersonalKeyRequestDialog dialog = new PersonalKeyRequestDialog(_localSession, keyHint);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    //Decrypt with privateKey
                    using (MailItemProxy mailItem = getMailItem())
                    {
                        try
                        {
                            // The task is not on the UI thread, so the status update is
                            // marshalled; setDecrypting and the manager calls are made directly.
                            this.dispacther.Invoke(() => this.updateStatus("dalvovio_encrypted_email_decrypting"));

                            //Check Access
                            var publicAccess = Utils.extractMailAccessFromBody(mailItem.HTMLBody) == "PUBLIC";

                            setDecrypting();
                            ThisAddIn.DecryptionsManager.StartMessageDecryption(
                                _messageId, _localSession.Token, publicAccess, dialog.TypedPrivateKey);
                            ThisAddIn.DecryptionsManager.AddDecryptionListener(_messageId, onDecryptCompleted);
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Errore durante richiesta personal key");
                        }
                    }
                }
                else
                {
                    //Ignoro operazione 

                    switchToErrorMode("dalvovio_encrypted_mail_invalid_personal_key");
                    addError("ACCESS", "encrypted_email_invalid_personal_key_error");
                }
            });
            task.Start();
        }

        /// <summary>
        /// Must be paired with the removal in onFormRegionClosed, otherwise the labels keep
        /// references to this form.
        /// </summary>
        private void initListeners()
        {
            labelStatus.Click += new System.EventHandler(onMessageBarClick);
            labelUser.Click += new System.EventHandler(onAccountClick);
            panelBar.Click += new System.EventHandler(onMessageBarClick);
        }

        /// <summary>
        /// Sets the message id, status bar and account panel, and keeps the encrypted subject and
        /// body for restoring after a failure. With a session it only subscribes to results for the
        /// message id and does not start a decryption, unlike startMessageDecrypting. Without one
        /// it shows the login-required state.
        /// </summary>
        private void initEncryptedEmailView(MailItemSwapContext context)
        {
            using (MailItemProxy mailItem = getMailItem())
            {
                try
                {
                    _messageId = context.MessageId;

                    //Setup Status-Bar
                    updateStatus("dalvovio_encrypted_email");
                    setStatusBarVisible(ThisAddIn.SettingsManager.ShowEncryptedMailBar);
                    updateBarColor(ThisAddIn.SettingsManager.EncryptedMailBarColor);

                    //Setup Account-Panel
                    setAccountPanelVisible(true);

                    //Backup original content
                    _originalMessage = mailItem.HTMLBody;
                    // _originalMessage doubles as the sign, read in onFormRegionClosed, that this
                    // setup ran.
                    _originalSubject = mailItem.Subject;

                    //Check Current sesssion
                    if (_localSession != null)
                    {
                        updateAccountPanel(_localSession.DalvovioAccount);
                        updateStatus("dalvovio_encrypted_email_decrypting");

                        ThisAddIn.DecryptionsManager.AddDecryptionListener(context.MessageId, onDecryptCompleted);

                    }
                    else
                    {
                        updateAccountPanel(null);
                        updateStatus("dalvovio_encrypted_email_login_required");
                        //Cambiare colore BAR STATUS
                        updateBarColor(ThisAddIn.SettingsManager.EncryptedMailLoginRequiredBarColor);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Errore durante impostazione visualizzazione email cifrata");
                }
            }
        }

        /// <summary>
        /// Shows the item's stored subject and body; failures are logged so the expiry handler can
        /// still switch to error mode.
        /// </summary>
        private void restoreOriginalContent(MailItemProxy mailItem)
        {
            try
            {

                //Aggiorno display email aperta
                updateContent(mailItem.Subject, mailItem.HTMLBody);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante ripristino messaggio originale");
            }
        }

        /// <summary>
        /// Each call opens the item again through the session from the cached EntryID and StoreID,
        /// so nothing here depends on OutlookItem after close. Any failure gives null, which
        /// callers place in a using.
        /// </summary>
        private MailItemProxy getMailItem()
        {
            MailItemProxy mailItem = null;
            try
            {
                var session = ThisAddIn.OutlookApplication.Session;
                //Retrieve current item from session
                mailItem = new MailItemProxy(session.GetItemFromID(_mailItemId, _storeId), false);
                // Only the session is released here; the fetched item is handed to the proxy.
                Utils.ReleaseCOMObject(ref session);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Impossibile recuperare mailItem");
            }
            return mailItem;
        }


        private void updateBarColor(Color color)
        {
            // The two labels get the same colour so they do not show a different background on top
            // of the bar.
            panelBar.BackColor = color;
            labelStatus.BackColor = color;
            labelUser.BackColor = color;
        }

        private void setAccountPanelVisible(bool show)
        {
            labelUser.Visible = show;
        }

        private void updateAccountPanel(string account)
        {
            // A known account shows bold plain text; null shows an underlined login prompt with a
            // hand cursor, which onAccountClick handles.
            if (account != null)
            {
                labelUser.Text = UIUtils.GetContainerLocalizedLabel(this, "account_current", account);
                labelUser.Font = new Font(labelUser.Font, FontStyle.Bold);
                labelUser.Cursor = Cursors.Default;
            }
            else
            {
                labelUser.Text = UIUtils.GetContainerLocalizedLabel(this, "account_login");
                labelUser.Font = new Font(labelUser.Font, FontStyle.Bold | FontStyle.Underline);
                labelUser.Cursor = Cursors.Hand;
            }
        }

        private void updateStatus(string statusLabel, params object[] statusParameters)
        {
            // statusParameters go to the localized format; for example updateStatus(key, 2, 5)
            // gives minutes 2 and seconds 5. The text always starts with a fixed prefix.
            var formattedStatus = UIUtils.GetContainerLocalizedLabel(this, statusLabel, statusParameters);
            labelStatus.Text = "TaldaDor " + formattedStatus;
        }

        private void setStatusBarVisible(bool statusBarVisible)
        {
            // Visible is written only when the value actually changes.
            if (panelBar.Visible != statusBarVisible)
            {
                panelBar.Visible = statusBarVisible;
            }
        }


    }
}
