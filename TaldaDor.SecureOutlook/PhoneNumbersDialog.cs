using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Asks for the mobile numbers of the recipients that receive their PIN by SMS, one
    /// PhoneNumberControl per address. Numbers the service lacks are taken from the contacts when
    /// they are there; OK closes only when every number passes PhoneNumberControl's rules.
    /// </summary>
    public partial class PhoneNumbersDialog : Form {
        private IContactItemsProvider _contacts;
        private long _inspectorHandle;

        public PhoneNumbersDialog(IContactItemsProvider contacts, long inspectorHandle) {
            InitializeComponent();
            _contacts = contacts;
            _inspectorHandle = inspectorHandle;
        }

        /// <summary>
        /// Address to mobile number; a null number is one the service does not know.
        /// </summary>
        public Dictionary<string, string> PhoneNumbers {
            get => getPhoneNumbers();
            set => setPhoneNumbers(value);
        }

        /// <summary>
        /// Shows the dialog centred over the given window bounds (the inspector's).
        /// </summary>
        public DialogResult ShowAsDialog(int left, int top, int width, int height) {
            StartPosition = FormStartPosition.Manual;
            Location = new Point(left + (width - Width) / 2, top + (height - Height) / 2);
            return ShowDialog();
        }

        private void setPhoneNumbers(Dictionary<string, string> phoneNumbers) {
            flowPanel.Controls.Clear();
            foreach (KeyValuePair<string, string> address in phoneNumbers) {
                string number = address.Value ?? _contacts.GetPhoneNumber(address.Key);
                var control = new PhoneNumberControl(_contacts, address.Key, number) {
                    InspectorHandle = _inspectorHandle
                };
                control.Click += onPhoneNumberClick;
                flowPanel.Controls.Add(control);
            }
        }

        private Dictionary<string, string> getPhoneNumbers() {
            var phoneNumbers = new Dictionary<string, string>();
            foreach (PhoneNumberControl control in flowPanel.Controls) {
                phoneNumbers[control.EmailAccount] = control.TelephoneNumber;
            }
            return phoneNumbers;
        }

        private void onPhoneNumberClick(object sender, EventArgs e) {
            lblError.Visible = false;
        }

        private void btnConfirm_Click(object sender, EventArgs e) {
            string error = null;
            foreach (PhoneNumberControl control in flowPanel.Controls) {
                // Every number is checked, so each wrong one gets its red border; the first error
                // is the one shown.
                if (!control.CheckNumber() && error == null) {
                    error = control.ErrorMessage;
                }
            }

            if (error != null) {
                lblError.Text = error;
                lblError.Visible = true;
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
