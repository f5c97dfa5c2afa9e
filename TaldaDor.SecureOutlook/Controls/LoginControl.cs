using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// A custom login control. This control should be used to embed in all the client login dialogs.
    /// </summary>
    public class LoginControl : UserControl
    {
        #region "Variables"
        /// <summary>
        /// Backing field for AccountInfo, written only through setAccount.
        /// </summary>
        private AccountAssociation _account;
        private System.ComponentModel.IContainer components;
        #endregion

        #region "Constructors"

        /// <summary>
        /// LoginControl Constructor.
        /// </summary>
        /// <param name="confirmButton">Confirm button.</param>
        /// <param name="cancelButton">Cancel button.</param>
        public LoginControl(Button confirmButton, Button cancelButton)
            : this()
        {
        }

        /// <summary>
        /// LoginControl Constructor.
        /// </summary>
        public LoginControl()
        {
            // Creates the components container that Dispose releases.
            InitializeComponent();
        }

        #endregion
        #region "Properties"

        /// <summary>
        /// Gets or sets a value indicating wether the control displays an alternative style in the header.
        /// </summary>
        public virtual bool AlternativeHeader
        {
            // The base class stores the value but never reads it; derived forms may override it.
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating wether the login form is valorized or not.
        /// </summary>
        public bool Valorized
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the account information.
        /// </summary>
        public virtual AccountAssociation AccountInfo
        {
            get { return _account; }
            // The setter goes through virtual setAccount; an override that skips the base call
            // leaves the getter returning the old account.
            set { setAccount(value); }
        }

        #endregion
        #region "Public methods"

        /// <summary>
        /// Resets the user interface controls.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Disables the login control.
        /// </summary>
        public virtual void Disable()
        {
        }

        /// <summary>
        /// Enables the login control.
        /// </summary>
        public virtual void Enable()
        {
        }
        /// <summary>
        /// Obtains a generic object containing the login form data (according to the type of account).
        /// </summary>
        public virtual object GetFormData()
        {
            // The base returns null; derived forms supply account-specific data.
            return null;
        }

        /// <summary>
        /// Validates the form.
        /// </summary>
        /// <returns>A value indicating whether the form is valid or not.</returns>
        public virtual bool FormValidate()
        {
            // The base returns false, so a bare LoginControl never validates.
            return false;
        }

        /// <summary>
        /// Obtains the button text for the confirm button.
        /// </summary>
        /// <param name="confirmButton">The confirm button reference.</param>
        /// <returns>The button text.</returns>
        public virtual string GetConfirmButtonText(Button confirmButton)
        {
            // The base returns null; derived forms supply the text.
            return null;
        }

        #endregion

        #region "Event raising and handling"

        /// <summary>
        /// Occurs when the form fields are valid.
        /// </summary>
        public event EventHandler<bool> FieldsValorizedChanged;


        /// <summary>
        /// Sets the account information.
        /// </summary>
        protected virtual void setAccount(AccountAssociation account)
        {
            _account = account;
        }

        /// <summary>
        /// Raises the fields valorized changed event.
        /// </summary>
        /// <param name="valorized">Valorized fields flag.</param>
        protected void raiseFieldsValorizedChanged(bool valorized)
        {
            // Raised only when at least one handler is attached.
            if (FieldsValorizedChanged != null)
            {
                FieldsValorizedChanged(this, valorized);
            }
        }

        /// <summary>
        /// Defines the valorized fields.
        /// </summary>
        /// <param name="newValorized">New valorized fields flag.</param>
        protected void setValorizedFields(bool newValorized)
        {
            // The event fires only on a real change; since Valorized starts false, an initial
            // false raises nothing.
            if (newValorized != Valorized)
            {
                Valorized = newValorized;
                raiseFieldsValorizedChanged(newValorized);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion

    }
}
