/*
 * Listing reply: the location object and the child objects under it.
 */
using TaldaDor.Proxy.Dto.Commons;
using System.Collections.Generic;

namespace TaldaDor.Proxy.Dto.Response
{
    public class ObjectResponse
    {
        public ObjectBase location { get; set; }
        public List<ObjectChild> childrens { get; set; }
    }
}
