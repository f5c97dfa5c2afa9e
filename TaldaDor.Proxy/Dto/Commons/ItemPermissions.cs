/*
 * Set of yes/no flags, one per action on an item, such as remove, share, download, print, move,
 * copy, rename or upload. Every flag is false until set.
 */
namespace TaldaDor.Proxy.Dto.Commons
{
    public class ItemPermissions
    {
        public bool Remove { get; set; }
        public bool Share { get; set; }
        public bool GetLink { get; set; }
        public bool Facebook { get; set; }
        public bool Download { get; set; }
        public bool Print { get; set; }
        public bool Move { get; set; }
        public bool Copy { get; set; }
        public bool Rename { get; set; }
        public bool View { get; set; }
        public bool Editor { get; set; }
        public bool PrivateKey { get; set; }
        public bool Tagging { get; set; }
        public bool Upload { get; set; }
        public bool HasOffice { get; set; }
    }
}
