using System.Windows.Forms;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Small modal "please wait" window; WaitPanelWrapper shows and closes it.
    /// </summary>
    public partial class WaitingDialog : Form {
        public WaitingDialog() {
            InitializeComponent();
        }
    }
}
