/*
 * Keeps the add-in's preferences as strings in one dictionary that mirrors a per-user registry
 * subkey. Construction loads the values found in the registry and then writes them straight back.
 * After that, the typed properties read and write only the dictionary until Save pushes it to the
 * registry again. Each property converts between its type and a stored string through a few
 * helpers: booleans as "1"/"0", integers as decimal text with optional clamping, colors as
 * hexadecimal ARGB and log levels by name. Absent or unparseable values fall back to a default
 * given at the call site.
 */
using TaldaDor.SecureOutlook.Properties;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security;

namespace TaldaDor.SecureOutlook.Managers
{
    /// <summary>
    /// Holds the add-in's preferences in an in-memory string dictionary. The constructor loads them
    /// from HKCU\Software\TaldaDor\Outlook Encryptor and writes them straight back. Setters change
    /// only memory until Save is called.
    /// </summary>
    public class SettingsManager
    {
        /// <summary>
        /// Registry value names that both the load and the save loop go through. A key missing from
        /// this array can still be set in memory by its property, but it is never read from or
        /// written to the registry. Both loops pass the array through Except, which returns
        /// distinct elements, so a name listed twice is still visited once.
        /// </summary>
        string[] propertiesKeys = {
            KEY_LOGIN_ON_STARTUP,
            KEY_APIKEY,
            KEY_URL,
            KEY_KERBEROS_AUTH,
            KEY_LOCALIZATION,
            KEY_ENCRYPTED_COLOR,
            KEY_ENCRYPTED_UNLOGGED_COLOR,
            KEY_ENCRYPTED_ERROR_COLOR,
            KEY_ENCRYPTED_OUTGOING_COLOR,
            KEY_UNENCRYPTED_COLOR,
            KEY_UNENCRYPTED_OUTGOING_COLOR,
            KEY_ENCRYPTED_SHOW_BAR,
            KEY_UNENCRYPTED_SHOW_BAR,
            KEY_DECRYPTER_CACHE_SIZE,
            KEY_VALIDATE_PERSONAL_KEY,
            KEY_FORCE_TO_SINGLE_ACCOUNT,
            KEY_LOG_MIN_LEVEL,
            KEY_LOG_MAX_LEVEL,
            KEY_EXTENSION_BASE_PATH,
            KEY_LOG_MAX_ARCHIVE_FILES,
            KEY_MESSAGE_TYPE_PRIORITY,
            KEY_CHECK_TEMPLATE_ON_SEND,
            KEY_MAIL_EXPIRATION_SHOW_SECONDS,
            KEY_CUSTOM_VIEW_UNENCRYPTED_EMAIL,
            KEY_COMPOSER_UNENCRYPTED_EMAIL,
            KEY_ACCOUNTS_PAGE_SIZE,
            KEY_CURRENT_PROTOCOL_VERSION,
            KEY_CHECK_UPDATE,
            KEY_UPDATE_VERSION,
            KEY_UPDATE_RELATIVE_URI,
            KEY_PROMPT_ON_UPDATE,
            KEY_REMEMBER_OPTIONS_ENABLED,
            KEY_REMEMBER_OPTIONS_IGNORED,
            KEY_OTP_RESEND_INTERVAL,
            KEY_SHOW_TEMPLATE_ON_BAR,
            KEY_INTERACTIVE_SEND_MODE,
            KEY_USE_LAST_MESSAGE_SETTINGS,
            KEY_FORM_READER_CLEAN_HTML_MODE,
            KEY_UI_LOGIN_BLOCKING_MODE,
            KEY_FORM_READER_CLEAN_HTML_MODE,
            KEY_SENDER_RETRIES_LIMIT,
            KEY_SENDER_RETRIES_DELAY,
            KEY_USE_OLD_MESSAGE_OPTIONS_DIALOG,
            KEY_CHECK_ATTACHMENTS_ON_BODY,
            KEY_PROCESS_MAIL_CUSTOMIZATION,
            KEY_VALIDATE_RECIPIENTS
        };

        /// <summary>
        /// Names removed from both registry loops, so these values are never read from or written
        /// to the registry. On load the API key is instead set from resources.
        /// </summary>
        string[] notStorableKeys = {
            KEY_APIKEY
        };

