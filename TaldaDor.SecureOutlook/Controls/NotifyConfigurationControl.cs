namespace TaldaDor.SecureOutlook.Controls
{
    using System;
    using System.Windows.Forms;
    using TaldaDor.SecureOutlook;
    using TaldaDor.SecureOutlook.Domain;
    using NLog;
        
    public partial class NotifyConfigurationControl : OptionConfigurationControl
    {
        private bool _onlyMeOptionLimitation = false;

        public NotifyConfigurationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets/Sets a value indicating whether Only Me option should be selected. The rest of the option will be disabled
        /// </summary>
        public bool OnlyMeOptionLimitation
        {
            get { return _onlyMeOptionLimitation; }
            set { this.setOnlyMeOptionLimitation(value);  }
        }


        /// <summary>
        /// Only true changes the buttons: it forces Only me and disables All recipients. Setting
        /// false just records the flag and re-enables nothing.
        /// </summary>
        private void setOnlyMeOptionLimitation(bool value)
        {
            _onlyMeOptionLimitation = value;
            if (_onlyMeOptionLimitation)
            {
                rdoOnlyMe.Checked = true;
                rdoAllRecipients.Enabled = false;
            }
        }

        /// <summary>
        /// Resets the configurations
        /// </summary>
        public override void ResetProperties()
        {
            // Matches the designer default, and does not re-enable a button that was disabled
            // elsewhere.
            rdoOnlyMe.Checked = true;
        }

        /// <summary>
        /// Loads the configuration
        /// </summary>
        /// <param name="templateOption">
        /// Domain Object
        /// </param>
        public override void LoadProperties(TemplateOption templateOption)
        {
            // An unknown or null key returns early and keeps whichever button is already checked.
            switch (templateOption.SelectedKey)
            {
                case "me":
                    rdoOnlyMe.Checked = true;
                    break;
                case "all":
                    rdoAllRecipients.Checked = true;
                    break;
                default:
                    return;
            }
        }
        
        /// <summary>
        /// Saves the configuration
        /// </summary>
        /// <param name="templateOption">
        /// Domain Object
        /// </param>
        public override void StoreProperties(TemplateOption templateOption)
        {
            // The keys "me" and "all" must match those read in LoadProperties. If neither button
            // is checked, SelectedKey keeps its previous value.
            if (rdoOnlyMe.Checked)
            {
                templateOption.SelectedKey = "me";
            }
            else if (rdoAllRecipients.Checked)
            {
                templateOption.SelectedKey = "all";
            }
        }
        
        /// <summary>
        /// Sets the control to disabled mode
        /// </summary>
        public override void DisableEditing()
        {
            rdoOnlyMe.Enabled = false;
            rdoAllRecipients.Enabled = false;
        }
    }
}
