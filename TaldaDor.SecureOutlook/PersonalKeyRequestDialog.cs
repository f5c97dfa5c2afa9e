using System.Windows.Forms;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Asks for the personal key of a message or of a protected folder, showing the hint its owner
    /// left. The session is the caller's; the key is checked by whoever uses it.
    /// </summary>
    public partial class PersonalKeyRequestDialog : Form {
        public PersonalKeyRequestDialog(SessionInfo session, string personalKeyHint) {
            InitializeComponent();
            lblHint.Text = UIUtils.GetContainerLocalizedLabel(this, "personal_key_hint", personalKeyHint);
        }

        public string TypedPrivateKey {
            get => txtPersonalKey.Text;
        }
    }
}
