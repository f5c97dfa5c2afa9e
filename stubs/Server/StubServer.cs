// Stand-in for the TaldaDor web service, which can't be had here: an HttpListener on 127.0.0.1 that keeps
// users, tokens, messages, uploads and each user's file tree in memory, seeded from a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TaldaDor.ServiceStub
{
    public class StubServer
    {
        const string ContentIdKey = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

        readonly string _seedPath;
        readonly object _lock = new object();
        readonly Random _random = new Random();
        HttpListener _listener;
        Seed _seed;
        Dictionary<string, SeedUser> _tokens;
        Dictionary<string, string> _codes, _phones;
        Dictionary<long, StoredMessage> _messages;
        Dictionary<long, Upload> _uploads;
        long _nextId;

        public StubServer(string seedPath)
        {
            _seedPath = seedPath;
            Reset();
        }

        /// <summary>Drops everything kept since the start and reloads the seed data.</summary>
        public void Reset()
        {
            lock (_lock)
            {
                _seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(_seedPath));
                _tokens = new Dictionary<string, SeedUser>();
                _codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _phones = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _messages = new Dictionary<long, StoredMessage>();
                _uploads = new Dictionary<long, Upload>();
                _nextId = 7000;
            }
        }

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>The one-time code last sent to the user (as its SMS would), or null.</summary>
        public string LastOneTimeCode(string username)
        {
            lock (_lock)
            {
                return _codes.TryGetValue(username, out var code) ? code : null;
            }
        }

        void serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var response = context.Response;
                int status = 200;
                string reason = null;
                object body;
                try
                {
                    lock (_lock)
                    {
                        body = handle(context.Request, response);
                    }
                }
                catch (Fail f)
                {
                    status = f.Status;
                    body = f.Body ?? new { Message = f.Message };
                    reason = f.Reason;
                }
                catch (Exception e)
                {
                    status = 500;
                    body = new { Message = e.Message };
                }

                response.StatusCode = status;
                response.StatusDescription = reason ?? Regex.Replace(((HttpStatusCode)status).ToString(), "(?<=[a-z])([A-Z])", " $1");
                var bytes = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                try
                {
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        object handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var parts = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parts.Count > 0 && parts[0].Equals("API.aspx", StringComparison.OrdinalIgnoreCase))
            {
                parts.RemoveAt(0);
            }
            var route = request.HttpMethod + " " + string.Join("/", parts).ToLowerInvariant();
            var last = parts.LastOrDefault();
            var query = parseQuery(request.Url.Query);
            byte[] raw;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                raw = ms.ToArray();
            }
            Func<JObject> json = () => JObject.Parse(Encoding.UTF8.GetString(raw));
            var token = (request.Headers["Authorization"] ?? "").StartsWith("token ") ? request.Headers["Authorization"].Substring(6) : null;

            switch (route)
            {
                case "GET start/checkappversion":
                    return new { ServerVer = "1.0.0-stub", Outlook = 1, Ios = 1, Android = 1 };
                case "POST auth/login":
                    return login(json(), response);
                case "GET kerberos":
                    var windowsUser = _seed.Users.FirstOrDefault(u => u.WindowsUser) ?? throw new Fail(401, "no account for Windows user " + Environment.UserName);
                    return loginResult(windowsUser);
                case "POST auth/logout":
                    user(token);
                    _tokens.Remove(token);
                    return null;
                case "POST auth/resendotp":
                    var resend = json();
                    var resendUser = findUser((string)resend["Username"]);
                    if (resendUser == null || resendUser.Password != (string)resend["Password"] || !resendUser.Otp)
                    {
                        throw new Fail(401, "resend refused");
                    }
                    sendCode(resendUser);
                    return null;
                case "GET account":
                    return account(user(token));
                case "GET account/templates/v2":
                    user(token);
                    return _seed.Templates;
                case "POST account/changepassword":
                    var change = json();
                    var changing = user(token);
                    if (changing.Password != WebUtility.HtmlDecode((string)change["OldPassword"]))
                    {
                        throw new Fail(400, "The current password is wrong");
                    }
                    var newPassword = WebUtility.HtmlDecode((string)change["NewPassword"]);
                    checkPolicy(newPassword);
                    changing.Password = newPassword;
                    changing.ForcePasswordChange = false;
                    return null;
                case "POST account/checkpassword":
                    user(token);
                    checkPolicy((string)json()["Password"]);
                    return null;
                case "POST message":
                    return send(user(token), json(), request);
                case "POST pluginmail/attach":
                    var att = json();
                    return upload(user(token), Convert.FromBase64String((string)att["content"] ?? (string)att["file"] ?? ""),
                        (string)att["filename"], att["fileParams"]?.ToObject<Dictionary<string, string>>());
                case "POST pluginmail/attach/v2":
                    return upload(user(token), raw, request.Headers["FileName"],
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(request.Headers["FileParams"] ?? "{}"));
                case "GET object":
                    return objects(user(token), query);
            }

            if (route.StartsWith("GET message/"))
            {
                var message = readable(token, id(last));
                if (route.StartsWith("GET message/info/"))
                {
                    return received(message, false);
                }
                if (route.StartsWith("GET message/privatekey/"))
                {
                    return message.PrivateKeyHint;
                }
                if (message.Expiry.HasValue && message.Expiry <= DateTime.Now)
                {
                    throw new Fail(403, "expired");
                }
                if (message.PrivateKey != null && message.PrivateKey != decodeKey(query, "PrivateKey"))
                {
                    throw new Fail(401, "personal key required");
                }
                return received(message, true);
            }
            if (route.StartsWith("GET pluginmail/attach/"))
            {
                var reader = user(token);
                var stored = _uploads.TryGetValue(id(last), out var u) ? u : throw new Fail(404, "unknown attachment");
                if (stored.Owner != reader && !_messages.Values.Any(m => m.Attachments.Contains(stored.Id) && mayRead(reader, m)))
                {
                    throw new Fail(401, "not allowed");
                }
                return new { file = Convert.ToBase64String(stored.Content), filename = stored.Name, fileParams = stored.Params };
            }
            if (route.StartsWith("DELETE pluginmail/attach/"))
            {
                var owner = user(token);
                if (!_uploads.TryGetValue(id(last), out var u) || u.Owner != owner || _messages.Values.Any(m => m.Attachments.Contains(u.Id)))
                {
                    throw new Fail(404, "unknown attachment");
                }
                _uploads.Remove(u.Id);
                return null;
            }
            if (route.StartsWith("GET object/privatekey/"))
            {
                return (find(user(token).Files, last) ?? throw new Fail(404, "unknown object")).Hint;
            }
            throw new Fail(404, "unknown resource " + route);
        }

        object login(JObject request, HttpListenerResponse response)
        {
            var found = findUser((string)request["Username"]);
            if (found == null || found.Password != WebUtility.HtmlDecode((string)request["Password"]))
            {
                throw new Fail(401, "Wrong user name or password");
            }
            if (found.License != "ok")
            {
                response.Headers["license"] = found.License;
                throw new Fail(403, "No licence for this account");
            }
            if (found.Otp)
            {
                var code = (string)request["OneTimePassword"];
                if (string.IsNullOrEmpty(code))
                {
                    sendCode(found);
                    throw new Fail(401, null, "One time password required",
                        new { OtpRequired = true, OtpMode = "SMS", Message = "One time password required" });
                }
                if (code != LastOneTimeCode(found.Username))
                {
                    throw new Fail(401, "Wrong one time password");
                }
                _codes.Remove(found.Username);
            }
            return loginResult(found);
        }

        object loginResult(SeedUser found)
        {
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = found;
            return new { Token = token, Account = account(found), found.ForcePasswordChange };
        }

        void sendCode(SeedUser found)
        {
            var code = _random.Next(100000, 1000000).ToString();
            _codes[found.Username] = code;
            Console.WriteLine($"One-time code for {found.Username}: {code}");
        }

        object account(SeedUser u)
        {
            return new
            {
                u.Id, u.Username, u.FirstName, u.LastName, PhoneNumber = u.Phone, Language = "en",
                LastAccess = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), IsPremium = true, UsedStorage = 0, TotalStorage = 10737418240,
                u.Permissions,
                Subscription = new { type = "business", start = "2024-01-01", cancelled = false },
                NotifyAccess = new { Value = false, Editable = true },
                OtpRequired = new { Value = u.Otp, Editable = false },
                UseSingleSignOn = new { Value = false, Editable = false }
            };
        }

        void checkPolicy(string password)
        {
            var reasons = new List<string>();
            if ((password ?? "").Length < 8) reasons.Add("At least 8 characters");
            if (!(password ?? "").Any(char.IsDigit)) reasons.Add("At least one digit");
            if (!(password ?? "").Any(char.IsLetter)) reasons.Add("At least one letter");
            if (reasons.Count > 0)
            {
                throw new Fail(400, string.Join("<br>", reasons));
            }
        }

        object send(SeedUser sender, JObject request, HttpListenerRequest http)
        {
            var recipients = request["Recipients"].ToObject<List<string>>();
            foreach (var phone in request["AccountPhone"]?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>())
            {
                _phones[phone.Key] = phone.Value;
            }
            if ((bool)request["OnlyCheckPhone"])
            {
                var missing = recipients.Where(r => phoneOf(r) == null).Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(r => r, r => (string)null);
                return missing.Count == 0 ? new { } : throw new Fail(409, null, null, missing);
            }

            var access = (int)request["Access"];
            var privateKey = WebUtility.HtmlDecode((string)request["PrivateKey"]);
            var attachments = request["Attachments"].ToObject<List<long>>();
            var template = request["Template"] as JObject;
            var kind = attachments.Count > 0 ? "File" : "Message";
            if (template != null && (string)template["Id"] != null && !_seed.Templates[kind].Any(t => (string)t["id"] == (string)template["Id"]))
            {
                throw new Fail(400, "Unknown template " + template["Id"]);
            }
            var perms = sender.Permissions;
            if (access >= 3 && !((bool?)perms["PublicSharing"] == true && (bool?)perms["ExternalDomainSharing"] == true))
            {
                throw new Fail(400, "Access level not allowed");
            }
            if (access >= 3 && (bool?)perms["PublicSharingRequiredPK"] == true && string.IsNullOrEmpty(privateKey))
            {
                throw new Fail(400, "A personal key is required");
            }
            if (attachments.Any(a => !(_uploads.TryGetValue(a, out var u) && u.Owner == sender) && find(sender.Files, a.ToString()) == null))
            {
                throw new Fail(400, "Unknown attachment");
            }

            var message = new StoredMessage
            {
                Id = ++_nextId, Sender = sender, Recipients = recipients, Access = access, Attachments = attachments,
                Subject = WebUtility.HtmlDecode((string)request["Subject"]), Text = decodeText((string)request["Text"]),
                PrivateKey = string.IsNullOrEmpty(privateKey) ? null : privateKey,
                PrivateKeyHint = WebUtility.HtmlDecode((string)request["PrivateKeyHint"]),
                ReplyFrom = (long)request["ReplyFrom"], Template = template, Date = DateTime.Now
            };
            foreach (var option in template?["Options"]?.Children<JProperty>().Select(p => p.Value) ?? Enumerable.Empty<JToken>())
            {
                var selected = option["selected"] as JObject;
                if ((bool)option["check"] && selected != null && (string)selected["id"] == "date")
                {
                    message.Expiry = new DateTime((long)selected["value"]);
                }
                else if ((bool)option["check"] && selected != null && (string)selected["id"] == "duration")
                {
                    message.Expiry = DateTime.Now.AddSeconds((long)selected["value"]);
                }
            }
            _messages[message.Id] = message;

            var marker = access == 3 ? "PUBLIC" : "PRIVATE";
            var link = $"{http.Url.GetLeftPart(UriPartial.Authority)}/app/message.aspx?id={message.Id}";
            return new
            {
                msgSubj = $"{sender.FirstName} {sender.LastName} sent you a protected message",
                msgText = $"<html><body><p>{WebUtility.HtmlEncode(sender.FirstName)} sent you a protected message: " +
                          $"<a href=\"{link}\">{link}</a></p><span style=\"display:none\">DALVOVIO-MESSAGE {message.Id} {marker}</span></body></html>"
            };
        }

        object received(StoredMessage m, bool content)
        {
            var embedded = m.Attachments.Where(a => _uploads.TryGetValue(a, out var u) && u.Params.ContainsKey(ContentIdKey)).ToList();
            var denyDownload = (bool?)m.Template?["Options"]?["denyDownload"]?["check"] ?? false;
            var remaining = m.Expiry.HasValue ? (long)Math.Max(0, (m.Expiry.Value - DateTime.Now).TotalSeconds) : 0;
            if (content)
            {
                m.Read = true;
            }
            return new
            {
                m.Id, Subject = content ? m.Subject : null, Text = content ? m.Text : null, m.Access,
                PrivateKey = m.PrivateKey != null ? "true" : "false", PrivateKeyHint = (string)null, m.ReplyFrom, SaveDraft = false,
                Template = content ? m.Template : null,
                Sender = userInfo(m.Sender.Email),
                Recipients = m.Recipients.Select(userInfo),
                Date = m.Date.ToString("s"),
                EmbeddedAttachments = content ? embedded : new List<long>(),
                Attachments = m.Attachments.Except(embedded).Where(a => content).Select(a => new
                {
                    Id = a, Name = _uploads.TryGetValue(a, out var u) ? u.Name : find(m.Sender.Files, a.ToString()).Name,
                    PrivateKey = false, Hidden = false, Type = 8, Path = new object[0], InProgress = new string[0],
                    Permissions = new { Download = !denyDownload, Print = true, View = true }
                }),
                Properties = new
                {
                    Expiry = m.Expiry.HasValue, DetailsExpiry = new { IsDate = false, Value = remaining },
                    Expired = m.Expiry <= DateTime.Now, Public = m.Access == 3, IsRead = m.Read
                }
            };
        }

        object objects(SeedUser owner, Dictionary<string, string> query)
        {
            var folderId = query.TryGetValue("FolderId", out var f) ? f : "-1000";
            var folder = folderId == "-1000" ? new SeedObject { Id = "-1000", Name = "My files", Children = owner.Files } : find(owner.Files, folderId);
            if (folder == null || folder.Type != 0)
            {
                throw new Fail(404, "unknown folder");
            }
            if (folder.PrivateKey != null && folder.PrivateKey != decodeKey(query, "privateKey"))
            {
                throw new Fail(401, "personal key required");
            }
            return new
            {
                location = objectJson(owner, folder),
                childrens = folder.Children.Select(c => objectJson(owner, c))
            };
        }

        object objectJson(SeedUser owner, SeedObject o)
        {
            return new
            {
                id = o.Id, name = o.Name, o.Type, privateKey = o.PrivateKey != null, PrivateKeyHint = (string)null, path = new object[0],
                permissions = new { Download = true, View = true, Share = true, PrivateKey = o.PrivateKey != null },
                properties = new
                {
                    LastUpdateTicks = new DateTime(2024, 5, 1).Ticks, LastUpdateText = "01/05/2024 10:00:00", o.Size,
                    Owner = new { Id = owner.Id.ToString(), Name = owner.FirstName + " " + owner.LastName, UserName = owner.Username },
                    Share = new { type = 0, Options = new { HasExpiry = false, ReadOnly = false } }
                }
            };
        }

        long upload(SeedUser owner, byte[] content, string name, Dictionary<string, string> fileParams)
        {
            var stored = new Upload { Id = ++_nextId, Owner = owner, Content = content, Name = name, Params = fileParams ?? new Dictionary<string, string>() };
            _uploads[stored.Id] = stored;
            return stored.Id;
        }

        SeedUser user(string token)
        {
            return token != null && _tokens.TryGetValue(token, out var u) ? u : throw new Fail(401, "Not signed in");
        }

        SeedUser findUser(string name)
        {
            return _seed.Users.FirstOrDefault(u => string.Equals(u.Username, name, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A message for a signed-in sender or recipient, or for the token public_msg-{id} of a message open to anyone.
        /// </summary>
        StoredMessage readable(string token, long messageId)
        {
            var message = _messages.TryGetValue(messageId, out var m) ? m : throw new Fail(404, "unknown message");
            if (token == "public_msg-" + messageId && message.Access == 3 || mayRead(user(token), message))
            {
                return message;
            }
            throw new Fail(401, "not allowed");
        }

        bool mayRead(SeedUser reader, StoredMessage m)
        {
            return m.Sender == reader || m.Access == 3 || m.Recipients.Any(r => findUser(r) == reader);
        }

        object userInfo(string email)
        {
            var u = findUser(email);
            return new { Id = u?.Id.ToString() ?? "", Name = u != null ? u.FirstName + " " + u.LastName : email, Email = email };
        }

        string phoneOf(string email)
        {
            return _phones.TryGetValue(email, out var phone) ? phone : findUser(email)?.Phone;
        }

        static SeedObject find(List<SeedObject> objects, string objectId)
        {
            foreach (var o in objects ?? new List<SeedObject>())
            {
                var found = o.Id == objectId ? o : find(o.Children, objectId);
                if (found != null) return found;
            }
            return null;
        }

        static long id(string text)
        {
            return long.TryParse(text, out var value) ? value : throw new Fail(404, "unknown id " + text);
        }

        static string decodeKey(Dictionary<string, string> query, string name)
        {
            return query.TryGetValue(name, out var key) ? WebUtility.HtmlDecode(key) : null;
        }

        static Dictionary<string, string> parseQuery(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                var key = WebUtility.UrlDecode(kv[0]);
                if (!values.ContainsKey(key)) values[key] = WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : "");
            }
            return values;
        }

        /// <summary>
        /// The client sends the body as Base64 of its UTF-16 bytes (RestApiHelper.ConvertByteToString).
        /// </summary>
        static string decodeText(string text)
        {
            return Encoding.Unicode.GetString(Convert.FromBase64String(text ?? ""));
        }

        class Fail : Exception
        {
            public Fail(int status, string message, string reason = null, object body = null) : base(message)
            {
                Status = status;
                Reason = reason;
                Body = body;
            }

            public int Status;
            public string Reason;
            public object Body;
        }

#pragma warning disable 0649
        class Seed
        {
            public List<SeedUser> Users;
            public JObject Templates;
        }

        class SeedUser
        {
            public long Id;
            public string Username, Email, Password, FirstName, LastName, Phone, License = "ok";
            public bool Otp, ForcePasswordChange, WindowsUser;
            public JObject Permissions;
            public List<SeedObject> Files;
        }

        class SeedObject
        {
            public string Id, Name, PrivateKey, Hint;
            public int Type;
            public long Size;
            public List<SeedObject> Children;
        }

#pragma warning restore 0649
        class StoredMessage
        {
            public long Id, ReplyFrom;
            public int Access;
            public SeedUser Sender;
            public List<string> Recipients;
            public List<long> Attachments;
            public string Subject, Text, PrivateKey, PrivateKeyHint;
            public JObject Template;
            public DateTime Date;
            public DateTime? Expiry;
            public bool Read;
        }

        class Upload
        {
            public long Id;
            public SeedUser Owner;
            public string Name;
            public byte[] Content;
            public Dictionary<string, string> Params;
        }
    }
}
