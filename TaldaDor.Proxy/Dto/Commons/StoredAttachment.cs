/*
 * Attachment stored with a message: numeric id, name, private key and hidden flags, item
 * permissions, an integer type, untyped properties and path, and an InProgress list of strings.
 */
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Commons
{
    public class StoredAttachment
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool PrivateKey { get; set; }
        public bool Hidden { get; set; }
        public object Properties { get; set; }
        public ItemPermissions Permissions { get; set; }
        public int Type { get; set; }
        public object[] Path { get; set; }
        public List<string> InProgress { get; set; }
    }
}
