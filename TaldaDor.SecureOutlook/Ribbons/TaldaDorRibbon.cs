/*
 * Implements the Outlook ribbon extension for three ribbons. GetCustomUI returns embedded XML for
 * the mail read ribbon, the mail compose ribbon, or the main ribbon, and Office then calls the
 * public getters and handlers for each control. Compose callbacks look up the FormComposer of the
 * active inspector's form region and return defaults when there is none. Reader callbacks send
 * reply, reply-all and forward to the encrypted reader, to a custom composer, or back to Outlook's
 * built-in command through the cancel flag. Main-ribbon callbacks open composers, log in or out,
 * and derive visibility from registry settings and session state. ribbonLoad stores the IRibbonUI
 * so Invalidate can make Office query every callback again after a state change.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Threading;
using TaldaDor.SecureOutlook.Dialogs;
using static TaldaDor.SecureOutlook.Utils;

using OutlookInterop = Microsoft.Office.Interop.Outlook;

#endregion

namespace TaldaDor.SecureOutlook.Ribbons
{
    /// <summary>
    /// Marked COM-visible so Office can call GetCustomUI and the ribbon callbacks on this instance
    /// through COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class TaldaDorRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        //--------------------------------
        // Composer Ribbon Getter Methods
        //--------------------------------
        #region Composer
        public bool customComposeGroupVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            bool result = false;

            // getFormComposer returns null whenever the active inspector has no composer form
            // region or the lookup throws, and that hides the whole custom compose group.
            if (getFormComposer() != null)
            {
                result = true;
            }

            return result;
        }

        public void composeSendEmail(Microsoft.Office.Core.IRibbonControl control, ref bool cancel)
        {
            // The composer performs its own send. Setting cancel to true then stops Outlook's
            // built-in send command from also running.
            getFormComposer().Send();
            cancel = true;
        }

        public void composeAddResource(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            
            if (composer != null)
            {
                composer.ShowAddResourceDialog();
            }
        }

        public void composeSwitchEmailType(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();

            if (composer != null)
            {
                composer.ToggleEmailType();
            }
        }

        /// <summary>
        /// Only selectedID is passed on to the composer; selectedIndex is not used, so the access
        /// type is chosen by the item's ID.
        /// </summary>
        public void composeUpdateAccessType(Microsoft.Office.Core.IRibbonControl control, string selectedID, int selectedIndex)
        {
            FormComposer composer = getFormComposer();

            if (composer != null)
            {
                composer.SetCurrentAccessType(selectedID);
            }
        }

        public string composeGetAccessType(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            // Returns null when no composer is open, which leaves the drop-down without a selected
            // item.
            return composer != null ? composer.GetCurrentAccessTypeId() : null;
        }

        public void composeShowOptionsDialog(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            if (composer != null)
            {
                composer.ShowMessageOptionsDialog(false);
            }

        }

        public string composeGetSwitchEmailLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();

            if (composer != null)
            {
                return composer.GetSwitchEmailLabel();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the composer's screen-tip text, or an empty string when there is no composer.
        /// </summary>
        public string composeGetSwitchEmailKeytip(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();

            if (composer != null)
            {
                return composer.GetSwitchEmailScreenTip();
            }

            return string.Empty;
        }

        public Bitmap composeGetSwitchImage(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();

            if (composer != null)
            {
                return composer.GetSwitchEmailTypeImage();
            }

            // Without a composer, the switch button shows the encrypted-email image.
            return TaldaDor.SecureOutlook.Properties.Resources.EncryptedEmail;
        }

        public bool composePersonalKeyEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            // The button is disabled when there is no composer; otherwise the composer decides.
            return composer != null && composer.ComposePersonalKeyEnabled();
        }

        public Bitmap composePrivateKeyImage(Microsoft.Office.Core.IRibbonControl control)
        {
            // Starts from the assign image, so the no-composer case and the no-key case look the
            // same. Only a composer that already holds a personal key switches to the remove
            // image.
            Bitmap returnValue = _images["assignPersonalKey"];
            FormComposer composer = getFormComposer();
            if (composer != null)
            {
                if (composer.HasPersonalKey())
                {
                    returnValue = _images["removePersonalKey"];
                }
                else
                {
                    returnValue = _images["assignPersonalKey"];
                }
            }


            return returnValue;
        }

        public bool composeHasPrivateKey(Microsoft.Office.Core.IRibbonControl control)
        {
            bool returnValue = false;

            FormComposer composer = getFormComposer();
            if (composer != null)
            {
                returnValue = composer.HasPersonalKey();
            }

            return returnValue;
        }

        public string composePrivateKeyTip(Microsoft.Office.Core.IRibbonControl control)
        {

            string returnValue = string.Empty;

            // Any exception, from the composer lookup or from localization, falls back to the
            // fixed text "Personal key".
            try
            {
                FormComposer composer = getFormComposer();
                if (composer != null)
                {
                    if (composer.HasPersonalKey())
                    {
                        returnValue = UIUtils.GetLocalizedLabel("compose_remove_personal_key_keytip");
                    }
                    else
                    {
                        returnValue = UIUtils.GetLocalizedLabel("compose_assign_personal_key_keytip");
                    }
                }
                else
                {
                    returnValue = UIUtils.GetLocalizedLabel("compose_assign_personal_key_keytip");
                }
            }
            catch (Exception)
            {
                returnValue = "Personal key";
            }


            return returnValue;

        }

        public string composePrivateKeyLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            string returnValue = string.Empty;

            try
            {
                FormComposer composer = getFormComposer();
                if (composer != null)
                {
                    if (composer.HasPersonalKey())
                    {
                        returnValue = UIUtils.GetLocalizedLabel("compose_remove_personal_key_label");
                    }
                    else
                    {
                        returnValue = UIUtils.GetLocalizedLabel("compose_assign_personal_key_label");
                    }
                }
                else
                {
                    returnValue = UIUtils.GetLocalizedLabel("compose_assign_personal_key_label");
                }
            }
            catch (Exception)
            {
                returnValue = "Personal key";
            }


            return returnValue;
        }

        public Bitmap composeGetImage(Microsoft.Office.Core.IRibbonControl control)
        {
            Bitmap returnValue = null;

            // Unknown control IDs fall back to the settings image. For example,
            // "composeAddResource" gets its own bitmap, while an ID not in _images gets the
            // "composeTemplateOptions" bitmap.
            if (_images.ContainsKey(control.Id))
            {
                returnValue = _images[control.Id];
            }
            else
            {
                returnValue = _images["composeTemplateOptions"];
            }

            return returnValue;
        }

        public string composeGetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            string returnValue = string.Empty;

            try
            {
                // The localization key is the control ID plus a suffix: "composeAddResource" looks
                // up "composeAddResourceLabel". If the lookup throws, that raw key is shown as the
                // label.
                returnValue = UIUtils.GetLocalizedLabel(control.Id + "Label");
            }
            catch (Exception)
            {

                returnValue = control.Id + "Label";
            }


            return returnValue;
        }

        public string composeGetScreenTip(Microsoft.Office.Core.IRibbonControl control)
        {
            string returnValue = string.Empty;
            try
            {
                returnValue = UIUtils.GetLocalizedLabel(control.Id + "ScreenTip");
            }
            catch (Exception)
            {

                returnValue = control.Id + "ScreenTip";
            }


            return returnValue;

        }

        public bool composeGetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            // Controls are enabled only when a composer exists and it reports its controls as
            // enabled.
            return composer != null && composer.GetControlsEnabled();
        }

        public bool composeGetChangeKeyEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            FormComposer composer = getFormComposer();
            return composer != null && composer.GetChangeKeyEnabled();
        }

        public void composeTogglePersonalKey(Microsoft.Office.Core.IRibbonControl control, bool pressed)
        {
            // The toggle is queued on the calling thread's dispatcher, so it runs after this
            // callback returns rather than inside it. Invalidate runs once now and again after the
            // toggle, so the ribbon is queried at both points.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate ()
            {
                FormComposer composer = getFormComposer();
                if (composer != null)
                {
                    composer.TogglePersonalKey(pressed);
                    ThisAddIn.Ribbon.Invalidate();
                }
            }));
            ThisAddIn.Ribbon.Invalidate();
        }

        /// <summary>
        /// Turns the personal key on in the active composer and refreshes the ribbon. The pressed
        /// state is not taken from the caller.
        /// </summary>
        void showPersonalKey(IAsyncResult result)
        {
            FormComposer composer = getFormComposer();
            if (composer != null)
            {
                composer.TogglePersonalKey(true);
                ThisAddIn.Ribbon.Invalidate();
            }
        }

        /// <summary>
        /// Has the same effect as showPersonalKey, in the form of a timer event handler.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            FormComposer composer = getFormComposer();
            if (composer != null)
            {
                composer.TogglePersonalKey(true);
                ThisAddIn.Ribbon.Invalidate();
            }
        }


        /// <summary>
        /// Maps control IDs, plus the two personal-key state keys used by composePrivateKeyImage,
        /// to bitmaps from the assembly resources.
        /// </summary>
        private static Dictionary<string, Bitmap> getComposeImages()
        {
            return new Dictionary<string, Bitmap>
            {
                { "composeAccessType", TaldaDor.SecureOutlook.Properties.Resources.AccessType },
                { "composeTemplate", TaldaDor.SecureOutlook.Properties.Resources.TemplateType },
                { "composeAddResource", TaldaDor.SecureOutlook.Properties.Resources.AddFenbeRelResource },
                { "composeTemplateOptions", TaldaDor.SecureOutlook.Properties.Resources.settings },
                { "assignPersonalKey", TaldaDor.SecureOutlook.Properties.Resources.pkeySetup },
                { "removePersonalKey", TaldaDor.SecureOutlook.Properties.Resources.pkeyDelete }
            };
        }

        private FormComposer getFormComposer()
        {
            FormComposer result = null;
            try
            {
                // The form region is found through the active inspector. A missing inspector or
                // region throws here, and every such failure is turned into null.
                result = Globals.FormRegions[Globals.ThisAddIn.Application.ActiveInspector()].FormComposer;
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }


        #endregion


        //--------------------------------
        // Reader Ribbon Getter Methods
        //--------------------------------
        #region Reader

        public void readerReply(Microsoft.Office.Core.IRibbonControl control, ref bool cancel)
        {
            // The routing has three steps: an encrypted reader handles the reply itself;
            // otherwise, if the setting asks for the custom composer, an Outlook reply item is
            // opened in it; otherwise Outlook's own reply runs.
            FormReaderEncryptedEmail reader = getFormReader();
            if (reader != null)
            {
                replyEncryptedEmail(reader);
                cancel = true;
                return;
            }

            if (ThisAddIn.SettingsManager.ShowCustomComposerUnencryptedEmail)
            {
                replyUnencryptedEmail();
                cancel = true;
                return;
            }


            // Setting cancel to false lets Outlook run its built-in reply after the normal
            // composer has been requested.
            ThisAddIn.RequestNormalComposer();
            cancel = false;
        }

        private void replyUnencryptedEmail()
        {

            // The reply is built from the mail item of the current inspector. Both COM objects are
            // released inside showComposerChildMailItem.
            OutlookInterop.MailItem sourceMailItem = OutlookHelpers.GetCurrentInspectorMailItem();
            
            OutlookInterop.MailItem newMailItem = sourceMailItem.Reply();

            showComposerChildMailItem(ref sourceMailItem, ref newMailItem);
        }

        private void replyEncryptedEmail(FormReaderEncryptedEmail reader)
        {
            reader.Reply();
        }

        public void readerReplyAll(Microsoft.Office.Core.IRibbonControl control, ref bool cancel)
        {
            FormReaderEncryptedEmail reader = getFormReader();
            if (reader != null)
            {
                replyAllEncryptedEmail(reader);
                cancel = true;
                return;
            }

            if (ThisAddIn.SettingsManager.ShowCustomComposerUnencryptedEmail)
            {
                replyAllUnencryptedEmail();
                cancel = true;
                return;
            }


            ThisAddIn.RequestNormalComposer();
            cancel = false;
        }

        private void replyAllEncryptedEmail(FormReaderEncryptedEmail reader)
        {
            reader.ReplyAll();
        }

        private void replyAllUnencryptedEmail()
        {

            OutlookInterop.MailItem sourceMailItem = OutlookHelpers.GetCurrentInspectorMailItem();
            
            OutlookInterop.MailItem resultMailItem = sourceMailItem.ReplyAll();

            showComposerChildMailItem(ref sourceMailItem, ref resultMailItem);
        }

        public void readerForward(Microsoft.Office.Core.IRibbonControl control, ref bool cancel)
        {
            FormReaderEncryptedEmail reader = getFormReader();
            if (reader != null)
            {
                forwardEncryptedEmail(reader);
                cancel = true;
                return;
            }

            if (ThisAddIn.SettingsManager.ShowCustomComposerUnencryptedEmail)
            {
                forwardUnencryptedEmail();
                cancel = true;
                return;
            }

            
            ThisAddIn.RequestNormalComposer();
            cancel = false;
        }

        private void forwardEncryptedEmail(FormReaderEncryptedEmail reader)
        {
            reader.Forward();
        }

        private void forwardUnencryptedEmail()
        {

            OutlookInterop.MailItem sourceMailItem = OutlookHelpers.GetCurrentInspectorMailItem();
            
            OutlookInterop.MailItem resultMailItem = sourceMailItem.Forward();

            showComposerChildMailItem(ref sourceMailItem, ref resultMailItem);
        }

        private void showComposerChildMailItem(ref OutlookInterop.MailItem sourceMailItem, ref OutlookInterop.MailItem resultMailItem)
        {
            try
            {               
                // Before the new item is displayed, the source item's EntryID and store ID are
                // registered as the parent in SwapContexts.
                SwapContexts.AssignEmailParent(sourceMailItem.EntryID, OutlookHelpers.GetMailItemStoreId(sourceMailItem));

                // Display(false) opens the window without blocking.
                resultMailItem.Display(false);
            }
            finally
            {
                // The finally block releases both COM references even if registering or displaying
                // throws, so Outlook objects are not held by this callback.
                ReleaseCOMObject(ref sourceMailItem);
                ReleaseCOMObject(ref resultMailItem);
            }
        }

        private FormReaderEncryptedEmail getFormReader()
        {
            // Unlike getFormComposer, this lookup catches no exceptions, so a missing inspector or
            // region propagates to the reader handlers.
            return Globals.FormRegions[Globals.ThisAddIn.Application.ActiveInspector()].FormReaderEncryptedEmail;
        }

        #endregion

        //---------------------------------
        // Main Ribbon Handler Methods
        //---------------------------------
        #region


        public void mainEncryptedComposeClick(Microsoft.Office.Core.IRibbonControl control)
        {
            // Blocks until add-in initialization has finished, so settings and sessions are
            // available before composing.
            ThisAddIn.WaitInitialization();

            // A null mailbox address means no account could be resolved. In that case an error
            // message is shown instead of a composer.
            string emailAddress = OutlookHelpers.GetCurrentMailBoxEmailAddres();
            if (emailAddress != null)
            {
                // Check if compose permission from account
                if (!ThisAddIn.CheckMailComposePermission(emailAddress))
                {
                    return;
                }

                // A visible login dialog is suspended while the composer opens. The fact is stored
                // in the swap context as LoginDialogSuspended.
                bool isLoginDialogVisible = ThisAddIn.IsLoginDialogVisible();

                if (isLoginDialogVisible)
                {
                    ThisAddIn.SuspendLoginDialog();
                }

                var composerMailItem = OutlookHelpers.CreateMailItem(emailAddress);
                // The item gets the add-in's composer message class and an HTML body. Its swap
                // context is created by EntryID and filled in before Display, with EncryptedEmail
                // set to true.
                composerMailItem.MessageClass = "IPM.Note.DalvovioComposer";
                composerMailItem.BodyFormat = OutlookInterop.OlBodyFormat.olFormatHTML;
                MailItemSwapContext context = SwapContexts.CreateContext(composerMailItem.EntryID, true);
                context.EncryptedEmail = true;
                context.LoginDialogSuspended = isLoginDialogVisible;
                composerMailItem.Display(false);

                // Refreshes the ribbon so the compose callbacks are queried again for the new
                // window.
                ThisAddIn.Ribbon.Invalidate();
            }
            else
            {
                MessageDialogs.ShowErrorMessage("error_account_not_found");
            }
        }

        public void mainNormalCompose(Microsoft.Office.Core.IRibbonControl control, ref bool cancel)
        {
            ThisAddIn.WaitInitialization();

            if (ThisAddIn.SettingsManager.ShowCustomComposerUnencryptedEmail)
            {
                // The custom composer is used only when the active explorer's current folder holds
                // mail items by default. In other folders, cancel stays false and Outlook's own
                // new-item command runs.
                OutlookInterop.Explorer currentExplorer = ThisAddIn.OutlookApplication.ActiveExplorer();
                OutlookInterop.MAPIFolder currentFolder = currentExplorer.CurrentFolder;
                
                if (currentFolder.DefaultItemType == OutlookInterop.OlItemType.olMailItem)
                    {
                    var composerMailItem = OutlookHelpers.CreateMailItem(OutlookHelpers.GetCurrentMailBoxEmailAddres());
                    composerMailItem.MessageClass = "IPM.Note.DalvovioComposer";
                    composerMailItem.BodyFormat = OutlookInterop.OlBodyFormat.olFormatHTML;
                    MailItemSwapContext context = SwapContexts.CreateContext(composerMailItem.EntryID, true);
                    // Follows the same setup as mainEncryptedComposeClick, except that the context
                    // is marked as not encrypted and the login dialog is left alone.
                    context.EncryptedEmail = false;
                    composerMailItem.Display(false);

                    ThisAddIn.Ribbon.Invalidate();
                    cancel = true;
                }
                else
                {
                    cancel = false;
                }

                // The folder and explorer COM objects are released on both branches before
                // returning.
                ReleaseCOMObject(ref currentFolder);
                ReleaseCOMObject(ref currentExplorer);
                return;
            }

            // With the custom composer setting off, the normal composer is requested and Outlook's
            // command is allowed to proceed.
            ThisAddIn.RequestNormalComposer();
            cancel = false;
        }

        public void mainLogoutClick(Microsoft.Office.Core.IRibbonControl control)
        {
            // Logout applies only in single-account mode; the registry value defaults to "0" when
            // it is absent. In multi-account mode the click does nothing.
            if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
            {
                if (ThisAddIn.IsInitialized())
                {
                    ThisAddIn.Logout();
                }
                else
                {
                    // If the add-in is not initialized yet, it waits for initialization before
                    // logging out.
                    ThisAddIn.WaitInitialization();
                    ThisAddIn.Logout();
                }
            }
        }

        public void mainAboutClick(Microsoft.Office.Core.IRibbonControl control)
        {
            AboutDialog about = new AboutDialog();
            about.ShowDialog();
        }

        public void mainLoginClick(Microsoft.Office.Core.IRibbonControl control)
        {
			ThisAddIn.WaitInitialization();
            ThisAddIn.Login();
        }

        public bool mainGetLoginVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            // Login stays visible unless single-account mode applies and either the default
            // account already has a session, or initialization is pending with SingleSignOn set to
            // "1". In every case this is the opposite of mainGetLogoutVisible.
            bool result = true;

            if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
            {
                if (ThisAddIn.IsInitialized())
                {
                    string address = ThisAddIn.DefaultAccount;
                    if (ThisAddIn.SessionsManager.GetSession(address) != null)
                    {
                        result = false;
                    }
                }
                else if (RegistryHelper.ReadTaldaDorKey("SingleSignOn", "0") == "1")
                {
                    result = false;
                }
            }


            return result;
        }

        public string mainGetLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            // Starts with the raw key as the label. A null localization result keeps that key, and
            // exceptions are ignored.
            string returnValue = control.Id + "Label";
            try
            {
                string localizedLabel = UIUtils.GetLocalizedLabel(control.Id + "Label");

                if (localizedLabel != null)
                {
                    returnValue = localizedLabel;
                }
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        public string mainGetLoginLabel(Microsoft.Office.Core.IRibbonControl control)
        {
            string returnValue = control.Id + "Label";
            try
            {
                string id = string.Empty;
                // The key depends on the account mode: "mainLogin" becomes
                // "mainLoginMultiAccountLabel" or "mainLoginSingleAccountLabel". On failure, the
                // plain "mainLoginLabel" text is shown.
                if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "1")
                {
                    id = control.Id + "MultiAccountLabel";
                }
                else
                {
                    id = control.Id + "SingleAccountLabel";
                }

                string localizedLabel = UIUtils.GetLocalizedLabel(id);

                if (localizedLabel != null)
                {
                    returnValue = localizedLabel;
                }
            }
            catch
            {
                returnValue = control.Id + "Label";
            }

            return returnValue;
        }

        public string mainGetScreenTip(Microsoft.Office.Core.IRibbonControl control)
        {
            string returnValue = control.Id + "ScreenTip";
            try
            {
                string localizedLabel = UIUtils.GetLocalizedLabel(control.Id + "ScreenTip");

                if (localizedLabel != null)
                {
                    returnValue = localizedLabel;
                }
            }
            catch (Exception)
            {
                returnValue = control.Id + "ScreenTip";
            }
            return returnValue;

        }

        public Bitmap mainGetImage(Microsoft.Office.Core.IRibbonControl control)
        {

            // Returns null for control IDs that have no main-ribbon image.
            if (_mainImages.ContainsKey(control.Id))
            {
                return _mainImages[control.Id];

            }

            return null;
        }

        public bool mainGetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {

            // Every main-ribbon control that uses this callback is always enabled.
            return true;
        }

        public bool mainGetLogoutEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            // Logout is disabled only in single-account mode, after initialization, when the
            // default account's session exists and has LogoutDisabled set.
            bool result = true;

            if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
            {
                if (ThisAddIn.IsInitialized())
                {
                    var session = ThisAddIn.SessionsManager.GetSession(ThisAddIn.DefaultAccount);
                    if (session != null)
                    {
                        result = !session.LogoutDisabled;
                    }
                }
            }

            return result;
        }

        public bool mainGetLogoutVisible(Microsoft.Office.Core.IRibbonControl control)
        {
            // Logout is visible in single-account mode when the default account has a session, or
            // when initialization is pending with SingleSignOn set to "1". It is always hidden in
            // multi-account mode.
            bool result = false;


            if (RegistryHelper.ReadTaldaDorKey("MultiAccount", "0") == "0")
            {
                if (ThisAddIn.IsInitialized())
                {
                    string address = ThisAddIn.DefaultAccount;
                    if (ThisAddIn.SessionsManager.GetSession(address) != null)
                    {
                        result = true;
                    }
                }
                else if (RegistryHelper.ReadTaldaDorKey("SingleSignOn", "0") == "1")
                {
                    result = true;
                }
            }
            else
            {
                result = false;// MultiAccount mode Enabled
            }

            return result;
        }

        private static Dictionary<string, Bitmap> getMainImages()
        {
            return new Dictionary<string, Bitmap>
            {
                ["mainCompose"] = TaldaDor.SecureOutlook.Properties.Resources.EncryptedEmail,
                ["mainLogin"] = TaldaDor.SecureOutlook.Properties.Resources.login,
                ["mainLogout"] = TaldaDor.SecureOutlook.Properties.Resources.logout,
                ["mainAbout"] = TaldaDor.SecureOutlook.Properties.Resources.about
            };
        }
        #endregion

        /// <summary>
        /// This field is null until Office calls ribbonLoad; until then, Invalidate does nothing.
        /// </summary>
        private Microsoft.Office.Core.IRibbonUI _ribbon;


        public string GetCustomUI(string ribbonID)
        {
            // The read and compose inspector ribbons get their own XML. Every other ribbon ID gets
            // the main ribbon XML.
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Mail.Read":
                    return GetResourceText("TaldaDor.SecureOutlook.Ui.Ribbons.ReaderRibbon.xml");
                case "Microsoft.Outlook.Mail.Compose":
                    return GetResourceText("TaldaDor.SecureOutlook.Ui.Ribbons.ComposerRibbon.xml");
                default:
                    return GetResourceText("TaldaDor.SecureOutlook.Ui.Ribbons.MainRibbon.xml");
            }
        }

        public void ribbonLoad(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            _ribbon = ribbonUI;
        }

        /// <summary>
        /// Filled from the static builders when each instance is created, before any callback can
        /// run.
        /// </summary>
        private Dictionary<string, Bitmap> _images = getComposeImages();
        private Dictionary<string, Bitmap> _mainImages = getMainImages();

        public void Invalidate()
        {
            if (_ribbon != null)
            {
                // Makes Office call every getter again, so labels, images and visibility follow
                // the current composer and session state.
                _ribbon.Invalidate();
            }
        }

        #region Helpers

        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            // Resource names are compared case-insensitively, and the first match is read in full.
            // If nothing matches, the method returns null.
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (System.IO.StreamReader resourceReader = new System.IO.StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                            
                        }
                    }
                }
            }
            return null;
        }

        #endregion

    }
}
