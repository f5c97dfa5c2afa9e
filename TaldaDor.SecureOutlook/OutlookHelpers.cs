using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Globalization;
using _Application = Microsoft.Office.Interop.Outlook._Application;
using Action = System.Action;
using Exception = System.Exception;
using NameSpace = Microsoft.Office.Interop.Outlook.NameSpace;
using Panel = System.Windows.Forms.Panel;

namespace TaldaDor.SecureOutlook
{
    public class OutlookHelpers
    {

        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Recupero sessione Outlook da indirizzo email account corrente
        /// </summary>
        /// <param name="emailAccount">Indirizzo email account</param>
        /// <returns>Sessione Outlook</returns>
        public static NameSpace GetOutlookSession(string emailAccount)
        {
            NameSpace outlookSession = null;
            Microsoft.Office.Interop.Outlook.Account outlookAccount = null;

            try
            {
                // Recupero account outlook da indirizzo email
                outlookAccount = GetOutlookAccount(emailAccount);

                // Recupero sessione
                if (outlookAccount != null)
                {
                    outlookSession = outlookAccount.Session;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante recupero sessione da emailAccount");
            }
            finally
            {
                // Only the account is released. The returned session belongs to the caller, and it
                // is null when no account matches the address.
                Utils.ReleaseCOMObject(ref outlookAccount);
            }

            return outlookSession;
        }

        /// <summary>
        /// Recupero mail item da queueId (id risorsa ordine)
        /// </summary>
        /// <param name="queueId">Id risorsa ordine</param>
        /// <returns>Mail Item risultante da id queue</returns>
        public static MailItem GetMailItemByQueueId(string queueId)
        {
            MailItem mailItem = null;
            MAPIFolder draftFolder = null;
            Items items = null;

            try
            {
                // Recupero cartella bozze da account corrente
                draftFolder = GetDraftFolderFromAccount(QueueItemIdUtils.GetEmailAccountFromQueueId(queueId));

                if (draftFolder != null)
                {
                    // Recupero lista item nella cartella bozze
                    items = draftFolder.Items;

                    // Linear scan of every item in the drafts folder. The first MailItem whose
                    // DRAFTGUID property equals queueId wins, and the result is null when none
                    // matches. Items that are not MailItem are skipped.
                    foreach (object item in items)
                    {
                        MailItem mailItemFromDraftFolder = null;

                        try
                        {
                            // Identificazione mail item
                            mailItemFromDraftFolder = item as MailItem;

                            if (mailItemFromDraftFolder != null && Utils.GetMailPropertyValue(mailItemFromDraftFolder, SubmissionMailRequestProps.PROP_DRAFT_GUID) == queueId)
                            {
                                mailItem = mailItemFromDraftFolder;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Errore recupero mail item da mailItemId");
                        }
                        finally
                        {
                            // Each item read in the loop is released here, except the one being
                            // returned. The caller owns the returned item and must release it.
                            if (!object.ReferenceEquals(mailItemFromDraftFolder, mailItem))
                            {
                                Utils.ReleaseCOMObject(ref mailItemFromDraftFolder);
                            }
                        }
                    }
                }
                else
                {
                    log.Error("Impossibile recuperare cartella bozze");
                    mailItem = null;
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped and rethrown instead of returning null. Callers must tell
                // an exception apart from a null "not found" result.
                throw new Exception("Errore nel recupero di mailItem da queueId", ex);
            }
            finally
            {
                Utils.ReleaseCOMObject(ref items);
                Utils.ReleaseCOMObject(ref draftFolder);
            }

            return mailItem;
        }

        /// <summary>
        /// Recupero cartella bozze da account outlook
        /// </summary>
        /// <param name="emailAccount">indirizzo email</param>
        /// <returns>MAPIFolder interop relativo cartella bozze</returns>
        public static MAPIFolder GetDraftFolderFromAccount(string emailAccount)
        {
            MAPIFolder result = null;
            Microsoft.Office.Interop.Outlook.Account mainOutlookAccount = null;
            Store mainOutlookStore = null;

            try
            {
                mainOutlookAccount = GetOutlookAccount(emailAccount);
                // A null account from the lookup makes this line throw. The error is logged and
                // the method returns null.
                mainOutlookStore = mainOutlookAccount.DeliveryStore;

                result = mainOutlookStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore recupero draft folder");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref mainOutlookAccount);
                Utils.ReleaseCOMObject(ref mainOutlookStore);
            }

            return result;
        }

        /// <summary>
        /// Recupero indirizzo email account corrente (Mailbox Active Explorer Outlook)
        /// </summary>
        /// <returns>Indirizzo email Account corrente</returns>
        public static string GetCurrentMailBoxEmailAddres()
        {
            string result = null;
            NameSpace outlookNamespace = null;
            MAPIFolder currentFolder = null;
            Store currentStore = null;

            try
            {
                // Recupero element in stato attivo (in lettura)
                currentFolder = ThisAddIn.OutlookApplication.ActiveExplorer().CurrentFolder;
                currentStore = currentFolder.Store;

                // Recupero account outlook da store corrente
                result = GetEmailAddressFromStoreId(currentStore.StoreID);
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante recupero indirizzo email utente corrente");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref outlookNamespace);
                Utils.ReleaseCOMObject(ref currentFolder);
                Utils.ReleaseCOMObject(ref currentStore);
            }

            return result;
        }

        /// <summary>
        /// Verifica se MailItem e visualizzata in anteprima
        /// </summary>
        /// <param name="mailItem">MailItem Interop Outlook</param>
        /// <returns>True se MailItem visualizzata in anteprima, false set contrario</returns>
        public static bool IsPreviewedEmail(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            bool result = false;
            Explorer currentExplorer = null;
            MAPIFolder currentFolder = null;
            _MailItem activeItem = null;

            try
            {
                // storeId mail
                string storeId = GetMailItemStoreId(mailItem);

                // explorer interoperability
                currentExplorer = ThisAddIn.OutlookApplication.ActiveExplorer();

                // Recupero cartella
                currentFolder = currentExplorer.CurrentFolder;

                // Mail selezionata
                activeItem = currentExplorer.ActiveInlineResponse as _MailItem;

                // Verifica uguaglianza mail selezionata con storeId e parent folder
                result = activeItem != null && activeItem.EntryID == mailItem.EntryID && currentFolder.StoreID == storeId;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref currentExplorer);
                Utils.ReleaseCOMObject(ref currentFolder);
                Utils.ReleaseCOMObject(ref activeItem);
            }

            return result;
        }

        /// <summary>
        /// Creazione mail item da indirizzo email account
        /// </summary>
        /// <param name="emailAddress">Indirizzo email account</param>
        /// <returns>Mail Item appena creato in Draft items</returns>
        public static MailItem CreateMailItem(string emailAddress)
        {
            MAPIFolder draftFolder = null;
            MailItem mailItem = null;
            Items draftFolderItems = null;

            try
            {
                log.Debug("Indirizzo email user corrente: {0}", emailAddress);

                // A null address yields a null result and nothing is created.
                if (emailAddress != null)
                {
                    // Recupero cartella bozze da account
                    draftFolder = GetDraftFolderFromAccount(emailAddress);

                    // Recupero items nella cartella bozze
                    draftFolderItems = draftFolder.Items;

                    // Creazione nuovo MailItem di tipo olMailItem
                    mailItem = draftFolderItems.Add(OlItemType.olMailItem);

                    // Associazione account in invio nuova mail
                    mailItem.SendUsingAccount = GetOutlookAccount(emailAddress);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante creazione nuova email");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref draftFolderItems);
                Utils.ReleaseCOMObject(ref draftFolder);
            }

            return mailItem;
        }

        /// <summary>
        /// Recupero indirizzo email inspector corrente (mail in questo momento aperta dall'utente)
        /// </summary>
        /// <returns>Indirizzo e-mail inspector corrente</returns>
        public static string GetCurrentInspectorUserAddress()
        {
            Microsoft.Office.Interop.Outlook.Inspector currentInspector = null;
            Microsoft.Office.Interop.Outlook.NameSpace outlookNamespace = null;
            Recipient recipient = null;
            string result = null;


            try
            {
                // Inspector Outlook corrente
                currentInspector = ThisAddIn.OutlookApplication.ActiveInspector();

                // Namespace Outlook
                outlookNamespace = currentInspector.Session;

                // Recipient corrente
                recipient = outlookNamespace.CurrentUser;

                // Recupero indirizzo email
                result = recipient.Address;
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante recupero indirizzo email inspector corrente");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref currentInspector);
                Utils.ReleaseCOMObject(ref outlookNamespace);
                Utils.ReleaseCOMObject(ref recipient);
            }

            return result;
        }

        /// <summary>
        /// Recupero MailItem relativo al mail Inspector corrente attivo (inspector attualmente aperto dall'utente)
        /// </summary>
        /// <returns>Elemento MailItem del mail Inspector attualmente aperto</returns>
        public static MailItem GetCurrentInspectorMailItem()
        {
            MailItem result = null;
            Microsoft.Office.Interop.Outlook.Inspector currentInspector = null;

            try
            {
                // Inspector Outlook corrente
                currentInspector = ThisAddIn.OutlookApplication.ActiveInspector();

                // MailItem corrente
                result = currentInspector.CurrentItem as MailItem;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante recupero mailItem inspector corrente");

            }
            finally
            {
                Utils.ReleaseCOMObject(ref currentInspector);
            }

            return result;
        }

        /// <summary>
        /// Recupero outlook account da mailItem
        /// </summary>
        /// <param name="item">Mail item</param>
        /// <returns>Microsoft.Office.Interop.Outlook.Account</returns>
        public static Microsoft.Office.Interop.Outlook.Account GetAccountFromMailItem(MailItem item)
        {
            Microsoft.Office.Interop.Outlook.Account result = null;
            Microsoft.Office.Interop.Outlook.Folder mailParent = null;
            Store mailStore = null;
            NameSpace outlookNamespace = null;
            Microsoft.Office.Interop.Outlook.Accounts accounts = null;

            try
            {
                // Recupero parent da MailItem
                mailParent = item.Parent;

                // Recupero store da parent
                mailStore = mailParent.Store;

                // Recupero outlook session da application
                outlookNamespace = ThisAddIn.OutlookApplication.Session;

                // Recupero collezione accounts da sessione corrente
                accounts = outlookNamespace.Accounts;
                System.Collections.IEnumerator enumAccounts = accounts.GetEnumerator();

                while (enumAccounts.MoveNext())
                {
                    Microsoft.Office.Interop.Outlook.Account account = null;
                    Store tempStore = null;

                    try
                    {
                        // Recupero account corrente
                        account = (Microsoft.Office.Interop.Outlook.Account)enumAccounts.Current;

                        // Recupero store da account
                        tempStore = account.DeliveryStore;

                        // Verifica storeId
                        if (tempStore.StoreID == mailStore.StoreID)
                        {
                            result = account;
                            break;
                        }
                    }
                    finally
                    {
                        Utils.ReleaseCOMObject(ref tempStore);

                        // Rilascio account se risultato false
                        if (result != account)
                        {
                            Utils.ReleaseCOMObject(ref account);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante recupero account da mail item ");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref accounts);
                Utils.ReleaseCOMObject(ref outlookNamespace);
                Utils.ReleaseCOMObject(ref mailStore);
                Utils.ReleaseCOMObject(ref mailParent);
            }

            return result;
        }

        /// <summary>
        /// Recupero indirizzo email da mail item
        /// </summary>
        /// <param name="item">mail item</param>
        /// <returns>Indirizzo email mittente mail</returns>
        public static string GetEmailAddressFromMailItem(MailItem item)
        {
            string emailAddress = null;
            Recipient mailSender = null;
            Microsoft.Office.Interop.Outlook.Account mailAccount = null;

            try
            {
                // Recupero account da mail
                mailAccount = GetAccountFromMailItem(item);

                // Recupero e-mail sender
                if (mailAccount != null)
                {
                    mailSender = mailAccount.CurrentUser;
                    emailAddress = mailSender.Address;
                }
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante recupero indirizzo email da MailItem");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref mailAccount);
                Utils.ReleaseCOMObject(ref mailSender);
            }

            return emailAddress;
        }
        
        /// <summary>
        /// Recupero oggetto account outlook da indirizzo email
        /// </summary>
        /// <param name="emailAccount">indirizzo email account</param>
        /// <returns>Microsoft.Office.Interop.Outlook.Account</returns>
        public static Microsoft.Office.Interop.Outlook.Account GetOutlookAccount(string emailAccount)
        {
            Microsoft.Office.Interop.Outlook.Account result = null;

            NameSpace outlookNamespace = null;
            Microsoft.Office.Interop.Outlook.Accounts accounts = null;
            System.Collections.IEnumerator enumAccounts = null;

            try
            {
                // Recupero namespace
                outlookNamespace = ThisAddIn.OutlookApplication.Session;

                // Recupero accounts
                accounts = outlookNamespace.Accounts;
                enumAccounts = accounts.GetEnumerator();

                // Returns the first account whose CurrentUser address equals emailAccount. The
                // comparison is an ordinal, case-sensitive string compare. No match, or any error,
                // gives null.
                while (enumAccounts.MoveNext())
                {
                    Microsoft.Office.Interop.Outlook.Account item = null;
                    Recipient currentUserRecipient = null;

                    try
                    {
                        // Recupero account current item
                        item = (Microsoft.Office.Interop.Outlook.Account)enumAccounts.Current;

                        // recupero destinatario corrente account outlook
                        currentUserRecipient = item.CurrentUser;

                        if (currentUserRecipient.Address == emailAccount)
                        {
                            result = item;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The rethrow goes to the outer catch, which logs it and returns null. A
                        // failure on one account therefore ends the whole search.
                        throw ex;
                    }
                    finally
                    {
                        Utils.ReleaseCOMObject(ref currentUserRecipient);

                        // Accounts that do not match are released at once. The matching one is
                        // handed to the caller, who becomes responsible for releasing it.
                        if (result != item)
                        {
                            Utils.ReleaseCOMObject(ref item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante recupero account di outlook");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref accounts);
                Utils.ReleaseCOMObject(ref outlookNamespace);
            }

            return result;
        }
        
        /// <summary>
        /// Verifica presenza allegati embedded in MailItem
        /// </summary>
        /// <param name="mailItem">Mail Item Interop Outlook</param>
        /// <returns>True se presenti, false se contrario</returns>
        public static bool HasEmbeddedAttachments(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            bool result = false;
            Microsoft.Office.Interop.Outlook.Attachments attachments = null;

            const string EMBEDDED_TAG = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

            try
            {
                // Recupero allegati
                attachments = mailItem.Attachments;
                System.Collections.IEnumerator enumAttachments = attachments.GetEnumerator();

                while (enumAttachments.MoveNext())
                {
                    Microsoft.Office.Interop.Outlook.Attachment attachment = null;

                    try
                    {
                        // Recupero allegato corrente
                        attachment = (Microsoft.Office.Interop.Outlook.Attachment)enumAttachments.Current;

                        // Identificazione allegato inline
                        if (!string.IsNullOrEmpty(attachment.PropertyAccessor.GetProperty(EMBEDDED_TAG)))
                        {
                            result = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        Utils.ReleaseCOMObject(ref attachment);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are wrapped and rethrown rather than answered with false, so "no
                // embedded attachments" is never reported after an error.
                throw new Exception("Impossibile determinare presenza allegati embedded", ex);
            }
            finally
            {
                Utils.ReleaseCOMObject(ref attachments);
            }

            return result;
        }
        
        /// <summary>
        /// Recupero mail item da entryId e storeId Outlook
        /// </summary>
        /// <param name="mailEntryId">EntryId mail Outlook</param>
        /// <param name="storeId">StoreId Outlook</param>
        /// <returns>Mail Item Interop recuperato</returns>
        public static Microsoft.Office.Interop.Outlook.MailItem GetMailItem(string mailEntryId, string storeId)
        {
            Microsoft.Office.Interop.Outlook.MailItem mail = null;
            Microsoft.Office.Interop.Outlook.NameSpace ns = null;

            try
            {
                // Recupero namespace
                ns = ThisAddIn.OutlookApplication.GetNamespace("MAPI");

                // Recupero mail da entryId
                mail = ns.GetItemFromID(mailEntryId, storeId) as Microsoft.Office.Interop.Outlook.MailItem;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante recupero mail item da MailEntryId");
                mail = null;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref ns);
            }

            return mail;
        }
        
        /// <summary>
        /// Recupero store id
        /// </summary>
        /// <param name="mailItem">MailItem interop outlook</param>
        /// <returns>StoreId relativo MailItem</returns>
        public static string GetMailItemStoreId(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            string result = null;
            Microsoft.Office.Interop.Outlook.Folder parentFolder = null;

            try
            {
                parentFolder = mailItem.Parent as Microsoft.Office.Interop.Outlook.Folder;

                if (parentFolder != null)
                {
                    result = parentFolder.StoreID;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante recupero StoreId da MailItem");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref parentFolder);
            }

            return result;
        }
        
        /// <summary>
        /// Copia valori proprietà da mail item a mail item
        /// </summary>
        /// <param name="source">Mail Sorgente da cui effettuare la copia</param>
        /// <param name="target">Mail Target su cui effettuare la copia</param>
        public static void CopyMailItem(Microsoft.Office.Interop.Outlook.MailItem source, Microsoft.Office.Interop.Outlook.MailItem target)
        {
            // Does nothing when either item is null. Recipient indexes in the interop collection
            // start at 1.
            if (source != null && target != null)
            {
                // Loop recipients
                for (int i = 1; i <= source.Recipients.Count; i++)
                {
                    Recipient sourceRecipient = null;

                    try
                    {
                        sourceRecipient = source.Recipients[i];

                        // Aggiunta recipient
                        Recipient recipient = target.Recipients.Add(sourceRecipient.Name);

                        // Impostazione indirizzo
                        recipient.AddressEntry = sourceRecipient.AddressEntry;

                        // Impostazione tipo
                        recipient.Type = sourceRecipient.Type;
                    }
                    catch(Exception ex)
                    {
                        log.Error(ex, "Errore durante copia recipient");
                    }
                    finally
                    {
                        Utils.ReleaseCOMObject(ref sourceRecipient);
                    }
                }

                // Aggiornamento proprietà
                target.Subject = source.Subject;
                // BodyFormat is set before HTMLBody, so the body is written in the format copied
                // from the source.
                target.BodyFormat = source.BodyFormat;
                target.HTMLBody = source.HTMLBody;
                // The To, CC and BCC strings hold display names: they are written only when the
                // loop copied no recipient, as writing them replaces the resolved recipients.
                if (target.Recipients.Count == 0)
                {
                    target.To = source.To;
                    target.CC = source.CC;
                    target.BCC = source.BCC;
                }
            }
        }

        /// <summary>
        /// Recupero informazioni lingua interfaccia cliente
        /// </summary>
        /// <returns>Sigla lingua</returns>
        public static string GetOutlookUILanguageCode()
        {
            string result = null;
            Microsoft.Office.Core.LanguageSettings languageSettings = null;

            try
            {
                languageSettings = ThisAddIn.OutlookApplication.LanguageSettings;
                // Turns the UI language id into an upper-case two-letter ISO code, for example
                // LCID 1033 gives "EN". The result is null on failure.
                result = new CultureInfo(languageSettings[Microsoft.Office.Core.MsoAppLanguageID.msoLanguageIDUI]).TwoLetterISOLanguageName.ToUpper();
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante recupero informazioni lingua corrente");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref languageSettings);
            }

            return result;
        }

        /// <summary>
        /// Recupero informazioni relative alle proprietà di un mail item passato come parametro
        /// </summary>
        /// <param name="mailItem">Mail item da cui estrarre le informazioni</param>
        /// <returns>Mail Item Properties</returns>
        public static MailItemProperties GetMailItemProperties(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            MailItemProperties result = null;
            Microsoft.Office.Interop.Outlook.Folder parentFolder = null;
            Microsoft.Office.Interop.Outlook.Account sendUsingAccount = null;
            Microsoft.Office.Interop.Outlook.Recipient recipient = null;

            // A null item is skipped without logging.
            if (mailItem != null)
            {
                try
                {
                    // Recupero parent
                    parentFolder = mailItem.Parent as Microsoft.Office.Interop.Outlook.Folder;

                    // Recupero path completo mail
                    string fullPath = getMailItemStorePath(mailItem);

                    // Recupero account
                    sendUsingAccount = mailItem.SendUsingAccount;
                    if (sendUsingAccount != null)
                    {
                        recipient = sendUsingAccount.CurrentUser;
                    }

                    result = new MailItemProperties
                    {
                        ParentFolderId = parentFolder.EntryID,
                        ParentFolderName = parentFolder.Name,
                        StoreId = parentFolder.StoreID,
                        EntryId = mailItem.EntryID,
                        FullPath = fullPath,
                        Account = recipient != null ? recipient.Address : string.Empty
                    };
                }
                catch(Exception ex)
                {
                    log.Error(ex, "Errore durante recupero proprietà mail item");
                }
                finally
                {
                    Utils.ReleaseCOMObject(ref parentFolder);
                    Utils.ReleaseCOMObject(ref recipient);
                    Utils.ReleaseCOMObject(ref sendUsingAccount);
                }

            }

            return result;
        }

        /// <summary>
        /// Recupero indirizzo email da storeId
        /// </summary>
        /// <param name="storeId">Store identifier Outlook</param>
        /// <returns>Indirizzo email account relativo allo store</returns>
        public static string GetEmailAddressFromStoreId(string storeId)
        {
            string result = null;
            NameSpace outlookNamespace = null;

            try
            {
                // Recupero namespace
                outlookNamespace = ThisAddIn.OutlookApplication.Session;
                System.Collections.IEnumerator enumAccounts = outlookNamespace.Accounts.GetEnumerator();

                // The loop stops as soon as an address has been found. An error on one account is
                // logged and the next account is tried.
                while (result == null && enumAccounts.MoveNext())
                {
                    Microsoft.Office.Interop.Outlook.Account account = null;
                    Store deliveryStore = null;

                    try
                    {
                        // Recupero account corrente
                        account = (Microsoft.Office.Interop.Outlook.Account)enumAccounts.Current;

                        // Recupero delivery store
                        deliveryStore = account.DeliveryStore;

                        // Confronto storeId
                        if (deliveryStore.StoreID == storeId)
                        {
                            result = account.CurrentUser.Address;
                        }
                    }
                    catch(Exception ex)
                    {
                        log.Error(ex, "Errore recupero mail address da StoreID");
                    }
                    finally
                    {
                        Utils.ReleaseCOMObject(ref deliveryStore);
                        // Every account is released, including the matching one, because only its
                        // address string is kept.
                        Utils.ReleaseCOMObject(ref account);
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore recupero mail address da StoreID");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref outlookNamespace);
            }

            return result;
        }

        /// <summary>
        /// Verifica se la mail in oggetto è una mail di bozza
        /// </summary>
        /// <param name="item">Mail item Outlook Interop</param>
        /// <returns>True se appartiene a cartella bozze, false se contrario</returns>
        public static bool IsDraftEmail(MailItem item)
        {
            bool result = false;

            Microsoft.Office.Interop.Outlook.MAPIFolder folder = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder draftFolder = null;
            Microsoft.Office.Interop.Outlook.Account account = null;

            try
            {
                // Recupero cartella mail
                folder = item.Parent;

                // Recupero account
                account = GetAccountFromMailItem(item);

                // Recupero cartella bozze (nessuna per uno store senza account: non è una bozza)
                draftFolder = account != null ? account.DeliveryStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts) : null;

                // Confronto indentificativi
                if (draftFolder != null && folder.EntryID == draftFolder.EntryID)
                {
                    result = true;
                }
            }
            catch(Exception ex)
            {
                log.Error(ex, "Errore durante verifica mail draft");
                throw ex;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref account);
                Utils.ReleaseCOMObject(ref folder);
                Utils.ReleaseCOMObject(ref draftFolder);
            }

            return result;
        }

        /// <summary>
        /// Verifica se la mail in oggetto è una mail errore
        /// </summary>
        /// <param name="item">Mail item Outlook Interop</param>
        /// <returns>True se appartiene a cartella di errore, false se contrario</returns>
        public static bool IsErrorEmail(MailItem item)
        {
            bool result = false;

            Microsoft.Office.Interop.Outlook.MAPIFolder folder = null;

            try
            {
                // Recupero cartella mail
                folder = item.Parent;

                // Confronto nome cartella
                if (folder.Name == "TaldaDor Error")
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante verifica error mail");
                throw ex;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref folder);
            }

            return result;
        }

        /// <summary>
        /// Verifica se la mail in oggetto è una mail di invio
        /// </summary>
        /// <param name="item">Mail item Outlook Interop</param>
        /// <returns>True se appartiene a cartella di sendings, false se contrario</returns>
        public static bool IsOutboxEmail(MailItem item)
        {
            bool result = false;

            Microsoft.Office.Interop.Outlook.MAPIFolder folder = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder outboxFolder = null;
            Microsoft.Office.Interop.Outlook.Account account = null;

            try
            {
                // Recupero cartella mail
                folder = item.Parent;

                // Recupero account
                account = GetAccountFromMailItem(item);

                // Recupero cartella relative a cartella di outbox
                outboxFolder = account.DeliveryStore.GetDefaultFolder(OlDefaultFolders.olFolderOutbox);

                // Confronto indentificativi
                if (folder.EntryID == outboxFolder.EntryID)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Errore durante verifica outbox mail");
                throw ex;
            }
            finally
            {
                Utils.ReleaseCOMObject(ref account);
                Utils.ReleaseCOMObject(ref folder);
                Utils.ReleaseCOMObject(ref outboxFolder);
            }

            return result;
        }

        /// <summary>
        /// Recupero folder path mail item
        /// </summary>
        /// <param name="mailItem">Mail item Outlook Interop</param>
        /// <returns>Percorso cartelle del mail item</returns>
        private static string getMailItemStorePath(Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            string result = string.Empty;
            object parent = mailItem.Parent;

            // Walks up the Parent chain until it returns null. Each Folder ancestor's name is
            // prepended followed by a backslash, so an item in a folder "Inbox" under a root
            // "Mailbox" gives "Mailbox\Inbox\", with a trailing separator. Ancestors that are not
            // Folder add nothing to the path.
            while(parent != null)
            {
                // Recupero parent
                object currentParent = parent;
                dynamic dynamicCurrentParent = currentParent;
                // The next parent is read through dynamic, before the current object is released,
                // because ancestors are not all of one interop type.
                object nextParent = dynamicCurrentParent.Parent;

                if (parent is Microsoft.Office.Interop.Outlook.Folder)
                {
                    result = (parent as Microsoft.Office.Interop.Outlook.Folder).Name + "\\" + result;
                }

                Utils.ReleaseCOMObject(ref currentParent);
                parent = nextParent;
            }

            return result;
        }
    }
}