        /// <summary>
        /// These strings are the registry value names themselves. Changing one means a value
        /// already stored under the old name is no longer loaded.
        /// </summary>
        private const string KEY_URL = "Url";
        private const string KEY_APIKEY = "APIKEY";
        private const string KEY_LOGIN_ON_STARTUP = "StartupLogin";
        private const string KEY_KERBEROS_AUTH = "KerberosAuth";
        private const string KEY_LOCALIZATION = "Localization";

        private const string KEY_ENCRYPTED_COLOR = "encryptedMailBarColor";
        private const string KEY_ENCRYPTED_UNLOGGED_COLOR = "encryptedMailLoginRequiredBarColor";
        private const string KEY_ENCRYPTED_SHOW_BAR = "encryptedMailShowBar";
        private const string KEY_UNENCRYPTED_SHOW_BAR = "unencryptedMailShowBar";
        private const string KEY_DECRYPTER_CACHE_SIZE = "decrypterCacheSize";
        private const string KEY_ENCRYPTED_ERROR_COLOR = "encryptedMailErrorBarColor";
        private const string KEY_ENCRYPTED_OUTGOING_COLOR = "encryptedMailOutgoingBarColor";
        private const string KEY_UNENCRYPTED_COLOR = "unencryptedMailBarColor";
        private const string KEY_UNENCRYPTED_OUTGOING_COLOR = "unencryptedMailOutgointBarColor";
        private const string KEY_VALIDATE_PERSONAL_KEY = "validatePersonalKey";
        private const string KEY_FORCE_TO_SINGLE_ACCOUNT = "forceToSingleAccount";
        private const string KEY_LOG_MIN_LEVEL = "logMinLevel";
        private const string KEY_LOG_MAX_LEVEL = "logMaxLevel";
        private const string KEY_EXTENSION_BASE_PATH = "extensionBasePath";
        private const string KEY_LOG_MAX_ARCHIVE_FILES = "logMaxArchiveFiles";
        private const string KEY_MESSAGE_TYPE_PRIORITY = "sendPriorityMessageType";
        private const string KEY_CHECK_TEMPLATE_ON_SEND = "checkTemplateOnSend";
        private const string KEY_MAIL_EXPIRATION_SHOW_SECONDS = "mailExpirationShowSeconds";
        private const string KEY_CUSTOM_VIEW_UNENCRYPTED_EMAIL = "customViewForUnencryptedEmail";
        private const string KEY_COMPOSER_UNENCRYPTED_EMAIL = "customComposerForUnencryptedEmail";
        private const string KEY_ACCOUNTS_PAGE_SIZE = "accountsPageSize";
        private const string KEY_CURRENT_PROTOCOL_VERSION = "protocolVersion";
        private const string KEY_CHECK_UPDATE = "checkForUpdates";
        private const string KEY_UPDATE_VERSION = "updateRemoteVersion";
        private const string KEY_UPDATE_RELATIVE_URI = "updateRelativeUri";
        private const string KEY_PROMPT_ON_UPDATE = "promptUserOnUpdate";
        private const string KEY_REMEMBER_OPTIONS_ENABLED = "rememberOptionsEnabled";
        private const string KEY_REMEMBER_OPTIONS_IGNORED = "rememberOptionsIgnored";
        private const string KEY_OTP_RESEND_INTERVAL = "OtpResendInterval";
        private const string KEY_SHOW_TEMPLATE_ON_BAR = "showTemplateOnBar";
        private const string KEY_INTERACTIVE_SEND_MODE = "interactiveSendMode";
        private const string KEY_USE_LAST_MESSAGE_SETTINGS = "useLastMessageSettings";
        private const string KEY_FORM_READER_CLEAN_HTML_MODE = "readerCleanHtmlMode";
        private const string KEY_SENDER_RETRIES_LIMIT = "senderRetriesLimit";
        private const string KEY_SENDER_RETRIES_DELAY = "senderRetriesDelay";
        private const string KEY_UI_LOGIN_BLOCKING_MODE = "blockingUiLogin";
        private const string KEY_USE_OLD_MESSAGE_OPTIONS_DIALOG = "useOldMessageOptionsDialog";
        private const string KEY_CHECK_ATTACHMENTS_ON_BODY = "checkAttachmentsOnBody";
        private const string KEY_PROCESS_MAIL_CUSTOMIZATION = "processMailCustomization";
        private const string KEY_VALIDATE_RECIPIENTS = "validateRecipients";

