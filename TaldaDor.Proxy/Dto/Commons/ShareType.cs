/*
 * Share status of an object, with implicit values 0 to 3 in declared order.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public enum ShareType
    {
        NotShared,
        Shared,
        Received,
        SharedInherited
    }
}
