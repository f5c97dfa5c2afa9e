/*
 * Sends a message from a replacement Outlook compose window, either as plain mail or as encrypted
 * mail, by building a submission request and enqueueing it. The nested factory describes the form
 * region and creates one FormComposer for each compose window, so every field used below belongs
 * to a single window. For encrypted mail the window binds to a session found by the sending
 * address. updateAccount then loads the file and message template lists and picks a template and
 * an access level, and attachment changes pick the template again because the list depends on
 * whether files are present. Send logs in, validates, asks for confirmation, marks the item,
 * writes a queue id, builds the request and enqueues it, in that order. Service resources are held
 * in _resources and mirrored index for index in a list box.
 */
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Enums;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Encryptor;
using TaldaDor.SecureOutlook.Managers;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using OutlookException = Microsoft.Office.Interop.Outlook.Exception;
using WebException = System.Net.WebException;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using System.Web;
using Microsoft.Vbe.Interop.Forms;
using System.Diagnostics;

namespace TaldaDor.SecureOutlook
{

    public partial class FormComposer : Microsoft.Office.Tools.Outlook.ImportedFormRegionBase
    {


        #region FormComposer

        #region eventi

        #region InitializeManifest

        #region Form Region Factory 

        [Microsoft.Office.Tools.Outlook.FormRegionMessageClass("IPM.Note.DalvovioComposer")]
        [Microsoft.Office.Tools.Outlook.FormRegionName("TaldaDor.SecureOutlook.FormComposer")]
        public partial class FormComposerFactory : Microsoft.Office.Tools.Outlook.IFormRegionFactory
        {
            // Occurs before the form region is initialized.
            // To prevent the form region from appearing, set e.Cancel to true.
            // Use e.OutlookItem to get a reference to the current Outlook item.
            private void FormComposerFactory_FormRegionInitializing(object sender, Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs e)
            {
            }


            /// <summary>
            /// Fills the manifest once, from the factory constructor. The title comes from the
            /// localized label set, while the region name and the description are read from the
            /// FormComposer resource file under fixed keys.
            /// </summary>
            private void InitializeManifest()
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormComposer));
                // ReplaceAll lets this region take the place of the whole compose window. It is
                // shown only when composing, not in read mode or the reading pane.
                this.Manifest.FormRegionType = FormRegionType.ReplaceAll;

                this.Manifest.Title = UIUtils.GetLocalizedLabel("label_form_title");

                this.Manifest.FormRegionName = resources.GetString("FormRegionName");
                this.Manifest.Description = resources.GetString("Description");

