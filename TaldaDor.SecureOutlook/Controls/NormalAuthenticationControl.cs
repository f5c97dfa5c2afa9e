namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// UI control that allows user to authenticate on the TaldaDor service by email and password.
    /// </summary>
    public partial class NormalAuthenticationControl : LoginControl
    {
        #region variable elements

        private System.Windows.Forms.Panel panelLogin;
        private System.Windows.Forms.LinkLabel linkForgotPassword;
        private System.Windows.Forms.Label labelTaldaDor;
        private System.Windows.Forms.TextBox Password;
        private System.Windows.Forms.TextBox Email;
        private System.Windows.Forms.Label loginMessage;
        private System.Windows.Forms.SplitContainer headerSwitcher;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblLoginHelper;

        #endregion

        /// <summary>
        /// Constructor used by designer.
        /// </summary>
        public NormalAuthenticationControl() : base()
        {
            InitializeComponent();
            // Placeholders are set after InitializeComponent because the text boxes only exist
            // from that point.
            UIUtils.SetTextBoxPlaceHolder(this, Email,   "UserNamePlaceholder");
            UIUtils.SetTextBoxPlaceHolder(this, Password, "PasswordPlaceholder", '*');
        }

        /// <summary>
        /// Disables the control.
        /// </summary>
        public override void Disable()
        {
            // Calls from a worker thread are marshalled to the UI thread and re-enter this method
            // there.
            if (this.InvokeRequired)
            {
                Invoke(new System.Windows.Forms.MethodInvoker(() => { this.Disable(); }));
            }
            else
            {
                Email.Enabled = false;
                Password.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the control.
        /// </summary>
        public override void Enable()
        {
            if (this.InvokeRequired)
            {
                Invoke(new System.Windows.Forms.MethodInvoker(() => { this.Enable(); }));
            }
            else
            {
                Email.Enabled = true;
                Password.Enabled = true;
            }
        }

        /// <summary>
        /// Resets the control.
        /// </summary>
        public override void Reset()
        {
            if (this.InvokeRequired)
            {
                Invoke(new System.Windows.Forms.MethodInvoker(() => { this.Reset(); }));
            }
            else
            {
                try
                {
                    // Enabling first makes the fields editable again before they are refilled and
                    // focused.
                    Enable();

                    AccountAssociation account = AccountInfo;
                    if (account != null)
                    {
                        UIUtils.TextBoxSetText(this, Email, account.EMailAccount);
                    }
                    else
                    {
                        UIUtils.TextBoxSetText(this, Email, string.Empty);
                    }
                    // The password is always cleared back to its placeholder on reset, while the
                    // e-mail keeps the account address when one is known.
                    UIUtils.TextBoxShowPlaceHolder(this, Password, "PasswordPlaceholder");
                    Email.Focus();

                    // The local valorized state and the raised event are both cleared, since
                    // refilling the text through TextChanged may have marked the fields as filled.
                    setValorizedFields(false);
                    raiseFieldsValorizedChanged(false);
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Gets or sets whether to use alternative header or not.
        /// </summary>
        public override bool AlternativeHeader
        {
            // Reading Panel1Collapsed means true selects the alternative header in Panel2; the
            // setter always collapses exactly one panel so the two headers never show together.
            get { return headerSwitcher.Panel1Collapsed; }
            set {
                headerSwitcher.Panel1Collapsed = value;
                headerSwitcher.Panel2Collapsed = !value;
            }
        }

        /// <summary>
        /// Gets the text of confirm button.
        /// </summary>
        /// <param name="control">Control in which extract the text from.</param>
        /// <returns>String desired.</returns>
        public override string GetConfirmButtonText(System.Windows.Forms.Button control)
        {
            return UIUtils.GetContainerLocalizedLabel(this, "LoginConfirmButton");
        }

        /// <summary>
        /// Gets the object representing data of login form.
        /// </summary>
        /// <returns>Data of login form.</returns>
        public override object GetFormData()
        {
            return new LoginFormData
            {
                UserName = UIUtils.TextBoxGetText(this, Email),
                Password = UIUtils.TextBoxGetText(this, Password)
            };
        }

        /// <summary>
        /// Makes a simple data validation on login form.
        /// </summary>
        /// <returns>True if form is validated and data are valid.</returns>
        public override bool FormValidate()
        {
            string email = UIUtils.TextBoxGetText(this, Email);
            string password = UIUtils.TextBoxGetText(this, Password);

            // Whitespace-only input is treated as empty, yet the values returned by GetFormData
            // are not trimmed.
            if (email.Trim() == string.Empty || password.Trim() == string.Empty)
            {
                TaldaDor.SecureOutlook.Dialogs.MessageDialogs.ShowErrorMessage("error_auth_failed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the account info.
        /// </summary>
        /// <param name="account">Account info..</param>
        protected override void setAccount(AccountAssociation account)
        {
            if (account != null)
            {
                base.setAccount(account);
                // An active account with a non-blank TaldaDor account name signs in with that
                // name, so the user can sign in even after changing e-mail; otherwise the mail
                // address is prefilled.
                if (hasValidTaldaDorAccount(account)) // we use taldaDorAccount and taldaDorPassword to login to allow user to change email 
                {
                    UIUtils.TextBoxSetText(this, Email, account.TaldaDorAccount);
                }
                else // we use eMail and taldaDorPassword to login
                {
                    UIUtils.TextBoxSetText(this, Email, account.EMailAccount);
                }
                // A null account leaves the fields and the base account untouched.
                UIUtils.TextBoxShowPlaceHolder(this, Password, "PasswordPlaceholder");
            }
        }

        /// <summary>
        /// Checks if account info is valid.
        /// </summary>
        /// <param name="account">Acount info.</param>
        /// <returns>True if valid.</returns>
        private static bool hasValidTaldaDorAccount(AccountAssociation account)
        {
            bool result = false;
            // A null or whitespace-only TaldaDor account counts as invalid, as does an inactive
            // account.
            if (account.Active && account.TaldaDorAccount != null)
            {
                result = account.TaldaDorAccount.Trim() != string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Occurs when 'Forgot password' link is pressed.
        /// </summary>
        private void onForgotPasswordLinkClick(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // The recovery page is built from the configured Web API endpoint and opened in the
            // default browser.
            string webUrl = Utils.GetSimpleUrl(ThisAddIn.SettingsManager.WebApiEndPoint);
            System.Diagnostics.Process.Start( webUrl + "/app/login.aspx?access=pin" );
        }

        /// <summary>
        /// Determines if fields are filled to valorize fields
        /// </summary>
        /// <returns>True if fields are filled</returns>
        private bool isValorized()
        {
            // A field counts as filled only when it has non-blank text and its Tag is a false
            // bool; the placeholder helpers evidently track placeholder state in Tag, so
            // placeholder text never counts as input. A null Tag also counts as unfilled, and a
            // non-bool Tag would throw on the cast.
            return  (Email.Text.Trim() != string.Empty) && (Email.Tag != null) && (!(bool)Email.Tag) &&
                    (Password.Text.Trim() != string.Empty) && (Password.Tag != null) && (!(bool)Password.Tag);
        }

        /// <summary>
        /// Occurs when form elements are valorized.
        /// </summary>
        private void onTextFieldChanged(object sender, System.EventArgs e)
        {
            setValorizedFields(isValorized());
        }
    }
}
