/*
 * Tests of ThisAddIn.SessionsManager against the service stub: sessions made from account tokens,
 * sessions restored from the cache that must be validated, temporary sessions, and the failures
 * that must leave no session behind. Tokens come straight from the stub through
 * DalvovioRestApiProxy, without going through the add-in. The nested Relay points
 * SettingsManager.WebApiEndPoint at its own loopback listener. Relay answers 503 to paths its
 * predicate picks and forwards all other requests to the stub; Dispose points the endpoint back at
 * the stub.
 */
using System;
using System.Net;
using System.Threading;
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

        /// <summary>
        /// The host returned by Start is not kept; the tests use only ThisAddIn's static managers.
        /// </summary>
        public SessionsTests(ServiceFixture service)
        {
            _service = service;
            AddInHost.Start(service);
        }

        /// <summary>
        /// Password only, with no one-time-code retry, unlike RegionTests.signIn.
        /// </summary>
        string signIn()
        {
            return new DalvovioRestApiProxy(_service.BaseAddress, ThisAddIn.WebApiKey).Login(new LoginRequest { Username = AddInHost.Alice, Password = "Alice2024!" }).Token;
        }

        [Fact]
        public void SessionFromAnAccountCarriesTheServiceAccountAndIsRestoredFromTheCache()
        {
            // The same AccountAssociation object is passed on, and CreateSessionFromAccount fills
            // its TaldaDorAccount, as the assertion below checks.
            AccountAssociation account = new AccountAssociation { EMailAccount = AddInHost.Alice, Token = signIn() };
            ThisAddIn.SessionsManager.CreateSessionFromAccount(account);

            SessionInfo session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            Assert.Equal(AddInHost.Alice, session.DalvovioAccount);
            Assert.Equal(AddInHost.Alice, account.TaldaDorAccount);
            Assert.NotEmpty(session.MessageTemplates);
            Assert.NotEmpty(session.FileTemplates);
            Assert.False(session.RequireValidation);

            // With the second argument set to true, the session comes from the cache and is marked
            // as needing validation.
            ThisAddIn.SessionsManager.CreateSessionFromAccount(account, true);
            session = ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Alice);
            Assert.True(session.RequireValidation);
            // A relay that fails every path makes validation throw. The session stays unvalidated
            // but keeps its account.
            using (new Relay(_service, path => true))
                Assert.ThrowsAny<Exception>(() => ThisAddIn.SessionsManager.ValidateSession(AddInHost.Alice));
            Assert.True(session.RequireValidation);
            Assert.Equal(AddInHost.Alice, session.DalvovioAccount);
            // With the relay disposed, validation reaches the stub and clears the flag.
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

            // A bad token gives null from CreateTemporarySessionFromToken but an exception from
            // CreateSessionFromAccount. In both cases no session is left behind.
            Assert.Null(ThisAddIn.SessionsManager.CreateTemporarySessionFromToken("not-a-token", AddInHost.Alice));
            Assert.ThrowsAny<Exception>(() => ThisAddIn.SessionsManager.CreateSessionFromAccount(new AccountAssociation { EMailAccount = AddInHost.Bob, Token = "not-a-token" }));
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Bob));

            int accountReads = 0;
            // Only /account paths touch the counter, because && stops early for other paths. The
            // first read makes the counter 1 and is forwarded; the second makes it 2 and gets 503.
            // Creation therefore fails after it has started, and still no session may remain.
            using (new Relay(_service, path => path.EndsWith("/account") && ++accountReads > 1))
                Assert.ThrowsAny<Exception>(() => ThisAddIn.SessionsManager.CreateSessionFromAccount(new AccountAssociation { EMailAccount = AddInHost.Bob, Token = signIn() }));
            Assert.Null(ThisAddIn.SessionsManager.GetSessionByEmailAccount(AddInHost.Bob));
        }

        /// <summary>
        /// Takes the add-in's service address while it lives: a GET whose path fail picks gets 503, as a
        /// broken network would give, any other is passed on to the service.
        /// </summary>
        sealed class Relay : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Field initializers run before the constructor body, so this holds the endpoint as it
            /// was before the switch.
            /// </summary>
            readonly string _endPoint = ThisAddIn.SettingsManager.WebApiEndPoint;

            public Relay(ServiceFixture service, Func<string, bool> fail)
            {
                int port = ServiceFixture.FreePort();
                _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                _listener.Start();
                // A background thread, so it cannot keep the test process alive if Dispose is
                // never reached.
                new Thread(() => serve(service, fail)) { IsBackground = true }.Start();
                // The endpoint is switched only after the listener has started, so the add-in's
                // first request finds it listening.
                ThisAddIn.SettingsManager.WebApiEndPoint = $"http://127.0.0.1:{port}/API.aspx/";
            }

            /// <summary>
            /// Every request starts as a 503 with an empty body. A request the predicate lets
            /// through is forwarded as a GET to the stub with the same path and query: success
            /// gives 200 with the stub's body, and a WebException copies the stub's status with an
            /// empty body. Closing the listener makes GetContext throw, which ends the loop.
            /// </summary>
            void serve(ServiceFixture service, Func<string, bool> fail)
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    byte[] body = new byte[0];
                    context.Response.StatusCode = 503;
                    if (!fail(context.Request.Url.AbsolutePath))
                    {
                        using (var client = new WebClient())
                        {
                            // Restricted headers cannot be set on WebClient.Headers, so they are
                            // skipped.
                            foreach (string name in context.Request.Headers)
                                if (!WebHeaderCollection.IsRestricted(name))
                                    client.Headers[name] = context.Request.Headers[name];
                            try
                            {
                                body = client.DownloadData($"http://127.0.0.1:{service.Port}{context.Request.Url.PathAndQuery}");
                                context.Response.StatusCode = 200;
                            }
                            catch (WebException e) { context.Response.StatusCode = (int)((HttpWebResponse)e.Response).StatusCode; }
                        }
                    }
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                // The endpoint is restored first. Closing the listener then ends the serving
                // thread through GetContext's exception.
                ThisAddIn.SettingsManager.WebApiEndPoint = _endPoint;
                _listener.Close();
            }
        }
    }
}