        /// <summary>
        /// The single backing store for every property: keys are the registry value names and
        /// values are their string forms. An absent key means the caller's default applies, and the
        /// save loop skips it.
        /// </summary>
        private Dictionary<string, string> _properties = new Dictionary<string, string>();

        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Whatever the registry load or save throws is logged and rethrown, so a failing registry
        /// access aborts construction.
        /// </summary>
        public SettingsManager()
        {
            syncWithRegistry();
        }

        /// <summary>
        /// Writes the in-memory values to the registry; until this is called, setters change only
        /// the dictionary.
        /// </summary>
        public void Save()
        {
            saveSettingsToRegistry();
        }

        /// <summary>
        /// Within this class the API key is only ever set to Resources.ApiKey on load, and the
        /// getter falls back to that same resource. So this returns that resource value whether or
        /// not the registry subkey exists.
        /// </summary>
        public string WebApiKey
        {
            get
            {
                return getProperty(KEY_APIKEY, Resources.ApiKey);
            }
        }

        public bool LoginOnStartup
        {
            get
            {
                // Flags compared as strings are true only for exactly "1". A missing value takes
                // the default "1", while any other stored text, such as "yes" or "true", reads as
                // false.
                return getProperty(KEY_LOGIN_ON_STARTUP, "1") == "1";
            }
            set
            {
                setProperty(KEY_LOGIN_ON_STARTUP, (value ? "1" : "0"));
            }
        }

        public bool CheckForUpdates
        {
            get
            {
                return getProperty(KEY_CHECK_UPDATE, "1") == "1";
            }
            set
            {
                setProperty(KEY_CHECK_UPDATE, (value ? "1" : "0"));
            }
        }

        public int LastUpdateVersion
        {
            get
            {
                // Absent or non-numeric values read as 0.
                return getIntegerProperty(KEY_UPDATE_VERSION, 0);
            }
            set
            {
                setIntegerProperty(KEY_UPDATE_VERSION, value);
            }
        }

        public string UpdateUri
        {
            get
            {
                return getProperty(KEY_UPDATE_RELATIVE_URI, "/download");
            }
            set
            {
                setProperty(KEY_UPDATE_RELATIVE_URI, value);
            }
        }

        public bool PromptOnUpdate
        {
            get
            {
                // This flag is parsed as an integer first, unlike the string-compared ones. A
                // stored "yes" fails to parse and falls back to the default 1, giving true,
                // whereas the same text under LoginOnStartup gives false. A stored "2" parses and
                // reads as false.
                return getIntegerProperty(KEY_PROMPT_ON_UPDATE, 1) == 1;
            }
            set
            {
                setIntegerProperty(KEY_PROMPT_ON_UPDATE, (value ? 1 : 0));
            }
        }
        public bool ShowEncryptedMailBar
        {
            get
            {
                return getProperty(KEY_ENCRYPTED_SHOW_BAR, "1") == "1";
            }
            set
            {
                setProperty(KEY_ENCRYPTED_SHOW_BAR, (value ? "1" : "0"));
            }
        }
        public bool ShowUnencryptedMailBar
        {
            get
            {
                return getProperty(KEY_UNENCRYPTED_SHOW_BAR, "1") == "1";
            }
            set
            {
                setProperty(KEY_UNENCRYPTED_SHOW_BAR, (value ? "1" : "0"));
            }
        }

        public bool ShowCustomViewUnencryptedEmail
        {
            get
            {
                // Off when no value is stored, unlike the bar flags above, which default to on.
                return getProperty(KEY_CUSTOM_VIEW_UNENCRYPTED_EMAIL, "0") == "1";
            }
            set
            {
                setProperty(KEY_CUSTOM_VIEW_UNENCRYPTED_EMAIL, (value ? "1" : "0"));
            }
        }

        public bool ShowCustomComposerUnencryptedEmail
        {
            get
            {
                return getProperty(KEY_COMPOSER_UNENCRYPTED_EMAIL, "0") == "1";
            }
            set
            {
                setProperty(KEY_COMPOSER_UNENCRYPTED_EMAIL, (value ? "1" : "0"));
            }
        }

        public int DecrypterCacheSize
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public string KerberosAuthentication
        {
            get  { return getProperty(KEY_KERBEROS_AUTH, Constants.KERBEROS_AUTH_INACTIVE); }
            set { setProperty(KEY_KERBEROS_AUTH, value); }
        }

