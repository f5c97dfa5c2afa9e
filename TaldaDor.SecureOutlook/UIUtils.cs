/*
 * Windows Forms helpers for localized labels, embedded HTML resources, text-box placeholders and
 * the application culture. Placeholder handling keeps its state in each TextBox's Tag as a bool:
 * true while the gray placeholder is shown and false once the box holds real text. TextBoxGetText
 * reads that flag to tell real input from the placeholder. Two user32 functions are imported for
 * enabling and activating windows by handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using System.Resources;

namespace TaldaDor.SecureOutlook
{
    public class UIUtils
    {
        /// <summary>
        /// P/Invoke to the Win32 EnableWindow, which enables or disables input to the window with
        /// the given handle.
        /// </summary>
        [DllImport("user32", EntryPoint = "EnableWindow")]
        public static extern bool EnableWindow(IntPtr hwnd, bool fEnable);

        [DllImport("user32", EntryPoint = "SetActiveWindow")]
        public static extern IntPtr SetActiveWindow(IntPtr hwnd);

        /// <summary>
        /// Looks up labelId in the resources of the container's type, or in the project resources
        /// when container is null, then formats it with labelParams. For example, "greet" mapped to
        /// "Hi {0}" with parameter 3 gives "Hi 3". A missing key, or any exception such as a format
        /// error, returns labelId itself.
        /// </summary>
        public static string GetContainerLocalizedLabel(Object container, string labelId, params object[] labelParams)
        {
            string label = string.Empty;
            try
            {
                ResourceManager resourceManager = null;
                if (container != null)
                {
                    resourceManager = new ComponentResourceManager(container.GetType());
                }
                else
                {
                    resourceManager = Properties.Resources.ResourceManager;
                }
                if (resourceManager != null)
                {
                    string resString = resourceManager.GetString(labelId);
                    if (resString != null)
                    {
                        label = string.Format(resString, labelParams);
                    }
                    else
                    {
                        label = labelId;
                    }
                }
            }
            catch (Exception)
            {
                label = labelId;
            }

            return label;
        }

        public static string GetLocalizedLabel(string labelId, params object[] labelParams)
        {
            return GetContainerLocalizedLabel(null, labelId, labelParams);
        }

        public static string GetLocalizedResource(string resourceName)
        {
            try
            {

                string content = null;
                // For example, "help" with localization "EN" gives
                // TaldaDor.SecureOutlook.Resources.help_en.html. The content is decoded as UTF-8,
                // and a missing resource or any exception gives null.
                string resourcesPath = string.Format(@"TaldaDor.SecureOutlook.Resources.{0}_{1}.html", resourceName, ThisAddIn.CurrentLocalization.ToLower());
                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcesPath))
                {
                    if (stream != null)
                    {
                        using (var ms = new MemoryStream())
                        {
                            stream.CopyTo(ms);

                            content = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                        }
                    }
                }

                return content;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wires the placeholder behaviour. Gaining focus clears the placeholder and applies
        /// passwordChar, while losing focus with blank or whitespace text restores the placeholder
        /// unmasked.
        /// </summary>
        public static void SetTextBoxPlaceHolder(Control container, TextBox textField, string placeholderKey, char? passwordChar = null)
        {
            if (textField != null)
            {
                textField.GotFocus += new EventHandler((object sender, EventArgs args) =>
                {
                    var tf = (TextBox)sender;
                    if ((bool)tf.Tag)
                    {
                        TextBoxShowEmptyText(container, tf, passwordChar);
                    }
                });

                textField.LostFocus += new EventHandler((object sender, EventArgs args) =>
                {
                    var tf = (TextBox)sender;
                    if (String.IsNullOrWhiteSpace(tf.Text))
                    {
                        TextBoxShowPlaceHolder(container, tf, placeholderKey, '\0');
                    }
                });
            }

            // Shows the placeholder immediately, in clear as after focus loss, which also
            // initializes Tag before the first focus event casts it.
            TextBoxShowPlaceHolder(container, textField, placeholderKey, '\0');
        }

        public static void TextBoxShowPlaceHolder(Control container, TextBox textField, string placeholderKey, char? passwordChar = null)
        {
            // A leading space is prepended to the localized label for placeholderKey.
            textField.Text = " " + UIUtils.GetContainerLocalizedLabel(container, placeholderKey);
            textField.PasswordChar = '\0';
            textField.ForeColor = Color.DarkGray;
            textField.Tag = true;
            // Applied after the mask is cleared, so a non-null passwordChar masks the placeholder
            // text as well.
            if (passwordChar != null)
            {
                textField.PasswordChar = (char)passwordChar;
            }
        }

        /// <summary>
        /// Does nothing when the text is already black, meaning the box already holds real text, so
        /// focusing a box that has user input does not erase it.
        /// </summary>
        public static void TextBoxShowEmptyText(Control container, TextBox control, char? passwordChar = null)
        {
            if (control == null || control.ForeColor == Color.Black) return;

            control.Text = string.Empty;
            control.ForeColor = Color.Black;
            control.Tag = false;
            if (passwordChar != null)
            {
                control.PasswordChar = (char)passwordChar;
            }
        }

        /// <summary>
        /// Marks the text as real input, so TextBoxGetText returns it instead of the default.
        /// </summary>
        public static void TextBoxSetText(Control container, TextBox control, string text, char? passwordChar = null)
        {
            if (control == null)
                return;

            control.Text = text;
            control.ForeColor = Color.Black;
            control.Tag = false;
            if (passwordChar != null)
            {
                control.PasswordChar = (char)passwordChar;
            }
        }

        /// <summary>
        /// Returns null for a null control and defaultValue while the placeholder is shown. Tag
        /// must already hold a bool, for example one set by SetTextBoxPlaceHolder.
        /// </summary>
        public static string TextBoxGetText(Control container, TextBox control, string defaultValue = "")
        {
            if (control == null)
                return null;

            if ((bool)control.Tag)
                return defaultValue;

            return control.Text;
        }

        /// <summary>
        /// CreateSpecificCulture turns a neutral name such as "fr" into a specific culture such as
        /// "fr-FR". The result becomes the default culture and UI culture for threads that have not
        /// set their own.
        /// </summary>
        public static void SetApplicationLocalization(string language)
        {
            CultureInfo newCulture = CultureInfo.CreateSpecificCulture(language);

            CultureInfo.DefaultThreadCurrentCulture = newCulture;
            CultureInfo.DefaultThreadCurrentUICulture = newCulture;
        }
    }
}
