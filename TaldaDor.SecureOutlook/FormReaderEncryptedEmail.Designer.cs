namespace TaldaDor.SecureOutlook
{
    [System.ComponentModel.ToolboxItem(false)]
    partial class FormReaderEncryptedEmail : Microsoft.Office.Tools.Outlook.FormRegionBase
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione componenti

        /// <summary>
        /// Initializes the form region.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReaderEncryptedEmail));
            this.panelBar = new System.Windows.Forms.Panel();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.lblFromHeader = new System.Windows.Forms.Label();
            this.lblFromValue = new System.Windows.Forms.Label();
            this.lblSentHeader = new System.Windows.Forms.Label();
            this.lblSentValue = new System.Windows.Forms.Label();
            this.lblToHeader = new System.Windows.Forms.Label();
            this.lblToValue = new System.Windows.Forms.Label();
            this.lblCCHeader = new System.Windows.Forms.Label();
            this.lblCCValue = new System.Windows.Forms.Label();
            this.lblSubjectValue = new System.Windows.Forms.Label();
            this.lblSubjectHeader = new System.Windows.Forms.Label();
            this.message = new System.Windows.Forms.WebBrowser();
            this.panelBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBar
            // 
            resources.ApplyResources(this.panelBar, "panelBar");
            this.panelBar.BackColor = global::System.Drawing.SystemColors.Highlight;
            this.panelBar.Controls.Add(this.labelUser);
            this.panelBar.Controls.Add(this.labelStatus);
            this.panelBar.Name = "panelBar";
            // 
            // labelUser
            // 
            resources.ApplyResources(this.labelUser, "labelUser");
            this.labelUser.ForeColor = global::System.Drawing.Color.WhiteSmoke;
            this.labelUser.Name = "labelUser";
            // 
            // labelStatus
            // 
            resources.ApplyResources(this.labelStatus, "labelStatus");
            this.labelStatus.ForeColor = global::System.Drawing.Color.WhiteSmoke;
            this.labelStatus.Name = "labelStatus";
            // 
            // lblFromHeader
            // 
            resources.ApplyResources(this.lblFromHeader, "lblFromHeader");
            this.lblFromHeader.Name = "lblFromHeader";
            // 
            // lblFromValue
            // 
            resources.ApplyResources(this.lblFromValue, "lblFromValue");
            this.lblFromValue.Name = "lblFromValue";
            // 
            // lblSentHeader
            // 
            resources.ApplyResources(this.lblSentHeader, "lblSentHeader");
            this.lblSentHeader.Name = "lblSentHeader";
            // 
            // lblSentValue
            // 
            resources.ApplyResources(this.lblSentValue, "lblSentValue");
            this.lblSentValue.Name = "lblSentValue";
            // 
            // lblToHeader
            // 
            resources.ApplyResources(this.lblToHeader, "lblToHeader");
            this.lblToHeader.Name = "lblToHeader";
            // 
            // lblToValue
            // 
            resources.ApplyResources(this.lblToValue, "lblToValue");
            this.lblToValue.Name = "lblToValue";
            // 
            // lblCCHeader
            // 
            resources.ApplyResources(this.lblCCHeader, "lblCCHeader");
            this.lblCCHeader.Name = "lblCCHeader";
            // 
            // lblCCValue
            // 
            resources.ApplyResources(this.lblCCValue, "lblCCValue");
            this.lblCCValue.Name = "lblCCValue";
            // 
            // lblSubjectValue
            // 
            resources.ApplyResources(this.lblSubjectValue, "lblSubjectValue");
            this.lblSubjectValue.Name = "lblSubjectValue";
            // 
            // lblSubjectHeader
            // 
            resources.ApplyResources(this.lblSubjectHeader, "lblSubjectHeader");
            this.lblSubjectHeader.Name = "lblSubjectHeader";
            // 
            // message
            // 
            this.message.AccessibleRole = System.Windows.Forms.AccessibleRole.Document;
            this.message.AllowNavigation = false;
            resources.ApplyResources(this.message, "message");
            this.message.CausesValidation = false;
            this.message.Name = "message";
            this.message.ScriptErrorsSuppressed = true;
            this.message.Url = new System.Uri("about:blank", System.UriKind.Absolute);
            this.message.WebBrowserShortcutsEnabled = false;
            // 
            // FormReaderEncryptedEmail
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.message);
            this.Controls.Add(this.lblSubjectValue);
            this.Controls.Add(this.lblSubjectHeader);
            this.Controls.Add(this.lblCCValue);
            this.Controls.Add(this.lblCCHeader);
            this.Controls.Add(this.lblToValue);
            this.Controls.Add(this.lblToHeader);
            this.Controls.Add(this.lblSentValue);
            this.Controls.Add(this.lblSentHeader);
            this.Controls.Add(this.lblFromValue);
            this.Controls.Add(this.lblFromHeader);
            this.Controls.Add(this.panelBar);
            this.Name = "FormReaderEncryptedEmail";
            FormRegionShowing += new System.EventHandler(this.onFormRegionShowing);
            FormRegionClosed += new System.EventHandler(this.onFormRegionClosed);
            this.panelBar.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private static void InitializeManifest(Microsoft.Office.Tools.Outlook.FormRegionManifest manifest, Microsoft.Office.Tools.Outlook.Factory factory)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormReaderEncryptedEmail));

            manifest.FormRegionName = ((string)(resources.GetObject("FormReaderEncryptedEmail.Manifest.FormRegionName")));
            manifest.Hidden = true;
            manifest.ShowInspectorCompose = false;
            manifest.ShowReadingPane = false;
            manifest.Title = ((string)(resources.GetObject("FormReaderEncryptedEmail.Manifest.Title")));
        }

        #endregion

        private System.Windows.Forms.Panel panelBar;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label lblFromHeader;
        private System.Windows.Forms.Label lblFromValue;
        private System.Windows.Forms.Label lblSentHeader;
        private System.Windows.Forms.Label lblSentValue;
        private System.Windows.Forms.Label lblToHeader;
        private System.Windows.Forms.Label lblToValue;
        private System.Windows.Forms.Label lblCCHeader;
        private System.Windows.Forms.Label lblCCValue;
        private System.Windows.Forms.Label lblSubjectValue;
        private System.Windows.Forms.Label lblSubjectHeader;
        private System.Windows.Forms.WebBrowser message;

        [Microsoft.Office.Tools.Outlook.FormRegionMessageClass(Microsoft.Office.Tools.Outlook.FormRegionMessageClassAttribute.Note)]
        [Microsoft.Office.Tools.Outlook.FormRegionName("Encrypted Mail")]
        public partial class FormRegion1Factory : Microsoft.Office.Tools.Outlook.IFormRegionFactory
        {
            private Microsoft.Office.Tools.Outlook.FormRegionManifest _Manifest;

            /// <summary>
            /// Occurs before the form region is initialized.
            /// </summary>
            /// <remarks>
            /// To prevent the form region from appearing, set e.Cancel to true.
            /// Use e.OutlookItem to get a reference to the current Outlook item.
            /// </remarks>
            private void FormRegion1Factory_FormRegionInitializing(object sender, Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs e)
            {
                e.Cancel = Utils.extractMailAccessFromBody(((Microsoft.Office.Interop.Outlook.MailItem)e.OutlookItem).HTMLBody) == null;
            }

            public event Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler FormRegionInitializing;

            [System.Diagnostics.DebuggerNonUserCode]
            public FormRegion1Factory()
            {
                this._Manifest = Globals.Factory.CreateFormRegionManifest();
                FormReaderEncryptedEmail.InitializeManifest(this._Manifest, Globals.Factory);
                this.FormRegionInitializing += new Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler(this.FormRegion1Factory_FormRegionInitializing);
            }

            [System.Diagnostics.DebuggerNonUserCode]
            public Microsoft.Office.Tools.Outlook.FormRegionManifest Manifest
            {
                get
                {
                    return this._Manifest;
                }
            }

            [System.Diagnostics.DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.IFormRegion Microsoft.Office.Tools.Outlook.IFormRegionFactory.CreateFormRegion(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            {
                FormReaderEncryptedEmail form = new FormReaderEncryptedEmail(formRegion);
                form.Factory = this;
                return form;
            }

            [System.Diagnostics.DebuggerNonUserCode]
            byte[] Microsoft.Office.Tools.Outlook.IFormRegionFactory.GetFormRegionStorage(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                throw new System.NotSupportedException();
            }

            [System.Diagnostics.DebuggerNonUserCode]
            bool Microsoft.Office.Tools.Outlook.IFormRegionFactory.IsDisplayedForItem(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                if (this.FormRegionInitializing != null)
                {
                    Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs cancelArgs = Globals.Factory.CreateFormRegionInitializingEventArgs(outlookItem, formRegionMode, formRegionSize, false);
                    this.FormRegionInitializing(this, cancelArgs);
                    return !cancelArgs.Cancel;
                }
                return true;
            }

            [System.Diagnostics.DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.FormRegionKindConstants Microsoft.Office.Tools.Outlook.IFormRegionFactory.Kind
            {
                get
                {
                    return Microsoft.Office.Tools.Outlook.FormRegionKindConstants.WindowsForms;
                }
            }
        }
    }
}
