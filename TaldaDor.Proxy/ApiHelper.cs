/*
 * Builds the API endpoint address from an optional per-user registry setting, converts objects to
 * and from JSON with Newtonsoft.Json, and sends JSON to a server as a URL-encoded form post.
 * Serialize and Deserialize use the same serializer setting, which ignores reference loops.
 * PostRequest changes the TLS protocols for the whole process before it sends.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace TaldaDor.Proxy
{
    public static class ApiHelper
    {
        internal static string GetServerBaseUrl()
        {
            // The default is used when the registry key is missing, when it has no "Url" value, or
            // when that value is not a string.
            var serverBaseUrlParameter = "https://app.taldador.com";

            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\TaldaDor\Outlook Encryptor"))
            {
                // The ?. on the key covers a missing subkey, for which OpenSubKey returns null.
                // The "as string" cast turns a non-string value into null, so it also falls back
                // to the default.
                serverBaseUrlParameter = (key?.GetValue("Url") as string) ?? serverBaseUrlParameter;
            }

            return string.Format("{0}/API.aspx", serverBaseUrlParameter);
        }

        internal static string Serialize<T>(T obj)
        {
            using (var sw = new StringWriter())
            {
                // With ReferenceLoopHandling.Ignore, an object that refers back to an ancestor is
                // written without that reference instead of throwing.
                new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }.Serialize(new JsonTextWriter(sw), obj);
                return sw.ToString();
            }
        }

        /// <summary>
        /// Deserializar una cadena en JSON a un objeto T
        /// </summary>
        /// <typeparam name="T">Tipo del objeto ha deserializar</typeparam>
        /// <param name="jsonContent">Cadena en JSON a deserializar.</param>
        /// <returns>Objeto T deserializado.</returns>
        public static T Deserialize<T>(string jsonContent)
        {
            // StringReader throws ArgumentNullException for a null jsonContent, so null input
            // fails here rather than returning default(T).
            using (var sr = new StringReader(jsonContent))
            {
                return new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }.Deserialize<T>(new JsonTextReader(sr));
            }
        }

        /// <summary>
        /// The JSON is URL-encoded after "data=", as a form field.
        /// </summary>
        internal static string PostRequest(string requestUri, string jsonContent)
        {
            // ServicePointManager.SecurityProtocol applies to the whole process, so OR-ing in TLS
            // 1.2 keeps the protocols already enabled and affects every later connection.
            if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }

            var browser = WebRequest.Create(requestUri) as HttpWebRequest;
            browser.Method = "POST";
            browser.ContentType = "application/x-www-form-urlencoded";
            browser.Headers.Add("AcceptCharset", "utf-8");
            // The culture name is sent as is, for example "es-ES". The invariant culture has an
            // empty name.
            browser.Headers.Add("Accept-Language", Thread.CurrentThread.CurrentCulture.Name);

            // Without encoding, an '&' or '=' inside the JSON would split the form field. Spaces
            // become '+'.
            var data = string.Format("data={0}", WebUtility.UrlEncode(jsonContent));
            var bytes = Encoding.UTF8.GetBytes(data);
            // The length is the UTF-8 byte count, not the character count, and it must be set
            // before GetRequestStream is called.
            browser.ContentLength = bytes.Length;

            using (var requestStream = browser.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }

            // GetResponse throws WebException for error status codes, so only the bodies of
            // successful responses reach ReadToEnd.
            using (var response = browser.GetResponse())
            using (var sr = new StreamReader(response.GetResponseStream()))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
