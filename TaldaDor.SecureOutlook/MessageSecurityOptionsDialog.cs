/*
 * Lets the user pick a template and an access level for a message, through two combo boxes.
 * TemplateList fills the template combo, and CurrentTemplate then selects the entry with the same
 * Id, since both lookups go through the stored list; that list must be set first. The access-level
 * combo is built on the first assignment of CurrentAccessLevel, so EnableOnlyLoginRequired and
 * PersonalKeyAssigned must be set before it. Selections made in setAccessLevel and
 * setCurrentTemplate detach the SelectedIndexChanged handlers, so only other changes run the
 * personal-key confirmation or reset the current template.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Properties;
using TaldaDor.Proxy.Dto.Enums;
using NLog;

namespace TaldaDor.SecureOutlook {
    public partial class MessageSecurityOptionsDialog : Form, IMessageOptionsDialog {
        #region Properties / Fields

        private Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// _templateList holds the predefined templates, while _currentTemplate may be a customized
        /// copy whose settings differ from the list entry with the same Id.
        /// </summary>
        private List<Template> _templateList;
        private Template _currentTemplate;
        public List<Template> TemplateList {
            get => _templateList;
            set => setTemplateList(value);
        }

        public Template CurrentTemplate {
            get => getCurrentTemplate();
            set => setCurrentTemplate(value);
        }

        public ShareAccessType CurrentAccessLevel {
            get => getAccessLevel();
            set => setAccessLevel(value);
        }

        /// <summary>
        /// Read only when the access-level list is built, so changing it afterwards has no effect
        /// on the combo.
        /// </summary>
        public bool EnableOnlyLoginRequired { get; set; }

        /// <summary>
        /// Drives the personal-key confirmation in onAccessLevelChanged and is cleared there once
        /// the user accepts leaving that level.
        /// </summary>
        public bool PersonalKeyAssigned { get; set; }

        #endregion

        #region Constructor/Destructor

        public MessageSecurityOptionsDialog() {
            InitializeComponent();
            Shown += onDialogShow;
        }

        #endregion

        #region Methods

        private ShareAccessType getAccessLevel() {
            // The item's Value is the numeric enum value as text; no selection or an empty Value
            // yields default(ShareAccessType).
            ExtendedComboBoxItem item = cmbAccessLevel.SelectedItem as ExtendedComboBoxItem;
            if (item != null && item.Value != string.Empty) {
                return (ShareAccessType) int.Parse(item.Value);
            }
            return default(ShareAccessType);
        }

        /// <summary>
        /// Matches items by comparing their Value with the enum's integer as text, so a value of 4
        /// selects the item added with "4"; with no match the first item is selected. The return
        /// inside try still runs the finally block.
        /// </summary>
        private void setAccessLevel(ShareAccessType value) {
            try {
                disableEventHandlers();
                if (cmbAccessLevel.Items.Count == 0)
                    initAccessLevels();
                int cont = 0;
                foreach (ExtendedComboBoxItem cmbItem in cmbAccessLevel.Items) {
                    if (cmbItem.Value == ((int) value).ToString()) {
                        cmbAccessLevel.SelectedIndex = cont;
                        return;
                    }
                    cont++;
                }
                cmbAccessLevel.SelectedIndex = 0;
            }
            finally {
                enableEventHandlers();
            }
        }

        /// <summary>
        /// Extended servers get 0, 4, 5, 3 in that order, or only 0 when EnableOnlyLoginRequired is
        /// set; otherwise the list is 0, 2 and, unless restricted, 3. The indexes chosen here are
        /// replaced by the selection setAccessLevel makes right after this call.
        /// </summary>
        private void initAccessLevels() {
            cmbAccessLevel.Items.Clear();
            if (ThisAddIn.Compatibility.HasExtendedAccessLevels) {
                addAccessLevelItem("0", "access_level_login_required");
                if (!EnableOnlyLoginRequired) {
                    addAccessLevelItem("4", "access_level_pin_email");
                    addAccessLevelItem("5", "access_level_pin_sms");
                    addAccessLevelItem("3", "access_level_no_login");
                    cmbAccessLevel.SelectedIndex = 2;
                }
                else {
                    cmbAccessLevel.SelectedIndex = 0;
                }
            }
            else {
                addAccessLevelItem("0", "access_level_login_required");
                addAccessLevelItem("2", "access_level_private_key");
                if (!EnableOnlyLoginRequired) {
                    addAccessLevelItem("3", "access_level_no_login");
                }
                if (PersonalKeyAssigned) {
                    cmbAccessLevel.SelectedIndex = 1;
                }
                else {
                    cmbAccessLevel.SelectedIndex = 0;
                }
            }


        }

        /// <summary>
        /// The shown text comes from UIUtils.GetContainerLocalizedLabel with the given key and this
        /// form, while the value stays the numeric code.
        /// </summary>
        private void addAccessLevelItem(string value, string name) {
            cmbAccessLevel.Items.Add(new ExtendedComboBoxItem(value, UIUtils.GetContainerLocalizedLabel(this, name)));
        }

        /// <summary>
        /// Items with an empty id get no icons; names are HTML-decoded for display. Any exception
        /// is logged and that item is not added.
        /// </summary>
        private void addTemplateItem(string id, string name, string color) {
            try {
                Color backColor = getColorFromTemplate(color);
                Image normalImage = String.IsNullOrEmpty(id) ? null : Resources.template;
                Image selectedImage = String.IsNullOrEmpty(id) ? null : Resources.template_sel;
                var item = new ExtendedComboBoxItem(id, HttpUtility.HtmlDecode(name), normalImage, selectedImage, backColor);
                cmbTemplate.Items.Add(item);
            }
            catch (Exception ex) {
                log.Error(ex, "Errore durante aggiunta template");
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Draws a one-pixel light gray solid border on all four sides of the sender's client area.
        /// </summary>
        private void onPanelPaint(object sender, PaintEventArgs e) {
            ControlPaint.DrawBorder(
                e.Graphics,
                ((Control)sender).ClientRectangle,
                Color.LightGray,
                1,
                ButtonBorderStyle.Solid,
                Color.LightGray,
                1,
                ButtonBorderStyle.Solid,
                Color.LightGray,
                1,
                ButtonBorderStyle.Solid,
                Color.LightGray,
                1,
                ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Hands the dialog both the predefined template and the possibly customized current one;
        /// only on OK is the result adopted and the customized marker refreshed. Needs
        /// _currentTemplate to be set.
        /// </summary>
        private void onTemplateOptionsClick(object sender, EventArgs e) {
            TemplateOptionsDialogExtended optionsDialog = new TemplateOptionsDialogExtended {
                PredefinedTemplate = getTemplateByid(_currentTemplate.Id),
                CurrentTemplate = _currentTemplate,
            };
            if (optionsDialog.ShowDialog(this) == DialogResult.OK) {
                _currentTemplate = optionsDialog.CurrentTemplate;
                checkPersonalizedTemplate(_currentTemplate);
            }
        }

        private void onDialogShow(object sender, EventArgs e) {
            cmbTemplate.Visible = cmbAccessLevel.Visible = true;
        }

        #endregion

        #region Setter/Getter Methods

        /// <summary>
        /// Setting SelectedIndex to 0 here runs with handlers attached, so onTemplateTypeChanged
        /// fires and makes the first template current. A null list is caught in the loop and
        /// logged, leaving the combo empty.
        /// </summary>
        private void setTemplateList(List<Template> templates) {
            _templateList = templates;
            try {
                cmbTemplate.Items.Clear();
                foreach (Template template in templates) {
                    addTemplateItem(template.Id, template.Name, template.Color);
                }
                if (cmbTemplate.Items.Count > 0) {
                    cmbTemplate.SelectedIndex = 0;
                }
            }
            catch (Exception ex) {
                log.Error(ex, "Errore durante impostazione template list");
            }
        }

        /// <summary>
        /// Accepts HTML colour notation such as "#FF0000" or a colour name; an empty or unparsable
        /// value gives black.
        /// </summary>
        private Color getColorFromTemplate(string templateColor) {
            Color color = Color.Black;
            if (!string.IsNullOrEmpty(templateColor)) {
                try {
                    color = System.Drawing.ColorTranslator.FromHtml(templateColor);
                }
                catch (Exception) {
                    color = Color.Black;
                }
            }
            return color;
        }

        private Template getCurrentTemplate() {
            return _currentTemplate;
        }

        /// <summary>
        /// Handlers are detached before selecting so onTemplateTypeChanged cannot swap the passed,
        /// possibly customized template for the predefined one. An Id not in the list selects index
        /// 0.
        /// </summary>
        public void setCurrentTemplate(Template template) {
            try {
                _currentTemplate = template;
                int index = getTemplateIndex(template.Id);
                disableEventHandlers();
                cmbTemplate.SelectedIndex = index;
                checkPersonalizedTemplate(_currentTemplate);
            }
            finally {
                enableEventHandlers();
            }
        }

        private void disableEventHandlers() {
            cmbTemplate.SelectedIndexChanged -= onTemplateTypeChanged;
            cmbAccessLevel.SelectedIndexChanged -= onAccessLevelChanged;
        }

        private void enableEventHandlers() {
            cmbTemplate.SelectedIndexChanged += onTemplateTypeChanged;
            cmbAccessLevel.SelectedIndexChanged += onAccessLevelChanged;
        }

        /// <summary>
        /// The marker panel shows only when a predefined template with the same Id exists and
        /// IsEquivalent reports a difference.
        /// </summary>
        private void checkPersonalizedTemplate(Template currentTemplate) {
            var predefined = getTemplateByid(currentTemplate.Id);
            if (predefined != null) {
                if (predefined.IsEquivalent(currentTemplate)) {
                    pnlTemplatePersonalized.Visible = false;
                }
                else {
                    pnlTemplatePersonalized.Visible = true;
                }
            }
            else {
                pnlTemplatePersonalized.Visible = false;
            }
        }

        /// <summary>
        /// Returns the position in _templateList, which matches the combo only while every item was
        /// added; a missing Id or an exception gives 0.
        /// </summary>
        private int getTemplateIndex(string templateId) {
            try {
                var predefined = (from x in _templateList where x.Id == templateId select x).FirstOrDefault();
                if (predefined != null) {
                    return _templateList.IndexOf(predefined);
                }
                return 0;
            }
            catch (Exception) {
                return 0;
            }
        }
        private Template getTemplateByid(string templateId) {
            return (from x in _templateList where x.Id == templateId select x).FirstOrDefault();
        }

        /// <summary>
        /// Out-of-range indexes, including -1 for no selection, return null.
        /// </summary>
        private Template getTemplateByIndex(int index) {
            Template tmpl = null;
            if (index >= 0 && index < _templateList.Count) {
                tmpl = _templateList[index];
            }
            return tmpl;
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
        }

        /// <summary>
        /// Applies only when a personal key is assigned and cannot stand alone. Leaving PrivateKey
        /// asks for confirmation; Cancel or No restores PrivateKey through setAccessLevel, whose
        /// detached handlers avoid asking again, while acceptance clears PersonalKeyAssigned so
        /// later changes pass silently.
        /// </summary>
        private void onAccessLevelChanged(object sender, EventArgs e) {
            if (!ThisAddIn.Compatibility.SupportStandAlonePersonalKey && PersonalKeyAssigned) {
                bool valueIsNotPersonalKey = getAccessLevel() != ShareAccessType.PrivateKey;
                if (valueIsNotPersonalKey) {
                    DialogResult result = MessageDialogs.ShowConfirmDialogWithParent(this, "remove_personal_key_dialog_title", "remove_personal_key_dialog_label", "RemovePersonalKeyAccessLevel");
                    if (result == DialogResult.Cancel || result == DialogResult.No) {
                        setAccessLevel(ShareAccessType.PrivateKey);
                    }
                    else {
                        PersonalKeyAssigned = false;
                    }
                }
            }
        }

        /// <summary>
        /// Choosing a template drops any customization: the current template becomes the predefined
        /// list entry at that index.
        /// </summary>
        private void onTemplateTypeChanged(object sender, EventArgs e) {
            pnlTemplatePersonalized.Visible = false;
            _currentTemplate = getTemplateByIndex(cmbTemplate.SelectedIndex);
        }

        /// <summary>
        /// Explicit interface implementation that forwards to Form.ShowDialog so callers using
        /// IMessageOptionsDialog get the modal result.
        /// </summary>
        DialogResult IMessageOptionsDialog.ShowDialog() {
            return ShowDialog();
        }

        private void btnConfirm_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
