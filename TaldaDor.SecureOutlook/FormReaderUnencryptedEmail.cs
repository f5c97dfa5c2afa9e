namespace TaldaDor.SecureOutlook
{
    public partial class FormReaderUnencryptedEmail : Microsoft.Office.Tools.Outlook.ImportedFormRegionBase
    {
        #region Form Region Factory

        /// <summary>
        /// Form Region Factory 
        /// </summary>
        [Microsoft.Office.Tools.Outlook.FormRegionMessageClass("IPM.Note.DalvovioUnencryptedReader")]
        [Microsoft.Office.Tools.Outlook.FormRegionName("TaldaDor.SecureOutlook.FormReaderUnencryptedEmail")]
        public partial class FormReaderUnencryptedEmailFactory : Microsoft.Office.Tools.Outlook.IFormRegionFactory
        {
            private void InitializeManifest()
            {
                // A new ResourceManager is created for each use. Title, FormRegionName and
                // Description must exist as string resources under these exact keys.
                global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(TaldaDor.SecureOutlook.FormReaderUnencryptedEmail));
                // ReplaceAll makes this region take over the whole inspector for the message class
                // in the attribute above, so the standard reading view is hidden for those items.
                this.Manifest.FormRegionType = Microsoft.Office.Tools.Outlook.FormRegionType.ReplaceAll;
                this.Manifest.Title = resources.GetString("Title");
                this.Manifest.FormRegionName = resources.GetString("FormRegionName");
                this.Manifest.Description = resources.GetString("Description");
                // The form is only shown when a message is opened for reading. It never appears
                // when composing or in the reading pane, so changing these flags changes where
                // users see the unencrypted warning.
                this.Manifest.ShowInspectorCompose = false;
                this.Manifest.ShowInspectorRead = true;
                this.Manifest.ShowReadingPane = false;
            }

            #region Form Region Factory Members

            public event Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler FormRegionInitializing;

            #region Factory Implementation

            /// <summary>
            /// Occurs before the form region is initialized.
            /// </summary>
            /// <remarks>To prevent the form region from appearing, set e.Cancel to true.</remarks>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void FormReaderUnencryptedEmailFactory_FormRegionInitializing(object sender, Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs e)
            {
            }            
            #region Factory Manifest

            /// <summary>
            /// Gets the Form Region manifest.
            /// </summary>
            /// <value>The Form Region manifest.</value>
            [System.Diagnostics.DebuggerNonUserCode]
            public Microsoft.Office.Tools.Outlook.FormRegionManifest Manifest
            {
                get
                {
                    return this._Manifest;
                }
            }
            #endregion
            
            #region Factory Methods

            /// <summary>
            /// Creates a new instance of the Form Region.
            /// </summary>
            /// <param name="formRegion">The Outlook form region that is required to construct the Form Region.</param>
            [System.Diagnostics.DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.IFormRegion Microsoft.Office.Tools.Outlook.IFormRegionFactory.CreateFormRegion(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            {
                FormReaderUnencryptedEmail form = new FormReaderUnencryptedEmail(formRegion);
                // Factory is set so the form region can get back to the factory that created it.
                form.Factory = this;
                return form;
            }

            /// <summary>
            /// Returns the stored layout of the form region.
            /// </summary>
            /// <param name="outlookItem">An Outlook item for which the form region is displayed.</param>
            /// <param name="formRegionMode">The mode of the form region.</param>
            /// <param name="formRegionSize">The size of the form region.</param>
            /// <returns>The form region storage as a byte array.</returns>
            [System.Diagnostics.DebuggerNonUserCode]
            byte[] Microsoft.Office.Tools.Outlook.IFormRegionFactory.GetFormRegionStorage(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(TaldaDor.SecureOutlook.FormReaderUnencryptedEmail));
                // The layout returned here is the stored Outlook form (OFS) named by this resource
                // key. Every control name looked up in InitializeControls must exist in that
                // layout.
                return ((byte[])(resources.GetObject("FORM_TaldaDorReadUnencrypted")));
            }
            
            /// <summary>
            ///  Indicates whether a form region should be displayed for particular Outlook item, based on the
            ///  Outlook item, the Explorer or Inspector and form region size.
            /// </summary>
            /// <param name="outlookItem">An Outlook item for which the form region is displayed.</param>
            /// <param name="formRegionMode">The mode of the form region.</param>
            /// <param name="formRegionSize">The desired size of the form region based on the mode of the Inspector.</param>
            /// <returns>"true" to  show the form region; otherwise "false"</returns>
            [System.Diagnostics.DebuggerNonUserCode]
            bool Microsoft.Office.Tools.Outlook.IFormRegionFactory.IsDisplayedForItem(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                // With no handlers attached the region is always displayed. With handlers, any one
                // of them can set Cancel to stop it from being shown for this item.
                if (this.FormRegionInitializing != null)
                {
                    // The event args start with Cancel set to false, so the region is shown unless
                    // a handler changes it.
                    Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs cancelArgs = Globals.Factory.CreateFormRegionInitializingEventArgs(outlookItem, formRegionMode, formRegionSize, false);
                    this.FormRegionInitializing(this, cancelArgs);
                    return !cancelArgs.Cancel;
                }
                else
                    return true;
            }

            /// <summary>
            /// Gets the kind of the form region.
            /// </summary>
            /// <value>The kind of the form region.</value>
            [System.Diagnostics.DebuggerNonUserCode]
            Microsoft.Office.Tools.Outlook.FormRegionKindConstants Microsoft.Office.Tools.Outlook.IFormRegionFactory.Kind
            {
                get
                {
                    // Ofs matches the byte layout returned from GetFormRegionStorage. Changing the
                    // kind would mean supplying storage in a different format.
                    return Microsoft.Office.Tools.Outlook.FormRegionKindConstants.Ofs;
                }
            }
            #endregion

            #endregion
            
            #region Factory Constructor

            /// <summary>
            /// Form Region factory constructor. 
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            public FormReaderUnencryptedEmailFactory()
            {
                // The manifest has to exist before InitializeManifest writes to it, so these two
                // lines must stay in this order.
                this._Manifest = Globals.Factory.CreateFormRegionManifest();
                this.InitializeManifest();
                // A handler is always attached here, so IsDisplayedForItem always raises the
                // event. The handler is empty, so the region is currently never cancelled.
                this.FormRegionInitializing += new Microsoft.Office.Tools.Outlook.FormRegionInitializingEventHandler(this.FormReaderUnencryptedEmailFactory_FormRegionInitializing);
            }
            #endregion
            
            #endregion
        }
        #endregion
        
        /// <summary>
        /// Occurs before the form region is displayed.
        /// Use FormState to access the state of the form region.
        /// </summary>
        /// <remarks>
        /// Occurs before the form region is displayed. Use LCID to get the locale ID for the current form region. Use OutlookFormRegion to gain access to the Outlook object model form region object that represents the current form region. Use OutlookItem to get the current item. Use this event to define event handlers or to initialize objects before the form region is drawn.
        /// </remarks>
        private void onFormShowing(object sender, System.EventArgs e)
        {
            // The "as" cast gives null rather than throwing when the item is not a MailItem, so
            // PrepareForm and the release below both receive whatever this produces.
            var outlookItem = this.OutlookItem as Microsoft.Office.Interop.Outlook.MailItem;
            FormHelpers helpers = new FormHelpers(this, this.frame1, this.labelStatus, null);
            helpers.PrepareForm(outlookItem, false);

            // Colour and visibility are applied after PrepareForm so the user's settings win over
            // whatever the form layout sets up.
            helpers.UpdateBarColor(ThisAddIn.SettingsManager.UncryptedMailBarColor);
            helpers.SetStatusBarVisible(ThisAddIn.SettingsManager.ShowUnencryptedMailBar);

            // This key selects the status text that marks the mail as unencrypted; it is a lookup
            // key, not text shown to the user as is.
            helpers.UpdateStatus("dalvovio_unencrypted_email");

            // The item is released here because it came from the OutlookItem COM wrapper; every
            // use of it must finish above this line.
            Utils.ReleaseCOMObject(ref outlookItem);
            outlookItem = null;
        }

        /// <summary>
        /// Occurs after the form region is closed.
        /// Use OutlookItem to apply data to the Outlook item.
        /// </summary>
        /// <remarks>
        /// Occurs after the form region is closed. Use TriggerAction to determine what caused the form region to be closed (this can be TriggerAction.Send, when the user sends the message from the Inspector, or TriggerAction.Close, when the user simply navigates away or types CTRL+W), and use this event to perform additional operations when either of those events occur. For instance, you can examine the user properties of the current message item to see whether the form region fields are empty, and prompt the user for any missing information here.
        /// </remarks>
        private void onFormClosed(object sender, System.EventArgs e)
        {
        }

        #region Form Region Designer generated code

        public FormReaderUnencryptedEmail(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            : base(Globals.Factory, formRegion)
        {
            // The handlers are wired in the constructor so they are already attached before
            // Outlook raises the showing event.
            this.FormRegionShowing += new System.EventHandler(this.onFormShowing);
            this.FormRegionClosed += new System.EventHandler(this.onFormClosed);
        }

        /// <summary>
        /// Binds the fields to the controls of the imported form region.
        /// </summary>
        protected override void InitializeControls()
        {
            // Each cast assumes the named control in the stored layout is of this interop type. A
            // renamed control or one of a different type fails at this point, before the form is
            // shown.
            this.message = (Microsoft.Office.Interop.Outlook._DDocSiteControl)this.GetFormRegionControl("Message");
            this.subject = (Microsoft.Office.Interop.Outlook.OlkTextBox)this.GetFormRegionControl("Subject");
            this.cC = (Microsoft.Office.Interop.Outlook._DRecipientControl)this.GetFormRegionControl("CC");
            this.subjectLabel = (Microsoft.Office.Interop.Outlook.OlkLabel)this.GetFormRegionControl("SubjectLabel");
            this.toLabel = (Microsoft.Office.Interop.Outlook.OlkLabel)this.GetFormRegionControl("ToLabel");
            this.fromLabel = (Microsoft.Office.Interop.Outlook.OlkLabel)this.GetFormRegionControl("FromLabel");
            this.sentLabel = (Microsoft.Office.Interop.Outlook.OlkLabel)this.GetFormRegionControl("SentLabel");
            // frame1 and labelStatus are the controls FormHelpers uses for the status bar, so they
            // must exist in the layout under these names.
            this.frame1 = (Microsoft.Vbe.Interop.Forms.UserForm)this.GetFormRegionControl("Frame1");
            this.labelStatus = (Microsoft.Vbe.Interop.Forms.Label)this.GetFormRegionControl("labelStatus");
            this.to = (Microsoft.Office.Interop.Outlook._DRecipientControl)this.GetFormRegionControl("To");
            this.cCLabel = (Microsoft.Office.Interop.Outlook.OlkLabel)this.GetFormRegionControl("CCLabel");
            this.from = (Microsoft.Office.Interop.Outlook._DRecipientControl)this.GetFormRegionControl("From");
            this.olkTextBox1 = (Microsoft.Office.Interop.Outlook.OlkTextBox)this.GetFormRegionControl("OlkTextBox1");
        }
        
        #endregion
    }
}
