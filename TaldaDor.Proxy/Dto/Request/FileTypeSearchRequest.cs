/*
 * File type filter for searches; All is value 0 and so the default.
 */
namespace TaldaDor.Proxy.Dto.Request
{
    public enum FileTypeSearchRequest
    {
        All,
        Images,
        Docs,
        Multimedia
    }
}
