/*
 * Query for an object listing, with paging bounds, size and date ranges, search text and type
 * filters.
 */
namespace TaldaDor.Proxy.Dto.Request
{
    public class ObjectsRequest
    {
        /// <summary>
        /// ObjectType defaults to PersonalObjects, ListType to "0" and ParentId to "-1000".
        /// SearchFileType stays All (0), numbers stay 0 and the other strings stay null.
        /// </summary>
        public ObjectsRequest()
        {
            ObjectType = ObjectTypeSearchRequest.PersonalObjects;
            ListType = "0";
            ParentId = "-1000";
        }

        public ObjectTypeSearchRequest ObjectType { get; set; }
        public FileTypeSearchRequest SearchFileType { get; set; }
        public string ParentId { get; set; }
        public string ListType { get; set; }
        public int PagingStart { get; set; }
        public int PagingEnd { get; set; }
        public string PersonalKey { get; set; }
        public long MinSize { get; set; }
        public long MaxSize { get; set; }
        public long StartDate { get; set; }
        public long EndDate { get; set; }
        public string SearchType { get; set; }
        public string SearchText { get; set; }
        public string List { get; set; }
        public bool TabClassifiedAside { get; set; }
    }
}