                this.Manifest.ShowInspectorCompose = true;
                this.Manifest.ShowInspectorRead = false;
                this.Manifest.ShowReadingPane = false;
            }

            /// <summary>
            /// Raised from IsDisplayedForItem on each display check. The constructor subscribes the
            /// empty handler above, so after construction the event is never null and the display
            /// check always goes through the cancel arguments.
            /// </summary>
            public event Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler FormRegionInitializing;

            [DebuggerNonUserCode]
            public FormComposerFactory()
            {
                // The manifest object must exist before InitializeManifest writes its fields
                // through the Manifest property, so these two steps must stay in this order.
                this._Manifest = Globals.Factory.CreateFormRegionManifest();
                this.InitializeManifest();
                this.FormRegionInitializing += new Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler(this.FormComposerFactory_FormRegionInitializing);
            }

            [DebuggerNonUserCode]
            public Microsoft.Office.Tools.Outlook.FormRegionManifest Manifest
            {
                get
                {
                    return this._Manifest;
                }
            }

            /// <summary>
            /// Each call builds a new FormComposer for the Outlook form region it is given. Factory
            /// is set so that the composer can reach back to this factory and its manifest.
            /// </summary>
            [DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.IFormRegion Microsoft.Office.Tools.Outlook.IFormRegionFactory.CreateFormRegion(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            {
                FormComposer form = new FormComposer(formRegion);
                form.Factory = this;
                return form;
            }

            /// <summary>
            /// Returns the stored form layout from the resources as a byte array. The item, mode
            /// and size arguments are not used, so every compose window gets the same layout.
            /// </summary>
            [DebuggerNonUserCode]
            byte[] Microsoft.Office.Tools.Outlook.IFormRegionFactory.GetFormRegionStorage(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormComposer));
                return (byte[])resources.GetObject("FORM_TaldaDorComposer");
            }

            [DebuggerNonUserCode]
            bool Microsoft.Office.Tools.Outlook.IFormRegionFactory.IsDisplayedForItem(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                // With no handler the region is shown for every item of this message class. A
                // handler can cancel it through e.Cancel.
                if (this.FormRegionInitializing != null)
                {
                    Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs cancelArgs = Globals.Factory.CreateFormRegionInitializingEventArgs(outlookItem, formRegionMode, formRegionSize, false);
                    this.FormRegionInitializing(this, cancelArgs);
                    return !cancelArgs.Cancel;
                }
                return true;
            }

            /// <summary>
            /// Ofs marks the region as one defined by a stored form file, which is the byte array
            /// returned by GetFormRegionStorage.
            /// </summary>
            [DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.FormRegionKindConstants Microsoft.Office.Tools.Outlook.IFormRegionFactory.Kind
            {
                get
                {
                    return Microsoft.Office.Tools.Outlook.FormRegionKindConstants.Ofs;
                }
            }
        }

        #endregion

        #endregion

        #endregion
        #region onmailsaving
        /// <summary>
        /// Save handler for the mail item. It never sets cancel, so a save is never blocked; its
        /// only effect is to stamp the SUBMITTED property through checkEmailComposition.
        /// </summary>
        private void onMailSaving(ref bool cancel)
        {
            checkEmailComposition();
        }

        private bool isOpenedDraftMessage()
        {
            // A reopened draft is an encrypted message whose SUBMITTED property has already been
            // written by an earlier save.
            return isEncryptedEmail() && !isComposingNewEmail(_mailItem);
        }

        /// <summary>
        /// Shows the draft warning only for a reopened encrypted draft. No state is changed, and
        /// plain mail or a new message shows nothing.
        /// </summary>
        private void handleOpenedDraftMessage()
        {
            if (isOpenedDraftMessage())
            {
                MessageDialogs.ShowWarningDialog("warning_dialog_draft_title", "warning_dialog_draft_message", "WarningDialogDraftMessage");
            }
        }

        /// <summary>
        /// A key counts as present whenever _personalKey is non-null, so an empty string would
        /// still count as a key here.
        /// </summary>
        internal bool HasPersonalKey()
        {
            return _personalKey != null;
        }

        #endregion
        #region submit

        /// <summary>
        /// The submit button goes straight to Send, the same public entry point used by other
        /// callers, so the whole send sequence runs from a single place.
        /// </summary>
        private void onSubmitClick()
        {
            Send();
        }

        #endregion
        #region attachment remove
        /// <summary>
        /// Removing an Outlook attachment only re-runs the template check for an empty attachment
        /// state; the removed attachment itself is not inspected.
        /// </summary>
        private void onAttachmentRemove(Attachment Attachment)
        {
            checkAttachmentsOnRemove();
        }
        #endregion
        #region attachment add
        /// <summary>
        /// Outlook raises this event once for each attachment added, so each event counts as one
        /// added item for checkAttachmentsOnAdd.
        /// </summary>
        private void onAttachmentAdd(Attachment attachment)
        {
            checkAttachmentsOnAdd(1);
        }
        #endregion
        #endregion
        #region event handlers
        #region checkEmailComposition
        /// <summary>
        /// Any failure while reading or writing the property is caught and ignored, so a save never
        /// fails because of this step.
        /// </summary>
        private void checkEmailComposition()
        {
            try
            {
                string mailMapiStatusAttributeValue = Utils.GetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL);


                // The SUBMITTED property is written as "0" on a save when it is missing or "0".
                // From then on isComposingNewEmail returns false for this item, which is how a
                // reopened draft is detected. A value of "1", set by markEmailAsSubmitted, is
                // never overwritten here.
                if (mailMapiStatusAttributeValue == null || mailMapiStatusAttributeValue == "0")
                {
                    Utils.SetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL, "0");
                }

            }
            catch (System.Exception ex)
            {

            }
        }
        #endregion
        #region send
        /// <summary>
        /// The simple checks cover only the recipients and the subject. They need no session, which
        /// is why they can run before the confirmation.
        /// </summary>
        private bool simpleMailValidation()
        {
            return validateEmail(true);
        }
        /// <summary>
        /// The complete checks apply only to encrypted mail; for plain mail validateEmail returns
        /// true without checking anything else.
        /// </summary>
        private bool completeMailValidation()
        {
            return validateEmail(false);
        }

        /// <summary>
        /// Each check runs only while result is still true, so the first failing check stops the
        /// rest and its dialog is the only one shown. Any exception is logged and counts as a
        /// failure. This includes a connection failure rethrown by checkRecipientsAccounts, so that
        /// case ends here as a failed validation and does not reach the WebException handler in
        /// Send.
        /// </summary>
        private bool validateEmail(bool simpleValidate = false)
        {
            bool result = true;
            try
            {
                if (simpleValidate)
                {
                    if (result && !checkEmailAddress())
                    {
                        result = false;
                    }
                    if (result && !checkSubjectMail())
                    {
                        result = false;
                    }
                }
                else
                {
                    if (isEncryptedEmail())
                    {
                        if (result && !checkTemplateCoherence())
                        {
                            result = false;
                        }
                        if (result && !checkPrivateKeyRequired())
                        {
                            result = false;
                        }
                        if (result && !checkRecipientsAccounts())
                        {
                            result = false;
                        }
                    }
                  

                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, "Errore durante validazione email");
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Runs the whole submission and returns nothing. Failures show up as dialogs, log entries
        /// or, for a connection failure, the error bar. enqueueCurrentEmail is reached only when
        /// login, both validations and the confirmation have all succeeded.
        /// </summary>
        public void Send()
        {
            try
            {
                // Cursor.Current shows the wait cursor at once; showWaitCursor and hideWaitCursor
                // later switch it through SetCursor with a native cursor handle.
                Cursor.Current = Cursors.WaitCursor;
                log.Info("Ricevuto richiesta di invio email - Submit");

                // The order matters. Login must come first so that the session exists for the
                // confirmation dialogs, which read templates and permissions. The cheap checks on
                // addresses and subject run before the user is asked to confirm.
                if (checkLogin() && simpleMailValidation() && confirmToSend())
                {
                    showWaitCursor();
                    // The complete validation runs only after the user confirms. Its checks may
                    // contact the service, as in the phone check, or reset the settings.
                    if (completeMailValidation())
                    {
                        if (isEncryptedEmail())
                        {
                            // The last-used settings are stored only for encrypted mail, and
                            // before the request is built.
                            saveMessageSettings();
                        }
                        // The steps must run in this order. SUBMITTED is marked first, then the
                        // queue id is written to DRAFTGUID, then the request is built, since it
                        // reads DRAFTGUID as MailId. Only after that is the mail enqueued.
                        markEmailAsSubmitted();
                        generateMailQueueID();
                        generateSubmissionRequest();
                        // The cursor is restored before the item is enqueued, and it is restored
                        // again after the inner branch, so a failed complete validation also
                        // leaves a normal cursor.
                        hideWaitCursor();
                        enqueueCurrentEmail();
                        // The parent mail of a reply or forward is saved only after the new
                        // message has been queued.
                        updateParentEmail();
                    }
                    hideWaitCursor();

                }
            }
            catch (WebException e)
            {
                // Only a connection failure adds a CONNECTION error, switches the bar to error
                // mode and shows a dialog. Other web errors are logged only, and the compose
                // window stays as it was.
                if (e.Status == System.Net.WebExceptionStatus.ConnectFailure)
                {
                    log.Error(e, "Errore di connessione");
                    addError("CONNECTION", "msg_error_connection");
                    switchToErrorMode();
                    MessageDialogs.ShowErrorMessage("connection_error_message");
                }
                else
                {
                    log.Error(e, "Errore durante sottomissione email");
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, "Errore durante sottomissione email");

            }
        }
        #endregion
        #region Configuration
        /// <summary>
        /// Stores _personalConfiguration exactly as it is, without first copying the current
        /// template or access level into it; storeConfiguration is the method that does that copy.
        /// </summary>
        private void saveConfiguration()
        {
            ThisAddIn.ConfigurationsRegistry.StorePersonalConfiguration(_personalConfiguration);
        }

        /// <summary>
        /// The configuration type depends on whether the message has files. File and text messages
        /// therefore keep separate last-used settings under the same configuration name.
        /// </summary>
        private string getConfigurationType() 
        {
            if (hasAttachements())
            {
                return PersonalConfigurationRegistry.FileConfigurationType;
            }
            return PersonalConfigurationRegistry.TextConfigurationType;
        }

        private bool configurationExists()
        {
            return _personalConfiguration != null;
        }

        /// <summary>
        /// Looks up the last-used configuration for the session's account and the current type.
        /// When the setting is off or nothing is stored, _personalConfiguration is cleared, so a
        /// configuration loaded for the other type is not reused. _currentSession must be set,
        /// because its account is read here.
        /// </summary>
        private bool loadConfiguration()
        {
            if (ThisAddIn.SettingsManager.UseLastMessageSettings)
            {
                string type = getConfigurationType();
                string name = PersonalConfigurationRegistry.LastConfigurationName;


                PersonalConfiguration config = ThisAddIn.ConfigurationsRegistry.LoadPersonalConfiguration(_currentSession.DalvovioAccount, name, type);
                if (config != null)
                {
                    _personalConfiguration = config;
                    return true;
                }  
            }
            _personalConfiguration = null;
            return false;
        }

        /// <summary>
        /// Builds a new last-used configuration from the current template and access level.
        /// Int32.Parse throws if _currentAccess is null or not a number, so an access level must
        /// have been chosen before this runs.
        /// </summary>
        private void createConfiguration()
        {
            string type = getConfigurationType();
            string name = PersonalConfigurationRegistry.LastConfigurationName;
            _personalConfiguration = new PersonalConfiguration()
            {
                Name = name,
                Type = type,
                Template = _currentTemplate,
                Color = "#000000",
                Description = string.Empty,
                AccessLevel = Int32.Parse(_currentAccess),
                DalvovioAccount = _currentSession.DalvovioAccount
            };
        }

        /// <summary>
        /// Copies the current choice into the existing configuration and recomputes the type before
        /// storing. A message that gained attachments is therefore stored under the file type.
        /// </summary>
        private void storeConfiguration()
        {
            _personalConfiguration.Template = _currentTemplate;
            _personalConfiguration.AccessLevel = Int32.Parse(_currentAccess);
            _personalConfiguration.Type = getConfigurationType();
            ThisAddIn.ConfigurationsRegistry.StorePersonalConfiguration(_personalConfiguration);
        }

        /// <summary>
        /// Called with both parts on an account change, and with initOnlyTemplate on attachment
        /// changes, so that only the template follows the file or text list that now applies.
        /// </summary>
        private void initMessageSettings(bool initOnlyTemplate = false)
        {
  
            loadConfiguration();
            // A stored configuration is used only if its template and access level still exist in
            // the current session's lists. Otherwise the session defaults apply.
            if (configurationExists() && isValidConfiguration())
            {
                _currentTemplate = _personalConfiguration.Template;
                // With initOnlyTemplate the access level the user already picked is kept. Only the
                // template, which depends on the attachment state, is recalculated.
                if (!initOnlyTemplate)
                {
                    _currentAccess = _personalConfiguration.AccessLevel.ToString();
                }
                return;
            }

            // Falls back to the first template and the first access type of the session. This
            // assumes both lists are non-empty; [0] throws on an empty list.
            _currentTemplate = getCurrentSessionTemplates()[0];
            if (!initOnlyTemplate)
            {
                _currentAccess = getCurrentSessionAccessTypes()[0].Id;
            }
        }

        /// <summary>
        /// Picks the settings again and refreshes the bar text, so the new template name shows at
        /// once.
        /// </summary>
        private void resetMessageSettings(bool resetOnlyTemplate)
        {
            initMessageSettings(resetOnlyTemplate);
            showEncryptedMailStatus();
        }

        /// <summary>
        /// A configuration is valid only if its template id is in the template list for the current
        /// attachment state and its access level id is in the session access list.
        /// </summary>
        private bool isValidConfiguration()
        {
            return isValidTemplate(_personalConfiguration.TemplateId) && isValidAccessLevel(_personalConfiguration.AccessLevel.ToString());
        }

        /// <summary>
        /// Nothing is stored when last-used settings are off. Otherwise a configuration is created
        /// on first use and then overwritten with the current choice, so only the latest send is
        /// remembered.
        /// </summary>
        private void saveMessageSettings()
        {
            if (ThisAddIn.SettingsManager.UseLastMessageSettings)
            {
                if (!configurationExists())
                {
                    createConfiguration();
                }
                storeConfiguration();
            }
        }

        /// <summary>
        /// Plain mail always asks the user to confirm sending it unencrypted. Encrypted mail asks
        /// only in interactive send mode, through the options dialog; otherwise it proceeds with
        /// the current settings. Only Yes or OK count as confirmation, so No, Cancel or a closed
        /// dialog stop the send.
        /// </summary>
        private bool confirmToSend()
        {

            DialogResult result = DialogResult.OK;
            if (isEncryptedEmail())
            {
                if (ThisAddIn.SettingsManager.InteractiveSendMode)
                {
                    result = interactiveSettingsMode();
                }
            }
            else
            {
                result = MessageDialogs.ShowConfirmDialog("warning_unencrypted_mail_title", "warning_unencrypted_mail_message", "WarningSwitchUnencryptedEmail");
            }

            return result == DialogResult.Yes || result == DialogResult.OK;
        }

        /// <summary>
        /// ShowMessageOptionsDialog returns Cancel when there is no template or no session, and
        /// that Cancel stops the send in confirmToSend.
        /// </summary>
        private DialogResult interactiveSettingsMode()
        {
			DialogResult result = ShowMessageOptionsDialog(true);
            if (!ThisAddIn.Compatibility.SupportStandAlonePersonalKey)
            {
                if (result == DialogResult.OK || result == DialogResult.Yes)
                {
                    // When the personal key cannot exist on its own, access level 2 needs a key.
                    // Choosing it in the interactive dialog without a key forces the key dialog,
                    // and cancelling that dialog cancels the send.
                    if (_currentAccess == ((int)ShareAccessType.PrivateKey).ToString() && !HasPersonalKey())
                    {
                        if (showPersonalKeyDialog())
                        {
                            result = DialogResult.OK;
                        }
                        else
                        {
                            result = DialogResult.Cancel;
                        }
                    }
                }
            }
            return result;
        }

        #endregion
        #region modifiche a email inviata
        /// <summary>
        /// With "1" stored, checkEmailComposition leaves the property alone on later saves, and
        /// isComposingNewEmail returns false for this item from now on.
        /// </summary>
        private void markEmailAsSubmitted()
        {
            Utils.SetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL, "1");
        }

        #endregion
        #region mail api
        /// <summary>
        /// The id is derived from the sending address. getSendingAddress returns null on error, and
        /// that null is passed on unchanged.
        /// </summary>
        private void generateMailQueueID()
        {
            string mailItemQueueId = Utils.GetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_DRAFT_GUID);

            // The queue id is generated only once per item and stored on the mail as DRAFTGUID. A
            // later send of the same item reuses it, and generateSubmissionRequest reads it back
            // as MailId.
            if (mailItemQueueId == null)
            {
                mailItemQueueId = QueueItemIdUtils.GenerateMailItemQueueId(getSendingAddress());
                Utils.SetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_DRAFT_GUID, mailItemQueueId);
            }
        }
        #endregion
        #region validations
        /// <summary>
        /// An empty subject or body does not block the send on its own: the user decides, and only
        /// Yes continues. The wait cursor is dropped first so the dialog shows a normal cursor.
        /// </summary>
        private bool checkSubjectMail()
        {
            bool result = hasValorizedSubject(_mailItem);
            if (!result)
            {
                hideWaitCursor();
                result = MessageDialogs.ShowConfirmDialog("confirm_send_email_subject_body_empty_title", "confirm_send_email_subject_body_empty_message") == DialogResult.Yes;
            }
            return result;
        }
        /// <summary>
        /// Missing or unresolvable addresses always block the send, with an error dialog and no
        /// option to continue.
        /// </summary>
        private bool checkEmailAddress()
        {
            bool result = hasValidEmailAddresses(_mailItem);
            if (!result)
            {
                hideWaitCursor();
                MessageDialogs.ShowErrorMessage("error_send_mail_addresses_not_valid");
            }

            return result;
        }

        /// <summary>
        /// With no template selected the check passes. Otherwise the template must still be in the
        /// current list; if it is not, it is replaced through resetMessageSettings without a
        /// message and the send stops, so the user sees the new template before trying again.
        /// Download permission matters only when the body has embedded attachments.
        /// </summary>
        private bool checkTemplateCoherence()
        {
            bool result = true;
            if (isEncryptedEmail() && _currentTemplate != null)
            {

                result = checkTemplateExistance(_currentTemplate.Id, "error_send_mail_template_not_coherent", false);
                if (result)
                {
                    if (hasEmbeddedAttachements())
                    {
                        result = checkAttachmentsTemplatePermissions();
                        if (!result)
                        {
                            hideWaitCursor();
                            // Embedded attachments with a template that denies download need the
                            // user's acknowledgement. The send goes on only on Yes or OK.
                            DialogResult embeddedMessageResult = MessageDialogs.ShowInformationDialog(string.Empty, "error_send_mail_embedded_attachments_download_disabled", "WarningDenyDownloadEmbeddedAttachemt");
                            result = embeddedMessageResult == DialogResult.Yes || embeddedMessageResult == DialogResult.OK;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the current template whether downloads are permitted; _currentTemplate is non-null
        /// here, since checkTemplateCoherence tests it first.
        /// </summary>
        private bool checkAttachmentsTemplatePermissions()
        {
            return _currentTemplate.PermitDownload();
        }

        private bool hasEmbeddedAttachements()
        {
            return OutlookHelpers.HasEmbeddedAttachments(_mailItem);
        }


        /// <summary>
        /// Example: on encrypted mail with template "T1" selected and the session lists no longer
        /// holding "T1", result is false. The message appears only when showErrorMessage is true,
        /// and the template is reset to the first one in the list.
        /// </summary>
        private bool checkTemplateExistance(string templateId, string errorMessage, bool showErrorMessage = true)
        {
            // A template counts as existing only while the mail is encrypted and its id is in the
            // current session list.
            bool result = _encryptedEmail && isValidTemplate(templateId);
            if (!result)
            {
                if (showErrorMessage)
                {
                    MessageDialogs.ShowErrorMessage(errorMessage);
                }

                // The settings are reset only when there are templates to fall back on, since the
                // reset takes element [0].
                if (getCurrentSessionTemplates().Count > 0)
                {
                    resetMessageSettings(true);
                }

            }
            return result;
        }

        private bool hasSession()
        {
            return _currentSession != null;
        }

        private bool hasSelectedTemplate()
        {
            return _currentTemplate != null;
        }
        /// <summary>
        /// Plain mail needs no login. For encrypted mail the session is fetched again for the
        /// current sending address, so a sender change made since the last bind is picked up before
        /// sending.
        /// </summary>
        private bool checkLogin()
        {
            if (isEncryptedEmail())
            {

                string userAddress = getSendingAddress();
                _currentSession = ThisAddIn.SessionsManager.GetSession(userAddress);
                // A missing or expired session triggers the login. The result depends on whether
                // _currentSession is set afterwards.
                if (_currentSession == null || !_currentSession.Check())
                {
                    // updateAccount looks the session up again and refreshes the account panel and
                    // the bar before the login is requested.
                    updateAccount(userAddress);
                    requestLogin();
                }
                return hasSession();
            }
            return true;
        }


        /// <summary>
        /// The address is read again here instead of being passed in, so the login always uses the
        /// sender set on the item at this moment.
        /// </summary>
        private void requestLogin()
        {
            string userAddress = getSendingAddress();
            // The callback runs only if the inspector is still open. An account without compose
            // permission is logged out again instead of bound.
            ThisAddIn.Login(userAddress, () =>
            {
                if (_currentInspector != null)
                {
                    if (!ThisAddIn.CheckMailComposePermission(userAddress))
                    {
                        ThisAddIn.Logout(userAddress);
                    }
                    else
                    {
                        updateAccount(userAddress);
                    }
                }
            });
        }
        #endregion
        #region wait cursors
        /// <summary>
        /// These two are called around the dialogs of the validation steps, so that a dialog is
        /// shown with a normal cursor and the wait cursor comes back afterwards.
        /// </summary>
        private void showWaitCursor()
        {
            SetCursor(Cursors.WaitCursor.Handle);

        }

        private void hideWaitCursor()
        {
            SetCursor(Cursors.Default.Handle);
        }

        #endregion

        #region autorities check

        /// <summary>
        /// Passes for every level other than 5, and whenever extended levels are off. For level 5 a
        /// check-only request is sent; a normal return means the service accepted the recipients,
        /// and result stays true.
        /// </summary>
        private bool checkRecipientsAccounts()
        {
            bool result = true;
            if (ThisAddIn.Compatibility.HasExtendedAccessLevels)
            {
                // Only access level 5 needs recipient phone numbers, and only when extended access
                // levels are supported.
                if (_currentAccess == ((int)ShareAccessType.PinSMS).ToString())
                {
                    try
                    {
                        TaldaDor.Proxy.Dto.Request.MessageRequest request = new TaldaDor.Proxy.Dto.Request.MessageRequest();
                        request.Recipients = convertMailRecipients(_mailItem.Recipients);
                        request.Access = (ShareAccessType)Int32.Parse(_currentAccess);
                        // OnlyCheckPhone asks the service to validate the recipients without
                        // sending anything, so subject and text are left empty.
                        request.OnlyCheckPhone = true;
                        request.Text = string.Empty;
                        request.Subject = string.Empty;

                        // The proxy is built from the current session, which checkLogin has bound
                        // before the complete validation starts.
                        var proxy = _currentSession.CreateProxy();
                        proxy.SendEmail(request);
                    }
                    catch (WebException e)
                    {
                        hideWaitCursor();

                        // HTTP 409 Conflict from the phone-only check is read as "recipients need
                        // phone numbers". The response body holds the address-to-number map that
                        // requestPhoneNumbers shows to the user.
                        if (((System.Net.HttpWebResponse)e.Response).StatusCode == System.Net.HttpStatusCode.Conflict)
                        {
                            result = requestPhoneNumbers(e);
                            showWaitCursor();
                        }
                        else
                        {
                            // A connection failure is rethrown so that the outer handlers report
                            // it. The catch in validateEmail turns it into a failed validation.
                            if (e.Status == System.Net.WebExceptionStatus.ConnectFailure)
                            {
                                throw e;
                            }
                            MessageDialogs.ShowErrorMessage("check_recipients_errors");
                            log.Error(e, "Errore durante recupero numeri telefono");
                            result = false;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        hideWaitCursor();
                        log.Error(ex, "Errore durante recupero numeri telefono");
                        result = false;
                    }


                }
            }

            return result;

        }
        #endregion
        #region personal key
        /// <summary>
        /// Fails when the chosen level is a public one, the session demands a key for public
        /// sharing and no key is set. The user then has to set a key and send again.
        /// </summary>
        private bool checkPrivateKeyRequired()
        {
            bool result = true;

            if (isPersonalKeyRequired() && !HasPersonalKey())
            {
                hideWaitCursor();
                MessageDialogs.ShowErrorMessage("error_send_mail_public_message_pk_required");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Reads the session permissions, so a session must be bound; checkLogin ensures that
        /// before the complete validation.
        /// </summary>
        private bool isPersonalKeyRequired()
        {
            return isPublicSharingLevelMessage() && _currentSession.Permissions.PublicSharingRequiredPK;
        }

        private bool isPublicSharingLevelMessage()
        {
            // Access levels 3, 4 and 5 count as public sharing. They require a personal key only
            // when the session permission PublicSharingRequiredPK is set.
            return _currentAccess == ((int)ShareAccessType.NoLogin).ToString() || _currentAccess == ((int)ShareAccessType.PinMail).ToString() || _currentAccess == ((int)ShareAccessType.PinSMS).ToString();

        }

        #endregion
        #region phone

        /// <summary>
        /// Reads the 409 response body as JSON mapping addresses to phone numbers and shows that
        /// map in a dialog given the inspector's window handle. On OK the edited map is kept and
        /// true is returned. Any failure, including a body that is not such JSON, is logged and
        /// returns false, which fails the validation.
        /// </summary>
        private bool requestPhoneNumbers(WebException wx)
        {
            bool hasPhoneNumbers = false;
            NameSpace oNS = null;
            Microsoft.Office.Interop.Outlook.Inspector oInspector = null;

            try
            {
                string content = Utils.GetContent(wx.Response);
                Dictionary<string, string> addresses = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);

                // The contact provider is built on the Outlook namespace for the session's email
                // account and handed to the dialog.
                oNS = OutlookHelpers.GetOutlookSession(_currentSession.EmailAccount);
                ContactItemsProvider cip = new ContactItemsProvider(oNS);

                oInspector = ThisAddIn.OutlookApplication.ActiveInspector();

                OutlookWin32Window ow = new OutlookWin32Window(oInspector as IOLEWindow);

                using (PhoneNumbersDialog dialog = new PhoneNumbersDialog(cip, ow.Handle.ToInt64()))
                {
                    // The inspector's bounds are passed so that the dialog can be placed relative
                    // to the compose window.
                    int inspectorLeft = oInspector.Left;
                    int inspectorTop = oInspector.Top;
                    int inspectorWidth = oInspector.Width;
                    int inspectorHeight = oInspector.Height;

                    dialog.PhoneNumbers = addresses;
                    if (dialog.ShowAsDialog(inspectorLeft, inspectorTop, inspectorWidth, inspectorHeight) == DialogResult.OK)
                    {
                        // _accountNumbers is serialized into the PHONE_NUMBERS property when the
                        // submission request is built.
                        _accountNumbers = dialog.PhoneNumbers;
                        hasPhoneNumbers = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, "Errore durante recupero numeri telefonici");
            }
            finally
            {
                // The inspector and the namespace are released in finally whether or not the
                // dialog was shown; ReleaseCOMObject takes them by ref.
                Utils.ReleaseCOMObject(ref oInspector);
                Utils.ReleaseCOMObject(ref oNS);
            }

            return hasPhoneNumbers;
        }

        #endregion
        #region parent mail handling
        /// <summary>
        /// Runs only for a reply or forward whose parent ids were recorded. The parent is fetched
        /// by entry id and store id and then saved. On failure the parent is closed without saving
        /// if possible and the error is logged; the send itself is not affected.
        /// </summary>
        private void updateParentEmail()
        {
            if (_parentEmailEntryId != null)
            {
                MailItem mail = null;
                try
                {
                    mail = OutlookHelpers.GetMailItem(_parentEmailEntryId, _parentEmailStoreId);
                    if (mail != null)
                    {
                        mail.Save();
                    }
                }
                catch (System.Exception exc)
                {

                    try
                    {
                        log.Debug("Tentativo di chiusura email parent");

                        if (mail != null)
                        {
                            mail.Close(OlInspectorClose.olDiscard);
                        }
                    }
                    catch (System.Exception)
                    {
                        log.Debug("Parent email non chiusa");
                    }
                    log.Error(exc, "Errore aggiornamento mail parent");
                }
                finally
                {
                    Utils.ReleaseCOMObject(ref mail);
                }

            }
        }

        #endregion
        #region mail validation
        private bool hasValorizedSubject(MailItem mailItem)
        {
            // Both the subject and the HTML body must be non-empty. If either is empty, the user
            // is asked to confirm.
            return (!string.IsNullOrEmpty(mailItem.Subject) && !string.IsNullOrEmpty(mailItem.HTMLBody));
        }

        /// <summary>
        /// Resolves each recipient to an SMTP address in the same way as convertMailRecipients. A
        /// null collection counts as valid. Example: a single Exchange user whose GetExchangeUser
        /// returns null gives an empty list, so the result is false.
        /// </summary>
        private bool validateMailRecipients(Recipients sourceRecipients)
        {
            List<string> addresses = new List<string>();

            if (sourceRecipients == null)
            {
                return true;
            }

            foreach (Recipient recipient in sourceRecipients)
            {
                AddressEntry entry = null;
                try
                {
                    entry = recipient.AddressEntry;
                    OlAddressEntryUserType type = entry.AddressEntryUserType;
                    switch (type)
                    {
                        case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            // An Exchange distribution list is expanded one level into the
                            // addresses of its members.
                            AddressEntries aes = recipient
                                      .AddressEntry
                                      .GetExchangeDistributionList()
                                      .GetExchangeDistributionListMembers();

                            if (aes != null)
                            {
                                foreach (AddressEntry ae in aes)
                                {
                                    addresses.Add(ae.Address);
                                }
                            }
                            break;
                        case OlAddressEntryUserType.olExchangeUserAddressEntry:
                        case OlAddressEntryUserType.olExchangePublicFolderAddressEntry:
                        case OlAddressEntryUserType.olExchangeAgentAddressEntry:
                        case OlAddressEntryUserType.olExchangeOrganizationAddressEntry:
                        case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:

                            // For Exchange entries the primary SMTP address is used instead of the
                            // address stored on the entry.
                            ExchangeUser user = recipient
                                      .AddressEntry
                                      .GetExchangeUser();

                            if (user != null)
                            {
                                addresses.Add(user.PrimarySmtpAddress);
                            }
                            break;
                        case OlAddressEntryUserType.olLdapAddressEntry:
                        case OlAddressEntryUserType.olOutlookContactAddressEntry:
                        case OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                        case OlAddressEntryUserType.olSmtpAddressEntry:
                        case OlAddressEntryUserType.olOtherAddressEntry:
                        // Every other type, including types not listed, uses the recipient's
                        // Address as given.
                        default:
                            addresses.Add(recipient.Address);
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any COM failure while resolving a recipient makes the whole set invalid.
                    return false;
                }
                finally
                {
                    Utils.ReleaseCOMObject(ref entry);
                }
            }

            // Valid only if at least one recipient resolved to a non-null address. Distribution
            // lists count through their members.
            return (addresses.Where(x => x != null)).Count() > 0;
        }

        /// <summary>
        /// The full resolution runs only when the ValidateRecipients setting is on. Otherwise a
        /// non-empty To, CC or BCC field is enough.
        /// </summary>
        private bool hasValidEmailAddresses(MailItem mailItem)
        {
            bool result = true;
            // At least one of To, CC or BCC must be filled before the recipients are resolved.
            if (string.IsNullOrEmpty(mailItem.To) && string.IsNullOrEmpty(mailItem.BCC) && string.IsNullOrEmpty(mailItem.CC))
            {
                result = false;
            }

            if (result && ThisAddIn.SettingsManager.ValidateRecipients)
            {

                result = validateMailRecipients(mailItem.Recipients);

            }

            return result;
        }
        #endregion
        #region close
        /// <summary>
        /// Closes the window and discards unsaved changes; a failure is only logged.
        /// </summary>
        private void closeInspector()
        {
            try
            {
                _currentInspector.Close(OlInspectorClose.olDiscard);
            }
            catch (System.Exception e)
            {
                log.Error(e, "Errore durante chiusura inspector");
            }
        }
        #endregion

        #region templates and access types

        /// <summary>
        /// Ids are compared with ==, so the match is exact and case-sensitive. The list searched
        /// depends on the attachment state at the time of the call.
        /// </summary>
        private bool isValidTemplate(string templateId)
        {
            return getCurrentSessionTemplates().Where(x => x.Id == templateId).Count() > 0;
        }

        /// <summary>
        /// Compares against the session access list, whose ids are enum values written as strings,
        /// for example "5".
        /// </summary>
        private bool isValidAccessLevel(string accessLevelId)
        {
            return getCurrentSessionAccessTypes().Where(x => x.Id == accessLevelId).Count() > 0;
        }


        #endregion

        #region mail type

        /// <summary>
        /// Called from template lookups and from request building; each call reads the Attachments
        /// collection again and releases it afterwards.
        /// </summary>
        private bool hasAttachements()
        {
            bool result = false;
            Attachments attachments = null;
            try
            {
                attachments = _mailItem.Attachments;
                // Inline images in the body count as attachments only when the
                // CheckInlineAttachmentsOnBody setting is on. Files in the service, _resources,
                // always count.
                if (ThisAddIn.SettingsManager.CheckInlineAttachmentsOnBody)
                {
                    result = checkEmbeddedContent() || attachments.Count > 0 || _resources.Count > 0;
                }
                else
                {
                    result = attachments.Count > 0 || _resources.Count > 0;
                }
            }
            finally
            {
                Utils.ReleaseCOMObject(ref attachments);
            }
            return result;
        }

        /// <summary>
        /// Looks for inline images referenced by content id. It returns true once an &lt;img tag is
        /// found and the body contains src="cid: anywhere; otherwise the scan moves past that tag
        /// and ends when no tag is left. A null or unreadable body is logged and counts as having
        /// no embedded content.
        /// </summary>
        private bool checkEmbeddedContent()
        {

            try
            {
                string body = _mailItem.HTMLBody;
                int position = 0;

                while (true)
                {
                    int imgTagPosition = body.IndexOf("<img", position);
                    if (imgTagPosition == -1)
                    {
                        break;
                    }

                    int embeddedIndex = body.IndexOf("src=\"cid:");
                    if (embeddedIndex != -1)
                    {
                        return true;
                    }

                    // The position moves four characters past the start of the tag, so the next
                    // IndexOf finds the following tag.
                    position = imgTagPosition + ("<img").Length;
                }


                return false;
            }
            catch (System.Exception e)
            {
                log.Error(e, "Errore durante verifica presenza allegati");
            }

            return false;
        }
        /// <summary>
        /// Marks the item as plain, shows or hides the status bar according to its setting, hides
        /// the account panel and drops all service resources. The session, template and access
        /// fields are kept, and switching back binds them again through updateAccount.
        /// </summary>
        private void switchToNormalEmail()
        {

            _encryptedEmail = false;
            MailItemUtils.SetEncryptedEmail(_mailItem, false);

            bool showBar = ThisAddIn.SettingsManager.ShowUnencryptedMailBar;
            _formHelpers.SetStatusBarVisible(showBar);

            showUnencryptedMailStatus();

            _formHelpers.SetAccountPanelVisible(false);

            clearResources();
            ThisAddIn.Ribbon.Invalidate();
        }

        /// <summary>
        /// updateAccount binds the session for the sending address and loads the templates and
        /// settings before a failed request, if there is one, overwrites them with its saved
        /// values.
        /// </summary>
        private void switchToEncryptedEmail()
        {
            _encryptedEmail = true;
            MailItemUtils.SetEncryptedEmail(_mailItem, true);

            bool showBar = ThisAddIn.SettingsManager.ShowEncryptedMailBar;
            _formHelpers.SetStatusBarVisible(showBar);

            string userAddress = getSendingAddress();
            updateAccount(userAddress);

            // A message whose queued request ended in ERROR reopens with its saved resources,
            // settings and errors, and the error bar is shown.
            if(_submissionRequest != null && _submissionRequest.Status == SubmissionMailRequestStatus.ERROR)
            {
                loadMessageFromSubmissionRequest(_submissionRequest);
                switchToErrorMode();
                ThisAddIn.Ribbon.Invalidate();
            }
        }

        #endregion

        #region mail checkers

        private bool isComposingNewEmail(MailItem mailItem)
        {
            // New means the SUBMITTED property has never been written. Any value, "0" or "1",
            // marks an item that has been saved or submitted before.
            return Utils.GetMailPropertyValue(mailItem, SubmissionMailRequestProps.PROP_SUBMITTED_EMAIL) == null;
        }

        private bool isEncryptedEmail()
        {
            return _encryptedEmail;
        }

        #endregion
        #region loaders
        /// <summary>
        /// Adds each stored attachment back through addResource, so the list box fills and becomes
        /// visible. Both the request argument and the _submissionRequest field are read; in
        /// switchToEncryptedEmail they are the same object.
        /// </summary>
        private void loadMessageFromSubmissionRequest(SubmissionMailRequest request)
        {
            foreach(SubmissionMailRequestAttachment attachment in _submissionRequest.Attachments)
            {
                ObjectReference oref = new ObjectReference();
                oref.id = attachment.ResourceId;
                oref.FullPath = attachment.Description;
                addResource(oref);
            }

            // The settings are restored from a failed request's stored properties.
            // PERSONAL_KEY_HINT is read only when a key was stored.
            _currentAccess = request.GetProperty(SubmissionMailRequestProps.PROP_ACCESS);
            _currentTemplate = _submissionRequest.Template;
            if(request.GetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY) != null)
            {
                _personalKey = request.GetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY);
                _personalkeyHint = request.GetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY_HINT);
            }
            // The errors are replaced, not appended, so that reopening the same failed request
            // does not duplicate them.
            _errors.Clear();
            _errors.AddRange(_submissionRequest.Errors);
        }

        #endregion

        #region mail outcome

        /// <summary>
        /// Error mode changes what a click on the bar does: onMessageBarClick opens the error list
        /// instead of the options dialog. It stays on until switchToNormalMode is called.
        /// </summary>
        private void switchToErrorMode(string errorStatus = "dalvovio_encrypted_email_errors")
        {
            _errorMode = true;
            showErrorStatus(errorStatus);
        }

        private void clearErrors()
        {
            _errors.Clear();
        }

        /// <summary>
        /// The message key is localized when the error is added, so the list holds display text
        /// ready for the notifications dialog.
        /// </summary>
        private void addError(string errCode, string errMessage)
        {
            MessageError error = new MessageError();
            error.Code = errCode;
            error.Message = UIUtils.GetContainerLocalizedLabel(this, errMessage);
            _errors.Add(error);
        }

        private void addErrors(List<MessageError> errors)
        {
            _errors.AddRange(errors);
        }

        /// <summary>
        /// Leaves error mode and restores the bar that matches the current mail type.
        /// </summary>
        private void switchToNormalMode()
        {
            _errorMode = false;
            if (_encryptedEmail)
            {
                showEncryptedMailStatus();
            }
            else
            {
                showUnencryptedMailStatus();
            }
        }
        #endregion
        #region submission request

        private void generateSubmissionRequest()
        {

            // A new request is built on every send and replaces any earlier one, including an
            // ERROR one that was loaded.
            if (_submissionRequest != null && _submissionRequest.Status == SubmissionMailRequestStatus.ERROR)
                ThisAddIn.SubmissionsManager.RemoveSubmissionRequest(_submissionRequest.Id);
            _submissionRequest = new SubmissionMailRequest();
            _submissionRequest.MailId = Utils.GetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_DRAFT_GUID);
            if (_encryptedEmail)
            {
                _submissionRequest.ParentMessageId = _parentDalvovioMessageId;
                _submissionRequest.EmailAccount = getSendingAddress();
                _submissionRequest.DalvovioAccount = _currentSession.DalvovioAccount;
                _submissionRequest.AuthToken = _currentSession.Token;
                // The creation date is taken in local time.
                _submissionRequest.CreationDate = System.DateTime.Now;

                _submissionRequest.HasAttachments = hasAttachements();
            }
            else
            {
                _submissionRequest.EmailAccount = getSendingAddress();
                _submissionRequest.DalvovioAccount = string.Empty;

            }
            // Encryption and the ENQUEUED status are set for both kinds of mail. A plain request
            // carries no session, token, template or settings.
            _submissionRequest.Encryption = _encryptedEmail;
            _submissionRequest.Status = SubmissionMailRequestStatus.ENQUEUED;


            if (_encryptedEmail)
            {
                // With no phone check done, _accountNumbers may be null, which serializes as
                // "null".
                string phonesNumbers = JsonConvert.SerializeObject(_accountNumbers);

                _submissionRequest.HasAttachments = hasAttachements();
                _submissionRequest.SetProperty(SubmissionMailRequestProps.PROP_ACCESS, _currentAccess);
                _submissionRequest.SetProperty(SubmissionMailRequestProps.PROP_PHONE_NUMBERS, phonesNumbers);

                _submissionRequest.Template = _currentTemplate;
                // The key and the hint are stored as request properties only when a key is set;
                // loadMessageFromSubmissionRequest reads them back under the same condition.
                if (_personalKey != null)
                {
                    _submissionRequest.SetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY, _personalKey);
                    _submissionRequest.SetProperty(SubmissionMailRequestProps.PROP_PERSONAL_KEY_HINT, _personalkeyHint);
                }

                _submissionRequest.Attachments = getSubmissionAttachments();
            }

            log.Debug("Creata richiesta invio messaggio");


            log.Debug("MailItemEntryId: {0}", _submissionRequest.MailId);
            log.Debug("Cifratura: {0}", Utils.LogBoolValue(_submissionRequest.Encryption));

        }

        /// <summary>
        /// Builds the recipient address list for the phone check. The list is not deduplicated, so
        /// an address that is both a direct recipient and a list member appears twice. Exceptions
        /// reach checkRecipientsAccounts, which logs them and fails the check.
        /// </summary>
        private List<string> convertMailRecipients(Recipients sourceRecipients)
        {
            List<string> recipients = new List<string>();

            foreach (Recipient recipient in sourceRecipients)
            {
                // A recipient without a resolvable address entry is skipped, not reported.
                if (recipient.AddressEntry != null && recipient.AddressEntry.Address != null && recipient.AddressEntry.Address.Trim() != null)
                {
                    OlAddressEntryUserType type = recipient.AddressEntry.AddressEntryUserType;
                    switch (type)
                    {
                        case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            AddressEntries aes = recipient
                                      .AddressEntry
                                      .GetExchangeDistributionList()
                                      .GetExchangeDistributionListMembers();

                            if (aes != null)
                            {
                                foreach (AddressEntry ae in aes)
                                {
                                    recipients.Add(ae.Address);
                                }
                            }

                            break;
                        case OlAddressEntryUserType.olExchangeUserAddressEntry:
                        case OlAddressEntryUserType.olExchangePublicFolderAddressEntry:
                        case OlAddressEntryUserType.olExchangeAgentAddressEntry:
                        case OlAddressEntryUserType.olExchangeOrganizationAddressEntry:
                        case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                            ExchangeUser user = recipient
                                      .AddressEntry
                                      .GetExchangeUser();

                            if (user != null)
                            {
                                recipients.Add(user.PrimarySmtpAddress);
                            }
                            break;
                        case OlAddressEntryUserType.olLdapAddressEntry:
                        case OlAddressEntryUserType.olOutlookContactAddressEntry:
                        case OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                        case OlAddressEntryUserType.olSmtpAddressEntry:
                        case OlAddressEntryUserType.olOtherAddressEntry:
                        default:
                            recipients.Add(recipient.Address);
                            break;
                    }
                }
            }

            return recipients;
        }

        #endregion

        #region hermetic mail
        /// <summary>
        /// Maps each service resource to a request attachment, keeping the order; FullPath becomes
        /// Description, which loadMessageFromSubmissionRequest maps back. Outlook attachments on
        /// the item are not part of this list.
        /// </summary>
        private List<SubmissionMailRequestAttachment> getSubmissionAttachments()
        {
            List<SubmissionMailRequestAttachment> attachments = new List<SubmissionMailRequestAttachment>();
            {
                foreach (TaldaDor.Proxy.Dto.Commons.ObjectReference e in _resources)
                {
                    attachments.Add(new SubmissionMailRequestAttachment
                    {
                        Description = e.FullPath,
                        ResourceId = e.id
                    });
                }
            }
            return attachments;
        }
        #endregion

        #region access types

        /// <summary>
        /// With extended levels the list is PinMail, LoginRequired, PinSMS, NoLogin; without them
        /// it is LoginRequired, PrivateKey, NoLogin. PrivateKey is offered only without extended
        /// levels, and each entry gets a localized description.
        /// </summary>
        private List<AccessType> getAccessTypes()
        {
            List<AccessType> types = new List<AccessType>();
            if (ThisAddIn.Compatibility.HasExtendedAccessLevels)
            {
                types.Add(createAccessType(ShareAccessType.PinMail));
                types.Add(createAccessType(ShareAccessType.LoginRequired));
                types.Add(createAccessType(ShareAccessType.PinSMS));
                types.Add(createAccessType(ShareAccessType.NoLogin));
            }
            else
            {
                types.Add(createAccessType(ShareAccessType.LoginRequired));
                types.Add(createAccessType(ShareAccessType.PrivateKey));
                types.Add(createAccessType(ShareAccessType.NoLogin));
            }

            return types;
        }

        private AccessType createAccessType(ShareAccessType accessType)
        {
            // The access type Id is the enum's integer value as a string, for example "3".
            // _currentAccess and the stored settings use the same form and are parsed back with
            // Int32.Parse.
            string key = ((int)accessType).ToString();
            return new AccessType
            {
                Id = key,
                Description = UIUtils.GetLocalizedLabel("access_type_" + key)
            };
        }

        private List<AccessType> getCurrentSessionAccessTypes()
        {
            return _accessTypes;
        }

        private AccessType getCurrentSessionPredefinedAccessType()
        {
            AccessType accessType = null;
            if (hasOnlyLoginRequired())
            {
                // When the session allows only login-required sharing, the predefined access is
                // level 0. It is null if level 0 is not in the list.
                accessType = _accessTypes.Where(x => x.Id == ((int)ShareAccessType.LoginRequired).ToString()).FirstOrDefault();

            }
            else
            {
                // Otherwise the first entry is used, or null when the list is empty.
                accessType = _accessTypes.FirstOrDefault();

            }

            return accessType;
        }

        private string getCurrentSessionPredefinedAccessTypeId()
        {

            return getCurrentSessionPredefinedAccessType()?.Id;
        }

        public string GetCurrentAccessTypeId()
        {
            return _currentAccess;
        }

        public void SetCurrentAccessType(string selectedId)
        {
            // Level 2 is applied only if the user sets a key. Otherwise the previous level is
            // kept, and the ribbon is refreshed either way so it shows the unchanged selection.
            if (selectedId == ((int)ShareAccessType.PrivateKey).ToString())
            {
                // changePersonalKey always opens the key dialog, even when a key is already set,
                // so choosing level 2 again lets the user replace the key.
                if (changePersonalKey())
                {
                    _currentAccess = selectedId;
                }

                ThisAddIn.Ribbon.Invalidate();
            }
            else
            {
                _currentAccess = selectedId;
                // Any level other than 2 drops an existing key, but the hint is left as it is.
                if (_personalKey != null)
                {
                    _personalKey = null;
                    ThisAddIn.Ribbon.Invalidate();
                }

            }
        }

        #endregion
        #region templates

        private List<Domain.Template> getCurrentSessionTemplates()
        {
            List<Domain.Template> result = new List<Domain.Template>();
            // With no session the result is an empty list, so callers that index [0] on it, such
            // as initMessageSettings, need a session first.
            if(_currentSession != null)
            {
                // The template list depends on the current attachment state, so adding or removing
                // a file can change which templates are valid. checkAttachmentsOnAdd and
                // checkAttachmentsOnRemove re-run the template choice for this reason.
                if (hasAttachements())
                {
                    result = _filesTemplates;
                }
                else
                {
                    result = _messagesTemplates;
                }
            }



            return result;
        }

        private Domain.Template getCurrentSessionPredefinedTemplate()
        {
            return getCurrentSessionTemplates().FirstOrDefault();
        }

        #endregion
        #region message options dialog

        /// <summary>
        /// Returns Cancel without showing anything when no template is selected or there is no
        /// session. On OK the template and level from the dialog replace the current ones, and the
        /// bar and the ribbon are refreshed.
        /// </summary>
        public DialogResult ShowMessageOptionsDialog(bool sendingMessage = false)
        {
			if (hasSelectedTemplate() && hasSession())
			{
                // While sending, the coherence message is not shown, but an unknown template is
                // still replaced before the dialog opens.
                checkTemplateExistance(_currentTemplate.Id, "error_send_mail_template_not_coherent", !sendingMessage);

                IMessageOptionsDialog dialog = createMessageOptionsDialog(ThisAddIn.SettingsManager.UseOldMessageOptionsDialog);

                dialog.TemplateList = getCurrentSessionTemplates();
                dialog.CurrentTemplate = _currentTemplate;
                dialog.EnableOnlyLoginRequired = hasOnlyLoginRequired();
                dialog.PersonalKeyAssigned = HasPersonalKey();
                // Int32.Parse needs _currentAccess to hold a numeric id, which initMessageSettings
                // sets when the account is bound.
                dialog.CurrentAccessLevel = (ShareAccessType)Int32.Parse(_currentAccess);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _currentTemplate = dialog.CurrentTemplate;
                    _currentAccess = ((int)dialog.CurrentAccessLevel).ToString();
                    
                    // In the mode where the key is tied to level 2, moving away from level 2
                    // clears both the key and the hint.
                    if (!ThisAddIn.Compatibility.SupportStandAlonePersonalKey && HasPersonalKey())
                    {
                        if(_currentAccess != ((int)ShareAccessType.PrivateKey).ToString())
                        {
                            resetPersonalKey();
                        }
                    }

                    showEncryptedMailStatus();
                    ThisAddIn.Ribbon.Invalidate();
                    return DialogResult.OK;
                }
                return DialogResult.Cancel;
            }
            return DialogResult.Cancel;
        }

        private IMessageOptionsDialog createMessageOptionsDialog(bool useOldMessageOptionsDialog)
        {
            if (useOldMessageOptionsDialog)
            {
                return new MessageSecurityOptionsDialog();
            } 

            return new MessageSecurityOptionsDialog();
        }

        private bool hasOnlyLoginRequired()
        {
            // True if either external-domain or public sharing is denied.
            return !_currentSession.Permissions.ExternalDomainSharing || !_currentSession.Permissions.PublicSharing;
        }

        private bool getCustomizabileOptions()
        {
            return ThisAddIn.Compatibility.HasExtendedAccessLevels && _currentSession.Permissions.CustomTemplate;
        }

        /// <summary>
        /// Copies a service template into a ClientShare, keeping only options whose check flag is
        /// set. Option keys become the labels and the keys of the share. The selected value is
        /// copied field by field when present, so the share does not hold the response objects.
        /// </summary>
        private ClientShare getClientShareTemplate(TaldaDor.Proxy.Dto.Response.Template template)
        {
            ClientShare share = new ClientShare();
            share.TemplateName = template.name;
            share.Id = template.id;

            foreach (var option in template.Options)
            {
                if (option.Value.check)
                {
                    TaldaDor.Proxy.Dto.Response.TemplateOption responseValue = option.Value;

                    ShareTemplateValue shareValue = new ShareTemplateValue();
                    shareValue.label = option.Key;
                    shareValue.check = responseValue.check;

                    if (option.Value.selected != null)
                    {
                        shareValue.selected = new KeyValueLong();
                        shareValue.selected.id = responseValue.selected.id;
                        shareValue.selected.value = responseValue.selected.value;
                    }
                    share.Options.Add(option.Key, shareValue);
                }
            }

            return share;

        }

        private void setCurrentTemplate(Domain.Template template)
        {
            _currentTemplate = template;
            showEncryptedMailStatus();
        }

        private Domain.Template getCurrentTemplate()
        {
            return _currentTemplate;
        }
        #endregion
        #region personal key
        /// <summary>
        /// Enabled only for encrypted mail with a bound session whose permissions allow a private
        /// key.
        /// </summary>
        public bool ComposePersonalKeyEnabled()
        {
            bool result = false;
            if(_currentSession != null)
            {
                result = GetControlsEnabled() && _currentSession.Permissions.PrivateKey;
            }
            return result;
        }

        public bool GetChangeKeyEnabled()
        {
            return _personalKey != null;
        }

        /// <summary>
        /// Each branch asks for confirmation first, so a toggle can leave the key unchanged when
        /// the user declines.
        /// </summary>
        public void TogglePersonalKey()
        {
            if (HasPersonalKey())
            {
                removePersonalKey();
            }
            else
            {
                assignPersonalKey();
            }
        }

        private void resetPersonalKey()
        {
            _personalKey = null;
            _personalkeyHint = null;
        }

        private void removePersonalKey()
        {
			// The confirmation text depends on the mode, and only Yes removes the key.
			if (!ThisAddIn.Compatibility.SupportStandAlonePersonalKey)
			{
                DialogResult result = MessageDialogs.ShowConfirmDialog("remove_personal_key_dialog_title", "remove_personal_key_dialog_update_access_level", null);
                if (result == DialogResult.Yes)
                {
                    _personalKey = null;
                    _personalkeyHint = null;
                    // Removing the key when it is tied to the level also drops the access level to
                    // 0.
                    _currentAccess = ((int)ShareAccessType.LoginRequired).ToString();
                }
            }
			else
			{
                DialogResult result = MessageDialogs.ShowConfirmDialog("remove_personal_key_dialog_title", "remove_personal_key_dialog_label", null);
                if (result == DialogResult.Yes)
                {
                    _personalKey = null;
                    _personalkeyHint = null;
                }
            }         
        }

        /// <summary>
        /// In tied mode the user first confirms that the level will change; Yes or OK then opens
        /// the key dialog. In stand-alone mode the key dialog opens directly and the level stays as
        /// it is.
        /// </summary>
        private void assignPersonalKey()
        {
            DialogResult confirm;
            if (!ThisAddIn.Compatibility.SupportStandAlonePersonalKey)
            {
                confirm = MessageDialogs.ShowConfirmDialog("assign_personal_key_dialog_title", "assign_personal_key_dialog_label", "WarningAssignPersonalKeyAccessLevel");
                if (confirm == DialogResult.Yes || confirm == DialogResult.OK)
                {
                    PersonalKeyUpdateDialog pkDialog = new PersonalKeyUpdateDialog();
                    pkDialog.Session = _currentSession;
                    confirm = pkDialog.ShowDialog();
                    if (confirm == DialogResult.OK)
                    {
                        _personalKey = pkDialog.PersonalKey;
                        _personalkeyHint = pkDialog.PersonalKeyHint;
                        // Assigning a key when it is tied to the level also sets access level 2.
                        _currentAccess = ((int)ShareAccessType.PrivateKey).ToString();
                    }
                }
            }
			else
			{
                PersonalKeyUpdateDialog pkDialog = new PersonalKeyUpdateDialog();
                pkDialog.Session = _currentSession;
                confirm = pkDialog.ShowDialog();
                if (confirm == DialogResult.OK)
                {
                    _personalKey = pkDialog.PersonalKey;
                    _personalkeyHint = pkDialog.PersonalKeyHint;
                }
            }
        }

        private bool changePersonalKey()
        {
            return showPersonalKeyDialog();
        }

        /// <summary>
        /// The dialog gets the session. On OK both the key and the hint are replaced; otherwise
        /// nothing changes.
        /// </summary>
        private bool showPersonalKeyDialog()
		{
            PersonalKeyUpdateDialog pkDialog = new PersonalKeyUpdateDialog();
            pkDialog.Session = _currentSession;
            if (pkDialog.ShowDialog() == DialogResult.OK)
            {
                _personalKey = pkDialog.PersonalKey;
                _personalkeyHint = pkDialog.PersonalKeyHint;
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// The label names the target state, not the current one: an encrypted mail offers the
        /// switch to unencrypted.
        /// </summary>
        public string GetSwitchEmailLabel()
        {
            if (_encryptedEmail)
            {
                return UIUtils.GetContainerLocalizedLabel(this, "switch_to_unencrypted_email");
            }
            return UIUtils.GetContainerLocalizedLabel(this, "switch_to_encrypted_email");
        }

        public string GetSwitchEmailScreenTip()
        {
            if (_encryptedEmail)
            {
                return UIUtils.GetContainerLocalizedLabel(this, "switch_to_unencrypted_email_screntip");
            }
            return UIUtils.GetContainerLocalizedLabel(this, "switch_to_encrypted_email_screentip");
        }

        /// <summary>
        /// The image also shows the target state, so StandardEmail is returned while the mail is
        /// encrypted.
        /// </summary>
        public System.Drawing.Bitmap GetSwitchEmailTypeImage()
        {
            if (_encryptedEmail)
            {
                return global::TaldaDor.SecureOutlook.Properties.Resources.StandardEmail;
            }
            return global::TaldaDor.SecureOutlook.Properties.Resources.EncryptedEmail;
        }

        public void ToggleEmailType()
        {
            if (_encryptedEmail)
            {
                // Leaving encrypted mode discards the service resources, so the user is asked
                // first when there are any.
                if (hasResources())
                {
                    DialogResult confirm = MessageDialogs.ShowConfirmDialog("change_mail_type_confirm_title", "change_mail_type_confirm_message");
                    // Only an explicit No stops the switch; any other result goes on and the
                    // resources are dropped.
                    if(confirm == DialogResult.No)
                    {
                        return;
                    }
                }
                switchToNormalEmail();
            }
            else
            {
                switchToEncryptedEmail();
            }
        }

        /// <summary>
        /// Controls that depend on the session are enabled only for encrypted mail with a bound
        /// session.
        /// </summary>
        public bool GetControlsEnabled()
        {
            return _encryptedEmail && _currentSession != null;
        }

        /// <summary>
        /// The field is compared with the address stored at the last change, so entering the same
        /// address again does nothing. _senderAddress is then taken from getSendingAddress, not
        /// from the text of the field.
        /// </summary>
        private void onFromFieldChange()
        {
            string entryId = ((Microsoft.Office.Interop.Outlook.MailItem)base.OutlookItem).EntryID;
            // Changing the sender on an encrypted mail rebinds the session, templates and settings
            // to the new account.
            if (_encryptedEmail && from.Value != _senderAddress)
            {
                MessageDialogs.ShowWarningDialog("change_account_title", "change_account_message", "WarningDialogAccountChange");
                _senderAddress = getSendingAddress();
                updateAccount(_senderAddress);
            }
        }

        private string getSendingAddress()
        {
            string address = null;
            Account account = null;
            Recipient recipient = null;
            try
            {
                // The explicit send account is preferred. Without one the inspector's current user
                // is used. Null is returned on error.
                account = _mailItem.SendUsingAccount;
                if (account != null)
                {
                    recipient = account.CurrentUser;
                    address = recipient.Address;
                }
                else
                {
                    address = OutlookHelpers.GetCurrentInspectorUserAddress();
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, "Errore durante recupero indirizzo utente");
            }
            finally
            {
                Utils.ReleaseCOMObject(ref account);
                Utils.ReleaseCOMObject(ref recipient);
            }
            return address;

        }

        /// <summary>
        /// Plain mail only refreshes the ribbon. For encrypted mail a session that is found
        /// replaces both template lists and re-runs initMessageSettings, so the template and the
        /// access level are chosen again for the new account.
        /// </summary>
        private void updateAccount(string account)
        {
            if (isEncryptedEmail())
            {
                // The session is looked up by sending address, and a null address gives no
                // session. Without a session the login-required bar is shown.
                _currentSession = account != null ? ThisAddIn.SessionsManager.GetSession(account) : null;
                if (_currentSession != null)
                {
                    _formHelpers.UpdateAccount(_currentSession.DalvovioAccount);
                    _formHelpers.SetAccountPanelVisible(true);
                    _filesTemplates = _currentSession.FileTemplates;
                    _messagesTemplates = _currentSession.MessageTemplates;
                    initMessageSettings();
                    showEncryptedMailStatus();
                }
                else
                {
                    showLoginRequiredStatus();
                    _formHelpers.SetAccountPanelVisible(true);
                    _formHelpers.UpdateAccount(null);
                }
            }
            ThisAddIn.Ribbon.Invalidate();
        }

        /// <summary>
        /// After a successful login the account is bound again, so templates and settings are
        /// reloaded.
        /// </summary>
        private void onAccountClick()
        {
            if(checkLogin())
            {
                string userAddress = getSendingAddress();
                updateAccount(userAddress);
            }
            
        }

        /// <summary>
        /// In error mode the bar opens the error list. Otherwise it opens the options dialog,
        /// unless settings are picked at send time and the template is not shown on the bar, in
        /// which case the click does nothing.
        /// </summary>
        private void onMessageBarClick()
        {
            if (_errorMode)
            {
                showErrorsDialog();
            }
            else if (!ThisAddIn.SettingsManager.InteractiveSendMode || ThisAddIn.SettingsManager.ShowTemplateOnBar)
            {
                ShowMessageOptionsDialog();
            }
        }

        private void showErrorsDialog()
        {
            // Errors are deduplicated by Code, keeping the first of each, so repeated errors of
            // the same code show once.
            NotificationsDialog notifiesDialog = new NotificationsDialog(_errors.GroupBy(x => x.Code).Select(x => x.FirstOrDefault()).ToList());
            notifiesDialog.ShowDialog();
        }
        #region attachment management
        public void onRemoveResourceClick()
        {

            removeSelectedResources();
        }

        /// <summary>
        /// The remove button is enabled only while some entry in the list is selected.
        /// </summary>
        private void onListBoxAttachmentClick()
        {
           if(hasResourcesSelected())
            {
                removeResourceButton.Enabled = true;

            }
           else
            {
                removeResourceButton.Enabled = false;
            }
        }
        /// <summary>
        /// Loads the starting folder of the service for the session before opening the chooser, and
        /// the wait cursor covers that load. The selected items are added as resources and then
        /// passed as one count to checkAttachmentsOnAdd, so several items count as a single add of
        /// that size.
        /// </summary>
        public void ShowAddResourceDialog()
        {
            TaldaDorFolderItemsProvider provider = new TaldaDorFolderItemsProvider(_currentSession);

            Cursor.Current = Cursors.WaitCursor;

            FolderItemReference folder = new FolderItemReference();
            provider.RetrieveItems(folder, null, "");
            FileSelectorDialog taldaDorFileChooser = new FileSelectorDialog(_currentSession, provider);
            Cursor.Current = Cursors.Default;
            if (taldaDorFileChooser.ShowDialog() == DialogResult.OK)
            {
                List<ObjectReference> selectedObjects = taldaDorFileChooser.SelectedItems;
                if (selectedObjects.Count > 0)
                {
                    foreach (ObjectReference objectRef in selectedObjects)
                    {
                        addResource(objectRef);
                    }
                    checkAttachmentsOnAdd(selectedObjects.Count);
                }
            }
        }

        #endregion

        /// <summary>
        /// Empties the resource list and the list box together, so they stay aligned, and hides the
        /// list.
        /// </summary>
        private void clearResources()
        {
            _resources.Clear();
            listBoxAttachments.Clear();
            setResourceListVisible(false);
        }

        /// <summary>
        /// Refills only the list box from the given list and leaves _resources unchanged, so the
        /// caller must keep the two aligned.
        /// </summary>
        private void initResources(List<ObjectReference> resources)
        {
            listBoxAttachments.Clear();
            foreach (ObjectReference oref in resources)
            {
                listBoxAttachments.AddItem(oref.FullPath);
            }
        }

        /// <summary>
        /// The remove button is disabled on every visibility change, since no entry is selected
        /// yet.
        /// </summary>
        private void setResourceListVisible(bool visible)
        {
            ((Microsoft.Vbe.Interop.Forms.Control)listBoxAttachments).Visible = visible;
            ((Microsoft.Vbe.Interop.Forms.Control)removeResourceButton).Visible = visible;
            setResourceRemoveEnabled(false);
        }

        private void setResourceRemoveEnabled(bool enable)
        {
            removeResourceButton.Enabled = enable;
        }


        private void addResource(ObjectReference resource)
        {
            // _resources and listBoxAttachments are kept in step, one entry each at the same
            // index, and removeSelectedResources relies on this.
            _resources.Add(resource);
            listBoxAttachments.AddItem(resource.FullPath);
            // The list and remove button become visible only on the first item, moving from empty
            // to one. Later adds leave the visibility as it is.
            if(listBoxAttachments.ListCount == 1)
            {
                setResourceListVisible(true);
            }
        }


        private void removeSelectedResources()
        {
            // The selected index is looked up again after each removal because removing an item
            // shifts later indices down. The loop ends when getSelectedResourceIndex returns -1.
            // _resources and the list box share indices, so both must be removed at the same
            // position.
            for (int i = getSelectedResourceIndex(); i >= 0; i = getSelectedResourceIndex())
            {
                _resources.RemoveAt(i);
                listBoxAttachments.RemoveItem(i);
            }
            setResourceRemoveEnabled(false);

            if(listBoxAttachments.ListCount == 0)
            {
                setResourceListVisible(false);
            }

            checkAttachmentsOnRemove();
        }

        private bool checkAttachmentsOnRemove()
        {
            bool result = true;
            // Reaching zero Outlook attachments plus zero resources means the message switches
            // back to the text template list. The template is reset so a file template is not left
            // selected for a message without files.
            if(_mailItem.Attachments.Count + _resources.Count == 0 && isEncryptedEmail() && hasSession())
            {
                resetMessageSettings(true);
                ThisAddIn.Ribbon.Invalidate();
            }
            return result;
        }

        private bool checkAttachmentsOnAdd(int objectAdded)
        {
            bool result = true;
            // The count already includes the items just added, so equality with objectAdded means
            // the message had no attachments or resources before this add. Only that transition
            // from text to file resets the template; the template list is chosen by
            // hasAttachements. Example: one Outlook attachment already present plus two resources
            // added gives 1 + 2 = 3, not 2, so nothing is reset. A mail that is not encrypted, or
            // has no session, has no templates to reset to.
            if (_mailItem.Attachments.Count + _resources.Count == objectAdded && isEncryptedEmail() && hasSession())
            {
                resetMessageSettings(true);
                ThisAddIn.Ribbon.Invalidate();

            }
            return result;
        }

        private bool hasResourcesSelected()
        {
            return getSelectedResourceIndex() >= 0;
        }

        /// <summary>
        /// Counts the list box entries, which mirror _resources.
        /// </summary>
        private bool hasResources()
        {
            return listBoxAttachments.ListCount > 0;
        }

        /// <summary>
        /// Returns the lowest selected index, or -1 when nothing is selected or the list is empty.
        /// </summary>
        private int getSelectedResourceIndex()
        {
            int result = -1;
            for (int i = 0; i < listBoxAttachments.ListCount; i++)
            {
                if (listBoxAttachments.GetSelected(i))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }
        #region visual message

        /// <summary>
        /// The error bar uses its own color setting together with the given status key.
        /// </summary>
        private void showErrorStatus(string errorStatus)
        {
			_formHelpers.UpdateStatus(errorStatus);
            _formHelpers.UpdateBarColor(ThisAddIn.SettingsManager.EncryptedMailErrorBarColor);
		}

		private void showEncryptedMailStatus()
        {
            _formHelpers.UpdateBarColor(ThisAddIn.SettingsManager.EncryptedMailBarColor);
            if (_currentTemplate != null)
            {
                // The template name is shown on the bar when configured, or when the template is
                // not picked interactively at send time. The name is HTML-decoded first.
                if (ThisAddIn.SettingsManager.ShowTemplateOnBar || !ThisAddIn.SettingsManager.InteractiveSendMode)
                {
                    string decodedName = HttpUtility.HtmlDecode(_currentTemplate.Name);
                    _formHelpers.UpdateStatus("dalvovio_encrypted_email_with_template", decodedName);
                }
                else
                {
                    _formHelpers.UpdateStatus("dalvovio_encrypted_email");

                }
            }
            else
            {
                _formHelpers.UpdateStatus("dalvovio_encrypted_email_login_required");
            }
        }

        /// <summary>
        /// Shows the text for unencrypted mail on the bar.
        /// </summary>
        private void showUnencryptedMailStatus()
        {
            _formHelpers.UpdateBarColor(ThisAddIn.SettingsManager.EncryptedMailBarColor);
            _formHelpers.UpdateStatus("dalvovio_unencrypted_email");
        }

        private void showLoginRequiredStatus()
        {
            _formHelpers.UpdateBarColor(ThisAddIn.SettingsManager.EncryptedMailLoginRequiredBarColor);
            _formHelpers.UpdateStatus("dalvovio_encrypted_email_login_required");

        }
        #endregion 

        /// <summary>
        /// Deletes the item on a separate task, so the caller does not wait. Any failure is
        /// ignored, and _mailItem is released only after a successful delete.
        /// </summary>
        private void deleteElement()
        {
            Task thread = new Task(() =>
            {
                try
                {
                    _mailItem.Delete();
                    Utils.ReleaseCOMObject(ref _mailItem);
                }
                catch (System.Exception ex) { }
            });
            thread.Start();
        }

        /// <summary>
        /// Only hiding changes the submit height, and each call with false takes another 20 off;
        /// for example, two calls shrink it by 40.
        /// </summary>
        private void setFromFieldVisible(bool visible)
        {
            ((Microsoft.Vbe.Interop.Forms.Control)from).Visible = visible;
            ((Microsoft.Vbe.Interop.Forms.Control)fromButton).Visible = visible;
            if (!visible)
            {
                // Hiding the From row shrinks the submit button by 20 units.
                var submitHeight = ((Microsoft.Vbe.Interop.Forms.Control)submit).Height;
                ((Microsoft.Vbe.Interop.Forms.Control)submit).Height = submitHeight - 20;
            }
        }

        private void setPreviousMessagePanelVisible(bool visible)
        {
            ((Microsoft.Vbe.Interop.Forms.Control)labelPreviouseMessages).Visible = visible;
            ((Microsoft.Vbe.Interop.Forms.Control)togglePreviousMessages).Visible = visible;
            ((Microsoft.Vbe.Interop.Forms.Control)previousMessages).Visible = visible;
        }

        private bool isPreviousMessageVisible()
        {
            return ((Microsoft.Vbe.Interop.Forms.Control)previousMessages).Visible;
        }

        /// <summary>
        /// The label stays visible in both states; only the text box and the toggle caption change,
        /// between Hide and Show.
        /// </summary>
        private void setPreviousMessageVisible(bool visible)
        {
            ((Microsoft.Vbe.Interop.Forms.Control)labelPreviouseMessages).Visible = true;
            ((Microsoft.Vbe.Interop.Forms.Control)previousMessages).Visible = visible;
            if (visible)
            {
                togglePreviousMessages.Caption = "Hide";
            }
            else
            {
                togglePreviousMessages.Caption = "Show";
            }
        }

        /// <summary>
        /// Binds each field to its control in the stored form by control name. A cast throws if a
        /// control has a different type, and these bindings must exist before any method touches
        /// the fields.
        /// </summary>
        protected override void InitializeControls()
        {
            message = (_DDocSiteControl)GetFormRegionControl("Message");
            cC = (_DRecipientControl)GetFormRegionControl("CC");
            to = (_DRecipientControl)GetFormRegionControl("To");
            frame1 = (UserForm)GetFormRegionControl("Frame1");
            labelStatus = (Microsoft.Vbe.Interop.Forms.Label)GetFormRegionControl("labelStatus");
            subject = (OlkTextBox)GetFormRegionControl("Subject");
            subjectLabel = (OlkLabel)GetFormRegionControl("SubjectLabel");
            toButton = (OlkCommandButton)GetFormRegionControl("ToButton");
            cCButton = (OlkCommandButton)GetFormRegionControl("CCButton");
            listBoxAttachments = (OlkListBox)GetFormRegionControl("listBoxAttachments");
            labelUser = (OlkLabel)GetFormRegionControl("labelUser");
            fromButton = (OlkCommandButton)GetFormRegionControl("fromButton");
            from = (OlkTextBox)GetFormRegionControl("from");
            previousMessages = (OlkTextBox)GetFormRegionControl("previousMessages");
            labelPreviouseMessages = (OlkLabel)GetFormRegionControl("labelPreviouseMessages");
            togglePreviousMessages = (OlkLabel)GetFormRegionControl("togglePreviousMessages");
            removeResourceButton = (OlkCommandButton)GetFormRegionControl("removeResourceButton");
            submit = (OlkCommandButton)GetFormRegionControl("submit");
        }

        #region click buttons
        /// <summary>
        /// Does the same as deleteElement, but runs on the calling thread.
        /// </summary>
        private void deleteMailItem()
        {
            try
            {
                _mailItem.Delete();
                Utils.ReleaseCOMObject(ref _mailItem);
            }
            catch (System.Exception ex) { }
        }

        
        #endregion

        #region form

        /// <summary>
        /// Applies resource values, such as localized captions, to the recipient controls, labels
        /// and buttons by their resource keys.
        /// </summary>
        private void initResourceManager()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormComposer));
            resources.ApplyResources(this.cC, "cC");
            resources.ApplyResources(this.to, "to");
            resources.ApplyResources(this.subjectLabel, "subjectLabel");

            resources.ApplyResources(this.toButton, "toButton");
            resources.ApplyResources(this.cCButton, "cCButton");

            resources.ApplyResources(this.fromButton, "fromButton");
            resources.ApplyResources(this.removeResourceButton, "removeResourceButton");
            resources.ApplyResources(this.submit, "submit");
        }

        #endregion

        #endregion
    }
}
