/*
 * Full object record that extends the name, id and path reference with an array of path
 * references, permissions, properties, type and a private key hint.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ObjectBase : ObjectReference
    {
        public ObjectReference[] path { get; set; }
        public ObjectPermissions permissions { get; set; }
        public ObjectProperties properties { get; set; }
        public string PrivateKeyHint { get; set; }
        public ObjectType Type { get; set; }
    }
}
