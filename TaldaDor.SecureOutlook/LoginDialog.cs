using System;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;

namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Not modal login window of one account, hosting the login panels.
    /// </summary>
    public partial class LoginDialog : Form, ILoginDialog
    {
        private Action _closeAction;

        public LoginDialog(AccountAssociation account)
        {
            InitializeComponent();
            AcceptButton = loginPanelsContainer.ConfirmButton;
            loginPanelsContainer.ConfirmButton.Click += onConfirmClick;
            ShowAccount(loginPanelsContainer, account);
        }

        /// <summary>
        /// A signed-in account shows the sign-out view, any other the sign-in view; the view takes the
        /// account after the switch, and the sign-out button is labelled once it knows the account.
        /// </summary>
        internal static void ShowAccount(LoginPanelsContainer container, AccountAssociation account)
        {
            LoginViewType view = ThisAddIn.SessionsManager.GetSession(account.EMailAccount) != null ? LoginViewType.Logout : LoginViewType.NormalLogin;
            container.ChangeLoginView(view);
            container.CurrentAccount = account;
            if (view == LoginViewType.Logout)
                container.ChangeLoginView(view);
        }

        public void SetCloseAction(Action action)
        {
            _closeAction = action;
        }

        public void ShowOnTop()
        {
            Show();
            Activate();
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
            loginPanelsContainer.CurrentLoginControl.Enable();
        }

        private void onLoginDone(object sender, AccountAssociation account)
        {
            // Closed once the panels have finished with the operation (a logout ends on their worker thread).
            BeginInvoke(new MethodInvoker(Close));
        }

        private void setBusy(bool busy)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => setBusy(busy)));
                return;
            }
            loginPanelsContainer.Enabled = !busy;
            UseWaitCursor = busy;
        }

        private void onFormClosed(object sender, FormClosedEventArgs e)
        {
            _closeAction?.Invoke();
        }
    }
}