        public string Localization
        {
            // Empty string when nothing is stored. Assigning null is ignored by setProperty, so
            // the previous value stays.
            get { return getProperty(KEY_LOCALIZATION, ""); }
            set { setProperty(KEY_LOCALIZATION, value); }
        }

        public string WebApiEndPoint
        {
            get
            {
                // Falls back to the endpoint from resources when the registry held no value or an
                // empty string, because the loader skips empty strings.
                return getProperty(KEY_URL, Resources.WebApiEndPoint);
            }
            set
            {
                setProperty(KEY_URL, value);
            }
        }

        public Color EncryptedMailBarColor
        {
            get
            {
                // Colors are stored as hexadecimal text; getColorProperty turns the stored or
                // default string into an opaque Color.
                return getColorProperty(KEY_ENCRYPTED_COLOR, Resources.ENCRYPTED_MAIL_BAR_COLOR_DEFAULT);
            }
            set {
                setColorProperty(KEY_ENCRYPTED_COLOR, value);
            }
        }

        public Color EncryptedMailLoginRequiredBarColor
        {
            get
            {
                return getColorProperty(KEY_ENCRYPTED_UNLOGGED_COLOR, Resources.ENCRYPTED_MAIL_LOGIN_REQUIRED_BAR_COLOR_DEFAULT);
            }
            set
            {
                setColorProperty(KEY_ENCRYPTED_UNLOGGED_COLOR, value);
            }
        }

        public Color UncryptedMailBarColor
        {
            get
            {
                return getColorProperty(KEY_UNENCRYPTED_COLOR, Resources.UNCRYPTED_MAIL_BAR_COLOR_DEFAULT);
            }
            set
            {
                setColorProperty(KEY_UNENCRYPTED_COLOR, value);
            }
        }

        public Color EncryptedMailErrorBarColor
        {
            get
            {
                return getColorProperty(KEY_ENCRYPTED_ERROR_COLOR, Resources.ENCRYPTED_MAIL_ERROR_BAR_COLOR_DEFAULT);
            }
            set
            {
                setColorProperty(KEY_ENCRYPTED_ERROR_COLOR, value);
            }
        }

        public Color EncryptedMailOutgoingBarColor
        {
            get
            {
                return getColorProperty(KEY_ENCRYPTED_OUTGOING_COLOR, Resources.ENCRYPTED_MAIL_OUTGOING_BAR_COLOR_DEFAULT);
            }
            set
            {
                setColorProperty(KEY_ENCRYPTED_OUTGOING_COLOR, value);
            }
        }

        public Color UncryptedMailOutgoingBarColor
        {
            get
            {
                return getColorProperty(KEY_UNENCRYPTED_OUTGOING_COLOR, Resources.UNCRYPTED_MAIL_OUTGOING_BAR_COLOR_DEFAULT);
            }
            set
            {
                setColorProperty(KEY_UNENCRYPTED_OUTGOING_COLOR, value);
            }
        }

        public bool ValidatePersonalKey
        {
            get
            {
                return getProperty(KEY_VALIDATE_PERSONAL_KEY, "1") == "1";
            }
            set
            {
                setProperty(KEY_VALIDATE_PERSONAL_KEY, (value ? "1" : "0"));
            }
        }

        public string ForceToSingleAccount
        {
            get
            {
                // Empty string when unset; this is free text, not a "1"/"0" flag.
                return getProperty(KEY_FORCE_TO_SINGLE_ACCOUNT, "");
            }
            set
            {
                setProperty(KEY_FORCE_TO_SINGLE_ACCOUNT, value);
            }
        }

        public NLog.LogLevel MinLogLevel {
            get
            {
                // Stored by level name through ToString, e.g. "Debug". A missing value, or a name
                // that LogLevel.FromString rejects, yields Info.
                return getLogLevelProperty(KEY_LOG_MIN_LEVEL, NLog.LogLevel.Info);
            }
            set
            {
                setProperty(KEY_LOG_MIN_LEVEL, value.ToString());
            }
        }

