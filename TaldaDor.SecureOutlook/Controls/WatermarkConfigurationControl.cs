/*
 * Edits a watermark option through two pairs of radio buttons. One pair sets the type, stored in
 * SelectedKey as "full" or "oblique". The other sets whether the watermark applies only when
 * printing, stored as the Active flag of an "onlyprint" child. LoadProperties and StoreProperties
 * copy values between the option and the radios. Activate, Deactivate and the click handlers
 * report the Required entries of the chosen values through raiseEnabledOptionsRequired and
 * raiseDisabledOptionsRequired, so each change releases one value's requirements and claims the
 * other's.
 */
using TaldaDor.SecureOutlook.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class WatermarkConfigurationControl : OptionConfigurationControl
    {
        public WatermarkConfigurationControl()
        {
            InitializeComponent();
        }

        public override bool ValidateProperties(List<string> messages)
        {
            return true;
        }

        public override void LoadProperties(TemplateOption option)
        {
            // Any other key leaves the type radios as they were.
            switch (option.SelectedKey)
            {
                case "full":
                    rdoFullScreen.Checked = true;
                    break;
                case "oblique":
                    rdoOblique.Checked = true;
                    break;
            }

            // Without an onlyprint child the watermark is treated as always applied.
            if (option.Childs.ContainsKey("onlyprint"))
            {
                this.rdoOnlyPrint.Checked = option.Childs["onlyprint"].Active;
                this.rdoAlways.Checked = !option.Childs["onlyprint"].Active;
            }
            else
            {
                rdoOnlyPrint.Checked = false;
                rdoAlways.Checked = true;
            }
        }

        public override void StoreProperties(TemplateOption option)
        {
            option.SelectedKey = this.rdoFullScreen.Checked ? "full" : "oblique";

            TemplateOption onlyPrintOption = option.Childs.Where(x => x.Key == "onlyprint").Select(x => x.Value).FirstOrDefault();
            // The onlyprint child is created when it is absent, so a stored option always carries
            // it.
            if (option.Childs.ContainsKey("onlyprint"))
            {
                onlyPrintOption = option.Childs["onlyprint"];
            }
            else
            {
                onlyPrintOption = new TemplateOption() { Id = "onlyprint" };
                option.Childs.Add("onlyprint", onlyPrintOption);
            }

            if (onlyPrintOption != null)
                onlyPrintOption.Active = this.rdoOnlyPrint.Checked;
        }

        public override void DisableEditing()
        {
            this.rdoFullScreen.Enabled = false;
            this.rdoAlways.Enabled = false;

            this.rdoOblique.Enabled = false;
            this.rdoOnlyPrint.Enabled = false;
        }

        /// <summary>
        /// Activation picks full screen and always, so only the full type's requirements are
        /// claimed.
        /// </summary>
        public override void Activate()
        {
            this.rdoFullScreen.Checked = true;
            this.rdoAlways.Checked = true;

            raiseEnabledOptionsRequired(TemplateOption.Values["full"].Required);
        }

        /// <summary>
        /// Releases the requirements of the current choices; the onlyprint ones are released only
        /// when print-only is checked, matching onWatermarkApplicationClick.
        /// </summary>
        public override void Deactivate()
        {
            if (this.rdoFullScreen.Checked)
            {
                raiseDisabledOptionsRequired(TemplateOption.Values["full"].Required);
            }
            else
            {
                raiseDisabledOptionsRequired(TemplateOption.Values["oblique"].Required);
            }

            if (this.rdoOnlyPrint.Checked)
            {
                raiseDisabledOptionsRequired(TemplateOption.Childs["onlyprint"].Required);
            }
        }

        /// <summary>
        /// Unlike Activate, a reset picks print-only, and it raises no notifications.
        /// </summary>
        public override void ResetProperties()
        {
            this.rdoFullScreen.Checked = true;
            this.rdoOnlyPrint.Checked = true;
        }

        private void onObliqueStateChanged(object sender, EventArgs e)
        {

        }

        private void onAlwaysStateChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the radio state after the click, then releases the other type's requirements and
        /// claims those of the chosen type.
        /// </summary>
        private void onWatermarkTypeClick(object sender, EventArgs e)
        {
            if (rdoOblique.Checked)
            {
                raiseDisabledOptionsRequired(TemplateOption.Values["full"].Required);
                raiseEnabledOptionsRequired(TemplateOption.Values["oblique"].Required);
            }
            else
            {
                raiseEnabledOptionsRequired(TemplateOption.Values["full"].Required);
                raiseDisabledOptionsRequired(TemplateOption.Values["oblique"].Required);
            }
        }

        /// <summary>
        /// Print-only claims the onlyprint child's requirements and Always releases them.
        /// </summary>
        private void onWatermarkApplicationClick(object sender, System.EventArgs e)
        {
            if (rdoAlways.Checked)
            {
                raiseDisabledOptionsRequired(TemplateOption.Childs["onlyprint"].Required);
            }
            else
            {
                raiseEnabledOptionsRequired(TemplateOption.Childs["onlyprint"].Required);
            }
        }
    }
}
