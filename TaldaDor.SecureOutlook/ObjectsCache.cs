/*
 * Keeps up to a maximum number of objects in a list ordered most recent first. New keys are
 * inserted at the head and the tail is trimmed after each put, so the oldest entries drop out
 * first. When moving to the head is enabled, hits from GetItem and re-puts of an existing key are
 * also moved to the head, which makes eviction least recently used. Keys for PutItem come from the
 * extractor delegate, and every lookup is a linear scan using the key's Equals.
 */
using System.Linq;

namespace TaldaDor.SecureOutlook
{

    public class ObjectsCache<T, K> where T : class
    {
       
        /// <summary>
        /// The flag controls reordering on both GetItem and PutItem. With false, the order reflects
        /// only first insertion.
        /// </summary>
        public ObjectsCache(ObjectCacheKeyExtractor<K,T> extractor, int maxCacheSize, bool enableMoveToHeadLastUsedItem = true)
        {
            _contents = new System.Collections.Generic.List<CacheItem<T, K>>();
            _maxSize = maxCacheSize;
            _keyExtractor = extractor;
            _moveToHeadLastUsedItem = enableMoveToHeadLastUsedItem;
        }

        public int Size
        {
            get
            {
                return _contents.Count;
            }
        }

        /// <summary>
        /// Setting a smaller value does not trim at once; extra entries are removed on the next
        /// put.
        /// </summary>
        public int MaxSize
        {
            get
            {
                return _maxSize;
            }
            set
            {
                _maxSize = value;
            }
        }

        public void PutItem(T obj)
        {
            this.putItemByKey(this._keyExtractor(obj), obj, _maxSize, _moveToHeadLastUsedItem);
        }

        /// <summary>
        /// Returns null when the key is absent, since T is a reference type.
        /// </summary>
        public T GetItem(K key)
        {
            CacheItem<T, K> cachedItem = this.getItemByKey(key, _moveToHeadLastUsedItem);
            if (cachedItem != null)
            {
                return cachedItem.Object;
            }
            return default(T);
        }

        /// <summary>
        /// Removal never reorders the remaining entries.
        /// </summary>
        public bool RemoveItemByKey(K key)
        {
            CacheItem<T, K> item = getItemByKey(key, false);
            if (item != null)
            {
                _contents.Remove(item);
                return true;
            }
            return false;
        }

        private CacheItem<T, K> getItemByKey(K key, bool moveToHeadLastUsedItem = true)
        {
            CacheItem<T, K> cachedItem = this._contents.Where(x => x.Key.Equals(key)).FirstOrDefault();
            if(cachedItem!=null && moveToHeadLastUsedItem)
            {
                this.moveLastUsedItem(cachedItem);
            }
            return cachedItem;
        }

        /// <summary>
        /// The trim limit comes from the argument, not from MaxSize. Null keys or objects throw,
        /// which keeps stored keys non-null for the Equals calls. An existing key has its object
        /// replaced in place. For example, with maxSize 2 and contents [B,A], putting C gives
        /// [C,B,A] and then A is removed. With maxSize 0 or less, every entry is removed, including
        /// the one just added.
        /// </summary>
        public void putItemByKey(K key, T obj, int maxSize, bool moveToHeadLastUsedItem = true)
        {
            if (key == null || obj == null)
                throw new System.ArgumentNullException("Non sono ammessi oggetti e chiavi nulli");
            CacheItem<T, K> cachedItem = _contents.Where(x => x.Key.Equals(key)).FirstOrDefault();
            if (cachedItem != null)
            {
                cachedItem.Object = obj;
                if (moveToHeadLastUsedItem)
                    this.moveLastUsedItem(cachedItem);
            }
            else
            {
                cachedItem = new CacheItem<T, K>(key,obj);
                _contents.Insert(0, cachedItem);
            }
            while(_contents.Count > maxSize)
            {
                _contents.RemoveAt(_contents.Count - 1);
            }
        }

        private void moveLastUsedItem(CacheItem<T,K> item)
        {
            _contents.Remove(item);
            _contents.Insert(0, item);
        }

        private int _maxSize;
        private System.Collections.Generic.List<CacheItem<T, K>> _contents;
        private ObjectCacheKeyExtractor<K,T> _keyExtractor;
        private bool _moveToHeadLastUsedItem;

        private class CacheItem<TObj,TKey>
        {
            public TObj Object;
            public TKey Key;
            public CacheItem(TKey key,TObj obj)
            {
                Object = obj;
                Key = key;
            }
        }
    }
    public delegate K ObjectCacheKeyExtractor<K, T>(T obj);

}
