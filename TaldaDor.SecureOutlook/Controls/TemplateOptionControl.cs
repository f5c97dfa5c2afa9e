using TaldaDor.SecureOutlook.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    /// <summary>
    /// One row of TemplateOptionListControl: a check box for the option and, when the option has a
    /// configuration panel, a link that shows or hides it below the row.
    /// </summary>
    public partial class TemplateOptionControl : UserControl
    {
        private TemplateOption _templateOption;
        private OptionConfigurationControl _configurationPanel;
        private bool _customizable;
        private bool _propertiesVisible;

        public TemplateOptionControl()
        {
            InitializeComponent();
        }

        public event EventHandler<CancelEventArgs> AfterHideProperties;

        /// <summary>
        /// Raised with a CancelEventArgs; a handler that sets Cancel keeps the properties closed.
        /// </summary>
        public event EventHandler BeforeShowProperties;
        public event EventHandler AfterShowProperties;
        public event EventHandler<string[]> EnableOptionListRequired;
        public event EventHandler<string[]> DisableOptionListRequired;
        public event EventHandler OptionSelectedChanged;

        public TemplateOption TemplateOption
        {
            get { return _templateOption; }
            set
            {
                _templateOption = value;
                chkSelected.Text = value != null ? HttpUtility.HtmlDecode(value.Label) : string.Empty;
            }
        }

        public bool Selected
        {
            get { return chkSelected.Checked; }
            set { chkSelected.Checked = value; }
        }

        public bool Editable
        {
            get { return chkSelected.Enabled; }
            set { chkSelected.Enabled = value; }
        }

        public bool LastItem
        {
            get { return !lblSeparator.Visible; }
            set { lblSeparator.Visible = !value; }
        }

        public bool Customizable
        {
            get { return _customizable; }
            set
            {
                _customizable = value;
                updatePropertiesLink();
            }
        }

        public OptionConfigurationControl ConfigurationPanel
        {
            get { return _configurationPanel; }
            set { setConfigurationPanel(value); }
        }

        /// <summary>
        /// Loads the option into the panel and the check box. Options the template imposes can be
        /// neither deselected nor configured.
        /// </summary>
        public void InitProperties()
        {
            if (_configurationPanel != null)
            {
                _configurationPanel.LoadProperties(_templateOption);
            }

            Selected = _templateOption.Active;

            if (!_templateOption.Editable)
            {
                Editable = false;
                if (_configurationPanel != null)
                {
                    _configurationPanel.DisableEditing();
                }
            }
        }

        /// <summary>
        /// Only a selected option stores its panel's values, so an option left off keeps the
        /// values the template gave it.
        /// </summary>
        public void UpdateProperties()
        {
            if (Selected && _configurationPanel != null)
            {
                _configurationPanel.StoreProperties(_templateOption);
            }
        }

        public bool ValidateProperties(List<string> messages)
        {
            if (_configurationPanel == null)
                return true;

            return _configurationPanel.ValidateProperties(messages);
        }

        public void ShowCustomProperties()
        {
            if (_configurationPanel == null)
                return;

            _propertiesVisible = true;
            RefreshControl();
            AfterShowProperties?.Invoke(this, EventArgs.Empty);
        }

        public void HideCustomProperties()
        {
            if (!_propertiesVisible)
                return;

            _propertiesVisible = false;
            RefreshControl();
            AfterHideProperties?.Invoke(this, new CancelEventArgs());
        }

        public void RefreshControl()
        {
            pnlProperties.Visible = _propertiesVisible;
            pnlProperties.Width = ClientSize.Width;
            if (_configurationPanel != null)
            {
                pnlProperties.Height = _configurationPanel.Height;
            }
            Height = pnlProperties.Top + (_propertiesVisible ? pnlProperties.Height : 0) + lblSeparator.Height;
        }

        public void raiseEnableOptionsRequired(string[] optionList)
        {
            EnableOptionListRequired?.Invoke(this, optionList);
        }

        public void raiseDisableOptionsRequired(string[] optionList)
        {
            DisableOptionListRequired?.Invoke(this, optionList);
        }

        private void setConfigurationPanel(OptionConfigurationControl panel)
        {
            pnlProperties.Controls.Clear();
            _configurationPanel = panel;
            if (panel != null)
            {
                panel.OptionControl = this;
                panel.Location = new System.Drawing.Point(0, 0);
                panel.SizeChanged += onConfigurationPanelSizeChanged;
                pnlProperties.Controls.Add(panel);
            }
            updatePropertiesLink();
            RefreshControl();
        }

        private void updatePropertiesLink()
        {
            lblProperties.Visible = _customizable && _configurationPanel != null;
        }

        private void onConfigurationPanelSizeChanged(object sender, EventArgs e)
        {
            RefreshControl();
        }

        /// <summary>
        /// Programmatic selection, by the list or by InitProperties, passes through here too, so
        /// the options this one requires follow it. Active follows at once: the list validates and
        /// sizes by it.
        /// </summary>
        private void onSelectedChanged(object sender, EventArgs e)
        {
            _templateOption.Active = Selected;
            if (Selected)
            {
                raiseEnableOptionsRequired(_templateOption.Required);
            }
            else
            {
                raiseDisableOptionsRequired(_templateOption.Required);
            }
            OptionSelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Click comes only from the user, so the panel's own requirements are raised or released
        /// only then, as the panels expect.
        /// </summary>
        private void onSelectedClick(object sender, EventArgs e)
        {
            if (_configurationPanel == null)
                return;

            if (Selected)
                _configurationPanel.Activate();
            else
                _configurationPanel.Deactivate();
        }

        private void onPropertiesClick(object sender, EventArgs e)
        {
            if (_propertiesVisible)
            {
                HideCustomProperties();
                return;
            }

            var args = new CancelEventArgs();
            BeforeShowProperties?.Invoke(this, args);
            if (!args.Cancel)
            {
                ShowCustomProperties();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (pnlProperties != null)
                pnlProperties.Width = ClientSize.Width;
        }
    }
}
