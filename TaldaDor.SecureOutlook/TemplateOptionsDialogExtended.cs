using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook {
    /// <summary>
    /// Edits the options of the message's template. The predefined template is the one the server
    /// gave; the current one, possibly already customised, is edited on a copy and comes back only
    /// on OK.
    /// </summary>
    public partial class TemplateOptionsDialogExtended : Form {
        private Template _predefinedTemplate;

        public TemplateOptionsDialogExtended() {
            InitializeComponent();
            templateControl.ConfigurationPanelsProvider = new TemplateOptionConfigurationPanelsProvider();
        }

        public Template PredefinedTemplate {
            get => _predefinedTemplate;
            set => _predefinedTemplate = value;
        }

        public Template CurrentTemplate {
            get => templateControl.GetTemplate();
            set => setCurrentTemplate(value);
        }

        private void setCurrentTemplate(Template template) {
            // The selector holds only the predefined template: the one "show all options" merges
            // the edited options with.
            templateControl.SetTemplatesList(new List<Template> { _predefinedTemplate ?? template });
            templateControl.SetTemplate(template);
        }

        private void btnConfirm_Click(object sender, EventArgs e) {
            // Failing rows show their own errors, expanded.
            if (templateControl.Validate(new List<string>())) {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
