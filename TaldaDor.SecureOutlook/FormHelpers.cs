/*
 * Drives the status bar on an imported Outlook form region: it keeps the bar panel, status label
 * and account label passed in at construction, and its methods recolour them, set their localized
 * captions and toggle their visibility. Captions come from UIUtils by label key, and the bar panel
 * is repainted after colour, status and bar-visibility changes so they show.
 */
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using NLog;
using System.Drawing;
using TaldaDor.Proxy;
using TaldaDor.SecureOutlook.Controls;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Microsoft.Vbe.Interop.Forms;
using Microsoft.Vbe.Interop;

namespace TaldaDor.SecureOutlook
{
    public partial class FormHelpers
    {
        private ImportedFormRegionBase _outlookForm;
        private UserForm _barPanel;
        private Label _statusLabel;
        /// <summary>
        /// Only UpdateBarColor checks for a null account label; the other account methods expect
        /// one to be set.
        /// </summary>
        private OlkLabel _accountLabel;

        public FormHelpers(ImportedFormRegionBase outlookForm, UserForm barPanel, Label statusLabel, OlkLabel accountLabel)
        {
            _outlookForm = outlookForm;
            _barPanel = barPanel;
            _statusLabel = statusLabel;
            _accountLabel = accountLabel;
        }

        public void PrepareForm(MailItem item, bool forceChange = false) {
            item.MessageClass = "IPM.Note";

            if (forceChange) {
                item.MessageClass = "IPM.Note";
            }
        }

        public void UpdateBarColor(Color color) {
            // The same OLE colour value goes to the panel and status label, and, cast to uint, to
            // the account label.
            var bgrColor = Utils.ConvertToOLEColor(color);
            _barPanel.BackColor = bgrColor;
            _statusLabel.BackColor = bgrColor;
            if(_accountLabel != null) {
                _accountLabel.BackColor = (uint)bgrColor;
            }
            _barPanel.Repaint();
        }

        public void SetAccountPanelVisible(bool show) {
            ((Control)_accountLabel).Visible = show;
        }

        public void UpdateAccount(string account) {
            if(account != null) {
                // A known account fills the account_current text with the account name and drops
                // the underline; with null the account_login text is shown underlined instead.
                _accountLabel.Caption = UIUtils.GetContainerLocalizedLabel(_outlookForm, "account_current", account);
                _accountLabel.Font.Underline = false;
            }
            else {
                _accountLabel.Caption = UIUtils.GetContainerLocalizedLabel(_outlookForm, "account_login");
                _accountLabel.Font.Underline = true;
            }
        }

        public void UpdateStatus(string statusLabel, params object[] statusParameters) {
            var label = UIUtils.GetContainerLocalizedLabel(_outlookForm, statusLabel, statusParameters);
            _statusLabel.Caption = "TaldaDor " + label;
            _barPanel.Repaint();
        }

        internal void SetStatusBarVisible(bool statusBarVisible)
        {
            Control control = (Control)_barPanel;
            // Visibility and repaint change only when the requested state differs, so repeated
            // calls with the same value do nothing.
            if(control.Visible != statusBarVisible) {
                control.Visible = statusBarVisible;
                _barPanel.Repaint();
            }
        }
    }
}
