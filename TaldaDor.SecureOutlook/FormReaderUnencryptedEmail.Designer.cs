namespace TaldaDor.SecureOutlook
{
    partial class FormReaderUnencryptedEmail
    {
        #region Form Region Designer generated code

        private Microsoft.Office.Interop.Outlook._DDocSiteControl message;
        private Microsoft.Office.Interop.Outlook.OlkTextBox subject;
        private Microsoft.Office.Interop.Outlook._DRecipientControl cC;
        private Microsoft.Office.Interop.Outlook.OlkLabel subjectLabel;
        private Microsoft.Office.Interop.Outlook.OlkLabel toLabel;
        private Microsoft.Office.Interop.Outlook.OlkLabel fromLabel;
        private Microsoft.Office.Interop.Outlook.OlkLabel sentLabel;
        private Microsoft.Vbe.Interop.Forms.UserForm frame1;
        private Microsoft.Vbe.Interop.Forms.Label labelStatus;
        private Microsoft.Office.Interop.Outlook._DRecipientControl to;
        private Microsoft.Office.Interop.Outlook.OlkLabel cCLabel;
        private Microsoft.Office.Interop.Outlook._DRecipientControl from;
        private Microsoft.Office.Interop.Outlook.OlkTextBox olkTextBox1;

        #endregion

        public partial class FormReaderUnencryptedEmailFactory
        {
            private Microsoft.Office.Tools.Outlook.FormRegionManifest _Manifest;
        }
    }
}
