/*
 * Base class for the option editors. Each virtual hook does nothing by default, so a subclass
 * overrides only the load, store, validate, reset and activation steps it needs. The
 * TemplateOption getter and the two raise helpers all go through OptionControl.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class OptionConfigurationControl: UserControl
    {
        public TemplateOptionControl OptionControl { get; set; }

        public OptionConfigurationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads through OptionControl with no null check, so OptionControl must be assigned before
        /// this property is read or it throws.
        /// </summary>
        public TemplateOption TemplateOption
        {
            get { return OptionControl.TemplateOption; }
        }

        public virtual void StoreProperties(TemplateOption templateOption)
        { 

        }

        public virtual void LoadProperties(TemplateOption templateOption)
        {

        }

        /// <summary>
        /// The default reports the option as valid and adds nothing to messages.
        /// </summary>
        public virtual bool ValidateProperties(List<String> messages)
        {
            return true;
        }

        public virtual void ResetProperties()
        {
        }

        public virtual void Activate()
        { }

        public virtual void Deactivate()
        { }

        public virtual void DisableEditing()
        { }
        public virtual void UpdateRequiredOptions(List<string> result)
        {
           
        }

        protected virtual void showError(string errMessage) { }

        /// <summary>
        /// The request is passed on only when OptionControl has been assigned; otherwise it is
        /// dropped silently.
        /// </summary>
        protected void raiseEnabledOptionsRequired(string[] optionList)
        {
            if (OptionControl != null)
                OptionControl.raiseEnableOptionsRequired(optionList);
        }

        protected void raiseDisabledOptionsRequired(string[] optionList)
        {
            if (OptionControl != null)
                OptionControl.raiseDisableOptionsRequired(optionList);
        }
    }
}
