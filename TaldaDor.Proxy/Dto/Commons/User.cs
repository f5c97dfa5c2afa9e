/*
 * Basic user identity: id, name and email address.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class User
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
