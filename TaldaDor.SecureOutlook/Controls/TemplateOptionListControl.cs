/*
 * Lists a template's options as one row control each, sorted by label, inside a scrolling panel
 * whose height is recomputed from the rows. Rows can be shown or hidden by an all-options flag,
 * and are added or selected by id from outside. Rows report when they need other options, and a
 * per-id reference count decides when a required option is forced on and locked, and when it is
 * released. Reading Template pulls each row's edited values back into the template. A running
 * count of selected rows is kept and announced through an event.
 */
using TaldaDor.SecureOutlook.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class TemplateOptionListControl : UserControl
    {
        /// <summary>
        /// The template being shown; the provider receives it when each row's configuration panel
        /// is created.
        /// </summary>
        private Domain.Template _template;
       
        /// <summary>
        /// When false only active options are shown and counted in the height.
        /// </summary>
        private bool _showAllOptions;
        /// <summary>
        /// How many enabled options currently require each option id; an id with no entry counts as
        /// zero.
        /// </summary>
        private Dictionary<string, int> _requiredOptions;
        /// <summary>
        /// The last factor passed to ScaleControl, used by getScaledX and getScaledY; it starts at
        /// 1 on both axes.
        /// </summary>
        private SizeF _scaleFactor;

        public TemplateOptionListControl()
        {
            InitializeComponent();
            this._requiredOptions = new Dictionary<string, int>();
            this.SelectedOptions = 0;
            this._scaleFactor = new SizeF(1.0f, 1.0f);
        }

        public event EventHandler SelectedOptionsChanged;

        public Color OddRowColor { get; set; }
        public Color EvenRowColor { get; set; }
        public ITemplateOptionConfigurationPanelsProvider ConfigurationPanelsProvider { get; set; }

        /// <summary>
        /// Running count of selected rows, reset to 0 for each new template and moved by one on
        /// every row selection change.
        /// </summary>
        public int SelectedOptions { get; set; }

        public bool ShowAllOptions
        {
            get
            {
                return getAllOptionsVisible();
            }
            set
            {
                // Only stores the flag; existing rows are not refreshed until the next setTemplate
                // or a height check.
                setAllOptionsVisibile(value);
            }
        }
        
        public bool HasCustomOptionsActive { get { return this.hasCustomOptionsActive(); } }

        /// <summary>
        /// True once any selected row's option is editable; locked or unselected rows do not count.
        /// </summary>
        private bool hasCustomOptionsActive()
        {
            bool ret = false;

            foreach (TemplateOptionControl to in this.flowLayoutPanel.Controls)
            {
                if (to.Selected && to.TemplateOption.Editable)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }
      
        public Domain.Template Template
        {
            get
            {
                return getTemplate();
            }
            set
            {
                setTemplate(value);
            }
        }

        #region Métodos Públicos 

        /// <summary>
        /// Selects the option's row, appending a row from serverOptions when none exists; an id
        /// absent from both leaves the list unchanged.
        /// </summary>
        public void EnableOption(Dictionary<string, Domain.TemplateOption> serverOptions, string optionId)
        {
            TemplateOptionControl control = null;
           
            // ver si el control a activar está contenido en el flowlayoutpanel
            if (isTemplateOptionControlAdded(optionId))
            {
                control = getTemplateOptionControlById(optionId);
            }
            else
            {
                // Está no oculta y editable o ni es editable; en cualquier caso hay que dar
                // de alta el TemplateOptionControl
                TemplateOption templateOption = serverOptions.ContainsKey(optionId) ? serverOptions[optionId] : null;
                if (templateOption != null)
                {
                    // The previous last row loses its LastItem mark before the new row is appended
                    // as the last one.
                    if (getTemplateOptionControlCount() > 0)
                        getLastTemplateOptionControl().LastItem = false;
                    var index = getTemplateOptionControlCount();
                    // The new row is placed at the end regardless of label order and takes its
                    // color from its position.
                    control = addOptionControl(index, optionId, templateOption, true);
                }
            }

            if (control != null)
            {
                control.Selected = true;
            }
        }

        /// <summary>
        /// An id with no row is ignored.
        /// </summary>
        public void DisableOption(string optionId)
        {
            TemplateOptionControl control = getTemplateOptionControlById(optionId);
            if (control != null)
            {
                control.Selected = false;
                
                // When only active options show, the deselected row is hidden at once.
                if (!this._showAllOptions) 
                {
                    // Si no visible ese control
                    control.Visible = false;                    
                }
            }
        }

        #endregion

        #region Métodos Privados

        private TemplateOptionControl getLastTemplateOptionControl()
        {
            // Assumes at least one row; EnableOption checks the count before calling it.
            return this.flowLayoutPanel.Controls[this.flowLayoutPanel.Controls.Count - 1] as TemplateOptionControl;
        }

        private bool isTemplateOptionControlAdded(string optionId)
        {
            bool isAdded = false;
            foreach (var c in flowLayoutPanel.Controls)
            {
                // Every child of the flow panel is taken to be an option row.
                if (((TemplateOptionControl)c).TemplateOption.Id == optionId)
                {
                    isAdded = true;
                    break;
                }
            }

            return isAdded;
        }

        private int getTemplateOptionControlCount()
        {
            return this.flowLayoutPanel.Controls.Count;
        }

        private TemplateOptionControl getTemplateOptionControlById(string optionId)
        {
            TemplateOptionControl control = null;

            foreach (TemplateOptionControl c in flowLayoutPanel.Controls)
            {
                if (c.TemplateOption.Id == optionId)
                {
                    control = c;
                    break;
                }
            }

            return control;
        }

        /// <summary>
        /// Only editable, active options are checked, and all of them are checked so every message
        /// is collected. Each failing row is opened and scrolled to, so the view ends on the last
        /// failing row.
        /// </summary>
        public bool Validate(List<string> errorMessages)
        {
            var valid = true;

            foreach (TemplateOptionControl optionControl in flowLayoutPanel.Controls)
            {
                if (optionControl.TemplateOption != null && optionControl.TemplateOption.Editable && optionControl.TemplateOption.Active)
                {
                    if (!optionControl.ValidateProperties(errorMessages))
                    {
                        optionControl.ShowCustomProperties();
                        this.pnlContainer.ScrollControlIntoView(optionControl); 
                        valid = false;
                    }
                }
            }
            return valid;
        }

        private void setAllOptionsVisibile(bool value)
        {
            this._showAllOptions = value;
        }

        private bool getAllOptionsVisible()
        {
            return this._showAllOptions;
        }
 
        /// <summary>
        /// A null template is ignored. Counters are seeded again for each different template, so
        /// counts built up for an earlier template do not carry over.
        /// </summary>
        private void setTemplate(Domain.Template template)
        {
            if (template != null)
            {
                // Both checks compare by reference, so pushing the same instance again keeps
                // SelectedOptions and the required counters.
                if (template != this._template)
                {
                    this.SelectedOptions = 0;
                }

                if (template != this._template)
                {
                    resetOptionRequiredCounters(template);
                }

                this._template = template;
                // The panel is hidden and layout suspended while rows are rebuilt, so the rows are
                // not laid out one by one.
                pnlContainer.Visible = false;
                this.SuspendLayout();

                int index = 0;

                this.clearContents();

                // Rows follow the options' labels in order, not the dictionary's order.
                var ordered = template.Options.OrderBy(x => x.Value.Label).ToList();

                IEnumerator<KeyValuePair<string, TemplateOption>> e = ordered.GetEnumerator();

                if (e.MoveNext())
                {
                    bool last = false;

                    do
                    {
                        KeyValuePair<string, TemplateOption> current = e.Current;

                        // The enumerator is advanced before the row is added so the row knows
                        // whether it is last. With three options, indices 0, 1 and 2 are added and
                        // last becomes true only on the third.
                        last = !e.MoveNext();
                        TemplateOptionControl optionControl = addOptionControl(index, current.Key, current.Value, last);
                        
                        // Reduces to showing the row when all options show or the option is
                        // active.
                        bool visible = _showAllOptions || (!_showAllOptions && current.Value.Active);
                        optionControl.Visible = visible;
                        index++;
                    } while (!last);
                }

                this.checkContainerSize();
                pnlContainer.Visible = true;
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Handlers are detached so cleared rows no longer call into this list. The removed rows
        /// are disposed.
        /// </summary>
        private void clearContents()
        {
            foreach (TemplateOptionControl optionControl in this.flowLayoutPanel.Controls)
            {
                optionControl.AfterHideProperties -= this.onAfterHideProperties;
                optionControl.BeforeShowProperties -= this.onBeforeShowProperties;
                optionControl.AfterShowProperties -= this.onAfterShowProperties;
            }

            // The rows are copied first because Controls.Clear removes them from the panel without
            // disposing them.
            var rows = this.flowLayoutPanel.Controls.Cast<Control>().ToList();
            // The height is set to a small value before clearing; checkContainerSize sets the real
            // height afterwards.
            this.flowLayoutPanel.Height = 20;
            this.flowLayoutPanel.Controls.Clear();
            rows.ForEach(row => row.Dispose());
        }

        private void updateContentSize(int width, int height)
        {
            // checkContainerSize already passes the container width less one, so the flow panel
            // ends 2 pixels narrower; a 300-pixel container gives 298.
            this.flowLayoutPanel.Width = width - 1;
            this.flowLayoutPanel.Height = height;
        }

        private void resizeOptionsControls()
        {
            foreach (var c in this.flowLayoutPanel.Controls)
            {
                TemplateOptionControl tOptionControl = c as TemplateOptionControl;

                // Each row is stretched to the flow panel's client width and then redrawn.
                tOptionControl.Width = this.flowLayoutPanel.ClientSize.Width;
                tOptionControl.RefreshControl();
            }
        }

        private Domain.Template getTemplate()
        {
            if (_template != null)
            {
                // Reading the template has a side effect: its Options are replaced by the rows'
                // options after each row writes its edits back.
                _template.Options = retrieveOptions();
            }
            return _template;
        }

        #endregion

        #region Events

        private void onAfterShowProperties(object sender, EventArgs e)
        {
            TemplateOptionControl control = sender as TemplateOptionControl;
            if(control != null)
            {
                // The opened row is scrolled into view, every other row is collapsed, and the
                // height is recomputed.
                this.pnlContainer.ScrollControlIntoView(control);
                this.hideOptionsPropertiesExcept(control.TemplateOption.Id);
            }
            this.checkContainerSize();
        }

        private void onBeforeShowProperties(object sender, EventArgs e)
        {
            var messages = new List<string>();
            foreach (TemplateOptionControl control in flowLayoutPanel.Controls)
            {
                // Every selected row is validated and any failure cancels the opening; the
                // messages are collected here but not shown.
                if (control.Selected && !control.ValidateProperties(messages))
                {
                    (e as CancelEventArgs).Cancel = true;
                }
            }
        }

        private void hideOptionsPropertiesExcept(string optionId)
        {
            // oculta todas las sección de propiedades 
            foreach (TemplateOptionControl control in flowLayoutPanel.Controls)
            {
                // Rows are compared by option id, so the row being opened is the only one left
                // open.
                if (control.TemplateOption.Id != optionId)
                {
                    control.HideCustomProperties();
                }
            }
        }

        private TemplateOptionControl addOptionControl(int index, string optionId, Domain.TemplateOption option, bool lastItem) 
        {
            // Colors alternate by position and every row is created customizable, at the flow
            // panel's current width.
            TemplateOptionControl templateOptionControl = new TemplateOptionControl()
            {
                LastItem = lastItem,
                TemplateOption = option,
                Customizable = true,
                BackColor = this.getColorByIndex(index),
                Width = flowLayoutPanel.Width,
            };

            // The list listens for expand, collapse, requirement and selection events from each
            // row.
            templateOptionControl.AfterHideProperties += this.onAfterHideProperties;
            templateOptionControl.BeforeShowProperties += this.onBeforeShowProperties;
            templateOptionControl.AfterShowProperties += this.onAfterShowProperties;
            templateOptionControl.EnableOptionListRequired += this.onChangedEnabledOptionsList;
            templateOptionControl.DisableOptionListRequired += this.onChangedDisabledOptionsList;
            templateOptionControl.OptionSelectedChanged += this.onOptionSelectionChanged;
            // The configuration panel is null when no provider is set.
            templateOptionControl.ConfigurationPanel = this.getOptionConfigurationPanel(option);            
            templateOptionControl.InitProperties();
            // Zero margin and padding stack rows with no gaps, so their heights add up exactly in
            // checkContainerSize.
            templateOptionControl.Margin = new Padding(0);
            templateOptionControl.Padding = new Padding(0);

            this.flowLayoutPanel.Controls.Add(templateOptionControl);

            return templateOptionControl;
        }

        private void onOptionSelectionChanged(object sender, EventArgs e)
        {
            // Each selection change moves the count by one; a row that is selected more than once
            // without a change does not count twice.
            if((sender as TemplateOptionControl).Selected)
            {
                this.SelectedOptions++;
            }
            else
            {
                this.SelectedOptions--;
            }

            this.raiseSelectedOptionsChanged();
        }

        private void raiseSelectedOptionsChanged()
        {
            this.SelectedOptionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void onAfterHideProperties(object sender, CancelEventArgs e)
        {
            this.checkContainerSize();
        }

        /// <summary>
        /// Returns the new count; a first requirement stores 1.
        /// </summary>
        private int incrementOptionRequired(string optionId)
        {
            int ret = 0;
            if (this._requiredOptions.ContainsKey(optionId))
            {
                ret = ++this._requiredOptions[optionId];
            }
            else
            {
                ret = this._requiredOptions[optionId] = 1;
            }
            return ret;
        }

        /// <summary>
        /// An id with no entry returns 0 without storing anything; reaching 0 removes the entry, so
        /// the dictionary holds only positive counts.
        /// </summary>
        private int decrementOptionRequired(string optionId)
        {
            int ret = 0;
            if (this._requiredOptions.ContainsKey(optionId))
            {
                ret = --this._requiredOptions[optionId];
                if (ret == 0)
                {
                    this._requiredOptions.Remove(optionId);
                }
            }
            return ret;
        }


        /// <summary>
        /// Options that are active and not editable are seeded at 1, so their requirement outlasts
        /// one release. For example, a fixed option required by another goes to 2, and releasing
        /// that requirement brings it back to 1, so it stays locked.
        /// </summary>
        private void resetOptionRequiredCounters(Domain.Template template)
        {
            this._requiredOptions.Clear();
            foreach (KeyValuePair<string, TemplateOption> keyValue in template.Options)
            {
                if (keyValue.Value.Active && !keyValue.Value.Editable)
                {
                    this._requiredOptions[keyValue.Key] = 1;
                }
            }
        }

    private TemplateOptionControl getOption(string optionId)
        {
            TemplateOptionControl control = null;
            foreach (TemplateOptionControl c in this.flowLayoutPanel.Controls)
            {
                // Unlike getTemplateOptionControlById, rows without an option are skipped instead
                // of dereferenced.
                if (c.TemplateOption != null && c.TemplateOption.Id == optionId)
                {
                    control = c;
                    break;
                }
            }
            return control;
        }

        private void onChangedDisabledOptionsList(object sender, string[] requiredOptions)
        {
            List<string> requiredOptionsList = new List<string>(requiredOptions);

            // In the active-only view the sender's own id is released too; an editable sender has
            // no counter, so it gets 0 and is deselected, unlocked and hidden.
            if (!ShowAllOptions)
            {
                requiredOptionsList.Add((sender as TemplateOptionControl).TemplateOption.Id);
            }
            foreach (var requiredOption in requiredOptionsList)
            {
                int count = this.decrementOptionRequired(requiredOption);

                // Only the release that brings a count to 0 unlocks the row. For example, an
                // option required by A and B stays locked after A is released and is freed after
                // B.
                if (count == 0)
                {
                    TemplateOptionControl control = this.getTemplateOptionControlById(requiredOption);

                    if (control != null)
                    {
                        control.Selected = false;
                        control.Editable = true;
                        // A released row stays visible only when all options are shown.
                        control.Visible = ShowAllOptions;
                    }
                }
            }
        }

        private void onChangedEnabledOptionsList(object sender, string[] requiredOptions)
        {
            foreach (var requiredOption in requiredOptions)
            {
                int count = incrementOptionRequired(requiredOption);

                // Only the first requirement, the change from 0 to 1, shows, selects and locks the
                // row; later ones only raise the count.
                if (count == 1)
                {
                    TemplateOptionControl control = getTemplateOptionControlById(requiredOption);
                    if (control != null)
                    {
                        control.Visible = true;
                        control.Selected = true;
                        control.Editable = false;
                    }
                }
            }
        }

        #endregion

        #region Events overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // After the base paint, a 1-pixel light gray border is drawn on all four sides.
            ControlPaint.DrawBorder(e.Graphics, 
                this.ClientRectangle, 
                Color.LightGray, 
                1, ButtonBorderStyle.Solid, 
                Color.LightGray, 
                1, ButtonBorderStyle.Solid, 
                Color.LightGray, 
                1, ButtonBorderStyle.Solid, 
                Color.LightGray, 
                1, ButtonBorderStyle.Solid);
        }

        #endregion 

        #region Adding/remove methods 

        private OptionConfigurationControl getOptionConfigurationPanel(Domain.TemplateOption option)
        {
            if(this.ConfigurationPanelsProvider != null)
            {
                // The current _template is passed, and setTemplate assigns it before building
                // rows, so new rows get panels for the new template.
                return this.ConfigurationPanelsProvider.GetOptionConfigurationPanel(this._template, option);
            }
            return null;
        }

        private Color getColorByIndex(int index) {
            // Index 0 counts as even, so the first row uses EvenRowColor.
            Color color = ((index % 2) == 0) ? this.EvenRowColor : this.OddRowColor;
            return color; 
        }

        #endregion

        private Dictionary<string,Domain.TemplateOption> retrieveOptions()
        {
            Dictionary<string, Domain.TemplateOption> options = new Dictionary<string,Domain.TemplateOption>();

            foreach (var c in this.flowLayoutPanel.Controls)
            {
                TemplateOptionControl control = (c as TemplateOptionControl);
                control.UpdateProperties();
                // Dictionary.Add throws if two rows share an option id.
                options.Add(control.TemplateOption.Id, control.TemplateOption);
            }

            return options;
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // The factor is saved before the base scales the control and its children.
            this._scaleFactor = factor;
            base.ScaleControl(factor, specified);
        }

        private int getScaledX(int x)
        {
            // The product is truncated: with a factor of 1.25, 100 gives 125 and 3 gives 3.
            return (int)(this._scaleFactor.Width * x);
        }

        private int getScaledY(int y)
        {
            return (int)(this._scaleFactor.Height * y);
        }

        private void onPnlContainerResize(object sender, EventArgs e)
        {
            this.checkContainerSize();
        }

        /// <summary>
        /// Comprueba el tamaño de los controles contenidos dentro del contenedor.
        /// </summary>
        private void checkContainerSize()
        {
            int newHeight = 0;
            foreach (Control control in flowLayoutPanel.Controls)
            {
                TemplateOptionControl optionControl = control as TemplateOptionControl;
                if(optionControl != null)
                {
                    // Rows are counted by their option's Active flag, not by their Visible
                    // property. For example, three 40-pixel rows with one inactive give 80 when
                    // only active options show.
                    if (this._showAllOptions || (!_showAllOptions && optionControl.TemplateOption.Active))
                    {
                        newHeight += control.ClientSize.Height;
                    }
                }
            }
            // Width follows the scrolling container and height is the sum of the counted rows.
            this.updateContentSize(this.pnlContainer.ClientSize.Width - 1, newHeight);
        }
    }
}
