using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto;
using TaldaDor.Proxy.Dto.Request;
using Xunit;

namespace TaldaDor.Tests
{
    /// <summary>
    /// The service client (DalvovioRestApiProxy with RestApiHelper) against the service stand-in.
    /// </summary>
    [Collection("service")]
    public class ProxyTests
    {
        const string ContentIdKey = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
        readonly ServiceFixture _service;

        public ProxyTests(ServiceFixture service)
        {
            _service = service;
            service.Server.Reset();
        }

        DalvovioRestApiProxy proxy(string token = null)
        {
            return new DalvovioRestApiProxy(_service.BaseAddress, "key", token);
        }

        DalvovioRestApiProxy signIn(string user, string password)
        {
            var p = proxy();
            try
            {
                p.Login(new LoginRequest { Username = user, Password = password });
            }
            catch (WebException)
            {
                p.Login(new LoginRequest { Username = user, Password = password, OneTimePassword = _service.Server.LastOneTimeCode(user) });
            }
            return p;
        }

        static HttpWebResponse refusal(Action call)
        {
            return (HttpWebResponse)Assert.Throws<WebException>(call).Response;
        }

        long send(DalvovioRestApiProxy sender, MessageRequest request)
        {
            request.Recipients.Add("bob@example.com");
            var sent = sender.SendEmail(request);
            var match = Regex.Match(sent.msgText, "<span style=\"display:none\">DALVOVIO-MESSAGE (\\d+) PRIVATE</span>");
            Assert.True(match.Success, sent.msgText);
            return long.Parse(match.Groups[1].Value);
        }

        [Fact]
        public void SignInRefusals()
        {
            var wrong = refusal(() => proxy().Login(new LoginRequest { Username = "alice@example.com", Password = "nope" }));
            Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
            Assert.Null(wrong.Headers["license"]);

            var unlicensed = refusal(() => proxy().Login(new LoginRequest { Username = "carol@example.com", Password = "Carol2024!" }));
            Assert.Equal("free", unlicensed.Headers["license"]);
        }

        [Fact]
        public void SignInWithOneTimeCode()
        {
            var asked = refusal(() => proxy().Login(new LoginRequest { Username = "bob@example.com", Password = "Bob2024!" }));
            Assert.Contains("One time password required", asked.StatusDescription);
            var code = _service.Server.LastOneTimeCode("bob@example.com");
            Assert.NotNull(code);

            proxy().ResendOTP("bob@example.com", "Bob2024!");
            Assert.NotEqual(code, _service.Server.LastOneTimeCode("bob@example.com"));
            var bob = proxy();
            bob.Login(new LoginRequest { Username = "bob@example.com", Password = "Bob2024!", OneTimePassword = _service.Server.LastOneTimeCode("bob@example.com") });
            Assert.Equal("bob@example.com", bob.GetAccountData().Username);
        }

        [Fact]
        public void ForcedPasswordChangeKeepsTheToken()
        {
            var dave = proxy();
            Assert.True(dave.Login(new LoginRequest { Username = "dave@example.com", Password = "Dave2024!" }).ForcePasswordChange);
            var weak = refusal(() => dave.ChangePassword("Dave2024!", "short"));
            Assert.Equal(HttpStatusCode.BadRequest, weak.StatusCode);
            Assert.Contains("<br>", DalvovioRestApiProxy.GetResponseErrorMessage(weak));

            dave.ChangePassword("Dave2024!", "New&Pass 2025");
            Assert.NotNull(dave.VerifyToken());
            Assert.False(proxy().Login(new LoginRequest { Username = "dave@example.com", Password = "New&Pass 2025" }).ForcePasswordChange);
        }

        [Fact]
        public void AttachmentUploadThenDownload()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            var image = new AttachmentContent { content = Encoding.UTF8.GetBytes("png bytes"), filename = "image001.png" };
            image.fileParams[ContentIdKey] = "image001.png@01DA";
            var imageId = alice.UploadAttach(image);
            var file = new AttachmentContent { content = new byte[] { 1, 2, 3 }, filename = "a.bin" };
            var fileId = alice.UploadAttachV2(file);
            var id = send(alice, new MessageRequest { Text = "<img src=\"cid:image001.png@01DA\">", Attachments = { imageId, fileId, 5001 } });

            var bob = signIn("bob@example.com", "Bob2024!");
            var read = bob.ReadEmail(id);
            Assert.Equal(new[] { imageId }, read.EmbeddedAttachments);
            Assert.Equal(new[] { "a.bin", "report.pdf" }, read.Attachments.Select(a => a.Name));
            var downloaded = bob.DownloadAttach(imageId);
            Assert.Equal("png bytes", Encoding.UTF8.GetString(Convert.FromBase64String(downloaded.file)));
            Assert.Equal("image001.png@01DA", downloaded.fileParams[ContentIdKey]);

            alice.RemoveAttachment(alice.UploadAttach(file).ToString());
        }
    }
}
