/*
 * Edits a resharing setting as a choice between two radio buttons, and maps a template option's
 * SelectedKey to one of two fixed keys and back; reset selects the first button.
 */
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class ResharingConfigurationControl : OptionConfigurationControl
    {
        public ResharingConfigurationControl()
        {
            InitializeComponent();
        }

        public override void ResetProperties()
        {
            rdoAlways.Checked = true;
        }

        public override void LoadProperties(TemplateOption templateOption)
        {
            var selectedKey = templateOption.SelectedKey;
            // Any key other than the two handled here leaves the buttons unchanged, so the
            // previous choice stays shown.
            switch (selectedKey)
            {
                case "ResharingAlways":
                    rdoAlways.Checked = true;
                    break;
                case "ResharingAuthorized":
                    rdoAuthorized.Checked = true;
                    break;
            }
        }

        public override void StoreProperties(TemplateOption templateOption)
        {
            // The authorized key is stored whenever the first button is unchecked, so only these
            // two keys are ever written.
            templateOption.SelectedKey = rdoAlways.Checked ? "ResharingAlways" : "ResharingAuthorized";
        }

        public override void DisableEditing()
        {
            // Disabling both buttons keeps the current selection, which StoreProperties still
            // reads.
            rdoAlways.Enabled = false;
            rdoAuthorized.Enabled = false;
        }
    }
}