        public NLog.LogLevel MaxLogLevel
        {
            get
            {
                // Defaults to Fatal when unset or unreadable.
                return getLogLevelProperty(KEY_LOG_MAX_LEVEL, NLog.LogLevel.Fatal);
            }
            set
            {
                setProperty(KEY_LOG_MAX_LEVEL, value.ToString());
            }
        }

        public int MaxLogArchiveFiles
        {
            get
            {
                // Seven archive files when unset or non-numeric; no bounds are applied on read or
                // write.
                return getIntegerProperty(KEY_LOG_MAX_ARCHIVE_FILES, 7);
            }
            set
            {
                setIntegerProperty(KEY_LOG_MAX_ARCHIVE_FILES, value);
            }
        }

        public string ExtensionBasePath
        {
            get
            {
                return getProperty(KEY_EXTENSION_BASE_PATH, "");
            }
            set
            {
                setProperty(KEY_EXTENSION_BASE_PATH, value);
            }
        }

        public string PriorityMessageTypeOnSend
        {
            get
            {
                return getProperty(KEY_MESSAGE_TYPE_PRIORITY, "");
            }
            set
            {
                setProperty(KEY_MESSAGE_TYPE_PRIORITY, value);
            }
        }

        public bool CheckTemplateOnSend
        {
            get
            {
                return getProperty(KEY_CHECK_TEMPLATE_ON_SEND, "1") == "1";
            }
            set
            {
                setProperty(KEY_CHECK_TEMPLATE_ON_SEND, (value ? "1" : "0"));
            }
        }

        public bool MailExpirationShowSeconds
        {
            get
            {
                return getProperty(KEY_MAIL_EXPIRATION_SHOW_SECONDS, "0") == "1";
            }
            set
            {
                setProperty(KEY_MAIL_EXPIRATION_SHOW_SECONDS, (value ? "1" : "0"));
            }
        }

        public int CurrentProtocolVersion
        {
            get
            {
                // -1 when no value is stored or the text is not an integer.
                return getIntegerProperty(KEY_CURRENT_PROTOCOL_VERSION, -1);
            }
            set
            {
                setIntegerProperty(KEY_CURRENT_PROTOCOL_VERSION, value);
            }
        }

        public bool RememberOptionsEnabled
        {
            // Stored through the integer helpers as 1 or 0; any stored integer other than 1 reads
            // as false, and unparseable text gives the default.
            get { return getIntegerProperty(KEY_REMEMBER_OPTIONS_ENABLED, 1) == 1; }
            set { setIntegerProperty(KEY_REMEMBER_OPTIONS_ENABLED, (value ? 1 : 0));  }
        }

        public bool RememberOptionsIgnored
        {
            get { return getIntegerProperty(KEY_REMEMBER_OPTIONS_IGNORED, 0) == 1; }
            set { setIntegerProperty(KEY_REMEMBER_OPTIONS_IGNORED, (value ? 1 : 0)); }
        }

        public int OtpResendInterval
        {
            get
            {
                // Clamped to 30–240 on both read and write. A stored "10" reads as 30 and "500" as
                // 240. Unparseable text gives the default 60, which is returned without clamping.
                return getIntegerProperty(KEY_OTP_RESEND_INTERVAL, 60, 30, 240);
            }
            set
            {
                setIntegerProperty(KEY_OTP_RESEND_INTERVAL, value, 30, 240);
            }
        }

        public bool ShowTemplateOnBar
        {
            get { return getIntegerProperty(KEY_SHOW_TEMPLATE_ON_BAR, 1) == 1; }
            set { setIntegerProperty(KEY_SHOW_TEMPLATE_ON_BAR, (value ? 1 : 0)); }
        }

        public bool InteractiveSendMode
        {
            get { return getIntegerProperty(KEY_INTERACTIVE_SEND_MODE, 1) == 1; }
            set { setIntegerProperty(KEY_INTERACTIVE_SEND_MODE, (value ? 1 : 0)); }
        }

        public bool UseLastMessageSettings
        {
            get { return getIntegerProperty(KEY_USE_LAST_MESSAGE_SETTINGS, 1) == 1; }
            set { setIntegerProperty(KEY_USE_LAST_MESSAGE_SETTINGS, (value ? 1 : 0)); }
        }

        public string FormReaderCleanHtmlMode
        {
            get
            {
                return getProperty(KEY_FORM_READER_CLEAN_HTML_MODE, Constants.FORM_READER_CLEAN_HTML_SIMPLE);
            }
            set
            {
                setProperty(KEY_FORM_READER_CLEAN_HTML_MODE, value);
            }
        }

