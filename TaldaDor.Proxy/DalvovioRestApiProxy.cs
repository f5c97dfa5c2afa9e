/*
 * Wraps a JSON REST API with one method per endpoint. Each method gets a new WebClient from
 * GetClient, passes it with a relative resource path to RestApiHelper, and disposes it afterwards.
 * The session token is the state these calls share: Login and LoginKerberos store the token they
 * receive, and every client created afterwards sends it in an Authorization header. Authenticated
 * calls therefore depend on one of those logins having run first. Passwords, keys and subjects are
 * HTML-encoded before sending, and values placed in a query are also URL-encoded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using TaldaDor.Proxy.Dto;
using TaldaDor.Proxy.Dto.Request;
using TaldaDor.Proxy.Dto.Response;
using Microsoft.Win32;
using Newtonsoft.Json;

#pragma warning disable 1591 

namespace TaldaDor.Proxy
{
    public class DalvovioRestApiProxy
    {
        /// <summary>
        /// Set once in the constructor to the machine name followed by the OS product name, and
        /// sent as the User-Agent by GetClient.
        /// </summary>
        String _userAgentDescr;

        /// <summary>
        /// Not readonly, because Login and LoginKerberos replace it. While it is null, clients are
        /// created without an Authorization header.
        /// </summary>
        string _token;
        readonly string _apiKey;
        readonly string _baseAddress;
        /// <summary>
        /// When true, GetClient makes each client send the credentials of the current Windows user.
        /// </summary>
        bool _useDefaultCredentials;
        public DalvovioRestApiProxy(string baseAddress, string apiKey, string token = null, bool useDefaultCredential = false)
        {
            // Reads the registry once per instance. getOsName swallows registry errors, so a
            // failed registry read does not stop construction.
            this._userAgentDescr = getUserAgent();
            this._useDefaultCredentials = useDefaultCredential;
            this._baseAddress = baseAddress;
            this._apiKey = apiKey;
            this._token = token;
            // This flag is passed to every RestApiHelper call made through this instance.
            this.TraceAll = false;
        }

        public String Token
        {
            get { return this._token; }
        }

        public bool TraceAll { get; set; }

        /// <summary>
        /// Reads exactly ContentLength bytes and parses them as an ErrorResponse to get its
        /// Message. Any failure, including an unknown length of -1 (which makes the array
        /// allocation throw) or a body that is not JSON, returns null.
        /// </summary>
        public static String GetResponseErrorMessage(HttpWebResponse response)
        {
            try
            {
                var bytesInResponse = new byte[response.ContentLength];
                response.GetResponseStream().Read(bytesInResponse, 0, bytesInResponse.Length);
                return JsonConvert.DeserializeObject<ErrorResponse>(Encoding.UTF8.GetString(bytesInResponse)).Message;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// False when the exception carries no HTTP response, as with a timeout or DNS failure.
        /// </summary>
        public bool IsBadRequestException(WebException webEx)
        {
            return (webEx.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.BadRequest;
        }

        public AppVersion CheckVersion()
        {
            AppVersion version = null;

            using (var client = GetClient())
            {
                try
                {
                    version = RestApiHelper.Get<AppVersion>(client, "start/CheckAppVersion", this.TraceAll);
                }
                catch (Exception)
                {
                    // Any failure, including a network error, gives this placeholder. Callers can
                    // tell it apart from a real answer only by ServerVer being "Unknown".
                    version = new AppVersion { ServerVer = "Unknown", Outlook = 1, Ios = 1, Android = 1 };
                }
            }

            return version;
        }


        public LoginResult Login(LoginRequest request)
        {
            using (var client = GetClient())
            {
                // Only the password is HTML-encoded, so "a<b" is sent as "a&lt;b".
                var encodedRequest = getEncodedRequest(request);
                var result = RestApiHelper.Post<LoginRequest, LoginResult>(client, "auth/login", encodedRequest, this.TraceAll);
                // The token is replaced even when the result carries none; later clients then send
                // no Authorization header. A null result throws here.
                this._token = result.Token;
                return result;
            }
        }

        public LoginResult LoginKerberos()
        {
            using (var client = GetClient())
            {
                // When the instance was built with useDefaultCredential, this request carries the
                // current Windows identity.
                var result = RestApiHelper.Get<LoginResult>(client, "kerberos", this.TraceAll);
                this._token = result.Token;
                return result;
            }
        }

        public void Logout()
        {
            using (var client = GetClient())
            {
                // _token is left as it is after logout, so clients created later still send the
                // old token.
                RestApiHelper.Post(client, "auth/logout", this.TraceAll);
            }
        }

        public AccountData VerifyToken()
        {
            try
            {
                using (var client = GetClient())
                {
                    // Uses the same endpoint as GetAccountData, but any exception, such as one
                    // caused by an expired token, gives null.
                    return RestApiHelper.Get<AccountData>(client, "account", this.TraceAll);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void ResendOTP(string userName, string password)
        {
            using (var client = GetClient())
            {
                // Unlike Login, this request sends the password without HTML encoding.
                var request = new ResendOtpRequest { Username = userName, Password = password };
                RestApiHelper.Post(client, "auth/resendotp", request, this.TraceAll);
            }
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            using (var client = GetClient())
            {
                // Both passwords are HTML-encoded, the same way Login encodes its password, so the
                // server receives the same form for each.
                var encodedOldPassword = HttpUtility.HtmlEncode(oldPassword);
                var encodedNewPassword = HttpUtility.HtmlEncode(newPassword);

                var request = new ChangePasswordRequest { OldPassword = encodedOldPassword, NewPassword = encodedNewPassword };
                RestApiHelper.Post(client, "account/changePassword", request, this.TraceAll);
            }
        }

        public void CheckPassword(string password)
        {
            using (var client = GetClient())
            {
                var request = new CheckPasswordRequest { Password = password };
                RestApiHelper.Post(client, @"account/checkPassword", request, this.TraceAll);
            }
        }


        public AccountData GetAccountData()
        {
            AccountData data = null;

            using (var client = GetClient())
            {
                data = RestApiHelper.Get<AccountData>(client, "account", this.TraceAll);
            }

            return data;
        }

        public AccountTemplates GetTemplates()
        {
            AccountTemplates templates = null;

            using (var client = GetClient())
            {
                templates = RestApiHelper.Get<AccountTemplates>(client, "account/templates/v2", this.TraceAll);
            }

            return templates;
        }

        public MessageResponse SendEmail(MessageRequest mailData)
        {
            MessageResponse result = null;

            using (var client = GetClient())
            {
                // The MessageRequest overload is picked from the argument's static type. It
                // returns a copy, so the caller's object is left unchanged.
                var encodedRequest = getEncodedRequest(mailData);
                result = RestApiHelper.Post<Message, MessageResponse>(client, "message", encodedRequest, this.TraceAll);
            }

            return result;
        }

        public ReceivedMessage ReadEmail(long mailId, string msgPk = null)
        {
            ReceivedMessage result = null;
            string resource = String.Format("message/{0}", mailId);

            using (var client = GetClient())
            {
                if (msgPk != null)
                {
                    // The key is HTML-encoded first and then URL-encoded, so "a&b" becomes
                    // "a&amp;b" and then "a%26amp%3bb".
                    var encodedMsgPk = HttpUtility.UrlEncode(HttpUtility.HtmlEncode(msgPk));
                    resource += $"?PrivateKey={encodedMsgPk}";
                }

                result = RestApiHelper.Get<ReceivedMessage>(client, resource, this.TraceAll);
            }

            return result;
        }

        public string GetPrivateKeySuggestion(long objectId)
        {
            string result = null;
            var resource = $"message/PrivateKey/{objectId}";

            using (var client = GetClient())
            {
                result = RestApiHelper.Get<string>(client, resource, this.TraceAll);
            }

            return result;
        }

        public ReceivedMessage GetMessageInfo(long mailId)
        {
            ReceivedMessage result = null;
            string resource = $"message/info/{mailId}";

            using (var client = GetClient())
            {
                result = RestApiHelper.Get<ReceivedMessage>(client, resource, this.TraceAll);
            }

            return result;
        }

        public void RemoveAttachment(string attachmentId)
        {
            using (var client = GetClient())
            {
                // The id is appended without escaping, so it must already be valid in a URL path.
                RestApiHelper.Delete(client, "PluginMail/Attach/" + attachmentId, TraceAll);
            }
        }

        public AttachmentContent DownloadAttach(long attachmentId)
        {
            AttachmentContent attach = null;

            using (var client = GetClient())
            {
                var resource = "PluginMail/Attach/" + attachmentId;
                attach = RestApiHelper.Get<AttachmentContent>(client, resource, this.TraceAll);
            }

            return attach;
        }

        public long UploadAttach(AttachmentContent attachment)
        {
            long result = 0;

            using (var client = GetClient())
            {
                result = RestApiHelper.Post<AttachmentContent, Int64>(client, "PluginMail/Attach", attachment, TraceAll);
            }

            return result;
        }

        public long UploadAttachV2(AttachmentContent attachment)
        {
            long result = -1;

            using (var client = GetClient())
            {
                // The file name and parameters travel in headers because the request body carries
                // attachment.content. The parameters are serialized to JSON by
                // ApiHelper.Serialize.
                client.Headers["FileName"] = attachment.filename;
                client.Headers["FileParams"] = ApiHelper.Serialize(attachment.fileParams);

                result = RestApiHelper.Post<long>(client, "PluginMail/Attach/v2", attachment.content, TraceAll);
            }

            return result;
        }


        /// <summary>
        /// Unlike GetClient, this sets no User-Agent, does not enable TLS 1.2, and always adds an
        /// Authorization header, which is "token " when no token is held.
        /// </summary>
        private WebClient getWebClient()
        {
            var client = new WebClient();
            client.BaseAddress = this._baseAddress;

            client.Headers["Content-Type"] = "application/json; charset=utf-8";
            client.Headers["ApiKey"] = this._apiKey;
            client.Headers["Platform"] = "OUTLOOK";
            client.Headers["Authorization"] = $"token {_token}";

            return client;
        }

        /// <summary>
        /// A null ParentId becomes "-1000". The private key is HTML-encoded and then URL-encoded,
        /// and the search text is URL-encoded.
        /// </summary>
        public ObjectResponse GetObjects(ObjectsRequest request)
        {
            ObjectResponse files = null;
            // EscapeUriString escapes characters such as spaces ("a b" becomes "a%20b") but leaves
            // '&', '?' and '/' unchanged.
            var folderId = Uri.EscapeUriString(request.ParentId == null ? "-1000" : request.ParentId);
            var lista = request.List;
            var listaType = request.ListType;
            var privateKey = request.PersonalKey != null ? HttpUtility.UrlEncode(HttpUtility.HtmlEncode(request.PersonalKey)) : String.Empty;
            // EscapeDataString also escapes reserved characters, so "a&b c" becomes "a%26b%20c".
            var textBusqueda = request.SearchText != null ? Uri.EscapeDataString(request.SearchText) : string.Empty;

            using (var client = GetClient())
            {
                // List and ListType are inserted without encoding, and a null List gives an empty
                // value.
                var resource = $"object?FolderId={folderId}&list={lista}&listType={listaType}";
                if (!string.IsNullOrEmpty(privateKey))
                {
                    resource += $"&privateKey={privateKey}";
                }
                if (!string.IsNullOrEmpty(textBusqueda))
                {
                    resource += $"&text={textBusqueda}";
                }
                // When List is not empty, the query carries it under both "list" and "List".
                if (!string.IsNullOrEmpty(lista))
                {
                    resource += $"&List={lista}";
                }
                if (request.TabClassifiedAside)
                {
                    resource += "&TabClassifiedAside=true";
                }

                files = RestApiHelper.Get<ObjectResponse>(client, resource, this.TraceAll);
            }

            return files;
        }

        public string GetObjectPersonalKeySuggestion(string objectId)
        {
            string result = null;
            using (var client = GetClient())
            {
                var resource = $"object/PrivateKey/{objectId}";
                result = RestApiHelper.Get<string>(client, resource, this.TraceAll);
            }

            return result;
        }

        public WebClient GetClient()
        {
            // TLS 1.2 is enabled before every client is created, because that setting applies to
            // the whole process.
            this.assignSecurityProtocol();
            var client = new WebClient();
            client.BaseAddress = this._baseAddress;

            client.Headers["Content-Type"] = "application/json; charset=utf-8";
            client.Headers["ApiKey"] = this._apiKey;
            client.Headers["Platform"] = "OUTLOOK";
            client.Headers["User-Agent"] = this._userAgentDescr;

            // Before any login the token is null, so the header is left out instead of being sent
            // as an empty token.
            if (this._token != null)
            {
                client.Headers["Authorization"] = $"token {_token}";
            }

            if (this._useDefaultCredentials)
            {
                client.UseDefaultCredentials = true;
            }

            return client;
        }

        private void assignSecurityProtocol()
        {
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
        }

        /// <summary>
        /// For example, "PC01 (Windows 10 Pro)".
        /// </summary>
        String getUserAgent()
        {
            return Environment.MachineName + " (" + getOsName() + ")";
        }

        String getOsName()
        {
            // This stays the result when neither registry key exists or when reading fails.
            string info = Environment.OSVersion.VersionString;
            // If it's 64 bits the OS is in Wow6432Node  
            // If it's 32 bits the os is in SOFTWARE    

            try
            {
                string _64bitsPath = "SOFTWARE\\Wow6432Node\\Microsoft\\Windows NT\\CurrentVersion";
                // A missing ProductName value makes ToString throw before info is assigned, and
                // the empty catch then leaves the VersionString fallback in place.
                RegistryKey _64bitsKey = Registry.LocalMachine.OpenSubKey(_64bitsPath);

                // The "is RegistryKey" test fails only when OpenSubKey returned null, that is,
                // when the key is absent.
                if (_64bitsKey is RegistryKey)
                {
                    // Is 64 bits operating system  
                    info = _64bitsKey.GetValue("ProductName").ToString();
                }
                else
                {
                    string _32bitsPath = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
                    RegistryKey _32bitsKey = Registry.LocalMachine.OpenSubKey(_32bitsPath);
                    if (_32bitsKey is RegistryKey)
                    {
                        // Is 32 bits operating system  
                        info = _32bitsKey.GetValue("ProductName").ToString();
                    }
                }
            }
            catch
            {
            }

            return info;
        }


        /// <summary>
        /// Only the password is encoded; the username and one-time password are copied unchanged.
        /// </summary>
        private LoginRequest getEncodedRequest(LoginRequest request)
        {
            var encodedRequest = new LoginRequest
            {
                Username = request.Username,
                Password = HttpUtility.HtmlEncode(request.Password),
                OneTimePassword = request.OneTimePassword
            };

            return encodedRequest;
        }

        private MessageRequest getEncodedRequest(MessageRequest mailData)
        {
            var encodedRequest = new MessageRequest
            {
                Access = mailData.Access,
                Id = mailData.Id,
                PrivateKey = HttpUtility.HtmlEncode(mailData.PrivateKey),
                PrivateKeyHint = HttpUtility.HtmlEncode(mailData.PrivateKeyHint),
                ReplyFrom = mailData.ReplyFrom,
                SaveDraft = mailData.SaveDraft,
                Subject = HttpUtility.HtmlEncode(mailData.Subject),
                Template = mailData.Template,
                Recipients = mailData.Recipients,
                Attachments = mailData.Attachments,
                OnlyCheckPhone = mailData.OnlyCheckPhone,
                AccountPhone = mailData.AccountPhone
            };

            // The text is turned into UTF-16 little-endian bytes before ConvertByteToString, so
            // "A" gives the bytes 0x41 0x00. A null Text throws ArgumentNullException here.
            var bytes = Encoding.Unicode.GetBytes(mailData.Text);
            encodedRequest.Text = RestApiHelper.ConvertByteToString(bytes);

            return encodedRequest;
        }
    }
}
#pragma warning restore 1591
