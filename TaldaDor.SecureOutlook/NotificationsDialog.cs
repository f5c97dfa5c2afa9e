using System.Collections.Generic;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Lists the errors of a failed send or read, one row each, as the caller gives them.
    /// </summary>
    public partial class NotificationsDialog : Form {
        public NotificationsDialog(List<MessageError> errors) {
            InitializeComponent();
            foreach (MessageError error in errors) {
                lstErrors.Items.Add(new ListViewItem(new[] { error.Code, error.Message }));
            }
        }
    }
}
