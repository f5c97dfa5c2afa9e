/*
 * Mail body record that IDataAccess looks up by entry id and store id.
 */
namespace TaldaDor.SecureOutlook 
{
    public class DecryptedEmail 
    {
        public string EntryId { get; set; }
        public string Body { get; set; }
        public string StoreId { get; set; }
    }
}
