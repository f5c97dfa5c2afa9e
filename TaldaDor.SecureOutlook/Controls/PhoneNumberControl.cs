/*
 * Pairs a read-only email account label with an editable phone number box drawn inside a bordered
 * panel. CheckNumber runs the validation, stores the outcome in HasError and ErrorMessage, and
 * calls Refresh; the panel's paint handler then draws a red or light-gray border from HasError.
 * The next key released in the box clears a shown error. Clicks on the label, panel or box are
 * raised again as this control's own Click.
 */
namespace TaldaDor.SecureOutlook.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Outlook = Microsoft.Office.Interop.Outlook;

    using NLog;
    using PhoneNumbers;

    public partial class PhoneNumberControl : UserControl
    {
        
        public PhoneNumberControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The placeholder is applied before any text is set, so a null or empty number leaves the
        /// placeholder showing.
        /// </summary>
        public PhoneNumberControl(IContactItemsProvider provider, string emailAccount, string phoneNumber)
            : this()
        {
            UIUtils.SetTextBoxPlaceHolder(this, txtPhoneNumber, "phone_number_placeholder");
            ContactsProvider = provider;
            EmailAccount = emailAccount;

            if (!string.IsNullOrEmpty(phoneNumber))
            {
                TelephoneNumber = phoneNumber;
            }

            // Any non-null number counts as an existing contact, even an empty one. For example,
            // "" sets no text but ContactExists is true, while null makes it false.
            ContactExists = (phoneNumber != null);
            if (ContactExists)
                this.switchToGetContactMode();
            else
                this.switchToAddContactMode();
        }

        public string EmailAccount
        {
            get
            {
                return this.lblAccount.Text;
            }
            set
            {
                this.lblAccount.Text = value;
            }
        }

        public string TelephoneNumber
        {
            get
            {
                return UIUtils.TextBoxGetText(this, this.txtPhoneNumber, "");
            }
            set
            {
                UIUtils.TextBoxSetText(this, this.txtPhoneNumber, value);
            }
        }

        public bool HasError
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public bool ContactExists
        {
            get;
            set;
        }

        public Int64 InspectorHandle
        {
            get;
            set;
        }

        public IContactItemsProvider ContactsProvider
        {
            get;
            set;
        }

        /// <summary>
        /// The result is also kept in HasError, and Refresh repaints the panel so its border shows
        /// the new state at once.
        /// </summary>
        public bool CheckNumber()
        {
            if (!this.isValidPhoneNumber())
            {
                this.HasError = true;
                this.Refresh();
                return false;
            }
            else
            {
                this.HasError = false;
                this.Refresh();
                return true;
            }
        }

        #region private methods

        /// <summary>
        /// The checks run in order: blank after trimming, then the required "+" prefix and a space,
        /// then a libphonenumber parse and validity check. For example, "0123 456" fails at the
        /// prefix check, while "+1 555 0100" reaches the parse.
        /// </summary>
        private bool isValidPhoneNumber()
        {
            bool result = false;
            try
            {
                // ErrorMessage is cleared first, so it stays null only when validation succeeds.
                // onPhoneNumberKeyUp relies on this to tell whether an error is showing.
                this.ErrorMessage = null;

                if (this.TelephoneNumber.Trim() == string.Empty)
                {
                    this.ErrorMessage = UIUtils.GetContainerLocalizedLabel(this, "phone_number_error_empty_value");
                    result = false;
                }
                else if (!(this.TelephoneNumber.StartsWith("+") && this.TelephoneNumber.Contains(" ")))
                {
                    this.ErrorMessage = UIUtils.GetContainerLocalizedLabel(this, "phone_number_error_no_prefix");
                    result = false;
                }
                else
                {
                    // Parsing with a null default region accepts only numbers in international
                    // form, which the earlier "+" check requires.
                    result = PhoneNumberUtil.GetInstance().IsValidNumber(PhoneNumberUtil.GetInstance().Parse(this.TelephoneNumber, null));
                    if (!result)
                        this.ErrorMessage = UIUtils.GetContainerLocalizedLabel(this, "phone_number_error_invalid_format");
                }

            }
            catch(Exception ex)
            {
                // Parse throws on input it cannot read, for example a "+" with no digits. The
                // exception text is passed to the localized message instead of being rethrown.
                this.ErrorMessage = UIUtils.GetContainerLocalizedLabel(this, "phone_number_error_invalid_format", ex.Message);
                result = false;
            }

            return result;
        }

        private void switchToAddContactMode()
        {
        }

        private void switchToGetContactMode()
        {
        }

        private void onContactClick(object sender, EventArgs e)
        {
            
            Outlook.ContactItem contactItem = ContactsProvider.GetContactFromEmailAddress(this.lblAccount.Text);
            if (contactItem == null)
            {
                contactItem = ContactsProvider.AddContactFromEmailAddress(this.lblAccount.Text);
                contactItem.MobileTelephoneNumber = UIUtils.TextBoxGetText(this, this.txtPhoneNumber, "");
                this.showContactItem(contactItem);
                if (contactItem.Saved)
                {
                    this.updatePhoneNumber(contactItem.MobileTelephoneNumber);
                    this.switchToGetContactMode();
                }
            }
            else
            {
                this.showContactItem(contactItem);
                this.updatePhoneNumber(contactItem.MobileTelephoneNumber);
            }

        }

        private void showContactItem(Outlook.ContactItem item)
        {
            UIUtils.EnableWindow(new IntPtr(InspectorHandle), true);
            ((Outlook._ContactItem)item).Display(true);
            UIUtils.EnableWindow(new IntPtr(InspectorHandle), false);
            UIUtils.EnableWindow(this.ParentForm.Handle, true);
        }
       
        private void updatePhoneNumber(string phoneNumber)
        {
            UIUtils.TextBoxSetText(this, this.txtPhoneNumber, phoneNumber);
        }

        /// <summary>
        /// This handles pnlNumber's Paint event and draws a 1-pixel solid border on all four sides
        /// of the panel.
        /// </summary>
        private void onPaint(object sender, PaintEventArgs e)
        {
            if (this.HasError)
            {
                ControlPaint.DrawBorder(e.Graphics,
                    pnlNumber.ClientRectangle, Color.Red, 1, ButtonBorderStyle.Solid,
                    Color.Red, 1, ButtonBorderStyle.Solid, Color.Red, 1, ButtonBorderStyle.Solid,
                    Color.Red, 1, ButtonBorderStyle.Solid); 
            }
            else
            {
                ControlPaint.DrawBorder(e.Graphics,
                    pnlNumber.ClientRectangle, Color.LightGray, 1, ButtonBorderStyle.Solid,
                    Color.LightGray, 1, ButtonBorderStyle.Solid, Color.LightGray, 1, ButtonBorderStyle.Solid,
                    Color.LightGray, 1, ButtonBorderStyle.Solid);
            }
        }

        /// <summary>
        /// This method fires when the controls are clicked 
        /// </summary>
        /// <param name="sender">control that rise the event</param>
        /// <param name="e">event arguments</param>
        private void onControlClick(object sender, EventArgs e)
        {
            // Raising the control's own Click lets a container handle clicks on any child through
            // one event.
            this.OnClick(e);
        }

        private void onPhoneNumberKeyUp(object sender, KeyEventArgs e)
        {
            // Only the first key released after a failed check clears the error, because
            // ErrorMessage is null afterwards. Refresh removes the red border, and a Click is
            // raised as well.
            if (this.ErrorMessage != null)
            {

                this.ErrorMessage = null;
                this.HasError = false;
                this.Refresh();
                this.OnClick(e);
            }
        }

        #endregion
    }
}
