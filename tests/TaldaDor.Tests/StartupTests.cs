using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using TaldaDor.SecureOutlook;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The add-in loaded once per test run (its generated Globals take one add-in) on the host stand-in with the
    /// accounts alice and bob, pointed at the service stand-in through the registry value Url, its storage and log
    /// in a fresh folder (extensionBasePath), single-account and without the login on start-up; the registry values
    /// are put back once the add-in has read them.
    /// </summary>
    public static class AddInHost
    {
        const string SettingsKey = @"Software\TaldaDor\Outlook Encryptor";
        static ApplicationClass _host;

        public const string Alice = "alice@example.com";
        public const string Bob = "bob@example.com";

        public static string BasePath { get; private set; }

        public static ApplicationClass Start(ServiceFixture service)
        {
            if (_host == null)
            {
                BasePath = Path.Combine(Path.GetTempPath(), "taldador-tests-" + Guid.NewGuid().ToString("N"));
                Dictionary<string, string> settings = new Dictionary<string, string>
                {
                    { "Url", service.BaseAddress }, { "StartupLogin", "0" }, { "MultiAccount", "0" }, { "extensionBasePath", BasePath }
                };
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    Dictionary<string, object> previous = settings.Keys.ToDictionary(x => x, x => key.GetValue(x));
                    foreach (var setting in settings)
                        key.SetValue(setting.Key, setting.Value);

                    // outside the test's context, which would wait for the never-ending send worker
                    SynchronizationContext testContext = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(null);
                    _host = new ApplicationClass(Alice, Bob);
                    _host.LoadAddIn(typeof(ThisAddIn));
                    SynchronizationContext.SetSynchronizationContext(testContext);

                    foreach (var value in previous)
                    {
                        if (value.Value != null)
                            key.SetValue(value.Key, value.Value);
                        else
                            key.DeleteValue(value.Key, false);
                    }
                }
                ThisAddIn.WaitInitialization();
            }
            return _host;
        }
    }

    [Collection("service")]
    public class StartupTests
    {
        readonly ServiceFixture _service;

        public StartupTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void StartupCreatesTheStorageTheManagersAndTheLog()
        {
            AddInHost.Start(_service);

            Assert.True(ThisAddIn.IsInitialized());
            Assert.Equal(_service.BaseAddress, ThisAddIn.WebApiEndPoint);
            Assert.Equal(AddInHost.Alice, ThisAddIn.DefaultAccount);
            Assert.Equal(1, ThisAddIn.Compatibility.ProtocolVersion);
            Assert.NotNull(ThisAddIn.AccountsManager.GetAccount(AddInHost.Bob));
            Assert.NotNull(ThisAddIn.SubmissionsManager);
            Assert.NotNull(ThisAddIn.DecryptionsManager);
            Assert.NotNull(ThisAddIn.ExpirationsManager);
            Assert.NotNull(ThisAddIn.ConfigurationsRegistry);

            SqlLiteDataAccess storage = new SqlLiteDataAccess(Path.Combine(AddInHost.BasePath, "outlook.db"));
            Assert.Equal(6, storage.GetStorageVersion());
            // a stored association of a mailbox the host doesn't list is read twice whole
            storage.AddAccountAssociation("carol@example.com", "carol@example.com", null, false, "Carol", "Free", "en");
            ThisAddIn.AccountsManager.GetAccount("carol@example.com");
            AccountAssociation carol = ThisAddIn.AccountsManager.GetAccount("carol@example.com");
            Assert.Equal(new[] { "Carol", "Free", "en" }, new[] { carol.FirstName, carol.LastName, carol.Language });
            storage.DeleteAccountAssociation("carol@example.com");
            ThisAddIn.AccountsManager.RefreshAccounts();
            storage.Destroy();

            NLog.LogManager.Flush();
            Assert.Contains("Add-in started", File.ReadAllText(Path.Combine(AddInHost.BasePath, "Logs", "TaldaDor.SecureOutlook.log")));
        }
    }
}
