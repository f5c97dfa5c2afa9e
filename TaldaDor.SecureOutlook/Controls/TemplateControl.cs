/*
 * Shows a template picker above a list of template options and keeps the picked template and the
 * list in step. A template list set by the caller fills the drop-down and is kept in a list whose
 * indices match its items. Each template pushed into the option list is a clone, or a merge with
 * the values already edited. Programmatic selection detaches the change handler so it does not
 * reload the template. The link label switches the list between all options and active ones only,
 * after the current values pass validation.
 */
using TaldaDor.SecureOutlook.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class TemplateControl : UserControl
    {
        #region Miembros Privados 
        /// <summary>
        /// The copy last pushed into the option list, made by cloning or merging, never the
        /// caller's own instance.
        /// </summary>
        private Template _currentTemplate;
        /// <summary>
        /// Index i here matches item i of the drop-down, which the selection handlers rely on when
        /// they index into this list.
        /// </summary>
        private List<Template> _templates = new List<Template>();
        private bool _showAllOptions = true;
        private bool _optionsCustomizable = false;

        /// <summary>
        /// Drop-down entry whose ToString returns Description, so the combo shows the decoded name
        /// while Id is kept alongside.
        /// </summary>
        private class Item
        {
            public string Id;
            public string Description;
            public Item(string id, string description)
            {
                Id = id;
                Description = description;
            }

            public override string ToString()
            {
                return Description;
            }
        }
        #endregion

        #region Constructores
        public TemplateControl()
        {
            InitializeComponent();
            // Both row colors are white, so the list shows no alternating row shading.
            this.templateOptionList.OddRowColor = Color.White;
            this.templateOptionList.EvenRowColor = Color.White;
            // Goes through the property setter so the link label gets its localized text at
            // startup.
            this.ShowCustomOptions = _showAllOptions;
        }
        #endregion
        #region Propiedades
        public bool CustomizableOptions
        {
            // Setting this to false hides the link label, which is the only way the user can
            // toggle between all and active options.
            get { return getOptionsCustomizable(); }
            set { setOptionsCustomizable(value); }
        }

        public bool ShowCustomOptions
        {
            get
            {
                return _showAllOptions;
            }
            set
            {
                _showAllOptions = value;
                // The label names the view the click switches to: while all options show it offers
                // the active ones, and the other way round. Only the flag changes here; the option
                // list picks it up on the next updateTemplate.
                this.lblShowAllOptions.Text = UIUtils.GetContainerLocalizedLabel(this, value ? "show_active_options" : "show_all_options");
            }
        }

        public ITemplateOptionConfigurationPanelsProvider ConfigurationPanelsProvider
        {
            get { return this.templateOptionList.ConfigurationPanelsProvider; }
            set { this.templateOptionList.ConfigurationPanelsProvider = value; }
        }

        #endregion Propiedades

        #region Métodos 

        /// <summary>
        /// Returns the stored list instance itself, not a copy.
        /// </summary>
        public List<Template> GetTemplatesList()
        {
            return _templates;
        }


        public void SetTemplatesList(List<Template> templates)
        {
            // Keeps the caller's list by reference and rebuilds the drop-down in the same order,
            // so indices stay aligned.
            _templates = templates;
            this.cmbTemplate.Items.Clear();
            foreach (var t in templates)
            {
                // Names are HTML-decoded for display, for example "A &amp; B" shows as "A & B".
                Item item = new Item(t.Id, HttpUtility.HtmlDecode(t.Name));
                this.cmbTemplate.Items.Add(item);
            }
        }

        public void SetTemplate(Template template)
        {
            // A null template is ignored and leaves both the list and the selection unchanged.
            if (template != null)
            {
                // Passing false loads a fresh clone, discarding any values edited in the list.
                updateTemplate(template, false);
                updateTemplateSelector(this._currentTemplate);
            }
        }

        public Template GetTemplate()
        {
            // The option list's getter rebuilds the template's options from its rows first, so
            // this returns the edited values.
            if (this.templateOptionList != null)
                return this.templateOptionList.Template;

            return null;
        }

        #endregion

        #region Métodos Privados

        public bool Validate(List<string> messages)
        {
            return templateOptionList.Validate(messages);
        }

        private void updateTemplate(Template template, bool mergeRequired)
        {
            if (mergeRequired)
            {
                // A merge keeps the user's current option values for every key the incoming
                // template still has.
                _currentTemplate = mergeTemplate(template, templateOptionList.Template);
            }
            else
            {
                _currentTemplate = cloneTemplate(template);
            }

            // The flag must be set before Template, because the list reads it while building rows
            // to decide which are visible.
            templateOptionList.ShowAllOptions = this._showAllOptions;
            templateOptionList.Template = _currentTemplate;
        }

        private Template cloneTemplate(Template template)
        {
            var cln = (Template)template.Clone();
            return cln;
        }

        private Template mergeTemplate(Template serverTemplate, Template clientTemplate)
        {
            // Header fields come from the client copy; only the option set is built from both
            // templates.
            Template mixTemplate = new Template
            {
                Id = clientTemplate.Id,
                Name = clientTemplate.Name,
                Description = clientTemplate.Description,
                Type = clientTemplate.Type,
            };

            // Keys come only from the server template, so an option present only in the client
            // copy is dropped. For example, server {A,B} and client {B,C} give A from the server
            // and B from the client.
            foreach (var key in serverTemplate.Options.Keys)
            {
                var serverTemplateoption = serverTemplate.Options[key];

                if (clientTemplate.Options.ContainsKey(key))
                {
                    var mixedTempalateOption = (TemplateOption)clientTemplate.Options[key].Clone();
                    mixTemplate.Options.Add(key, mixedTempalateOption);
                }
                else
                {
                    mixTemplate.Options.Add(key, (TemplateOption)serverTemplateoption.Clone());
                }
            }

            return mixTemplate;
        }

        private void setOptionsCustomizable(bool value)
        {
            this._optionsCustomizable = value;
            this.lblShowAllOptions.Visible = value;
        }

        private bool getOptionsCustomizable()
        {
            return this._optionsCustomizable;
        }

        private int updateTemplateSelector(Template template)
        {
            int i = 0;
            // The handler is detached so setting SelectedIndex does not call updateTemplate with
            // false and replace the clone just loaded.
            this.cmbTemplate.SelectedIndexChanged -= new System.EventHandler(this.onSelectedTemplateChanged);
            foreach (Template t in _templates)
            {
                // Templates are matched by Id, not by reference.
                if (t.Id == template.Id)
                {
                    this.cmbTemplate.SelectedIndex = i;
                    break;
                }
                i++;
            }
            this.cmbTemplate.SelectedIndexChanged += new System.EventHandler(this.onSelectedTemplateChanged);
            // Returns the matched index, or _templates.Count when no Id matches, in which case the
            // selection is left unchanged.
            return i;
        }

        #endregion

        #region Eventos 

        private void onSelectedTemplateChanged(object sender, EventArgs e)
        {
            // A user pick loads a fresh clone of that template, dropping edits made to the
            // previous one.
            updateTemplate(this._templates[this.cmbTemplate.SelectedIndex], false);
        }

        private void onAdvancedOptionClick(object sender, EventArgs e)
        {

            var errorMessages = new List<string>();
            // The view toggles only when the current values pass validation; failing rows are
            // opened and scrolled to by the list.
            if (this.templateOptionList.Validate(errorMessages))
            {
                this.ShowCustomOptions = !_showAllOptions;


                // With no selection (index -1) the current template is merged with itself; either
                // way the merge keeps the edited values.
                updateTemplate(this.cmbTemplate.SelectedIndex >= 0 ? this._templates[this.cmbTemplate.SelectedIndex] : this._currentTemplate, true);
            }
        }

        private void pnlTemplate_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Draws a 1-pixel light gray border around the panel holding the drop-down; any
                // drawing exception is swallowed.
                ControlPaint.DrawBorder(e.Graphics, 
                    this.pnlTemplate.ClientRectangle, 
                    Color.LightGray, 
                    1, ButtonBorderStyle.Solid, 
                    Color.LightGray, 
                    1, ButtonBorderStyle.Solid, 
                    Color.LightGray, 
                    1, ButtonBorderStyle.Solid, 
                    Color.LightGray, 
                    1, ButtonBorderStyle.Solid);
            } catch { }
        }

        #endregion
    }
}
