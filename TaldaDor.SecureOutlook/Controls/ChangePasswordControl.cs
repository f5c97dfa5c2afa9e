/*
 * Collects and checks a new password as a LoginControl step. The caller sets CurrentPassword,
 * CurrentToken and CurrentAccount, and GetFormData combines them with the new password text into a
 * LoginFormData. Each text change recomputes whether both boxes hold real input and passes that to
 * setValorizedFields, while Reset clears that state and raises the change with false. Public
 * methods that touch controls call themselves again through Invoke when reached from a non-UI
 * thread, so their bodies run only on the UI thread.
 */
using System;
using System.Windows.Forms;
using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class ChangePasswordControl : LoginControl
    {
        public string CurrentPassword { get; set; }

        public string CurrentToken { get; set; }

        public AccountData CurrentAccount { get; set; }

        /// <summary>
        /// The getter reports Panel1Collapsed. The setter collapses one header panel and shows the
        /// other: true hides Panel1 and shows Panel2 with lblAlternativeHeader, and false does the
        /// reverse.
        /// </summary>
        public override bool AlternativeHeader
        {
            get
            {
                return headerSwitcher.Panel1Collapsed;
            }
            set
            {
                headerSwitcher.Panel1Collapsed = value;
                headerSwitcher.Panel2Collapsed = !value;
            }
        }

        public ChangePasswordControl()
        {
            InitializeComponent();

            //setup Textboxes placeholder
            UIUtils.SetTextBoxPlaceHolder(this, newPassword, "NewPasswordPlaceholder", '*');
            // Both password boxes get a localized placeholder and the '*' mask character.
            UIUtils.SetTextBoxPlaceHolder(this, passwordConfirm, "ConfirmPasswordPlaceholder", '*');
        }

        public override void Disable()
        {
            if (this.InvokeRequired)
            {
                // Runs the same method on the UI thread and returns, so the body below never
                // touches controls from a worker thread.
                this.Invoke(new MethodInvoker(() => { this.Disable(); }));
                return;
            }
            //
            // Change the password controls to disabled state
            //
            this.newPassword.Enabled = this.passwordConfirm.Enabled = false;
        }

        public override void Enable()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { this.Enable(); }));
                return;
            }
            //
            // Change the password controls to enabled state
            //
            this.newPassword.Enabled = this.passwordConfirm.Enabled = true;
        }

        public override void Reset()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { this.Reset(); }));
                return;
            }
            // Reset the textboxes and set focus to `password` field
            try
            {
                // Enable runs first, so the boxes can take focus after a Disable.
                this.Enable();

                UIUtils.TextBoxShowPlaceHolder(this, this.newPassword, "NewPasswordPlaceholder");
                UIUtils.TextBoxShowPlaceHolder(this, this.passwordConfirm, "ConfirmPasswordPlaceholder");

                this.newPassword.Focus();

                // Marks the fields as unfilled and notifies listeners with false, matching the
                // boxes that now show placeholders.
                this.setValorizedFields(false);
                this.raiseFieldsValorizedChanged(false);
            }
            catch (Exception)
            {
                //ignore errors
            }
        }

        public override string GetConfirmButtonText(Button control)
        {
            return UIUtils.GetContainerLocalizedLabel(control, "ConfirmChangePasswordButton");
        }

        public override object GetFormData()
        {
            // The confirmation text is not included, because FormValidate requires it to equal the
            // new password.
            var data = new LoginFormData
            {
                Password = CurrentPassword,
                NewPassword = UIUtils.TextBoxGetText(this, this.newPassword),
                Token = this.CurrentToken,
                Account = CurrentAccount,
            };

            return data;
        }

        //
        // Validations
        //
        public override bool FormValidate()
        {
            // An empty box shows the same not-match message, but it leaves the typed text in
            // place. A mismatch goes on to Reset and clears both boxes.
            if (UIUtils.TextBoxGetText(this, this.newPassword) == string.Empty || UIUtils.TextBoxGetText(this, this.passwordConfirm) == string.Empty)
            {
                showError("error_password_not_match");
                return false;
            }

            if (UIUtils.TextBoxGetText(this, this.newPassword) != UIUtils.TextBoxGetText(this, this.passwordConfirm))
            {
                showError("error_password_not_match");
                this.Reset(); //Reset controls
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the localized error, pumps messages so it paints, and blocks the calling UI thread
        /// for 1500 ms before hiding it again.
        /// </summary>
        private void showError(string errorLabel)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => { showError(errorLabel); }));
                return;
            }
            this.labelPasswordChangeError.Text = UIUtils.GetContainerLocalizedLabel(this, errorLabel);
            this.labelPasswordChangeError.Visible = true;
            Application.DoEvents();
            System.Threading.Thread.Sleep(1500);
            this.labelPasswordChangeError.Visible = false;
            Application.DoEvents();
        }

        private bool isValorized()
        {
            // Both boxes need non-whitespace text and a Tag that is non-null and false. A null Tag
            // makes the result false.
            return (this.newPassword.Text.Trim() != string.Empty && this.newPassword.Tag != null && (bool)this.newPassword.Tag == false) && (this.passwordConfirm.Text.Trim() != string.Empty && this.passwordConfirm.Tag != null && (bool)this.passwordConfirm.Tag == false);
        }

        private void onTextFieldChanged(object sender, EventArgs e)
        {
            // The designer wires this handler to TextChanged on both boxes, so every keystroke
            // recomputes the filled state.
            setValorizedFields(isValorized());
        }
    }
}
