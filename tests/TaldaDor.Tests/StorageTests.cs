/*
 * Each test gets a new database file at a unique temporary path. The constructor writes it empty
 * with StorageConverter.Replace and opens it with SqlLiteDataAccess, and Dispose destroys the
 * access object and deletes the file. Tests work through SqlLiteDataAccess and also open their own
 * SQLiteConnection to inspect or change raw rows: the stored version number and the protected
 * token. The version test closes the access object, rewrites the version, converts the file, and
 * then reopens it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TaldaDor.SecureOutlook;
using TaldaDor.SecureOutlook.Domain;
using TaldaDor.SecureOutlook.Managers;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The local storage: the empty v6 database that StorageConverter writes, and SqlLiteDataAccess on it.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own file.
        /// </summary>
        readonly string _path = Path.Combine(Path.GetTempPath(), "taldador-storage-" + Guid.NewGuid().ToString("N") + ".db");
        /// <summary>
        /// Not readonly: the version test replaces it after converting the file.
        /// </summary>
        SqlLiteDataAccess _data;

        public StorageTests()
        {
            new StorageConverter(_path).Replace();
            _data = new SqlLiteDataAccess(_path);
        }

        public void Dispose()
        {
            // Destroys whichever instance the test assigned last.
            _data.Destroy();
            File.Delete(_path);
        }

        /// <summary>
        /// One version below the current 6 and one above it.
        /// </summary>
        [Theory]
        [InlineData(5)]
        [InlineData(9)]
        public void StorageOfAnOlderVersionIsUpgradedAndOfANewerOneReplaced(int version)
        {
            // A row added before the conversion shows whether the data survived.
            _data.AddAccountAssociation("alice@example.com", "alice@example.com", "token", false, "Alice", "Doe", "en");
            // The access object is destroyed before the file is changed on a connection of its
            // own.
            _data.Destroy();
            using (SQLiteConnection connection = new SQLiteConnection(string.Format("DataSource=\"{0}\";", _path)))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand("UPDATE MetaData SET Value=@Value WHERE Name='STORAGE_VERSION'", connection);
                command.Parameters.AddWithValue("@Value", version.ToString());
                command.ExecuteNonQuery();
            }

            StorageConverter converter = new StorageConverter(_path);
            // With version 9, NeedReplace is true and NeedUpgrade false; with version 5 it is the
            // other way round. Neither holds for 6 itself.
            Assert.Equal(version > 6, converter.NeedReplace());
            Assert.Equal(version < 6, converter.NeedUpgrade());
            if (converter.NeedReplace())
                converter.Replace();
            else
                converter.Upgrade();

            _data = new SqlLiteDataAccess(_path);
            Assert.Equal(6, _data.GetStorageVersion());
            // An upgrade keeps the row, so version 5 ends with 1 association. A replacement writes
            // a new empty database, so version 9 ends with 0.
            Assert.Equal(version < 6 ? 1 : 0, _data.GetAccountAssociations().Count);
        }

        [Fact]
        public void SubmissionRequestRoundTripsWithPropertiesAttachmentsAndErrors()
        {
            // The time includes milliseconds, so the round trip must keep them.
            DateTime created = new DateTime(2026, 3, 4, 5, 6, 7, 890);
            // The two true flags are read back as Encryption and HasAttachments, and 42 as
            // ParentMessageId.
            long id = _data.AddSubmissionMailRequest("mail-1", "alice@example.com", "alice@example.com", "token-1", true, "ENQUEUED", true, created, 42);
            _data.SetSubmissionMailRequestProperties(id, new List<SubmissionMailRequestProperty> { new SubmissionMailRequestProperty { Name = "MESSAGE_ACCESS", Value = "5" } });
            _data.SetSubmissionMailRequestAttachments(id, new List<SubmissionMailRequestAttachment> { new SubmissionMailRequestAttachment { Description = "report.pdf", ResourceId = "5001" } });
            _data.SetSubmissionMailRequestErrors(id, new List<MessageError> { new MessageError("ACCESS", "denied") });

            SubmissionMailRequest request = _data.GetSubmissionMailRequest(id);
            Assert.Equal("mail-1", request.MailId);
            Assert.Equal("token-1", request.AuthToken);
            Assert.True(request.Encryption);
            Assert.True(request.HasAttachments);
            Assert.Equal(created, request.CreationDate);
            Assert.Equal(42, request.ParentMessageId);
            Assert.Equal("5", _data.GetSubmissionMailRequestProperties(id).Single(x => x.Name == "MESSAGE_ACCESS").Value);
            Assert.Equal("5001", _data.GetSubmissionMailRequestAttachments(id).Single().ResourceId);
            Assert.Equal("denied", _data.GetSubmissionMailRequestErrors(id).Single().Message);

            // Sets both the status and the mail id, so the request is then found under "mail-2".
            _data.UpdateSubmissionMailRequest(id, "ERROR", "mail-2");
            Assert.Equal("ERROR", _data.GetLastSubmissionMailByMailEntryId("mail-2").Status);
            long newer = _data.AddSubmissionMailRequest("mail-2", "alice@example.com", "alice@example.com", "token-2", true, "ENQUEUED", false, created.AddMinutes(1));
            // With two requests under one mail id, the lookup returns the one added later, which
            // also has the later creation date.
            Assert.Equal(newer, _data.GetLastSubmissionMailByMailEntryId("mail-2").Id);
            _data.DeleteSubmissionMailRequest(id);
            Assert.False(_data.SubmissionMailRequestExists(id));
        }

        [Fact]
        public void AccountAssociationKeepsItsTokenProtectedAndItsTemplates()
        {
            // Arguments: mailbox, TaldaDor account, token, single sign-on flag, first name, last
            // name, language.
            _data.AddAccountAssociation("alice@example.com", "alice", "secret-token", true, "Alice", "Doe", "en");
            using (SQLiteConnection connection = new SQLiteConnection(string.Format("DataSource=\"{0}\";", _path)))
            {
                connection.Open();
                string stored = (string)new SQLiteCommand("SELECT Token FROM AccountAssociation", connection).ExecuteScalar();
                // The raw column does not contain the plain token. SqlLiteDataAccess unprotects it
                // when it reads the row.
                Assert.DoesNotContain("secret-token", stored);
            }
            AccountAssociation account = _data.GetAccountAssociation("alice@example.com");
            Assert.Equal("secret-token", account.Token);
            Assert.Equal("alice", account.TaldaDorAccount);
            Assert.True(account.SingleSignOn);

            _data.UpdateAccountAssociation("alice@example.com", null, null, false, "Alice", "Doe", "en");
            // Updating with a null token clears the stored one.
            Assert.Null(_data.GetAccountAssociation("alice@example.com").Token);

            // Templates are stored per TaldaDor account and per type. Setting MESSAGE templates
            // leaves FILE empty.
            _data.SetAccountTemplates("alice", new List<Template> { new Template { Id = "10", Name = "Standard", Type = TemplateType.MESSAGE } }, TemplateType.MESSAGE);
            Assert.Equal("Standard", _data.GetAccountTemplates("alice", TemplateType.MESSAGE).Single().Name);
            Assert.Empty(_data.GetAccountTemplates("alice", TemplateType.FILE));
            _data.ClearAccountTemplates("alice");
            Assert.Empty(_data.GetAccountTemplates("alice", TemplateType.MESSAGE));
        }

        [Fact]
        public void PersonalConfigurationIsStoredOnceAndUpdated()
        {
            PersonalConfigurationRegistry registry = new PersonalConfigurationRegistry(_data);
            PersonalConfiguration config = new PersonalConfiguration
            {
                Name = PersonalConfigurationRegistry.LastConfigurationName,
                Type = PersonalConfigurationRegistry.TextConfigurationType,
                DalvovioAccount = "alice",
                Color = "#2E75B6",
                AccessLevel = 5,
                LastUpdate = DateTime.Now,
                Template = new Template { Id = "10", Name = "Standard", Type = TemplateType.MESSAGE }
            };
            registry.StorePersonalConfiguration(config);
            config.AccessLevel = 3;
            // Storing again with the same account, name and type updates the row instead of adding
            // one, as the Single check below shows.
            registry.StorePersonalConfiguration(config);

            PersonalConfiguration loaded = registry.LoadPersonalConfiguration("alice", PersonalConfigurationRegistry.LastConfigurationName, PersonalConfigurationRegistry.TextConfigurationType);
            Assert.Equal(3, loaded.AccessLevel);
            Assert.Equal("10", loaded.Template.Id);
            Assert.Single(_data.GetPersonalConfigurations("alice", PersonalConfigurationRegistry.TextConfigurationType, false));

            config.Description = null;
            registry.StorePersonalConfiguration(config);
            // A null description is read back as an empty string.
            Assert.Equal("", _data.GetPersonalConfigurations("alice", PersonalConfigurationRegistry.TextConfigurationType, false).Single().Description);
        }
    }
}
