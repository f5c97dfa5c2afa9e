/*
 * Holds the reading state of the encrypted-mail form region and a dispatcher for UI work. The
 * constructor creates the designer components first, then binds the dispatcher to this form, so
 * every update sent through it runs on the thread that owns this control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TaldaDor.Proxy.Dto.Response;
using NLog;

namespace TaldaDor.SecureOutlook
{
    partial class FormReaderEncryptedEmail
    {
        private static Logger log = LogManager.GetCurrentClassLogger();

        private readonly FormDispatcher dispacther;
        private readonly object _objLock = new object();

        private string _mailItemId;
        private string _storeId;
        private string _mailAccount;
        private SessionInfo _localSession;
        private bool _encryptedEmail;
        private long _messageId;
        private ReceivedMessage _decryptedMessage;
        private string _originalMessage;
        private string _originalSubject;
        private bool _hasExpiration;
        private bool _decryptStarted;
        private bool _decryptCompleted;
        private bool _errorMode;
        private List<MessageError> _errorMessages;

        public FormReaderEncryptedEmail(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            : base(Globals.Factory, formRegion)
        {
            this.InitializeComponent();
            dispacther = new FormDispatcher(this);
        }

        /// <summary>
        /// Runs an action on the thread that owns the form region.
        /// </summary>
        private class FormDispatcher
        {
            private Control _owner;

            public FormDispatcher(Control owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Off the owning thread Control.Invoke blocks the caller until the action has run on
            /// the UI thread; on it, the action runs inline.
            /// </summary>
            public void Invoke(Action action)
            {
                // InvokeRequired is also false before the window handle exists, in which case the
                // action runs on the calling thread.
                if (_owner.InvokeRequired)
                {
                    _owner.Invoke(action);
                }
                else
                {
                    action();
                }
            }
        }
    }
}
