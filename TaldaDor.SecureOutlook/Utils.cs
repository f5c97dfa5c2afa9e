using Microsoft.Office.Interop.Outlook;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace TaldaDor.SecureOutlook
{
    public static class Utils
    {
        private const string IsoDateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffffff";

        private static readonly Regex _mailAccessMarker = new Regex(@"DALVOVIO-MESSAGE\s+(\d+)\s+(PUBLIC|PRIVATE)");

        /// <summary>
        /// Releases the object only when it is a COM object and always clears the reference; it never
        /// throws, since it runs in finally blocks.
        /// </summary>
        public static void ReleaseCOMObject<T>(ref T obj) where T : class
        {
            ReleaseCOMObject(obj);
            obj = null;
        }

        public static void ReleaseCOMObject(object obj)
        {
            try
            {
                if (obj != null && Marshal.IsComObject(obj))
                    Marshal.ReleaseComObject(obj);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Value of the item's user property as text, null when the property is absent.
        /// </summary>
        public static string GetMailPropertyValue(MailItem item, string name)
        {
            UserProperties properties = item.UserProperties;
            UserProperty property = properties.Find(name, System.Type.Missing);
            string value = property != null ? property.Value as string : null;
            ReleaseCOMObject(ref property);
            ReleaseCOMObject(ref properties);
            return value;
        }

        /// <summary>
        /// Adds the text user property when missing and sets it; the caller saves the item.
        /// </summary>
        public static void SetMailPropertyValue(MailItem item, string name, string value)
        {
            UserProperties properties = item.UserProperties;
            UserProperty property = properties.Find(name, System.Type.Missing) ?? properties.Add(name, OlUserPropertyType.olText, System.Type.Missing, System.Type.Missing);
            property.Value = value;
            ReleaseCOMObject(ref property);
            ReleaseCOMObject(ref properties);
        }

        /// <summary>
        /// Fixed-width and culture-invariant, so stored dates sort as text.
        /// </summary>
        public static string ToIsoDateTime(DateTime date)
        {
            return date.ToString(IsoDateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime FromIsoDateTime(string date)
        {
            return DateTime.ParseExact(date, IsoDateTimeFormat, CultureInfo.InvariantCulture);
        }

        public static string GetContent(this WebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static string LogBoolValue(bool value)
        {
            return value ? "SI" : "NO";
        }

        /// <summary>
        /// Reads the hidden marker "DALVOVIO-MESSAGE {id} {PUBLIC|PRIVATE}" of a protected mail and
        /// returns its access ("PUBLIC" or "PRIVATE"), null when the body has no marker.
        /// </summary>
        public static string extractMailAccessFromBody(string htmlBody)
        {
            long messageId;
            return extractMailAccessFromBody(htmlBody, out messageId);
        }

        public static string extractMailAccessFromBody(string htmlBody, out long messageId)
        {
            Match match = _mailAccessMarker.Match(htmlBody ?? string.Empty);
            messageId = match.Success ? long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            return match.Success ? match.Groups[2].Value : null;
        }

        /// <summary>
        /// MIME type from the extension of a file name or of an Outlook content id such as
        /// "image001.png@01D7...".
        /// </summary>
        public static string GetEmbeddedFileMimeType(string fileName)
        {
            string name = (fileName ?? string.Empty).Split('@')[0];
            return System.Web.MimeMapping.GetMimeMapping(name);
        }

        public static bool IsImageMimeType(string mimeType)
        {
            return mimeType != null && mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Scheme, host and port of the address, without path.
        /// </summary>
        public static string GetSimpleUrl(string url)
        {
            return new Uri(url).GetLeftPart(UriPartial.Authority);
        }

        public static int ConvertToOLEColor(Color color)
        {
            return ColorTranslator.ToOle(color);
        }
    }
}
