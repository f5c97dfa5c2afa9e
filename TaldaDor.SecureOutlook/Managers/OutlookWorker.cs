using System.ComponentModel;
using TaldaDor.SecureOutlook.Workers;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Managers;

namespace TaldaDor.SecureOutlook.Managers
{
    /// <summary>
    /// Background loop that takes queued messages, decides whether each needs encryption and sends
    /// it.
    /// </summary>
    public class OutlookWorker : BackgroundWorker
    {

        private IMailQueue _mailQueue;
        private IMailProcesser _mailSender;
        private IMailInspector _mailInspector;


        private string _priorityMessageType;

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();


        public OutlookWorker(IMailQueue queue, IMailProcesser sender, IMailInspector inspector, string priorityMessageType = null)
        {
            this._mailQueue = queue;
            this._mailSender = sender;
            this._mailInspector = inspector;
            this._priorityMessageType = priorityMessageType;
            this.DoWork += executeWork;
        }

        /// <summary>
        /// Processa i messaggi in coda
        /// </summary>
        public bool ProcessMessages()
        {
            bool processed = false;
            if (this._mailQueue.HasMessages())
            {
                log.Trace("Sono presenti messaggi in coda");
                // Extract may return null, for example when another consumer has taken the message
                // after HasMessages.
                SubmissionMailRequest message = this._mailQueue.Extract(this._priorityMessageType);

                if (message != null)
                {
                    log.Trace("Recuperato messaggio: elaborazione");
                    //Invio la email
                    this.processMessage(message);

                    //Rilascio la mail
                    this._mailQueue.Release(message);
                    log.Trace("Elaborazione messaggio completata. Messaggio rilasciato");

                }

                //notifica l'avvenuta processazioen
                processed = true;
               
            }

            return processed;
        }

        /// <summary>
        /// Esecuzione del background worker sul task specifico
        /// </summary>
        private void executeWork(object sender, DoWorkEventArgs e)
        {
            log.Info("Avviato processo di invio Email");
            while (!this.CancellationPending)
            {
                
                //Se non ci sono messaggi aspetto
                if (!this.ProcessMessages())
                    System.Threading.Thread.Sleep(250);
            }
            
        }

        /// <summary>
        /// Process the specified message supplying feedback
        /// </summary>
        private bool processMessage(SubmissionMailRequest message)
        {
            bool result = false;
            log.Debug("Processamento messaggio SubmissionRequestId: {0}", message.Id);
            if (message.Encryption)
            { //La richiesta di sottomissione email è già stata identificata come cifrata
                result = this._mailSender.SendEncryptedMail(message);
            }
            else
            {//La richiesta di sottomissione mail è da analizzare!
                log.Debug("Messaggio non cifrato: richiesta valutazione messaggio");
                MailInspectorResult mailContentAnalysis = this._mailInspector.InspectMail(message);

                // Only messages that were not already marked for encryption are inspected.
                if (mailContentAnalysis.EncryptionRequired)
                {
                    log.Debug("Richiesta cifratura messaggio");
                    //Aggiorno la richiesta di sottomissione email con un'eventuale password e i template delle news
                    this.prepareMessageEncryption(message, mailContentAnalysis);

                    //Accodo la mail nella coda delle mail cifrate
                    log.Debug("Invio messaggio con cifratura");
                    result = this._mailSender.SendEncryptedMail(message);
                }
                else
                {
                    log.Debug("Invio messaggio senza cifratura");
                    //Invio la mail senza cifratura
                    result = this._mailSender.SendUnencryptedMail(message);
                }
            }

            return result;
        }

        private void prepareMessageEncryption(SubmissionMailRequest message, MailInspectorResult inspectorResult)
        {
            // Sets Encryption so that the request is treated as encrypted from here on.
            message.Encryption = true;
            message.AccessType = inspectorResult.Access.ToString();

            message.Template = inspectorResult.Template;
            // A personal key hint is copied only with a key; without a key, the message keeps its
            // existing key and hint.
            if (inspectorResult.PersonalKey != null)
            {
                message.PersonalKey = inspectorResult.PersonalKey;
                message.PersonalKeyHint = inspectorResult.PersonalKeyHint;
            }
        }
    }
}
