using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using TaldaDor.Proxy;
using TaldaDor.Proxy.Dto;
using TaldaDor.Proxy.Dto.Commons;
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
        /// <summary>
        /// This is the key in fileParams under which an attachment's content id travels; the upload
        /// test checks that it survives upload and download.
        /// </summary>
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
            // A plain login is tried first, and any WebException is taken as a demand for a
            // one-time code. The second attempt then sends the code the server last issued for
            // that user, and the same proxy is returned for authenticated calls.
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
            // Assert.Throws fails the test when no WebException is thrown; the cast expects the
            // exception to carry an HTTP response.
            return (HttpWebResponse)Assert.Throws<WebException>(call).Response;
        }

        /// <summary>
        /// The query and body of the one request that call makes to a listener on a free loopback port, whose address
        /// it is given; the listener answers reply.
        /// </summary>
        static Tuple<NameValueCollection, string> capture(Action<string> call, string reply)
        {
            // Prefixes for HttpListener must end with a slash, which the address supplies.
            var address = $"http://127.0.0.1:{ServiceFixture.FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            try
            {
                // Waiting for the request starts before the call does, so the call cannot reach
                // the listener before it is listening.
                var asked = listener.GetContextAsync();
                var calling = Task.Run(() => call(address));
                // The wait also ends if the call finishes without sending anything, and then the
                // assertion message shows the call's exception.
                Task.WaitAny(asked, calling);
                Assert.True(asked.IsCompleted, "no request: " + calling.Exception);
                var query = asked.Result.Request.QueryString;
                var body = new StreamReader(asked.Result.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(reply);
                asked.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response completes the reply, which lets the call return. Wait then
                // surfaces any failure the call raised after that point.
                asked.Result.Response.Close();
                calling.Wait();
                return Tuple.Create(query, body);
            }
            finally
            {
                // The listener is closed even when an assertion above fails, so its port is freed.
                listener.Close();
            }
        }

        long send(DalvovioRestApiProxy sender, MessageRequest request)
        {
            request.Recipients.Add("bob@example.com");
            var sent = sender.SendEmail(request);
            // The id is read from the hidden marker the service puts in the sent text:
            // "DALVOVIO-MESSAGE 42 PRIVATE" gives 42.
            var match = Regex.Match(sent.msgText, "<span style=\"display:none\">DALVOVIO-MESSAGE (\\d+) PRIVATE</span>");
            Assert.True(match.Success, sent.msgText);
            return long.Parse(match.Groups[1].Value);
        }

        [Fact]
        public void SignInRefusals()
        {
            // A wrong password gives 401 with no license header, while carol's correct password is
            // refused with the header set to "free".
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

            // A resend issues a new code, and only the latest code is used to sign in.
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
            // Dave's login succeeds but is flagged for a password change. A too-short new password
            // gives 400, with an error message that contains a line break tag.
            Assert.True(dave.Login(new LoginRequest { Username = "dave@example.com", Password = "Dave2024!" }).ForcePasswordChange);
            var weak = refusal(() => dave.ChangePassword("Dave2024!", "short"));
            Assert.Equal(HttpStatusCode.BadRequest, weak.StatusCode);
            Assert.Contains("<br>", DalvovioRestApiProxy.GetResponseErrorMessage(weak));

            // After the change, the token on the same proxy still verifies, and a fresh login with
            // the new password is no longer flagged.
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
            // The text references the image by its content id, so bob reads it back as embedded,
            // and the other two ids come back as ordinary attachments.
            var id = send(alice, new MessageRequest { Text = "<img src=\"cid:image001.png@01DA\">", Attachments = { imageId, fileId, 5001 } });

            var bob = signIn("bob@example.com", "Bob2024!");
            var read = bob.ReadEmail(id);
            Assert.Equal(new[] { imageId }, read.EmbeddedAttachments);
            Assert.Equal(new[] { "a.bin", "report.pdf" }, read.Attachments.Select(a => a.Name));
            var downloaded = bob.DownloadAttach(imageId);
            // The downloaded content comes back as base64 text.
            Assert.Equal("png bytes", Encoding.UTF8.GetString(Convert.FromBase64String(downloaded.file)));
            Assert.Equal("image001.png@01DA", downloaded.fileParams[ContentIdKey]);

            // This only checks that an upload followed by its removal throws nothing.
            alice.RemoveAttachment(alice.UploadAttach(file).ToString());
        }

        [Fact]
        public void BackgroundUploadAfterACancelledOneWaitsForItsId()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            // The async client takes the base address without its trailing slash.
            var uploads = new DalvovioRestApiAsyncProxy(_service.BaseAddress.TrimEnd('/'), "key", alice.Token);
            var ended = new ManualResetEventSlim();
            uploads.UploadCompleted += (sender, e) => ended.Set();
            uploads.UploadAttachAsync(new AttachmentContent { content = new byte[] { 1, 2, 3 }, filename = "a.bin" });
            // Cancelling a running upload must still raise UploadCompleted within 10 seconds.
            uploads.Cancel();
            Assert.True(ended.Wait(TimeSpan.FromSeconds(10)));

            uploads.UploadAttachAsync(new AttachmentContent { content = new byte[] { 1, 2, 3 }, filename = "a.bin" });
            // After a cancel, a new upload must wait for its own result, and the download's file
            // name confirms that the id belongs to it.
            Assert.True(uploads.WaitCompletation());
            Assert.Equal("a.bin", alice.DownloadAttach(uploads.Result()).filename);
        }

        [Fact]
        public void SearchTextAndFormDataWithReservedCharactersReachTheServiceWhole()
        {
            // The ampersand, hash and percent would split or cut the query if sent unescaped, so
            // the parsed value must equal the original text.
            var text = "Q&A #1 50%";
            var searched = capture(address => new DalvovioRestApiProxy(address, "key", "t").GetObjects(new ObjectsRequest { SearchText = text, List = "3", TabClassifiedAside = true }), "{}");
            Assert.Equal(text, searched.Item1["text"]);
            Assert.Equal("true", searched.Item1["TabClassifiedAside"]);

            var json = "{\"Text\":\"Fish & chips, 2+2 = 100%\"}";
            // PostRequest is private, so it is reached by reflection. It form-encodes the JSON
            // under "data", and parsing the captured body must give the JSON back unchanged.
            var postRequest = typeof(ApiHelper).GetMethod("PostRequest", BindingFlags.NonPublic | BindingFlags.Static);
            var posted = capture(address => postRequest.Invoke(null, new object[] { address + "API.aspx/form", json }), "ok");
            Assert.Equal(json, HttpUtility.ParseQueryString(posted.Item2)["data"]);
        }

        [Fact]
        public void BadRequestIsToldApartFromAFailureWithoutAnswer()
        {
            var alice = signIn("alice@example.com", "Alice2024!");
            Assert.True(alice.IsBadRequestException(Assert.Throws<WebException>(() => alice.CheckPassword("short"))));
            var unreachable = new DalvovioRestApiProxy("http://127.0.0.1:1/API.aspx/", "key", alice.Token);
            Assert.False(unreachable.IsBadRequestException(Assert.Throws<WebException>(() => unreachable.SendEmail(new MessageRequest { Text = "hello" }))));
        }

        [Fact]
        public void ColourEqualsOnlyAColourWithTheSameChannels()
        {
            // Equals compares the channels and returns false for null or for an object of another
            // type.
            var red = new RGBAColor { R = 255, A = 255 };
            Assert.True(red.Equals(new RGBAColor { R = 255, A = 255 }));
            Assert.False(red.Equals(new RGBAColor { G = 255, A = 255 }));
            Assert.False(red.Equals(null));
            Assert.False(red.Equals("red"));
        }
    }
}
