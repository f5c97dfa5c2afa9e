/*
 * Sets up and tears down the compose form region around one Outlook MailItem. When the region
 * shows, it reads the swap context stored under the item's EntryID to learn whether the mail is
 * encrypted, which message it answers and any pending submission request. It then wires the item
 * and control events, sets the panels and picks the encrypted or normal layout. Closing unhooks
 * the same handlers and releases the item and inspector COM objects. Enqueuing saves the draft,
 * hands the request to the submissions manager and closes the inspector.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using NLog;
using TaldaDor.Proxy.Dto.Commons;

namespace TaldaDor.SecureOutlook
{
    public partial class FormComposer
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private MailItem _mailItem;
        private Inspector _currentInspector;
        private FormHelpers _formHelpers;
        private SessionInfo _currentSession;
        private SubmissionMailRequest _submissionRequest;
        private PersonalConfiguration _personalConfiguration;
        private Domain.Template _currentTemplate;
        private List<Domain.Template> _messagesTemplates;
        private List<Domain.Template> _filesTemplates;
        private List<AccessType> _accessTypes;
        private string _currentAccess;
        private bool _encryptedEmail;
        private bool _errorMode;
        private string _personalKey;
        private string _personalkeyHint;
        private string _senderAddress;
        private List<ObjectReference> _resources;
        private List<MessageError> _errors;
        private Dictionary<string, string> _accountNumbers;
        /// <summary>
        /// Filled from the swap context; a null entry id means the draft answers no message, which
        /// hides the previous-message panel.
        /// </summary>
        private string _parentEmailEntryId;
        private string _parentEmailStoreId;
        private long _parentDalvovioMessageId;

        private static void SetCursor(IntPtr hCursor)
        {
            Cursor.Current = new Cursor(hCursor);
        }

        private void onFormRegionShowing(object sender, EventArgs e)
        {
            try
            {
                // A failed cast here throws before _mailItem is set, so onFormRegionClosed must
                // cope with a null item.
                _mailItem = (MailItem)OutlookItem;
                _currentInspector = _mailItem.GetInspector;
                _formHelpers = new FormHelpers(this, frame1, labelStatus, labelUser);
                _formHelpers.PrepareForm(_mailItem);
                _resources = new List<ObjectReference>();
                _errors = new List<MessageError>();
                _accessTypes = getAccessTypes();

                MailItemSwapContext context = SwapContexts.ExtractContext(_mailItem.EntryID);
                // A draft reopened from its folder comes without a context; its ENCRYPTED property tells.
                _encryptedEmail = context.EncryptedEmail || MailItemUtils.IsEncryptedEmail(_mailItem);
                _parentDalvovioMessageId = context.ParentMessageId;
                _parentEmailEntryId = context.ParentEmailEntryId;
                _parentEmailStoreId = context.ParentEmailStoreId;
                string queueId = Utils.GetMailPropertyValue(_mailItem, SubmissionMailRequestProps.PROP_DRAFT_GUID);
                // The context's request wins; otherwise a draft carrying the DRAFTGUID property
                // gets the last submission recorded for that value, and a draft without it gets
                // null.
                _submissionRequest = context.SubmissionRequest ?? (queueId != null ? ThisAddIn.SubmissionsManager.GetLastSubmissionByMailEntryId(queueId) : null);

                // Every handler added here is removed in onFormRegionClosed; a new subscription
                // needs a matching removal there.
                _mailItem.Write += onMailSaving;
                _mailItem.AttachmentAdd += onAttachmentAdd;
                _mailItem.AttachmentRemove += onAttachmentRemove;
                submit.Click += onSubmitClick;
                removeResourceButton.Click += onRemoveResourceClick;
                listBoxAttachments.Click += onListBoxAttachmentClick;
                labelUser.Click += onAccountClick;
                labelStatus.Click += onMessageBarClick;
                from.Change += onFromFieldChange;
                togglePreviousMessages.Click += onTogglePreviousMessagesClick;

                initResourceManager();
                setResourceListVisible(false);
                // The panel exists only for replies, and the quoted message starts collapsed until
                // onTogglePreviousMessagesClick opens it.
                setPreviousMessagePanelVisible(_parentEmailEntryId != null);
                if (_parentEmailEntryId != null)
                {
                    setPreviousMessageVisible(false);
                }
                // Choosing a sender only matters when the profile has more than one account.
                setFromFieldVisible(ThisAddIn.OutlookApplication.Session.Accounts.Count > 1);
                _senderAddress = getSendingAddress();

                if (_encryptedEmail)
                {
                    switchToEncryptedEmail();
                }
                else
                {
                    switchToNormalEmail();
                }
                handleOpenedDraftMessage();

                // The login dialog is brought back only after the form is fully set up.
                if (context.LoginDialogSuspended)
                {
                    ThisAddIn.RestoreLoginDialog();
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex, "Errore durante inizializzazione form");
            }
        }

        private void onFormRegionClosed(object sender, EventArgs e)
        {
            submit.Click -= onSubmitClick;
            removeResourceButton.Click -= onRemoveResourceClick;
            listBoxAttachments.Click -= onListBoxAttachmentClick;
            labelUser.Click -= onAccountClick;
            labelStatus.Click -= onMessageBarClick;
            from.Change -= onFromFieldChange;
            togglePreviousMessages.Click -= onTogglePreviousMessagesClick;
            // Unhooking needs the live item, so it happens before the COM release below.
            if (_mailItem != null)
            {
                _mailItem.Write -= onMailSaving;
                _mailItem.AttachmentAdd -= onAttachmentAdd;
                _mailItem.AttachmentRemove -= onAttachmentRemove;
            }
            Utils.ReleaseCOMObject(ref _mailItem);
            Utils.ReleaseCOMObject(ref _currentInspector);
        }

        private void onTogglePreviousMessagesClick()
        {
            setPreviousMessageVisible(!isPreviousMessageVisible());
        }

        private void enqueueCurrentEmail()
        {
            // The worker finds the saved draft by its DRAFTGUID in the Drafts folder.
            _mailItem.Save();
            ThisAddIn.SubmissionsManager.AddSubmissionRequest(_submissionRequest);
            // The inspector closes only after the draft is saved and queued.
            closeInspector();
        }

        public void TogglePersonalKey(bool pressed)
        {
            // Acts only when the requested state differs: pressed true with a key already set does
            // nothing, and pressed false without a key does nothing.
            if (pressed != HasPersonalKey())
            {
                TogglePersonalKey();
            }
        }
    }
}
