using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Controls;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Managers;
using Xunit;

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
        /// Runs run() and hands each form that opens meanwhile, modal ones included, to onDialog,
        /// posted to the message loop so that a dialog it opens in turn is handed on too. A failure
        /// closes the forms opened since and is thrown once run() returns.
        /// </summary>
        static void withDialogs(Action run, Action<Form> onDialog)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var seen = new HashSet<Form>(before);
            ExceptionDispatchInfo failure = null;
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible && seen.Add(form))
                            form.BeginInvoke((Action)(() =>
                            {
                                try
                                {
                                    onDialog(form);
                                }
                                catch (Exception ex)
                                {
                                    failure = failure ?? ExceptionDispatchInfo.Capture(ex);
                                    foreach (Form opened in Application.OpenForms.Cast<Form>().Except(before).ToList())
                                        opened.Close();
                                }
                            }));
                };
                timer.Start();
                run();
            }
            failure?.Throw();
        }

        static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        static IEnumerable<T> all<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t) yield return t;
                foreach (var inner in all<T>(c)) yield return inner;
            }
        }

        static void click(Control parent, string button)
        {
            find<Button>(parent, button).PerformClick();
        }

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
                var marker = find<Panel>(dialog, "pnlTemplatePersonalized");
                Assert.False(marker.Visible);

                withDialogs(() => click(dialog, "btnTemplateOptions"), form =>
                {
                    var rows = all<TemplateOptionControl>(form).ToList();
                    Assert.Equal(new[] { "denyDownload" }, rows.Where(r => r.Visible).Select(r => r.TemplateOption.Id));
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(find<Label>(form, "lblShowAllOptions"), new object[] { EventArgs.Empty });
                    rows = all<TemplateOptionControl>(form).ToList();
                    var expiry = rows.Single(r => r.TemplateOption.Id == "expiry");
                    Assert.False(rows.Single(r => r.TemplateOption.Id == "denyDownload").Editable);
                    Assert.IsType<ExpiryConfigurationControl>(expiry.ConfigurationPanel);
                    expiry.Selected = true;
                    expiry.ShowCustomProperties();
                    find<RadioButton>(expiry, "rdoPeriod").Checked = true;
                    find<TextBox>(expiry, "txtPeriodValue").Text = "0";
                    click(form, "btnConfirm");
                    Assert.True(form.Visible, "a period of 0 is refused");
                    find<TextBox>(expiry, "txtPeriodValue").Text = "2";
                    find<ComboBox>(expiry, "cmbPeriodType").SelectedIndex = 1;
                    click(form, "btnConfirm");
                });

                var current = dialog.CurrentTemplate;
                Assert.True(current.Options["expiry"].Active);
                Assert.Equal("duration", current.Options["expiry"].SelectedKey);
                Assert.Equal("7200", current.Options["expiry"].SelectedValue);
                Assert.False(predefined.Options["expiry"].Active);
                Assert.True(marker.Visible);
            }
        }

        [Theory]
        [InlineData("Key12345", "Key12346", "my hint", "error_privateKey_not_Match")]
        [InlineData("Key12345", "Key12345", " ", "error_privatekey_hint_required")]
        [InlineData("Key12345", "Key12345", "it is Key12345", "error_privatekey_equals_hint")]
        [InlineData("short", "short", "my hint", "At least 8 charactersAt least one digit")]
        [InlineData("Key12345", "Key12345", "my hint", null)]
        public void PersonalKeyFormRules(string key, string confirm, string hint, string refusal)
        {
            var settings = new SettingsManager { WebApiEndPoint = _service.BaseAddress };
            typeof(ThisAddIn).GetProperty("SettingsManager").SetValue(null, settings);
            var login = new DalvovioRestApiProxy(_service.BaseAddress, settings.WebApiKey)
                .Login(new LoginRequest { Username = "alice@example.com", Password = "Alice2024!" });
            var messages = new List<string>();

            using (var dialog = new PersonalKeyUpdateDialog())
            {
                dialog.Session = new SessionInfo(login.Token, "alice@example.com", login.Account, null, null, false, false);
                withDialogs(() => dialog.ShowDialog(), form =>
                {
                    if (form is MessageCommonDialog error)
                    {
                        messages.Add(error.DialogContent);
                        error.Close();
                        return;
                    }
                    typeText(form, "PrivateKey", key);
                    typeText(form, "PrivateKeyConfirm", confirm);
                    typeText(form, "PrivateKeyHint", hint);
                    click(form, "btnConfirm");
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
                    Assert.Equal(new[] { UIUtils.GetLocalizedLabel(refusal) }, messages);
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                }
            }
        }

        static void typeText(Control form, string name, string text)
        {
            UIUtils.TextBoxSetText(form, find<TextBox>(form, name), text);
        }

        [Fact]
        public void PhoneNumbersFollowTheNumberRules()
        {
            var contacts = new ContactItemsProvider(new Microsoft.Office.Interop.Outlook.ApplicationClass("me@example.com").Session);
            var eve = contacts.AddContactFromEmailAddress("eve@example.com");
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
                withDialogs(() => result = dialog.ShowAsDialog(0, 0, 800, 600), form =>
                {
                    var rows = all<PhoneNumberControl>(form).ToDictionary(r => r.EmailAccount);
                    click(form, "btnConfirm");
                    Assert.True(form.Visible);
                    Assert.Equal(new[] { false, true, true, true, false }, rows.Values.Select(r => r.HasError));
                    Assert.Equal(rows["ben@example.com"].ErrorMessage, find<Label>(form, "lblError").Text);
                    Assert.NotEqual(rows["cid@example.com"].ErrorMessage, rows["dan@example.com"].ErrorMessage);

                    rows["ben@example.com"].TelephoneNumber = "+39 333 7654321";
                    rows["cid@example.com"].TelephoneNumber = "+41 44 668 18 00";
                    rows["dan@example.com"].TelephoneNumber = "+39 347 1112224";
                    click(form, "btnConfirm");
                });

                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("+41 44 668 18 00", dialog.PhoneNumbers["cid@example.com"]);
                Assert.Equal("+39 347 1112223", dialog.PhoneNumbers["eve@example.com"]);
                Assert.Equal(5, dialog.PhoneNumbers.Count);
            }
        }

        [Fact]
        public void ErrorListShowsEachCodeOnce()
        {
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

            withDialogs(() => typeof(FormComposer).GetMethod("onMessageBarClick", flags).Invoke(composer, null), form =>
            {
                shown.AddRange(find<ListView>(form, "lstErrors").Items.Cast<ListViewItem>().Select(i => new[] { i.SubItems[0].Text, i.SubItems[1].Text }));
                form.Close();
            });

            Assert.Equal(new[] { new[] { "SERVER_REQUEST", "first" }, new[] { "ACCESS", "denied" } }, shown);
        }
    }
}
