/*
 * Non-modal form that lets the user log in to several accounts. Picking an account in
 * accountsContainer loads that account into loginPanelsContainer. The confirm button runs the
 * current panel's action. Start and completion events from the panels switch the dialog into and
 * out of a busy state. A callback stored by SetCloseAction runs once the form has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Not modal login window of the multi-account mode: the accounts on the left, the login panels
    /// of the selected one on the right.
    /// </summary>
    public partial class CredentialsManagerDialog : Form, ILoginDialog
    {
        private Action _closeAction;

        public CredentialsManagerDialog()
        {
            InitializeComponent();
            // With the panels' confirm button as AcceptButton, pressing Enter anywhere in the form
            // triggers the same confirm action as a click.
            AcceptButton = loginPanelsContainer.ConfirmButton;
            loginPanelsContainer.ConfirmButton.Click += onConfirmClick;
        }

        public int MaxPages
        {
            get { return accountsContainer.MaxPages; }
        }

        public int PageSize
        {
            set { accountsContainer.PageSize = value; }
        }

        public List<AccountAssociation> Accounts
        {
            set { accountsContainer.Accounts = value; }
        }

        /// <summary>
        /// A later call replaces the stored action; null means nothing runs on close.
        /// </summary>
        public void SetCloseAction(Action action)
        {
            _closeAction = action;
        }

        public void ShowOnTop()
        {
            // Show alone does not bring an already open, non-modal window forward; Activate does.
            Show();
            Activate();
        }

        private void onCurrentAccountChanged(object sender, AccountAssociation account)
        {
            LoginDialog.ShowAccount(loginPanelsContainer, account);
        }

        private void onConfirmClick(object sender, EventArgs e)
        {
            loginPanelsContainer.ConfirmAction();
        }

        private void onLoginOperationStart(object sender, AccountAssociation account)
        {
            setBusy(true);
        }

        private void onLoginOperationCompleted(object sender, AccountAssociation account)
        {
            setBusy(false);
        }

        private void onLoginFailed(object sender, AccountAssociation account)
        {
            // Re-enables the visible login view so the user can correct the input and try again.
            loginPanelsContainer.CurrentLoginControl.Enable();
        }

        private void onLoginDone(object sender, AccountAssociation account)
        {
            // Selecting the account again refreshes its entry and the view (a logout ends on the
            // panels' worker thread).
            BeginInvoke(new MethodInvoker(() => accountsContainer.CurrentAccount = account));
        }

        private void setBusy(bool busy)
        {
            // The panels can raise their start and completion events off the UI thread. Invoke
            // runs this method again on the UI thread and waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => setBusy(busy)));
                return;
            }
            if (busy)
            {
                accountsContainer.StartConnectionMode();
            }
            else
            {
                accountsContainer.EndConnectionMode();
            }
            // The panels stay disabled while an operation runs, so a second confirm cannot start
            // until it completes.
            loginPanelsContainer.Enabled = !busy;
            UseWaitCursor = busy;
        }

        private void onFormClosed(object sender, FormClosedEventArgs e)
        {
            _closeAction?.Invoke();
        }
    }
}
