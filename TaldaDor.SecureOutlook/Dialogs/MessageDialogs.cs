/*
 * Builds and shows the add-in's modal message dialogs (error, confirm, information and warning) on
 * one shared dialog form, each with a fixed caption, an icon, localized text and localized button
 * labels. The methods ending in WithParent do the work, and the shorter variants forward to them
 * with a null owner so the dialog is centred on the screen instead of on a parent window. Before
 * showing anything, confirm, information and warning dialogs ask the form whether a remembered
 * answer exists and, if so, return at once. The non-blocking warning defers its show call through
 * a one-shot Windows Forms timer, so its caller returns before the dialog opens.
 */
using System.Windows.Forms;
using System;
using TaldaDor.SecureOutlook.Properties;

namespace TaldaDor.SecureOutlook.Dialogs{

    /// <summary>
    /// Stateless helpers: each call creates a new dialog form, so calls share nothing except the
    /// caption constant.
    /// </summary>
    public static class MessageDialogs
    {
        /// <summary>
        /// Every dialog in this class uses this fixed caption as its window text.
        /// </summary>
        private const string CommonDialogTitle = "TaldaDor™ Outlook Encryptor";

        /// <summary>
        /// Shows information error message
        /// </summary>
        /// <param name="messageKey"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult 
            ShowErrorMessageWithParent(IWin32Window owner, string messageKey, params object[] parameters)
        {
            
                // This is the only dialog here that passes the format parameters to the localizer
                // along with the message key.
                var messageBoxDialog = new MessageCommonDialog()
                {
                    Text = CommonDialogTitle,
                    ImageIcon = Resources.Error,
                    DialogContent = UIUtils.GetLocalizedLabel(messageKey, parameters)
                };
                messageBoxDialog.ShowOnlyConfirm();
                // Pointing the form's CancelButton at the accept button makes Esc press that same
                // button, so the single-button error box closes with the same result either way.
                messageBoxDialog.CancelButton = messageBoxDialog.AcceptButton;
                // A null owner cannot be a parent to centre on, so the screen is used; any other
                // owner centres the dialog over it.
                messageBoxDialog.StartPosition = owner == null ? FormStartPosition.CenterScreen: FormStartPosition.CenterParent;
                // This blocks until the user closes the dialog, and the result comes from
                // whichever button closed it.
                return messageBoxDialog.ShowDialog(owner);
            
        }

        /// <summary>
        /// Shows confirmation (question) dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult 
            ShowConfirmDialogWithParent(IWin32Window owner, 
                                  string titleKey, 
                                  string messageKey, 
                                  string rememberKeyOption= null, 
                                  params object[] parameters)

        {
            
            var confirmDialog = new MessageCommonDialog();
            confirmDialog.Text = CommonDialogTitle;
            confirmDialog.DialogContent = UIUtils.GetLocalizedLabel(messageKey);
            confirmDialog.ImageIcon = Resources.question;
            // Setting the button results maps accept to Yes and cancel to No, so ShowDialog
            // returns Yes or No rather than OK or Cancel.
            confirmDialog.AcceptButton.DialogResult = DialogResult.Yes;
            confirmDialog.CancelButton.DialogResult = DialogResult.No;
            // The remember key is handed to the form, which uses it for the check below; the
            // default null is passed through unchanged.
            confirmDialog.RegKeyRememberOption = rememberKeyOption;
            confirmDialog.Button1Text = UIUtils.GetLocalizedLabel("Yes");
            confirmDialog.Button2Text = UIUtils.GetLocalizedLabel("No");
            confirmDialog.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            // When the user has earlier chosen to remember the answer, no dialog is shown and the
            // remembered answer, Yes (it is stored only on confirm), is returned.
            if (confirmDialog.HasRememberOptionActived())
            {
                return DialogResult.Yes;
            }
            return confirmDialog.ShowDialog(owner);
            
        }

        /// <summary>
        /// Shows information dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult 
            ShowInformationDialogWithParent(IWin32Window owner,
                string titleKey, 
                string messageKey, 
                string rememberKeyOption = null, 
                params object[] parameters)
        {
            // Built the same way as the confirm dialog, with an information icon and Ok and Cancel
            // labels.
            var confirmDialog = new MessageCommonDialog();
            confirmDialog.Text = CommonDialogTitle;
            confirmDialog.DialogContent = UIUtils.GetLocalizedLabel(messageKey);
            confirmDialog.ImageIcon = Resources.Info;
            // The buttons still close with Yes or No, while the remembered path below returns OK,
            // so callers see different values depending on which path ran.
            confirmDialog.AcceptButton.DialogResult = DialogResult.Yes;
            confirmDialog.CancelButton.DialogResult = DialogResult.No;
            confirmDialog.RegKeyRememberOption = rememberKeyOption;
            confirmDialog.Button1Text = UIUtils.GetLocalizedLabel("Ok");
            confirmDialog.Button2Text = UIUtils.GetLocalizedLabel("Cancel");
            confirmDialog.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            // If an answer is remembered, the dialog is never shown and OK is returned.
            if (confirmDialog.HasRememberOptionActived())
            {
                return DialogResult.OK;
            }
            return confirmDialog.ShowDialog(owner);

        }


