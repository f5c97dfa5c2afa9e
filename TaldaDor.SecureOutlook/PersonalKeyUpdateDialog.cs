using System;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Asks for a new personal key, its confirmation and a hint through PrivateKeyControl; OK
    /// closes only once the control's rules, and the service's check, accept the key.
    /// </summary>
    public partial class PersonalKeyUpdateDialog : Form {
        public PersonalKeyUpdateDialog() {
            InitializeComponent();
        }

        public SessionInfo Session {
            get => privateKeyControl.Session;
            set => privateKeyControl.Session = value;
        }

        public string PersonalKey { get; private set; }

        public string PersonalKeyHint { get; private set; }

        private void btnConfirm_Click(object sender, EventArgs e) {
            if (privateKeyControl.FormValidate()) {
                var data = (EmailOptionsFormData) privateKeyControl.GetFormData();
                PersonalKey = data.PrivateKey;
                PersonalKeyHint = data.PrivateKeyHint;
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
