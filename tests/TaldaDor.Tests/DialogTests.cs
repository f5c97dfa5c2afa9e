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
using TaldaDor.SecureOutlook.Domain;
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
                    Assert.Equal(new[] { "denyDownload" }, rows.Where(r => r.Visible).Select(r => r.TemplateOption.Id));
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(Find<Label>(form, "lblShowAllOptions"), new object[] { EventArgs.Empty });
                    rows = Tree(form).OfType<TemplateOptionControl>().ToList();
                    var expiry = rows.Single(r => r.TemplateOption.Id == "expiry");
                    Assert.False(rows.Single(r => r.TemplateOption.Id == "denyDownload").Editable);
                    Assert.IsType<ExpiryConfigurationControl>(expiry.ConfigurationPanel);
                    expiry.Selected = true;
                    expiry.ShowCustomProperties();
                    Find<RadioButton>(expiry, "rdoPeriod").Checked = true;
                    Find<TextBox>(expiry, "txtPeriodValue").Text = "0";
                    Click(form, "btnConfirm");
                    Assert.True(form.Visible, "a period of 0 is refused");
                    Find<TextBox>(expiry, "txtPeriodValue").Text = "2";
                    Find<ComboBox>(expiry, "cmbPeriodType").SelectedIndex = 1;
                    Click(form, "btnConfirm");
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
                WithDialogs(() => dialog.ShowDialog(), form =>
                {
                    if (form is MessageCommonDialog error)
                    {
                        messages.Add(error.DialogContent);
                        error.Close();
                        return;
                    }
                    TypeText(form, "PrivateKey", key);
                    TypeText(form, "PrivateKeyConfirm", confirm);
                    TypeText(form, "PrivateKeyHint", hint);
                    Click(form, "btnConfirm");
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
                WithDialogs(() => result = dialog.ShowAsDialog(0, 0, 800, 600), form =>
                {
                    var rows = Tree(form).OfType<PhoneNumberControl>().ToDictionary(r => r.EmailAccount);
                    Click(form, "btnConfirm");
                    Assert.True(form.Visible);
                    Assert.Equal(new[] { false, true, true, true, false }, rows.Values.Select(r => r.HasError));
                    Assert.Equal(rows["ben@example.com"].ErrorMessage, Find<Label>(form, "lblError").Text);
                    Assert.NotEqual(rows["cid@example.com"].ErrorMessage, rows["dan@example.com"].ErrorMessage);

                    rows["ben@example.com"].TelephoneNumber = "+39 333 7654321";
                    rows["cid@example.com"].TelephoneNumber = "+41 44 668 18 00";
                    rows["dan@example.com"].TelephoneNumber = "+39 347 1112224";
                    Click(form, "btnConfirm");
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

            WithDialogs(() => typeof(FormComposer).GetMethod("onMessageBarClick", flags).Invoke(composer, null), form =>
            {
                shown.AddRange(Find<ListView>(form, "lstErrors").Items.Cast<ListViewItem>().Select(i => new[] { i.SubItems[0].Text, i.SubItems[1].Text }));
                form.Close();
            });

            Assert.Equal(new[] { new[] { "SERVER_REQUEST", "first" }, new[] { "ACCESS", "denied" } }, shown);
        }
    }
}