        /// <summary>
        /// Shows warning dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult ShowWarningDialogWithParent(IWin32Window owner,
                                                          string titleKey, 
                                                          string messageKey, 
                                                          string rememberKeyOption = null, 
                                                          params object[] parameters)
        {
            
            // This is a single-button acknowledgement: the second button is hidden and only the
            // confirm button is offered.
            var waningDialog = new MessageCommonDialog();
            waningDialog.Text = CommonDialogTitle;
            waningDialog.ImageIcon = Resources.Warning;
            waningDialog.DialogContent = UIUtils.GetLocalizedLabel(messageKey);
            waningDialog.RegKeyRememberOption = rememberKeyOption;
            waningDialog.Button1Text = UIUtils.GetLocalizedLabel("Confirm");
            waningDialog.Button2Visible = false;
            waningDialog.ShowOnlyConfirm();


            waningDialog.StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            
            // A remembered warning is skipped silently, returning OK without showing the form.
            if (waningDialog.HasRememberOptionActived())
            {
                return DialogResult.OK;
            }
            return waningDialog.ShowDialog(owner);
            
        }

        /// <summary>
        /// Has no owner, so the error box is centred on the screen.
        /// </summary>
        public static DialogResult 
            ShowErrorMessage(string messageKey, params object[] parameters)
        {
            
            return ShowErrorMessageWithParent(null, messageKey, parameters);

        }

        /// <summary>
        /// Shows confirmation (question) dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult 
            ShowConfirmDialog(string titleKey, 
                              string messageKey, 
                              string rememberKeyOption= null, 
                              params object[] parameters)

        {

            // A null owner selects screen centring; every other argument is forwarded unchanged.
            return ShowConfirmDialogWithParent(null, titleKey, messageKey, rememberKeyOption, parameters);

        }

        /// <summary>
        /// Shows information dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult
            ShowInformationDialog(string titleKey,
                                        string messageKey,
                                        string rememberKeyOption = null,
                                        params object[] parameters)
        {

            // A null owner selects screen centring; every other argument is forwarded unchanged.
            return ShowInformationDialogWithParent(null, titleKey, messageKey, rememberKeyOption, parameters);

        }

        /// <summary>
        /// Shows warning dialog to user
        /// </summary>
        /// <param name="titleKey"></param>
        /// <param name="messageKey"></param>
        /// <param name="rememberKeyOption"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static DialogResult ShowWarningDialog(string titleKey, 
                                                          string messageKey, 
                                                          string rememberKeyOption = null, 
                                                          params object[] parameters)
        {

            // A null owner selects screen centring; every other argument is forwarded unchanged.
            return ShowWarningDialogWithParent(null, titleKey, messageKey, rememberKeyOption, parameters);

        }

        /// <summary>
        /// Returns immediately and gives the caller no dialog result; the warning appears later on
        /// the UI thread.
        /// </summary>
        public static void ShowNotBlockingWarningDialog(string titleKey, string messageKey, 
                                                          string rememberKeyOption = null, params object[] parameters)
        {
            showNotBlockingDialog(
                () =>
                {
                    // Any exception thrown while building or showing the deferred warning is
                    // swallowed, because it surfaces from the timer tick rather than in the
                    // caller.
                    try
                    {
                        ShowWarningDialogWithParent(null, titleKey, messageKey, rememberKeyOption, parameters);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
                );
        }

        /// <summary>
        /// Runs the action once, about 100 ms later, through the message loop of the thread that
        /// called it. Because this is a Windows Forms timer, nothing happens unless that thread
        /// pumps messages.
        /// </summary>
        private static void showNotBlockingDialog(Action showDialogAction)
        {
            // The handler is declared as null first so that the lambda can refer to itself and
            // unsubscribe.
            EventHandler evtHandler = null;
            var timer = new Timer();
            timer.Interval = 100;
            evtHandler = (sender, e) =>
            {
                // Unsubscribing and stopping before the invoke keeps this to one tick; otherwise
                // the timer would fire again every 100 ms while the modal dialog is open.
                timer.Tick -= evtHandler;
                timer.Stop();
                // The action runs on the UI thread inside the tick, so a modal dialog opened here
                // blocks only that tick's handler, not the original caller.
                showDialogAction.Invoke();
            };
            timer.Tick += evtHandler;
            timer.Start();
        }

    }
}
