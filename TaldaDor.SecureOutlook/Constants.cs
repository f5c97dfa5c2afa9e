/*
 * Holds string-valued codes for two three-state settings, plus one MAPI property name. Because the
 * codes are strings, callers compare them as text, not as numbers.
 */
namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Contiene le costanti di sistema utilizzate dall'applicazione.
    /// </summary>
    public static class Constants
    {
        public const string KERBEROS_AUTH_INACTIVE = "0";
        public const string KERBEROS_AUTH_COMPLETE = "1";
        public const string KERBEROS_AUTH_MATCHING = "2";

        public const string FORM_READER_CLEAN_HTML_NONE = "0";
        public const string FORM_READER_CLEAN_HTML_SIMPLE = "1";
        public const string FORM_READER_CLEAN_HTML_DRASTIC = "2";

        public const string AttachContentIdProperty = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";
    }
}
