/*
 * Scope choices for an object listing or search, with implicit values 0 to 6.
 */
namespace TaldaDor.Proxy.Dto.Request
{
    public enum ObjectTypeSearchRequest
    {
        AllDalvovioObject,
        ObjectReceivedShared,
        ObjectShared,
        PersonalObjects,
        RecycleBin,
        PrivateKeyObject,
        Favorites
    }
}
