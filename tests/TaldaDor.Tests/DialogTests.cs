/*
 * Drives the add-in's Windows Forms dialogs and controls through the helpers imported from Forms:
 * each test shows a dialog or control, fills its fields, clicks its buttons and asserts on the
 * controls' state and on the values the dialog hands back. Modal dialogs are handled in a callback
 * given to WithDialogs together with the action that opens them, and a dialog still visible after
 * its confirm counts as a refusal. The two tests that reach the server aim a new SettingsManager
 * at the shared ServiceFixture's address through ThisAddIn's static property, then log in with a
 * fixed account. Reflection also reaches private members of FormComposer and Control, and one test
 * swaps ThisAddIn.Compatibility, restoring it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Dialogs;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Encryptor;
using TaldaDor.SecureOutlook.Managers;
using Xunit;
using static TaldaDor.Tests.Forms;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The composer's and reader's dialogs, driven as a user would (needs a display: xvfb-run).
    /// </summary>
    [Collection("service")]
    public class DialogTests
    {
        readonly ServiceFixture _service;

        public DialogTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Builds a new template on each call, so a test can change it freely. In it, expiry is
        /// inactive but editable, holding 604800 seconds under the key duration, and denyDownload
        /// is active and not editable.
        /// </summary>
        static Template template()
        {
            var t = new Template { Id = "10", Name = "Standard", Type = TemplateType.MESSAGE };
            t.Options["expiry"] = new TemplateOption { Id = "expiry", Label = "Expiry", Active = false, Editable = true, SelectedKey = "duration", SelectedValue = "604800" };
            t.Options["denyDownload"] = new TemplateOption { Id = "denyDownload", Label = "Deny download", Active = true, Editable = false };
            return t;
        }

        [Fact]
        public void TemplateOptionsEditedComeBackAsPersonalisedTemplate()
        {
            var predefined = template();
            using (var dialog = new MessageSecurityOptionsDialog { TemplateList = new List<Template> { predefined } })
            {
                dialog.CurrentTemplate = predefined;
                dialog.Show();
                var marker = Find<Panel>(dialog, "pnlTemplatePersonalized");
                Assert.False(marker.Visible);

                WithDialogs(() => Click(dialog, "btnTemplateOptions"), form =>
                {
                    var rows = Tree(form).OfType<TemplateOptionControl>().ToList();
                    // Before the full view is asked for, only the active option's row shows; the
                    // inactive expiry row stays hidden.
                    Assert.Equal(new[] { "denyDownload" }, rows.Where(r => r.Visible).Select(r => r.TemplateOption.Id));
                    ClickLabel(form, "lblShowAllOptions");
                    rows = Tree(form).OfType<TemplateOptionControl>().ToList();
                    var expiry = rows.Single(r => r.TemplateOption.Id == "expiry");
                    Assert.False(rows.Single(r => r.TemplateOption.Id == "denyDownload").Editable);
                    Assert.IsType<ExpiryConfigurationControl>(expiry.ConfigurationPanel);
                    expiry.Selected = true;
                    expiry.ShowCustomProperties();
                    Find<RadioButton>(expiry, "rdoPeriod").Checked = true;
                    Find<TextBox>(expiry, "txtPeriodValue").Text = "0";
                    Click(form, "btnConfirm");
                    // A dialog that stays visible after Confirm has refused the input; here a
                    // period must be above 0.
                    Assert.True(form.Visible, "a period of 0 is refused");
                    Find<TextBox>(expiry, "txtPeriodValue").Text = "2";
                    // Index 1 is taken as hours: 2 × 3600 gives the 7200 seconds checked below.
                    // Likewise index 0 is minutes and index 2 is days in
                    // ExpiryPeriodLoadsBackInTheUnitItWasSavedIn.
                    Find<ComboBox>(expiry, "cmbPeriodType").SelectedIndex = 1;
                    Click(form, "btnConfirm");
                });

                // The edits reach a separate template. The dialog's current one has expiry active
                // at 7200, while the predefined one keeps it inactive, and the personalised marker
                // panel appears.
                var current = dialog.CurrentTemplate;
                Assert.True(current.Options["expiry"].Active);
                Assert.Equal("duration", current.Options["expiry"].SelectedKey);
                Assert.Equal("7200", current.Options["expiry"].SelectedValue);
                Assert.False(predefined.Options["expiry"].Active);
                Assert.True(marker.Visible);
            }
        }

        [Fact]
        public void OptionRowsKeepTheirRequirementsWhenTheViewChanges()
        {
            var t = template();
            // "Watermark" requires "Deny download", which its row then locks.
            t.Options["denyDownload"].Editable = true;
            t.Options["watermark"] = new TemplateOption { Id = "watermark", Label = "Watermark", Active = true, Editable = true, Required = new[] { "denyDownload" } };
            using (var dialog = new TemplateOptionsDialogExtended { PredefinedTemplate = t, CurrentTemplate = t })
            {
                dialog.Show();
                Func<string, TemplateOptionControl> row = id => Tree(dialog).OfType<TemplateOptionControl>().Single(r => r.TemplateOption.Id == id);
                // The lock is checked both before and after switching to the full view, and that
                // switch must not lift it.
                Assert.False(row("denyDownload").Editable);
                ClickLabel(dialog, "lblShowAllOptions");
                Assert.True(row("expiry").Visible);
                Assert.False(row("denyDownload").Editable);
            }

            // A template list that holds no entry for the template: the view still changes.
            using (var form = new Form())
            {
                var control = new TemplateControl { CustomizableOptions = true, ShowCustomOptions = false };
                form.Controls.Add(control);
                control.SetTemplate(template());
                form.Show();
                ClickLabel(control, "lblShowAllOptions");
                Assert.True(Tree(control).OfType<TemplateOptionControl>().Single(r => r.TemplateOption.Id == "expiry").Visible);

                // An option enabled in a list whose template gave no rows becomes its only row.
                var list = new TemplateOptionListControl { Template = new Template { Id = "11", Name = "Empty", Type = TemplateType.MESSAGE } };
                form.Controls.Add(list);
                list.EnableOption(template().Options, "expiry");
                Assert.True(list.Template.Options["expiry"].Active);
            }
        }

        /// <summary>
        /// Each case pairs stored seconds with the shown value and unit index: 5400 = 90 × 60 shows
        /// 90 at index 0, and 172800 = 2 × 86400 shows 2 at index 2.
        /// </summary>
        [Theory]
        [InlineData("5400", "90", 0)]
        [InlineData("172800", "2", 2)]
        public void ExpiryPeriodLoadsBackInTheUnitItWasSavedIn(string seconds, string shown, int unit)
        {
            var t = template();
            t.Options["expiry"].Active = true;
            t.Options["expiry"].SelectedValue = seconds;
            using (var dialog = new TemplateOptionsDialogExtended { PredefinedTemplate = t, CurrentTemplate = t })
            {
                dialog.Show();
                var expiry = Tree(dialog).OfType<TemplateOptionControl>().Single(r => r.TemplateOption.Id == "expiry");
                Assert.Equal(shown, Find<TextBox>(expiry, "txtPeriodValue").Text);
                Assert.Equal(unit, Find<ComboBox>(expiry, "cmbPeriodType").SelectedIndex);
                // Loading the row into the controls must not rewrite the stored seconds.
                Assert.Equal(seconds, dialog.CurrentTemplate.Options["expiry"].SelectedValue);
            }
        }

        [Theory]
        [InlineData(true, new[] { "0", "2" })]
        [InlineData(false, new[] { "0", "2", "3" })]
        public void AccessLevelsOfAServerWithoutExtendedLevels(bool onlyLoginRequired, string[] levels)
        {
            // Compatibility is static and outlives the test, so the previous value is kept here
            // and put back in finally for the tests that run later.
            var compatibility = typeof(ThisAddIn).GetProperty("Compatibility");
            object before = compatibility.GetValue(null);
            // A server at version 1.0.0 is the case named by the test; EnableOnlyLoginRequired
            // then decides whether level 3 is offered besides 0 and 2.
            compatibility.SetValue(null, new ServerCompatibility("1.0.0", 0));
            try
            {
                using (var dialog = new MessageSecurityOptionsDialog { TemplateList = new List<Template> { template() }, EnableOnlyLoginRequired = onlyLoginRequired })
                {
                    dialog.CurrentAccessLevel = TaldaDor.Proxy.Dto.Enums.ShareAccessType.LoginRequired;
                    // The dialog is never shown, so the combo box must be filled by construction
                    // and the setters above alone.
                    Assert.Equal(levels, Find<ComboBox>(dialog, "cmbAccessLevel").Items.Cast<ExtendedComboBoxItem>().Select(i => i.Value));
                }
            }
            finally
            {
                compatibility.SetValue(null, before);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FileListPaintsAnItemOfAnUnknownType(bool personalKey)
        {
            // ItemType -1 matches no known type; the theory covers it both with and without a
            // personal key.
            var provider = new OneItemProvider(new FolderItem { Name = "odd.bin", ItemType = -1, HasPersonalKey = personalKey, Size = 10, ItemId = "1" });
            using (var dialog = new FileSelectorDialog(null, provider))
            {
                dialog.Show();
                var grid = Find<DataGridView>(dialog, "fileListView");
                // Pump waits until the grid lists the provider's single item before painting.
                Assert.True(Pump(() => grid.Rows.Count == 1));
                // Drawing the grid to a bitmap paints the row, so the test fails only if painting
                // an item of an unknown type throws.
                using (var bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                    grid.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
            }
        }

        /// <summary>
        /// Gives a fixed answer: retrieval does nothing and no event is ever raised, so LastResult
        /// is the only way it hands its one item to the dialog.
        /// </summary>
        class OneItemProvider : IFolderItemsProvider
        {
            readonly FolderItemsProviderResult _result;
            public OneItemProvider(FolderItem item) { _result = new FolderItemsProviderResult { FirstSet = true, Success = true, Childs = { item } }; }
            public event EventHandler Started;
            public event EventHandler Completed;
            public event EventHandler<FolderItemsProviderResult> ReceivedSet;
            public FolderItemsProviderResult LastResult() => _result;
            public void RetrieveItems(FolderItemReference folderReference, string personalKey = null, string searchTerms = "") { }
            public void RetrieveItemsAsync(FolderItemReference folderReference, string personalKey = null, string searchTerms = "") { }
            public string GetFolderPersonalKeyHint(string folderId) => null;
            public void Terminate() { }
        }

        /// <summary>
        /// Each row gives a key, its confirmation, a hint and the expected refusal. The cases are a
        /// mismatch, a blank hint, a hint containing the key, a key failing two strength rules
        /// whose texts arrive joined, and a valid entry with no refusal.
        /// </summary>
        [Theory]
        [InlineData("Key12345", "Key12346", "my hint", "error_privateKey_not_Match")]
        [InlineData("Key12345", "Key12345", " ", "error_privatekey_hint_required")]
        [InlineData("Key12345", "Key12345", "it is Key12345", "error_privatekey_equals_hint")]
        [InlineData("short", "short", "my hint", "At least 8 charactersAt least one digit")]
        [InlineData("Key12345", "Key12345", "my hint", null)]
        public void PersonalKeyFormRules(string key, string confirm, string hint, string refusal)
        {
            var settings = new SettingsManager { WebApiEndPoint = _service.BaseAddress };
            // ThisAddIn's static SettingsManager is replaced by one aimed at the fixture's
            // service; the login gives the token and account for the dialog's session.
            typeof(ThisAddIn).GetProperty("SettingsManager").SetValue(null, settings);
            var login = new DalvovioRestApiProxy(_service.BaseAddress, settings.WebApiKey)
                .Login(new LoginRequest { Username = "alice@example.com", Password = "Alice2024!" });
            var messages = new List<string>();

            using (var dialog = new PersonalKeyUpdateDialog())
            {
                dialog.Session = new SessionInfo(login.Token, "alice@example.com", login.Account, null, null, false, false);
                WithDialogs(() => dialog.ShowDialog(), form =>
                {
                    // The callback also receives the message dialogs that a refused confirm opens.
                    // Their text is recorded and they are closed without running the form steps
                    // below.
                    if (form is MessageCommonDialog error)
                    {
                        messages.Add(error.DialogContent);
                        error.Close();
                        return;
                    }
                    // The confirmation's placeholder shows in clear.
                    Assert.Equal('\0', Find<TextBox>(form, "PrivateKeyConfirm").PasswordChar);
                    TypeText(form, "PrivateKey", key);
                    TypeText(form, "PrivateKeyConfirm", confirm);
                    TypeText(form, "PrivateKeyHint", hint);
                    Click(form, "btnConfirm");
                    // A form still open after Confirm has refused the entry; closing it lets
                    // ShowDialog return.
                    if (form.Visible)
                        form.Close();
                });

                if (refusal == null)
                {
                    Assert.Empty(messages);
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(key, dialog.PersonalKey);
                    Assert.Equal(hint, dialog.PersonalKeyHint);
                }
                else
                {
                    // A refusal shows exactly one message: the localised text looked up for the
                    // expected key. The fourth case goes through the same lookup.
                    Assert.Equal(new[] { UIUtils.GetLocalizedLabel(refusal) }, messages);
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                }
            }
        }
        /// <summary>Enter pressed and released in the control, its messages handled as the message loop does.</summary>
        static void pressEnter(Control control)
        {
            foreach (int message in new[] { 0x100, 0x101 }) // WM_KEYDOWN, WM_KEYUP
            {
                // Keys.Return as wParam is Enter's virtual-key code. PreProcessMessage first
                // offers the message to the control's key handling, and only a message it leaves
                // unhandled goes to the protected WndProc, reached by reflection.
                System.Windows.Forms.Message m = System.Windows.Forms.Message.Create(control.Handle, message, (IntPtr)Keys.Return, IntPtr.Zero);
                if (!control.PreProcessMessage(ref m))
                    typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { m });
            }
        }

        [Fact]
        public void EnterInTheFileSearchBoxSearchesAndARememberedConfirmationIsYes()
        {
            var settings = new SettingsManager { WebApiEndPoint = _service.BaseAddress };
            typeof(ThisAddIn).GetProperty("SettingsManager").SetValue(null, settings);
            var login = new DalvovioRestApiProxy(_service.BaseAddress, settings.WebApiKey)
                .Login(new LoginRequest { Username = "alice@example.com", Password = "Alice2024!" });
            var session = new SessionInfo(login.Token, "alice@example.com", login.Account, null, null, false, false);
            var provider = new TaldaDorFolderItemsProvider(session);
            // Items are fetched before the dialog opens, so the list already holds the two files
            // asserted below without waiting.
            provider.RetrieveItems(new FolderItemReference(), null, "");

            using (var dialog = new FileSelectorDialog(session, provider))
            {
                bool searched = false;
                WithDialogs(() => dialog.ShowDialog(), form =>
                {
                    var files = Find<DataGridView>(form, "fileListView");
                    Assert.Equal(2, files.Rows.Count);
                    files.Rows[0].Selected = true;
                    Click(form, "btnToggleSearch");
                    var search = Find<TextBox>(form, "txtSearchTerms");
                    search.Text = "report";
                    search.Focus();
                    // Enter in the search box must start the search; searched records whether the
                    // list narrowed to one row before Pump's limit of 10 ran out.
                    pressEnter(search);
                    searched = Pump(() => files.Rows.Count == 1, 10);
                    form.Close();
                });
                Assert.True(searched);
                // Closing the form leaves the result other than OK, even though a row was
                // selected.
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            }

            RegistryHelper.WriteTaldaDorKey("TestRememberedConfirmation", "1");
            // This call is made outside WithDialogs, so the remembered 1 under this key must give
            // Yes without opening a dialog.
            Assert.Equal(DialogResult.Yes, MessageDialogs.ShowConfirmDialog("title", "logout_active_requests_message", "TestRememberedConfirmation"));
            RegistryHelper.WriteTaldaDorKey("TestRememberedConfirmation", "0");
        }

        [Fact]
        public void PhoneNumbersFollowTheNumberRules()
        {
            var contacts = new ContactItemsProvider(new Microsoft.Office.Interop.Outlook.ApplicationClass("me@example.com").Session);
            var eve = contacts.AddContactFromEmailAddress("eve@example.com");
            // Eve's number exists only on her saved contact; her entry below is null.
            eve.MobileTelephoneNumber = "+39 347 1112223";
            eve.Save();
            var numbers = new Dictionary<string, string>
            {
                ["ann@example.com"] = "+39 333 1234567",
                ["ben@example.com"] = "+393331234567",
                ["cid@example.com"] = "+39 12",
                ["dan@example.com"] = null,
                ["eve@example.com"] = null,
            };
            using (var dialog = new PhoneNumbersDialog(contacts, 0))
            {
                dialog.PhoneNumbers = numbers;
                DialogResult result = DialogResult.None;
                WithDialogs(() => result = dialog.ShowAsDialog(0, 0, 800, 600), form =>
                {
                    var rows = Tree(form).OfType<PhoneNumberControl>().ToDictionary(r => r.EmailAccount);
                    Click(form, "btnConfirm");
                    Assert.True(form.Visible);
                    // The flags follow the rows in the form's order, taken to match the order of
                    // numbers. Ann passes; ben, cid and dan fail; eve passes, and her number comes
                    // from her contact.
                    Assert.Equal(new[] { false, true, true, true, false }, rows.Values.Select(r => r.HasError));
                    // The shared error label shows ben's message, and cid's and dan's rows fail
                    // with different messages.
                    Assert.Equal(rows["ben@example.com"].ErrorMessage, Find<Label>(form, "lblError").Text);
                    Assert.NotEqual(rows["cid@example.com"].ErrorMessage, rows["dan@example.com"].ErrorMessage);

                    rows["ben@example.com"].TelephoneNumber = "+39 333 7654321";
                    rows["cid@example.com"].TelephoneNumber = "+41 44 668 18 00";
                    rows["dan@example.com"].TelephoneNumber = "+39 347 1112224";
                    // Once the three failing rows get new numbers, Confirm closes with OK, and the
                    // +41 number is accepted as well.
                    Click(form, "btnConfirm");
                });

                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("+41 44 668 18 00", dialog.PhoneNumbers["cid@example.com"]);
                // Eve's null entry is filled from her contact, and all five addresses come back.
                Assert.Equal("+39 347 1112223", dialog.PhoneNumbers["eve@example.com"]);
                Assert.Equal(5, dialog.PhoneNumbers.Count);
            }
        }

        [Fact]
        public void ErrorListShowsEachCodeOnce()
        {
            // GetUninitializedObject makes a FormComposer without running any constructor. Only
            // the two private fields set below hold values; every other field keeps its default.
            var composer = (FormComposer)FormatterServices.GetUninitializedObject(typeof(FormComposer));
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(FormComposer).GetField("_errorMode", flags).SetValue(composer, true);
            typeof(FormComposer).GetField("_errors", flags).SetValue(composer, new List<MessageError>
            {
                new MessageError("SERVER_REQUEST", "first"),
                new MessageError("ACCESS", "denied"),
                new MessageError("SERVER_REQUEST", "second"),
            });
            var shown = new List<string[]>();

            // onMessageBarClick, found among the private instance methods, opens the list that the
            // callback reads.
            WithDialogs(() => typeof(FormComposer).GetMethod("onMessageBarClick", flags).Invoke(composer, null), form =>
            {
                shown.AddRange(Find<ListView>(form, "lstErrors").Items.Cast<ListViewItem>().Select(i => new[] { i.SubItems[0].Text, i.SubItems[1].Text }));
                form.Close();
            });

            // Of the three errors only the first for each code stays, in order:
            // SERVER_REQUEST/first and ACCESS/denied. SERVER_REQUEST/second is dropped.
            Assert.Equal(new[] { new[] { "SERVER_REQUEST", "first" }, new[] { "ACCESS", "denied" } }, shown);
        }

        [Theory]
        [InlineData("A folder whose name is far too long for the navigation bar of the file selector")]
        [InlineData("My files", "Reports of the second quarter, as sent", "Reports of the third quarter, as sent")]
        public void FileSelectorNavigationKeepsTheLastFoldersShownWhenTheyDoNotFit(params string[] folders)
        {
            // A 400-pixel-wide form gives the navigation bar less room than these names need.
            using (var form = new Form { Width = 400, Height = 80 })
            {
                var navigation = new NavigationFolderControl { Dock = DockStyle.Fill };
                form.Controls.Add(navigation);
                form.Show();
                foreach (string folder in folders)
                    navigation.AddFolder(folder, new FolderItemReference(folder, "", ""));

                List<FolderControl> shown = Tree(navigation).OfType<FolderControl>().ToList();
                // The last folder added must stay visible, and, when more than two folder controls
                // exist, so must the one before it.
                Assert.True(shown.Last().Visible);
                if (shown.Count > 2)
                    Assert.True(shown[shown.Count - 2].Visible);
            }
        }
    }
}
