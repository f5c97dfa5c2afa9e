using System;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.SecureOutlook;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The add-in's SessionsManager against the service stand-in.
    /// </summary>
    [Collection("service")]
    public class SessionsTests
    {
        readonly ServiceFixture _service;

        public SessionsTests(ServiceFixture service)
        {
            _service = service;
            AddInHost.Start(service);
        }

        string signIn()
        {
            return new DalvovioRestApiProxy(_service.BaseAddress, ThisAddIn.WebApiKey).Login(new LoginRequest { Username = AddInHost.Alice, Password = "Alice2024!" }).Token;
        }

        [Fact]
        public void SessionFromAnAccountCarriesTheServiceAccountAndIsRestoredFromTheCache()
        {
            AccountAssociation account = new AccountAssociation { EMailAccount = AddInHost.Alice, Token = signIn() };
            ThisAddIn.SessionsManager.CreateSessionFromAccount(account);

            SessionInfo session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            Assert.Equal(AddInHost.Alice, session.DalvovioAccount);
            Assert.Equal(AddInHost.Alice, account.TaldaDorAccount);
            Assert.NotEmpty(session.MessageTemplates);
            Assert.NotEmpty(session.FileTemplates);
            Assert.False(session.RequireValidation);

            ThisAddIn.SessionsManager.CreateSessionFromAccount(account, true);
            session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            Assert.True(session.RequireValidation);
            ThisAddIn.SessionsManager.ValidateSession(AddInHost.Alice);
            Assert.False(session.RequireValidation);

            ThisAddIn.SessionsManager.CloseSession(AddInHost.Alice);
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice));
        }

        [Fact]
        public void TemporarySessionComesFromAValidTokenOnly()
        {
            SessionInfo session = ThisAddIn.SessionsManager.CreateTemporarySessionFromToken(signIn(), AddInHost.Alice);
            Assert.Equal(AddInHost.Alice, session.DalvovioAccount);
            Assert.NotEmpty(session.MessageTemplates);

            Assert.Null(ThisAddIn.SessionsManager.CreateTemporarySessionFromToken("not-a-token", AddInHost.Alice));
            Assert.ThrowsAny<Exception>(() => ThisAddIn.SessionsManager.CreateSessionFromAccount(new AccountAssociation { EMailAccount = AddInHost.Bob, Token = "not-a-token" }));
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Bob));
        }
    }
}
