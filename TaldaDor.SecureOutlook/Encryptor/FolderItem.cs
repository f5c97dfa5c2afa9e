/*
 * Holds one entry of a folder listing, sorts a bindable list of such entries on request, and
 * identifies an entry by its three id strings. FolderItem exposes two computed views, ComposedName
 * and Reference, and both are rebuilt on every read. When a bound control asks FolderItemListModel
 * to sort, it stores the property and direction and picks a comparison by the property's name. It
 * then refills itself with a sorted copy and raises one Reset notification. FolderItemReference
 * equality and hashing use only ItemId, TabId and TagId.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace TaldaDor.SecureOutlook.Encryptor
{
    public class FolderItem
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
        public int ItemType { get; set; }
        public string ItemId { get; set; }
        public string TabId { get; set; }
        public string TagId { get; set; }
        public bool HasPersonalKey { get; set; }
        public bool IsFolder { get; set; }
        public long Size { get; set; }
        public DateTime Date { get; set; }

        /// <summary>
        /// A new struct is built on each read from Name, ItemType and HasPersonalKey. The property
        /// name "ComposedName" is also the key that getComparisionMethod matches to choose name
        /// sorting.
        /// </summary>
        public ItemComposedName ComposedName
        {
            get { return getComposedName(); }
        }

        public FolderItemReference Reference
        {
            get
            {
                // A new object is returned on each call, so two reads are equal by Equals but are
                // not the same instance. PersonalKeyHint is left null because this constructor
                // does not set it.
                return new FolderItemReference(ItemId, TabId, TagId, HasPersonalKey);
            }
        }

        public struct ItemComposedName
        {
            public string ItemName { get; set; }
            public int ItemType { get; set; }
            public bool PersonalKey { get; set; }
        }

        private ItemComposedName getComposedName()
        {
            return new ItemComposedName()
            {
                ItemName = this.Name,
                ItemType = this.ItemType,
                PersonalKey = this.HasPersonalKey
            };
        }
    }

    public class FolderItemListModel : BindingList<FolderItem>
    {
        /// <summary>
        /// Stays null until the first ApplySortCore call; getComparisionMethod reads its Name, so
        /// it must be set before that method runs.
        /// </summary>
        private PropertyDescriptor _sortProperty;
        private ListSortDirection _sortDirection;

        public FolderItemListModel()
            : base()
        {
        }

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get
            {
                return this._sortProperty;
            }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get
            {
                return _sortDirection;
            }
        }

        /// <summary>
        /// Reports the list as sorted at all times, including before any ApplySortCore call.
        /// </summary>
        protected override bool IsSortedCore
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each Add goes through the BindingList, so it can raise its own ListChanged event before
        /// the final Reset sent by ApplySortCore.
        /// </summary>
        private void ResetItems(List<FolderItem> items)
        {
            base.ClearItems();
            for (int i = 0; i < items.Count; i++)
            {
                this.Add(items[i]);
            }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Both fields must be stored before getComparisionMethod runs, because that method
            // reads them rather than the arguments.
            _sortProperty = prop;
            _sortDirection = direction;

            // The copy is needed because ResetItems clears Items, which would otherwise empty the
            // list being sorted.
            List<FolderItem> itemsList = new List<FolderItem>(this.Items);

            Comparison<FolderItem> comparisionMethod = getComparisionMethod();
            itemsList.Sort(comparisionMethod);

            ResetItems(itemsList);

            // A single Reset tells bound controls to redraw the whole list instead of tracking
            // each moved row.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        /// <summary>
        /// Any property name other than the four listed falls back to the name comparison in the
        /// same direction.
        /// </summary>
        private Comparison<FolderItem> getComparisionMethod()
        {
            if (_sortDirection == ListSortDirection.Ascending)
            {
                switch (_sortProperty.Name)
                {
                    case "ComposedName":
                        return new Comparison<FolderItem>(comparisionComposedNameAscending);
                    case "Date":
                        return new Comparison<FolderItem>(comparisionDateAscending);
                    case "ItemType":
                        return new Comparison<FolderItem>(comparisionTypeAscending);
                    case "Size":
                        return new Comparison<FolderItem>(comparisionSizeAscending);
                    default:
                        return new Comparison<FolderItem>(comparisionComposedNameAscending);
                }
            }
            else
            {
                switch (_sortProperty.Name)
                {
                    case "ComposedName":
                        return new Comparison<FolderItem>(comparisionComposedNameDescending);
                    case "Date":
                        return new Comparison<FolderItem>(comparisionDateDescending);
                    case "ItemType":
                        return new Comparison<FolderItem>(comparisionTypeDescending);
                    case "Size":
                        return new Comparison<FolderItem>(comparisionSizeDescending);
                    default:
                        return new Comparison<FolderItem>(comparisionComposedNameDescending);
                }
            }
        }

        #region Comparison methods

        private int comparisionDateAscending(FolderItem x, FolderItem y)
        {
            return (x.Date.CompareTo(y.Date));
        }

        /// <summary>
        /// Prefixing "0" for folders and "1" for files puts folders first. For example, a folder
        /// named Zeta gives "0Zeta" and a file named Alpha gives "1Alpha", and "0Zeta" sorts before
        /// "1Alpha".
        /// </summary>
        private int comparisionComposedNameAscending(FolderItem x, FolderItem y)
        {
            string n1 = x.IsFolder ? "0" + x.Name : "1" + x.Name;
            string n2 = y.IsFolder ? "0" + y.Name : "1" + y.Name;
            return n1.CompareTo(n2);
        }

        private int comparisionSizeAscending(FolderItem x, FolderItem y)
        {
            return (x.Size.CompareTo(y.Size));
        }

        private int comparisionTypeAscending(FolderItem x, FolderItem y)
        {
            return (x.ItemType.CompareTo(y.ItemType));
        }

        /// <summary>
        /// The descending comparisons swap the operands instead of negating the result.
        /// </summary>
        private int comparisionDateDescending(FolderItem x, FolderItem y)
        {
            return (y.Date.CompareTo(x.Date));
        }

        /// <summary>
        /// The prefixes are flipped and the operands swapped, so folders still come first while
        /// names reverse. For folder Zeta (x) against file Alpha (y), n1 is "1Zeta" and n2 is
        /// "0Alpha". "0Alpha".CompareTo("1Zeta") is negative, so the folder sorts first.
        /// </summary>
        private int comparisionComposedNameDescending(FolderItem x, FolderItem y)
        {
            string n1 = x.IsFolder ? "1" + x.Name : "0" + x.Name;
            string n2 = y.IsFolder ? "1" + y.Name : "0" + y.Name;
            return n2.CompareTo(n1);
        }

        private int comparisionSizeDescending(FolderItem x, FolderItem y)
        {
            return (y.Size.CompareTo(x.Size));
        }

        private int comparisionTypeDescending(FolderItem x, FolderItem y)
        {
            return (y.ItemType.CompareTo(x.ItemType));
        }

        #endregion
    }

    public class FolderItemReference
    {
        public FolderItemReference(string id, string tab, string tag, bool hasPersonalKey = false)
        {
            ItemId = id;
            TabId = tab;
            TagId = tag;
            HasPersonalKey = hasPersonalKey;
        }

        public FolderItemReference()
        {
            // A parameterless instance has the id "-1000" with empty tab and tag. It is equal to
            // any other instance with those same three values.
            ItemId = "-1000";
            TagId = string.Empty;
            TabId = string.Empty;
            HasPersonalKey = false;
            PersonalKeyHint = null;
        }

        public string ItemId { get; set; }
        public string TabId { get; set; }
        public string TagId { get; set; }
        public bool HasPersonalKey { get; set; }
        public string PersonalKeyHint { get; set; }

        /// <summary>
        /// HasPersonalKey and PersonalKeyHint are ignored, so two references that differ only in
        /// key data are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retorno = false;
            if (obj is FolderItemReference)
            {
                FolderItemReference item = (FolderItemReference)obj;
                retorno = (this.ItemId == item.ItemId && this.TabId == item.TabId && this.TagId == item.TagId);
            }
            return retorno;
        }

        public override int GetHashCode()
        {
            // Null parts count as empty before concatenation, so equal references always hash
            // alike. Splits such as ("ab","c") and ("a","bc") share a hash, but Equals still tells
            // them apart.
            return ((ItemId != null ? ItemId : "") + (TabId != null ? TabId : "") + (TagId != null ? TagId : "")).GetHashCode();
        }
    }
}
