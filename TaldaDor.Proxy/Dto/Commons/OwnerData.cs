/*
 * Owner of an object: id, name and user name.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class OwnerData
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
    }
}
