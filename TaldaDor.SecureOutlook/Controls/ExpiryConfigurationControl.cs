using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Domain;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// Control to configure an expiry either as a date or as a period.
    /// </summary>
    public partial class ExpiryConfigurationControl : OptionConfigurationControl
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="T:TaldaDor.SecureOutlook.Controls.ExpiryConfigurationControl"/> class.
        /// </summary>
        public ExpiryConfigurationControl()
        {
            this.InitializeComponent();
            this.ResetProperties();
        }

        /// <summary>
        /// Resets default parameters.
        /// </summary>
        public override void ResetProperties()
        {
            // Item order must match the multipliers 60, 3600 and 86400 used below: minutes, hours,
            // days.
            cmbPeriodType.Items.Clear();
            cmbPeriodType.Items.Add(UIUtils.GetContainerLocalizedLabel(this, "period_minutes"));
            cmbPeriodType.Items.Add(UIUtils.GetContainerLocalizedLabel(this, "period_hours"));
            cmbPeriodType.Items.Add(UIUtils.GetContainerLocalizedLabel(this, "period_days"));

            rdoDate.Checked = true;
            dateLimit.Value = DateTime.Today.AddDays(1);
            // Value is set before MinDate so the value is never below the minimum.
            dateLimit.MinDate = DateTime.Today.AddDays(1);

            txtPeriodValue.Enabled = false;
            txtPeriodValue.Text = "1";

            cmbPeriodType.Enabled = false;
            cmbPeriodType.SelectedIndex = 0;
        }

        /// <summary>
        /// Stores the configured expiry into the template option.
        /// </summary>
        /// <param name="templateOption">Template option that receives the selected key and value</param>
        public override void StoreProperties(TemplateOption templateOption)
        {
            templateOption.Childs.Clear();
            
            if (rdoDate.Checked)
            {
                templateOption.SelectedKey = "date";
                // The date is stored as DateTime ticks; LoadProperties reads it back with
                // long.Parse.
                templateOption.SelectedValue = dateLimit.Value.Ticks.ToString();
            }
            else
            {
                templateOption.SelectedKey = "duration";
                // The period is stored in seconds, e.g. 2 hours gives 7200.
                templateOption.SelectedValue = getPeriodSeconds().ToString();
            }
            

        }

        public override void LoadProperties(TemplateOption templateOption)
        {
            switch (templateOption.SelectedKey)
            {
                case "date":
                    rdoDate.Checked = true;
                    long ticks = long.Parse(templateOption.SelectedValue);
                    DateTime dtTicks = new DateTime(ticks);
                    // Lowers MinDate for a stored date earlier than tomorrow, so setting Value
                    // does not throw ArgumentOutOfRangeException.
                    if (dtTicks < dateLimit.MinDate)
                        dateLimit.MinDate = dtTicks;

                    dateLimit.Value = new DateTime(ticks);
                    break;
                case "duration":
                    rdoPeriod.Checked = true;
                    // Throws on non-numeric text; an unknown key leaves the controls unchanged.
                    long seconds = long.Parse(templateOption.SelectedValue);
                    int periodType = getPeriodTypeFromSeconds(seconds);
                    cmbPeriodType.SelectedIndex = periodType;
                    // The unit divides the value evenly, e.g. 5400 seconds loads as 90 minutes;
                    // only a value that is not a whole number of minutes is truncated.
                    txtPeriodValue.Text = getPeriodValueFromSeconds(seconds, periodType).ToString();
                    break;
                default:
                    break;
            }
        }

        public override void DisableEditing()
        {
            rdoDate.Enabled = false;
            rdoPeriod.Enabled = false;
            dateLimit.Enabled = false;
            cmbPeriodType.Enabled = false;
            txtPeriodValue.Enabled = false;
        }


        private long getPeriodSeconds()
        {
            int[] periodMultipliers = new int[] { 60, 3600, 86400 };
            // int.Parse throws on text that is not a number, so ValidateProperties should pass
            // first. The product is taken in long, so large day counts do not overflow.
            return (long)periodMultipliers[cmbPeriodType.SelectedIndex] * int.Parse(txtPeriodValue.Text);
        }

        private int getPeriodTypeFromSeconds(long secondsValue)
        {
            int[] periodMultipliers = new int[] { 60, 3600, 86400 };
            int iPeriodType = periodMultipliers.Length - 1;
            // Picks the largest unit with at least one whole unit that divides the value evenly,
            // falling back to minutes. For example, 7200 gives hours, 5400 gives minutes and 30
            // gives minutes, with a value of 0.
            for (; iPeriodType > 0 && (secondsValue / periodMultipliers[iPeriodType] == 0 || secondsValue % periodMultipliers[iPeriodType] != 0); iPeriodType--) ;

            return iPeriodType;
        }

        private long getPeriodValueFromSeconds(long secondsValue, int periodType)
        {
            int[] periodMultipliers = new int[] { 60, 3600, 86400 };
            return secondsValue / periodMultipliers[periodType];
        }
        /// <summary>
        /// Validates all the properties of the control.
        /// </summary>
        /// <param name="messages">List of messages that caused the validation error. If empty, validation is successful.</param>
        /// <returns>True if property values are valid, False if there is a validation error.</returns>
        public override bool ValidateProperties(List<string> messages)
        {
            bool result = true;

            lblError.Visible = false;

            if (rdoDate.Checked)
            {
                // Only dates from tomorrow onward pass. This matches the MinDate set in
                // ResetProperties.
                if (dateLimit.Value.CompareTo(DateTime.Today.AddDays(1)) < 0)
                {
                    string error = UIUtils.GetContainerLocalizedLabel(this, "expiry_date_limit_error");
                    messages.Add(error);
                    showError(error);
                    result = false;
                }
            }
            else
            {
                int periodMultip = 0;

                // On a failed parse periodMultip is 0, so the next check also fails and one
                // message is added.
                if (!int.TryParse(txtPeriodValue.Text, out periodMultip))
                    result = false;

                if (periodMultip <= 0)
                    result = false;

                if (!result)
                {
                    string error = UIUtils.GetContainerLocalizedLabel(this, "expiry_period_limit_error");
                    messages.Add(error);
                    showError(error);
                }
            }

            return result;
        }

        protected override void showError(string errMessage)
        {
            lblError.Text = errMessage;
            lblError.Visible = true;
            // Taller height makes room for the error label.
            this.Height = 140;
        }

        private void onDateChecked(object sender, EventArgs e)
        {
            dateLimit.Enabled = rdoDate.Checked;
            txtPeriodValue.Enabled = !rdoDate.Checked;
            cmbPeriodType.Enabled = !rdoDate.Checked;
        }
    }
}
