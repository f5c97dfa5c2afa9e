/*
 * Wraps the Outlook form regions of one window and offers typed lookup of the composer,
 * encrypted-reader and unencrypted-reader regions. Each property walks the collection in order and
 * returns the first region whose runtime type matches exactly, or null when none does.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;

namespace TaldaDor.SecureOutlook
{
    [DebuggerNonUserCode()]
    internal sealed class WindowFormRegionCollection : FormRegionCollectionBase
    {
        internal FormComposer FormComposer
        {
            get
            {
                foreach (var t in this)
                {
                    // An exact type comparison is used, so an instance of a class derived from
                    // FormComposer would not be returned here.
                    if (t.GetType() == typeof(FormComposer))
                        return (FormComposer)t;
                }

                return null;
            }
        }

        internal FormReaderEncryptedEmail FormReaderEncryptedEmail
        {
            get
            {
                foreach (var t in this)
                {
                    if (t.GetType() == typeof(FormReaderEncryptedEmail))
                        return (FormReaderEncryptedEmail)t;
                }

                return null;
            }
        }

        internal FormReaderUnencryptedEmail FormReaderUnencryptedEmail
        {
            get
            {
                foreach (var t in this)
                {
                    if (t.GetType() == typeof(FormReaderUnencryptedEmail))
                        return (FormReaderUnencryptedEmail)t;
                }

                return null;
            }
        }

        /// <summary>
        /// The list goes to the base constructor, and the lookup properties enumerate that base
        /// collection.
        /// </summary>
        public WindowFormRegionCollection(IList<IFormRegion> list)
            : base(list)
        {
        }
    }
}
