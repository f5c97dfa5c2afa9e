using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto;
using TaldaDor.Proxy.Dto.Commons;
using TaldaDor.Proxy.Dto.Enums;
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

        long send(DalvovioRestApiProxy sender, MessageRequest request, string marker = "PRIVATE")
        {
            request.Recipients.Add("bob@example.com");
            var sent = sender.SendEmail(request);
            var match = Regex.Match(sent.msgText, "<span style=\"display:none\">DALVOVIO-MESSAGE (\\d+) " + marker + "</span>");
            Assert.True(match.Success, sent.msgText);
            return long.Parse(match.Groups[1].Value);
        }

        [Fact]
        public void SignInWithPasswordThenLogout()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            Assert.False(alice.Login(new LoginRequest { Username = "alice@example.com", Password = "Alice2024!" }).ForcePasswordChange);
            Assert.Equal("alice@example.com", alice.VerifyToken().Username);
            alice.Logout();
            Assert.Null(alice.VerifyToken());

            var kerberos = new DalvovioRestApiProxy(_service.BaseAddress, "key", null, true);
            Assert.Equal("alice@example.com", kerberos.LoginKerberos().Account.Username);
            Assert.NotNull(kerberos.VerifyToken());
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

            refusal(() => proxy().Login(new LoginRequest { Username = "bob@example.com", Password = "Bob2024!", OneTimePassword = "000000x" }));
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
        public void AccountTemplatesAndPersonalKeyPolicy()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            Assert.True(alice.GetAccountData().Permissions.PublicSharing);
            var templates = alice.GetTemplates();
            Assert.NotEmpty(templates.Message);
            Assert.True(templates.Message[1].Options["denyDownload"].check);
            Assert.Equal("watermark", templates.Custom.File.Single().id);

            alice.CheckPassword("Strong#Key1");
            Assert.Equal(HttpStatusCode.BadRequest, refusal(() => alice.CheckPassword("weak")).StatusCode);
        }

        [Fact]
        public void MessageIsReadByRecipientOnly()
        {
            var id = send(signIn("alice@example.com", "Alice2024!"), new MessageRequest { Subject = "Q3 figures & plan", Text = "<p>Caffè €</p>" });

            var read = signIn("bob@example.com", "Bob2024!").ReadEmail(id);
            Assert.Equal(id, read.Id);
            Assert.Equal("Q3 figures & plan", read.Subject);
            Assert.Equal("<p>Caffè €</p>", read.Text);
            Assert.Equal("alice@example.com", read.Sender.Email);

            Assert.Equal(HttpStatusCode.Unauthorized, refusal(() => signIn("dave@example.com", "Dave2024!").ReadEmail(id)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, refusal(() => proxy("public_msg-" + id).ReadEmail(id)).StatusCode);
        }

        [Fact]
        public void MessageWithPersonalKey()
        {
            var id = send(signIn("alice@example.com", "Alice2024!"), new MessageRequest { Text = "<p>key</p>", PrivateKey = "k&y <1>+", PrivateKeyHint = "odd" });
            var bob = signIn("bob@example.com", "Bob2024!");

            refusal(() => bob.ReadEmail(id));
            refusal(() => bob.ReadEmail(id, "wrong"));
            Assert.Equal("true", bob.GetMessageInfo(id).PrivateKey);
            Assert.Equal("odd", bob.GetPrivateKeySuggestion(id));
            Assert.Equal("<p>key</p>", bob.ReadEmail(id, "k&y <1>+").Text);
        }

        [Fact]
        public void PublicMessageIsReadWithItsOwnToken()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            var id = send(alice, new MessageRequest { Text = "<p>open</p>", Access = ShareAccessType.NoLogin }, "PUBLIC");
            var other = send(alice, new MessageRequest { Text = "<p>closed</p>" });

            Assert.Equal("<p>open</p>", proxy("public_msg-" + id).ReadEmail(id).Text);
            Assert.Equal("false", proxy("public_msg-" + id).GetMessageInfo(id).PrivateKey);
            refusal(() => proxy("public_msg-" + id).ReadEmail(other));
            refusal(() => proxy("public_msg-" + id).GetAccountData());
        }

        [Fact]
        public void ExpiredMessageIsRefused()
        {
            var template = new ClientShare { Id = "10", TemplateName = "Standard" };
            template.Options["expiry"] = new ShareTemplateValue { check = true, selected = new KeyValueLong("date", DateTime.Now.AddMinutes(-1).Ticks) };
            var id = send(signIn("alice@example.com", "Alice2024!"), new MessageRequest { Text = "<p>late</p>", Template = template });

            var expired = refusal(() => signIn("bob@example.com", "Bob2024!").ReadEmail(id));
            Assert.Equal(HttpStatusCode.Forbidden, expired.StatusCode);
            Assert.Equal("expired", DalvovioRestApiProxy.GetResponseErrorMessage(expired));
        }

        [Fact]
        public void SendRefusals()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            var check = new MessageRequest { Text = "", Access = ShareAccessType.PinSMS, OnlyCheckPhone = true, Recipients = { "bob@example.com" } };
            var conflict = refusal(() => alice.SendEmail(check));
            Assert.Equal(HttpStatusCode.Conflict, conflict.StatusCode);
            check.AccountPhone["bob@example.com"] = "+39 333 7654321";
            alice.SendEmail(check);

            var unknownTemplate = new MessageRequest { Text = "x", Template = new ClientShare { Id = "20" }, Recipients = { "bob@example.com" } };
            Assert.True(alice.IsBadRequestException(Assert.Throws<WebException>(() => alice.SendEmail(unknownTemplate))));
            var dave = signIn("dave@example.com", "Dave2024!");
            Assert.True(dave.IsBadRequestException(Assert.Throws<WebException>(() => dave.SendEmail(new MessageRequest { Text = "x", Access = ShareAccessType.NoLogin }))));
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

            refusal(() => signIn("dave@example.com", "Dave2024!").DownloadAttach(imageId));
            refusal(() => alice.RemoveAttachment(imageId.ToString()));
            alice.RemoveAttachment(alice.UploadAttach(file).ToString());
        }

        [Fact]
        public void ObjectListingWithProtectedFolder()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            var root = alice.GetObjects(new ObjectsRequest { List = "3", TabClassifiedAside = true });
            Assert.Equal("-1000", root.location.id);
            Assert.True(root.childrens.Single(c => c.name == "Private").privateKey);

            Assert.Equal(HttpStatusCode.Unauthorized, refusal(() => alice.GetObjects(new ObjectsRequest { ParentId = "6000", List = "3" })).StatusCode);
            Assert.Equal("the usual one", alice.GetObjectPersonalKeySuggestion("6000"));
            var inside = alice.GetObjects(new ObjectsRequest { ParentId = "6000", List = "3", PersonalKey = "Secret#2024" });
            Assert.Equal("salaries.xlsx", inside.childrens.Single().name);
        }
    }
}
