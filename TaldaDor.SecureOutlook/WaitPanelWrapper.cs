/*
 * Shows a centred modal waiting dialog that can be closed from another thread, even before it has
 * appeared. A lock guards two flags: Close either closes a shown dialog on its UI thread or
 * records a pending close, which Show or the Shown handler then honours.
 */
using System;
using System.Windows.Forms;

namespace TaldaDor.SecureOutlook
{
    public class WaitPanelWrapper
    {
        private WaitingDialog waitPanel;
        private bool forceClose;
        private bool showed;
        private object objLock = new object();

        public WaitPanelWrapper()
        {
            showed = forceClose = false;
            waitPanel = new WaitingDialog();
            waitPanel.StartPosition = FormStartPosition.CenterScreen;
            waitPanel.Shown += onWaitPanelShown;
        }

        public void Show()
        {
            bool tempFlagForceClose = false;
            lock(this.objLock) {
                tempFlagForceClose = this.forceClose;
            }
            // If Close already ran, the dialog is never shown; otherwise ShowDialog blocks this
            // thread until the dialog closes.
            if(!tempFlagForceClose) {
                waitPanel.ShowDialog();
            }
        }

        public void Close()
        {
            lock(this.objLock) {
                if(this.showed) {
                    closeWaitPanel();
                }
                else {
                    forceClose = true;
                }
            }
        }

        private void onWaitPanelShown(object sender, EventArgs e)
        {
            lock(this.objLock) {
                if(this.forceClose) {
                    waitPanel.Close();
                }
                else {
                    this.showed = true;
                }
                // The handler detaches after its first run, so the flag check happens once per
                // dialog.
                waitPanel.Shown -= onWaitPanelShown;
            }
        }

        private void closeWaitPanel()
        {
            if(waitPanel.InvokeRequired) {
                waitPanel.Invoke((MethodInvoker)(() => closeWaitPanel()));
            }
            else {
                waitPanel.Close();
            }
        }
    }
}
