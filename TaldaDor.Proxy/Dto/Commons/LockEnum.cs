/*
 * Lock states of an object; values run 0, 1, 2, then CutCopyPaste is 4.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public enum LockEnum
    {
        NotLocked,
        PrivateKey,
        Upload,
        CutCopyPaste = 4
    }
}
