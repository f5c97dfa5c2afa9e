namespace TaldaDor.SecureOutlook
{
    partial class FormComposer
    {
        #region Form Region Designer generated code

        private Microsoft.Office.Interop.Outlook._DDocSiteControl message;
        private Microsoft.Office.Interop.Outlook._DRecipientControl cC;
        private Microsoft.Office.Interop.Outlook._DRecipientControl to;
        private Microsoft.Vbe.Interop.Forms.UserForm frame1;
        private Microsoft.Vbe.Interop.Forms.Label labelStatus;
        private Microsoft.Office.Interop.Outlook.OlkTextBox subject;
        private Microsoft.Office.Interop.Outlook.OlkLabel subjectLabel;
        private Microsoft.Office.Interop.Outlook.OlkCommandButton toButton;
        private Microsoft.Office.Interop.Outlook.OlkCommandButton cCButton;
        private Microsoft.Office.Interop.Outlook.OlkListBox listBoxAttachments;
        private Microsoft.Office.Interop.Outlook.OlkLabel labelUser;
        private Microsoft.Office.Interop.Outlook.OlkCommandButton fromButton;
        private Microsoft.Office.Interop.Outlook.OlkTextBox from;
        private Microsoft.Office.Interop.Outlook.OlkTextBox previousMessages;
        private Microsoft.Office.Interop.Outlook.OlkLabel labelPreviouseMessages;
        private Microsoft.Office.Interop.Outlook.OlkLabel togglePreviousMessages;
        private Microsoft.Office.Interop.Outlook.OlkCommandButton removeResourceButton;
        private Microsoft.Office.Interop.Outlook.OlkCommandButton submit;

        public FormComposer(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            : base(Globals.Factory, formRegion)
        {
            this.FormRegionShowing += new System.EventHandler(this.onFormRegionShowing);
            this.FormRegionClosed += new System.EventHandler(this.onFormRegionClosed);
        }

        #endregion

        public partial class FormComposerFactory
        {
            private Microsoft.Office.Tools.Outlook.FormRegionManifest _Manifest;
        }
    }
}
