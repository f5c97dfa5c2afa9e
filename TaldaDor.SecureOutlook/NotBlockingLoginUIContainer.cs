/*
 * Keeps a single login dialog for the add-in and lets callers show, hide, reshow or close it
 * without waiting for it. Each public method except showLoginDialog takes _lockObj and then works
 * on shared state: the current form, the account it was opened for, the visible and suspended
 * flags and the last screen position. A new or different account, or no form, sets _recreate, so
 * showLoginDialog closes the old form and builds either a single-account login dialog or a
 * multi-account credentials dialog at the remembered position. When a form closes on its own,
 * closeAction clears that state, runs the caller's action and invalidates the ribbon, unless the
 * dialog is suspended.
 */
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Properties;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook
{
    public class NotBlockingLoginUIContainer
    {
        /// <summary>
        /// Fixed at construction; decides which kind of dialog every recreation builds.
        /// </summary>
        private bool _multiAccountsMode;
        /// <summary>
        /// Set by SuspendLoginDialog and cleared by OpenLoginDialog, RestoreLoginDialog and
        /// closeDialog; while it is set, closeAction does nothing.
        /// </summary>
        private bool _suspended;
        private bool _visible;
        /// <summary>
        /// Written by setLoginRequestProperties and read by showLoginDialog; false means the
        /// existing form is shown again.
        /// </summary>
        private bool _recreate;
        /// <summary>
        /// Stays Point.Empty until a form's position is saved, and getLocation treats empty as a
        /// request to center.
        /// </summary>
        private Point _lastLocation;
        private Logger _log = LogManager.GetCurrentClassLogger();
        private string _requiredAccount;
        private Action _dialogCloseAction;
        private ILoginDialog _dialogForm;
        private object _lockObj = new object();

        /// <summary>
        /// Classe promotrice della gestione connessioni multiple.
        /// </summary>
        /// <param name="multiAccounts">
        /// <para><c>TRUE</c>: <b>AbilitaConnessioniMultiple</b></para>
        /// <para><c>FALSE</c>: <b>DisabilitaConnessioniMultiple</b></para>
        /// </param>
        public NotBlockingLoginUIContainer(bool multiAccounts)
        {
            _multiAccountsMode = multiAccounts;
        }

        /// <summary>
        /// Apertura dialog di Login.
        /// </summary>
        /// <param name="requiredAccount">Account richiesto</param>
        /// <param name="dialogCloseAction">Azione di chiusura richiesta</param>
        public void OpenLoginDialog(string requiredAccount = null, Action dialogCloseAction = null)
        {
            lock (_lockObj) // thread safety
            {
                // Two null accounts count as the same. Opening "a" twice while the first is
                // visible only raises the form; opening "b" replaces it. If the dialog is
                // suspended, _visible is still true, so a same-account open returns here and
                // leaves it hidden and suspended.
                if (isLoginDialogVisible() &&
                    isSameRequiredAccount(requiredAccount))
                {
                    bringDialogToFront();
                    return;
                }
                setLoginRequestProperties(requiredAccount, dialogCloseAction);
                showLoginDialog();
                // Clearing suspension here lets a later close of this form run closeAction in
                // full.
                _suspended = false;
            }
        }

        private bool isLoginDialogVisible()
        {
            return this._visible;
        }

        private bool isSameRequiredAccount(string requiredAccount)
        {
            return this._requiredAccount == requiredAccount;
        }

        private void bringDialogToFront()
        {
            if (_dialogForm != null)
            {
                try
                {
                    _dialogForm.BringToFront();
                }
                catch (Exception)
                {
                }
            }
        }

        private void setLoginRequestProperties(string requiredAccount, Action dialogCloseAction)
        {
            // After closeAction or closeDialog the form is null, so the next open always builds a
            // new one; after a suspend with the same account the hidden form is reused.
            _recreate = _dialogForm == null || requiredAccount != _requiredAccount;
            this._requiredAccount = requiredAccount;
            this._dialogCloseAction = dialogCloseAction;
        }

        private Point getLocation(Form formDialog, Point lastLocation)
        {
            Point loc = Point.Empty;
            if (lastLocation.IsEmpty) // Center only the first time
            {
                // Example: a working area of 1920x1040 and a 400x300 form give (760, 370).
                loc = new Point(
                    (Screen.PrimaryScreen.WorkingArea.Width - formDialog.Width) / 2,
                    (Screen.PrimaryScreen.WorkingArea.Height - formDialog.Height) / 2);
            }
            else
            {
                loc = lastLocation;
            }
            return loc;
        }

        /// <summary>
        /// Visualizzazione dialog di Login.
        /// </summary>
        public void showLoginDialog()
        {
            // This method takes no lock of its own; inside this class it is called only while
            // _lockObj is held.
            if (_recreate)
            {
                if (_dialogForm != null)
                {
                    // Saving the old form's position first makes the replacement appear where the
                    // old one stood.
                    updateLastLocation(_dialogForm);
                    // Detach so we don't trigger any close action
                    _dialogForm.SetCloseAction(null);
                    _dialogForm.Close();
                }

                if (_multiAccountsMode)
                {
                    _dialogForm = createMultipleAccountLoginDialog();
                }
                else
                {
                    _dialogForm = createSingleAccountLoginDialog();
                }
            }
            // Runs for both new and reused forms, so a hidden form is shown again here.
            _dialogForm.ShowOnTop();
            setLoginDialogVisible(true);
        }

        private void setLoginDialogVisible(bool visible)
        {
            this._visible = visible;
        }

        public bool IsLoginDialogVisible()
        {
            lock (_lockObj) // thread safety
            {
                return isLoginDialogVisible();
            }
        }

        public bool IsLoginDialogSuspended()
        {
            lock (_lockObj) // thread safety
            {
                return this._suspended;
            }
        }

        public void RestoreLoginDialog()
        {
            lock (_lockObj) // thread safety
            {
                // Does nothing unless the dialog was suspended; it then reuses the current
                // _recreate value.
                if (_suspended == true)
                {
                    showLoginDialog();
                    _suspended = false;
                }
            }
        }

        public void SuspendLoginDialog()
        {
            lock (_lockObj) // thread safety
            {
                // Hide keeps the form and its state alive, and _visible stays true, so
                // IsLoginDialogVisible still reports true while the dialog is hidden.
                if (!_suspended && _dialogForm != null)
                {
                    _dialogForm.Hide();
                    this._suspended = true;
                }
            }
        }

        public void CloseLoginDialog()
        {
            lock (_lockObj) // thread safety
            {
                closeDialog();
            }
        }

        private void closeDialog()
        {
            if (this._dialogForm != null)
            {

                // The close action is still attached here, so closing this way also runs
                // closeAction and the caller's close action, a suspended dialog included.
                this._suspended = false;
                this._dialogForm.Close();
                this._dialogForm = null;
                this.setLoginDialogVisible(false);
            }
        }

        private ILoginDialog createSingleAccountLoginDialog()
        {
            // The single-account dialog is always built for ThisAddIn.DefaultAccount, whatever
            // account was requested.
            AccountAssociation aa = ThisAddIn.AccountsManager.GetAccount(ThisAddIn.DefaultAccount);

            if (aa == null)
            {
                throw new Exception("Impossibile recuperare informazioni sull'account specificato ");
            }

            LoginDialog dlg = new LoginDialog(aa);

            dlg.StartPosition = FormStartPosition.Manual;
            dlg.TopMost = true;
            dlg.Location = getLocation(dlg, this._lastLocation);
            // Binding closeAction lets the form report its own closing back to this container.
            dlg.SetCloseAction(new Action(this.closeAction));
            return dlg;
        }

        private void closeAction()
        {
            // While suspended the form, account and visible flag are kept so the dialog can be
            // reshown, and the caller's close action is not run.
            if (!_suspended)
            {
                // The position is saved before the form reference is dropped, so the next dialog
                // opens where this one closed.
                updateLastLocation(this._dialogForm);
                resetLoginDialogVisible();
                resetRequiredAccount();
                this._dialogForm = null;
                // The caller's action runs only after the state is cleared, so it can safely open
                // a new dialog.
                this._dialogCloseAction?.Invoke();
                ThisAddIn.Ribbon.Invalidate();
            }
        }

        private void resetLoginDialogVisible()
        {
            this._visible = false;
        }

        private void updateLastLocation(ILoginDialog loginDialog)
        {
            this._lastLocation = loginDialog.Location;
        }

        private void resetRequiredAccount()
        {
            _requiredAccount = null;
        }

        private ILoginDialog createMultipleAccountLoginDialog()
        {
            CredentialsManagerDialog dlg = new CredentialsManagerDialog();
            // With a required account the list holds only that account; without one it holds every
            // account the manager returns.
            List<AccountAssociation> accounts = getAccounts(this._requiredAccount);
            dlg.StartPosition = FormStartPosition.Manual;
            dlg.Location = getLocation(dlg, this._lastLocation);
            // The page size is set before Accounts and depends on the dialog's MaxPages.
            dlg.PageSize = getAccountsPageSize(accounts, dlg.MaxPages);
            dlg.Accounts = accounts;
            dlg.TopMost = true;
            dlg.SetCloseAction(new Action(this.closeAction));
            return dlg;
        }

        private List<AccountAssociation> getAccounts(string requiredAccount)
        {
            List<AccountAssociation> accounts = new List<AccountAssociation>();

            if (_requiredAccount != null)
            {
                // A required account the manager cannot find stops dialog creation with an
                // exception.
                if (ThisAddIn.AccountsManager.GetAccount(requiredAccount) == null)
                {
                    throw new Exception("Impossibile recuperare informazioni sull'account specificato ");
                }
                accounts.Add(ThisAddIn.AccountsManager.GetAccount(requiredAccount));
            }
            else
            {
                accounts.AddRange(ThisAddIn.AccountsManager.GetAccounts());
            }
            return accounts;
        }

        private int getAccountsPageSize(List<AccountAssociation> accounts, int maxPages)
        {
            // The page size is the count divided by maxPages, rounded up, then kept between 3 and
            // 10 unless there are fewer than 3 accounts, which gives the count itself (0 for
            // none). Examples with maxPages 5: 7 accounts give 2, raised to 3; 25 give 5; 100 give
            // 20, cut to 10; 2 give 2.
            int pageSize = (int)Math.Ceiling((double)accounts.Count / maxPages);
            if (accounts.Count < 3)
            {
                pageSize = accounts.Count;
            }
            else if (pageSize < 3)
            {
                pageSize = 3;
            }
            else if (pageSize > 10)
            {
                pageSize = 10;
            }

            return pageSize;
        }

        private void executeDialogCloseAction()
        {
            // Runs the caller's close action only when one was given.
            if (_dialogCloseAction != null)
            {
                _dialogCloseAction();
            }
        }
    }
}
