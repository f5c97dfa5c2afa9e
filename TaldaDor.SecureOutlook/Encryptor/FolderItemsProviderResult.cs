/*
 * Holds one batch of folder items with its status. Childs starts as an empty list and Item as
 * null, and the remaining properties report success, errors and the personal key flags.
 */
using System.Collections.Generic;


namespace TaldaDor.SecureOutlook.Encryptor
{
    public class FolderItemsProviderResult
    {
        public FolderItemsProviderResult()
        {
            Item = null;
            Childs = new List<FolderItem>();
        }

        public bool FirstSet { get; set; }

        public List<FolderItem> Childs { get; set; }

        public FolderItem Item { get; set; }

        public bool Success { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public bool HasPersonalKey { get; set; }

        public bool RequirePersonalKey { get; set; }
    }
}
