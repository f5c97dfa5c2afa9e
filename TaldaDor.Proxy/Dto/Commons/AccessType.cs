/*
 * Plain data holder pairing an access type identifier with its description text.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class AccessType
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
