/*
 * Shows one mail account as a selectable row: the mail address, or the display name for
 * Exchange-style addresses, plus the linked account or a localized placeholder, and a status icon.
 * Three flags drive what is drawn. The connecting flag outranks the active flag in choosing the
 * icon, and the selected flag picks between the two configurable back colors. Clicks on the child
 * labels and icon are raised again as this control's own Click.
 */
using TaldaDor.SecureOutlook.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook.Controls
{

    public class UserCredentialControl : UserControl
    {
        /// <summary>
        /// Setters store these flags first and then redraw from them, so the icon always reflects
        /// the latest pair of connecting and active values.
        /// </summary>
        private bool _active;
        private bool _connecting;
        private bool _selected;
        private AccountAssociation _account;

        private IContainer components;
        private Label lblMailAccount;
        private Label lblTaldaDorAccount;
        private PictureBox imgUserStatus;

        public UserCredentialControl()
        {
            InitializeComponent();

            setSelected(false);
            setActive(false);
            setConnectingMode(false);
        }

        public AccountAssociation AccountInfo
        {
            get => _account;
            set => setAccount(value);
        }

        [Description("Selected Back color"), Category("Misc"), Browsable(true)]
        public Color SelectedBackColor { get; set; }

        [Description("Normal back color"), Category("Misc"), Browsable(true)]
        public Color NormalBackColor { get; set; }

        public bool Active
        {
            get => _active;
            set => setActive(value);
        }

        public bool ConnectingMode
        {
            get => _connecting;
            set => setConnectingMode(value);
        }

        public bool Selected
        {
            get => _selected;
            set => setSelected(value);
        }
        public bool ShowName { get; set; }

        private void setAccount(AccountAssociation account)
        {
            // The account is dereferenced without a null check, so assigning null throws.
            _account = account;

            lblMailAccount.Text = getEmailAccount(account);
            // An inactive account shows the placeholder even when it has a linked name.
            if (account.Active && !string.IsNullOrEmpty(account.TaldaDorAccount))
            {
                lblTaldaDorAccount.Text = account.TaldaDorAccount;
                lblTaldaDorAccount.Font = new Font(lblTaldaDorAccount.Font, FontStyle.Regular);
                lblTaldaDorAccount.ForeColor = Color.Black;
            }
            else
            {
                lblTaldaDorAccount.Text = UIUtils.GetContainerLocalizedLabel(this, "no_account_associated");
                lblTaldaDorAccount.Font = new Font(lblTaldaDorAccount.Font, FontStyle.Bold | FontStyle.Italic);
                lblTaldaDorAccount.ForeColor = Color.DarkGray;
            }
            // Called last so the icon follows account.Active; a connecting state still keeps its
            // own icon.
            setActive(account.Active);
        }

        private string getEmailAccount(AccountAssociation account)
        {
            string emailAccount = account.EMailAccount;

            // The address is compared in upper case, so any casing of "/cn=Recipients" counts and
            // the display name is shown instead.
            if (isLDAPAccount(account.EMailAccount))
            {
                emailAccount = account.DisplayName;
            }

            return emailAccount;
        }

        private bool isLDAPAccount(string emailAccount)
        {
            return emailAccount.ToUpper().Contains("/CN=RECIPIENTS");
        }

        private void setActive(bool active)
        {
            _active = active;
            // The connecting icon stays until connecting mode ends.
            if (_connecting)
                imgUserStatus.Image = Resources.Connecting;
            else if (active)
                imgUserStatus.Image = Resources.Connected;
            else
                imgUserStatus.Image = Resources.Disconnected;
        }

        private void setConnectingMode(bool connectingMode)
        {
            _connecting = connectingMode;
            // Leaving connecting mode falls back to the connected or disconnected icon based on
            // the stored active flag.
            if (connectingMode)
                imgUserStatus.Image = Resources.Connecting;
            else
                if (_active)
                imgUserStatus.Image = Resources.Connected;
            else
                imgUserStatus.Image = Resources.Disconnected;
        }

        private void setSelected(bool selected)
        {
            _selected = selected;
            // The colors are read at call time, so changing SelectedBackColor or NormalBackColor
            // later has no effect until Selected is set again or Refresh runs.
            if (_selected)
                this.BackColor = SelectedBackColor;
            else
                this.BackColor = NormalBackColor;
        }

        public override void Refresh()
        {
            base.Refresh();


            // Redraws color and icon from the stored flags, applying color properties assigned
            // after construction.
            this.BackColor = _selected ? SelectedBackColor : NormalBackColor;
            imgUserStatus.Image = _connecting ? Resources.Connecting : _active ? Resources.Connected : Resources.Disconnected;
        }

        /// <summary>
        /// Forwards child clicks so that clicking anywhere on the row behaves like clicking the
        /// control.
        /// </summary>
        private void onControlClick(object sender, System.EventArgs e)
        {
            this.OnClick(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The back color set here is replaced straight away by the constructor's setSelected call,
        /// which applies NormalBackColor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UserCredentialControl));
            this.lblMailAccount = new Label();
            this.lblTaldaDorAccount = new Label();
            this.imgUserStatus = new PictureBox();
            ((ISupportInitialize)(this.imgUserStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMailAccount
            // 
            resources.ApplyResources(this.lblMailAccount, "lblMailAccount");
            this.lblMailAccount.Name = "lblMailAccount";
            this.lblMailAccount.Click += new System.EventHandler(this.onControlClick);
            // 
            // lblTaldaDorAccount
            // 
            resources.ApplyResources(this.lblTaldaDorAccount, "lblTaldaDorAccount");
            this.lblTaldaDorAccount.Name = "lblTaldaDorAccount";
            this.lblTaldaDorAccount.Click += new System.EventHandler(this.onControlClick);
            // 
            // imgUserStatus
            // 
            this.imgUserStatus.Image = Resources.Disconnected;
            resources.ApplyResources(this.imgUserStatus, "imgUserStatus");
            this.imgUserStatus.Name = "imgUserStatus";
            this.imgUserStatus.TabStop = false;
            this.imgUserStatus.Click += new System.EventHandler(this.onControlClick);
            // 
            // UserCredentialControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.GradientInactiveCaption;
            this.Controls.Add(this.imgUserStatus);
            this.Controls.Add(this.lblTaldaDorAccount);
            this.Controls.Add(this.lblMailAccount);
            this.Name = "UserCredentialControl";
            ((ISupportInitialize)(this.imgUserStatus)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }

}
