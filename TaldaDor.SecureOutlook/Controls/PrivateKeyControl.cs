/*
 * Collects a personal key, its confirmation and a hint, checks them, and returns them as
 * EmailOptionsFormData. FormValidate runs its checks in order, and the first failure shows an
 * error dialog and returns false. Its last check calls validatePersonalKey, which asks the server
 * through the caller-supplied Session only when Session is non-null and
 * ThisAddIn.SettingsManager.ValidatePersonalKey is true.
 */
using System;
using System.Net;
using System.Web;
using System.Windows.Forms;
using TaldaDor.Proxy;
using TaldaDor.SecureOutlook.Dialogs;
using NLog;

namespace TaldaDor.SecureOutlook.Controls
{
    public partial class PrivateKeyControl : LoginControl
    {
        public PrivateKeyControl()
        {
            InitializeComponent();

            //setup Textboxes placeholder
            UIUtils.SetTextBoxPlaceHolder(this, this.PrivateKey, "privateKeyPlaceHolder", '*');
            UIUtils.SetTextBoxPlaceHolder(this, this.PrivateKeyConfirm, "privateKeyConfirmPlaceHolder", '*');
            UIUtils.SetTextBoxPlaceHolder(this, this.PrivateKeyHint, "privateKeyHintPlaceHolder");
        }

        public SessionInfo Session { get; set; }

        public override bool FormValidate()
        {
            var privateKeyValue = UIUtils.TextBoxGetText(this, this.PrivateKey);
            var privateKeyHintValue = UIUtils.TextBoxGetText(this, this.PrivateKeyHint);
            var privateKeyConfValue = UIUtils.TextBoxGetText(this, this.PrivateKeyConfirm);

            // The match check comes first, so a mismatch is reported before any hint or server
            // error.
            if (!privateKeyValue.Equals(privateKeyConfValue))
            {
                MessageDialogs.ShowErrorMessage("error_privateKey_not_Match", "TaldaDor™ Outlook Encryptor");
                return false;
            }

            if (string.IsNullOrWhiteSpace(privateKeyHintValue))
            {
                MessageDialogs.ShowErrorMessage("error_privatekey_hint_required", "TaldaDor™ Outlook Encryptor");
                return false;
            }

            // The hint must not contain the key. For example, key "abc" with hint "my abc" is
            // rejected. Every string contains "", so an empty key always fails at this check once
            // a hint is present.
            if (privateKeyHintValue.Contains(privateKeyValue))
            {
                MessageDialogs.ShowErrorMessage("error_privatekey_equals_hint", "TaldaDor™ Outlook Encryptor");
                return false;
            }

            if (!validatePersonalKey(this.Session, privateKeyValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the server check is skipped or when CheckPassword returns without
        /// throwing. Any exception shows a dialog and yields false.
        /// </summary>
        private bool validatePersonalKey(SessionInfo session, string personalKey)
        {
            var ret = true;
            if (session != null && ThisAddIn.SettingsManager.ValidatePersonalKey)
            {
                //show the wait cursor while checking
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    Session.CreateProxy().CheckPassword(personalKey);
                }
                catch (Exception ex)
                {
                    // The cursor is restored before any dialog opens, because both failure paths
                    // return from inside this catch.
                    this.Cursor = Cursors.Default;
                    var webException = ex as WebException;
                    if (webException != null)
                    {
                        var response = (HttpWebResponse)webException.Response;
                        // On a 400 response, the body is read and deserialized as an
                        // ErrorResponse. Its message is HTML-decoded and stripped of "<br>" before
                        // it is shown. Every other failure falls through to the generic message
                        // key.
                        if (response != null && response.StatusCode == HttpStatusCode.BadRequest)
                        {
                            var content = Utils.GetContent(response);
                            var errorResponse = ApiHelper.Deserialize<Proxy.Dto.Response.ErrorResponse>(content);
                            var decoded = HttpUtility.HtmlDecode(errorResponse.Message).Replace("<br>", string.Empty);
                            MessageDialogs.ShowErrorMessageWithParent(this, decoded);
                            return false;
                        }
                    }

                    MessageDialogs.ShowErrorMessageWithParent(this, "personal_key_check_failed");
                    return false;
                }
                // Restores the cursor when CheckPassword succeeds.
                this.Cursor = Cursors.Default;
            }
            return ret;
        }

        public override void Reset()
        {
            // Reset the textboxes and set focus to `password` field
            UIUtils.TextBoxSetText(this, this.PrivateKey, string.Empty, '*');
            // Only the key box is set to empty text. The confirmation and hint boxes go back to
            // their placeholders.
            UIUtils.TextBoxShowPlaceHolder(this, this.PrivateKeyConfirm, "privateKeyConfirmPlaceHolder", '\0');
            UIUtils.TextBoxShowPlaceHolder(this, this.PrivateKeyHint, "privateKeyHintPlaceHolder");
            this.PrivateKey.Focus();
        }

        public override object GetFormData()
        {
            // Returns the raw texts, including the confirmation. No validation happens here, so
            // callers rely on FormValidate having passed.
            var data = new EmailOptionsFormData
            {
                PrivateKey = UIUtils.TextBoxGetText(this, this.PrivateKey),
                PrivateKeyConfirm = UIUtils.TextBoxGetText(this, this.PrivateKeyConfirm),
                PrivateKeyHint = UIUtils.TextBoxGetText(this, this.PrivateKeyHint)
            };

            return data;
        }
    }
}
