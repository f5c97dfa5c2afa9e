/*
 * Object record as listed under a parent, adding a privateKey flag.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ObjectChild: ObjectBase
    {
        public bool privateKey { get; set; }

    }
}
