/*
 * Minimal pointer to an object by name, id and full path; base of the richer object records.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ObjectReference
    {
        public string name { get; set; }
        public string id { get; set; }
        public string FullPath { get; set; }
    }
}
