/*
 * Wraps WebClient calls that serialize a request object to JSON, send it with the given verb and
 * deserialize the JSON reply into the requested type. Every public call goes through traceCall
 * first, so when trace is true the verb, resource and body are written before the request goes
 * out. The reply goes through read, which also traces it. GetUserAgent builds a description string
 * from the machine name and the Windows product name.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using Microsoft.Win32;

namespace TaldaDor.Proxy
{
    /// <summary>
    /// JSON calls on a WebClient whose headers are already set. Bodies travel as UTF-8; a
    /// WebException passes to the caller untouched, so it can read status, headers and body.
    /// </summary>
    public static class RestApiHelper
    {
        public static T Get<T>(WebClient client, string resource, bool trace)
        {
            traceCall(trace, "GET", resource, null);
            // DownloadData issues the GET; the raw bytes are then decoded and deserialized by
            // read.
            return read<T>(trace, client.DownloadData(resource));
        }

        public static TRes Post<TReq, TRes>(WebClient client, string resource, TReq body, bool trace)
        {
            // upload serializes and traces the body, then read turns the reply into TRes.
            return read<TRes>(trace, upload(client, "POST", resource, body, trace));
        }

        /// <summary>
        /// Same as the typed Post, but the reply bytes are dropped without being decoded or
        /// deserialized.
        /// </summary>
        public static void Post<TReq>(WebClient client, string resource, TReq body, bool trace)
        {
            upload(client, "POST", resource, body, trace);
        }

        public static TRes Post<TRes>(WebClient client, string resource, byte[] body, bool trace)
        {
            // The bytes are sent as they are, not as JSON, so the trace shows only their count,
            // for example "POST files 2048 bytes". A null body throws at Length before any request
            // is made.
            traceCall(trace, "POST", resource, body.Length + " bytes");
            return read<TRes>(trace, client.UploadData(resource, "POST", body));
        }

        public static void Post(WebClient client, string resource, bool trace)
        {
            traceCall(trace, "POST", resource, null);
            // UploadData needs a data array, so an empty one sends a request with no body; any
            // reply is ignored.
            client.UploadData(resource, "POST", new byte[0]);
        }

        public static void Delete(WebClient client, string resource, bool trace)
        {
            traceCall(trace, "DELETE", resource, null);
            client.UploadData(resource, "DELETE", new byte[0]);
        }

        /// <summary>
        /// Base64 text of the given bytes, so a message body travels without markup.
        /// </summary>
        public static string ConvertByteToString(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static string GetUserAgent()
        {
            string info = Environment.OSVersion.VersionString;
            try
            {
                // The Wow6432Node path is tried first, and the plain path is used only when that
                // key is absent.
                using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows NT\\CurrentVersion")
                                 ?? Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
                {
                    if (key != null)
                    {
                        // A missing ProductName value makes ToString throw; the catch below then
                        // leaves info at the OS version string.
                        info = key.GetValue("ProductName").ToString();
                    }
                }
            }
            catch
            {
            }

            // For example, a machine "PC1" with ProductName "Windows 10 Pro" gives "PC1 (Windows
            // 10 Pro)".
            return Environment.MachineName + " (" + info + ")";
        }

        private static byte[] upload<TReq>(WebClient client, string method, string resource, TReq body, bool trace)
        {
            var json = ApiHelper.Serialize(body);
            traceCall(trace, method, resource, json);
            return client.UploadData(resource, method, Encoding.UTF8.GetBytes(json));
        }

        private static T read<T>(bool trace, byte[] response)
        {
            var json = Encoding.UTF8.GetString(response);
            if (trace)
            {
                // The reply is traced before deserializing, so a body that fails to parse still
                // shows up in the trace.
                Trace.WriteLine("Response: " + json);
            }

            return ApiHelper.Deserialize<T>(json);
        }

        private static void traceCall(bool trace, string method, string resource, string body)
        {
            if (trace)
            {
                // A null body leaves just the verb and resource, as in "DELETE items/5".
                Trace.WriteLine(method + " " + resource + (body != null ? " " + body : string.Empty));
            }
        }
    }
}
