using System.Reflection;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Shows the add-in's name and version and the version of the service it talks to.
    /// </summary>
    public partial class AboutDialog : Form {
        public AboutDialog() {
            InitializeComponent();
            lblVersion.Text = UIUtils.GetContainerLocalizedLabel(this, "version", Assembly.GetExecutingAssembly().GetName().Version);
            // The service version is known once the add-in has asked the service for it.
            lblServerVersion.Text = UIUtils.GetContainerLocalizedLabel(this, "server_version", ThisAddIn.Compatibility?.ServerVersion ?? "-");
        }
    }
}