        public int SenderRetriesLimit
        {
            // The getter passes no bounds, so a registry value outside 1–10 is returned as stored.
            // Only values assigned through the setter are clamped, e.g. 0 is saved as 1 and 25 as
            // 10.
            get { return getIntegerProperty(KEY_SENDER_RETRIES_LIMIT, 5); }
            set { setIntegerProperty(KEY_SENDER_RETRIES_LIMIT, value, 1, 10); }
        }

        public int SenderRetriesDelay
        {
            // Works like the retry limit: assignments are clamped to 0–1000 (1500 is saved as
            // 1000), but reads are not. Unparseable text gives 250.
            get { return getIntegerProperty(KEY_SENDER_RETRIES_DELAY, 250); }
            set { setIntegerProperty(KEY_SENDER_RETRIES_DELAY, value, 0, 1000); }
        }

        public bool UiLoginBlockingMode
        {
            get { return getProperty(KEY_UI_LOGIN_BLOCKING_MODE, "0") == "1"; }
            set { setProperty(KEY_UI_LOGIN_BLOCKING_MODE, (value ? "1" : "0")); }
        }

        public bool UseOldMessageOptionsDialog
        {
            get { return getProperty(KEY_USE_OLD_MESSAGE_OPTIONS_DIALOG, "0") == "1"; }
            set { setProperty(KEY_USE_OLD_MESSAGE_OPTIONS_DIALOG, (value ? "1" : "0")); }
        }

        public bool CheckInlineAttachmentsOnBody
        {
            get { return getProperty(KEY_CHECK_ATTACHMENTS_ON_BODY, "1") == "1"; }
            set { setProperty(KEY_CHECK_ATTACHMENTS_ON_BODY, (value ? "1" : "0")); }
        }

        public bool ProcessMailCustomization
        {
            get { return getProperty(KEY_PROCESS_MAIL_CUSTOMIZATION, "1") == "1"; }
            set { setProperty(KEY_PROCESS_MAIL_CUSTOMIZATION, (value ? "1" : "0")); }
        }

        public bool ValidateRecipients
        {
            get { return getProperty(KEY_VALIDATE_RECIPIENTS, "1") == "1"; }
            set { setProperty(KEY_VALIDATE_RECIPIENTS, (value ? "1" : "0")); }
        }

        private NLog.LogLevel getLogLevelProperty(string logLevelKey, NLog.LogLevel defaultLevel)
        {
            try { 
                // The default level is converted to its name and passed to getProperty as the
                // default, so an absent key also goes through FromString. The catch handles stored
                // names that FromString rejects.
                return NLog.LogLevel.FromString(getProperty(logLevelKey, defaultLevel.ToString()));
            } catch (Exception) {
                return defaultLevel;
            }
        }

        private Color getColorProperty(string colorProperty, string defaultColorHexCode)
        {
            // Purple is returned whenever parsing fails, including when the default hex string
            // itself cannot be parsed.
            Color color = Color.Purple;
            try
            {
                // The stored text is parsed in base 16 and ORed with 0xFF000000, which forces the
                // alpha byte to FF. A six-digit "FF0000" becomes 0xFFFF0000, opaque red. An
                // eight-digit "FFFF0000" written by setColorProperty parses to the int -65536, and
                // the OR leaves it unchanged, so saved opaque colors read back as the same value.
                // A stored alpha such as "80FF0000" comes back as FF.
                color = Color.FromArgb((int)(0xFF000000 | Convert.ToInt32(getProperty(colorProperty, defaultColorHexCode), 16)));
            }
            catch (Exception e)
            {
                color = Color.Purple;
            }
            return color;
        }

        private void setColorProperty(string colorProperty, Color color)
        {
            // Writes all eight hex digits, alpha included, e.g. Color.Red becomes "FFFF0000"; the
            // getter then forces the alpha back to FF.
            string colorArgbHex = color.ToArgb().ToString("X8");
            setProperty(colorProperty, colorArgbHex);
        }

