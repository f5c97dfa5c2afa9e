namespace TaldaDor.SecureOutlook
{
    /// <summary>
    /// Hands the context of an item over from the code that opens it to the form region that shows
    /// it. Items not saved yet have no entry id, so they share the empty key.
    /// </summary>
    public static class SwapContexts
    {
        private static object _objLock = new object();
        private static ObjectsCache<MailItemSwapContext, string> _contexts = new ObjectsCache<MailItemSwapContext, string>(null, 50);
        private static string _parentEntryId;
        private static string _parentStoreId;

        public static MailItemSwapContext CreateContext(string mailEntryId, bool outgoing)
        {
            MailItemSwapContext context = new MailItemSwapContext { OutgoingMessage = outgoing, ReceivedMessage = !outgoing };
            lock (_objLock)
            {
                _contexts.putItemByKey(mailEntryId ?? string.Empty, context, _contexts.MaxSize);
            }
            return context;
        }

        /// <summary>
        /// Removes and returns the context of the item, a new one when none was created. A parent
        /// assigned meanwhile goes to the next item that is not a received one.
        /// </summary>
        public static MailItemSwapContext ExtractContext(string mailEntryId)
        {
            lock (_objLock)
            {
                string key = mailEntryId ?? string.Empty;
                MailItemSwapContext context = _contexts.GetItem(key) ?? new MailItemSwapContext();
                _contexts.RemoveItemByKey(key);
                if (!context.ReceivedMessage && _parentEntryId != null)
                {
                    context.ParentEmailEntryId = _parentEntryId;
                    context.ParentEmailStoreId = _parentStoreId;
                    _parentEntryId = _parentStoreId = null;
                }
                return context;
            }
        }

        public static void AssignEmailParent(string parentEntryId, string parentStoreId)
        {
            lock (_objLock)
            {
                _parentEntryId = parentEntryId;
                _parentStoreId = parentStoreId;
            }
        }
    }
}
