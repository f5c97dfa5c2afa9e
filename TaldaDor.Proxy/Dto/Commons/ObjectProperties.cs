/*
 * Descriptive state of an object: favorite and opened flags, last update as text and ticks, lock
 * state, owner, share details, size, tags and a thumbnail flag.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ObjectProperties
    {
        public bool Bbz { get; set; }
        public bool Favorite { get; set; }
        public string LastUpdateText { get; set; }
        public long LastUpdateTicks { get; set; }
        public LockEnum Lock { get; set; }
        public bool Opened { get; set; }
        public OwnerData Owner { get; set; }
        public ShareData Share { get; set; }
        public long Size { get; set; }
        public string Tags { get; set; }
        public bool Thumbnail { get; set; }
    }
}