        private int getIntegerProperty(string key, int defaultValue, int? minValue = null, int? maxValue = null)
        {
            int value = defaultValue;
            try
            {
                // Clamping runs only after a successful parse. Text that int.Parse rejects,
                // including numbers beyond the int range, goes to the catch and returns the
                // default unclamped.
                value = int.Parse(getProperty(key, defaultValue.ToString()));
                if (minValue != null && value < minValue.Value)
                    value = minValue.Value;
                if (maxValue != null && value > maxValue.Value)
                    value = maxValue.Value;
            }
            catch (Exception e)
            {
                value = defaultValue;
            }

            return value;
        }

        private void setIntegerProperty(string key, int value, int? minValue = null, int? maxValue = null)
        {
            // Each bound is checked against the original value. With bounds 30 and 240, 10 is
            // stored as "30", 300 as "240", and 90 as "90".
            int toSave = value; 
            if (minValue != null && value < minValue.Value)
                toSave = minValue.Value;
            if (maxValue != null && value > maxValue.Value)
                toSave = maxValue.Value;

            setProperty(key, toSave.ToString());
        }

        private void setProperty(string key, string value)
        {
            // A null key or value leaves the dictionary untouched, so assigning null to a string
            // property keeps the previous value, and that value is still saved.
            if(key != null && value != null)
                _properties[key] = value;
        }

        private string getProperty(string key, string defaultValue = null)
        {
            // Returns the supplied default, which is null when omitted. The save loop relies on
            // that null to skip keys that were never set.
            if (!_properties.ContainsKey(key))
                return defaultValue;
            else
                return _properties[key];
        }

        private void syncWithRegistry()
        {
            // Loading must come first, because the save writes only keys present in the
            // dictionary. Running it afterwards therefore writes back exactly what was loaded and
            // creates the subkey if it is missing. On a first run with no subkey nothing is
            // loaded, so the save creates an empty subkey and writes no values.
            loadSettingsFromRegistry();
            saveSettingsToRegistry();
        }

        private void loadSettingsFromRegistry()
        {
            try
            {
                log.Debug("Caricamento impostazioni dal registro di sistema");
                // Opened for writing. If the subkey does not exist, OpenSubKey returns null, the
                // dictionary stays empty, every property uses its default, and the API key is not
                // set here.
                RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\TaldaDor\\Outlook Encryptor", true);
                if (k != null)
                {
                    // Excluded names are removed first, so no stored API key value is ever read.
                    string[] keysToSync = propertiesKeys.Except(notStorableKeys).ToArray();
                    foreach (var key in keysToSync)
                    {
                        // Registry values that are not strings, such as DWORDs, become null
                        // through the as cast, and empty strings are skipped as well. In both
                        // cases the property keeps its code default.
                        var value = k.GetValue(key) as string;
                        if (!string.IsNullOrEmpty(value))
                            setProperty(key, value);
                    }
                    // Set after the loop and only when the subkey exists; the getter's fallback
                    // gives the same resource value otherwise.
                    setProperty(KEY_APIKEY, Resources.ApiKey);
                }
            }
            catch (System.Exception e)
            {
                // Logs and rethrows, so a registry failure propagates out of the constructor.
                log.Error(e, "Errore durante il caricamento delle impostazioni dal registro di sistema");
                throw e;
            }
        }

        private void saveSettingsToRegistry()
        {
            try
            {
                log.Debug("Salvataggio impostazioni dal registro di sistema");
                RegistryKey k = Registry.CurrentUser.OpenSubKey("Software\\TaldaDor\\Outlook Encryptor", true);
                if (k == null)
                {
                    // CreateSubKey creates the whole path, including any missing parent keys, and
                    // returns it opened for writing.
                    k = Registry.CurrentUser.CreateSubKey("Software\\TaldaDor\\Outlook Encryptor");
                }
                if (k != null)
                {
                    string[] keysToSync = propertiesKeys.Except(notStorableKeys).ToArray();
                    foreach (var key in keysToSync)
                    {
                        // Only keys with a value in memory are written. Keys never loaded or set
                        // are left as they are in the registry, and no value is deleted here.
                        var value = getProperty(key);
                        if (value != null)
                        {
                            // SetValue with a string stores a REG_SZ value, which the loader's
                            // string cast can read back on the next start.
                            k.SetValue(key, value);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Logged and rethrown, so both Save and the constructor pass the failure to their
                // caller.
                log.Error(e, "Errore durante il salvataggio delle impostazioni nel registro di sistema");
                throw e;
            }
        }
    }
}
