/*
 * Keeps decrypted messages in memory as a most-recently-used list, with the newest or last-read
 * entry at index 0. PutMessage adds a copy at the front and trims entries beyond the size limit,
 * while GetMessage finds an entry by Id and moves it to the front. Both lock on the list itself,
 * so calls from different threads are serialized.
 */
using System;
using System.Collections.Generic;
using TaldaDor.Proxy.Dto.Response;

namespace TaldaDor.SecureOutlook
{
    public class DecryptedMessagesCache
        : IDecryptedMessageCache
    {
        private List<CachedReceivedMessage> _decryptedMessage;
        private int _maxCacheSize;

        public DecryptedMessagesCache(int maxCacheSize)
        {
            this._decryptedMessage = new List<CachedReceivedMessage>();
            this._maxCacheSize = maxCacheSize;
        }

        /// <summary>
        /// Searches the list linearly by Id and moves a hit to the front. For example, with ids [5,
        /// 9, 3], GetMessage(3) finds i = 2 and leaves [3, 5, 9]. Returns null on a miss or on any
        /// exception.
        /// </summary>
        public ReceivedMessage GetMessage(long messageId)
        {
            CachedReceivedMessage result = null;
            try
            {
                lock (_decryptedMessage)
                {
                    int i = 0;
                    foreach (var message in _decryptedMessage)
                    {
                        if (message.Id == messageId)
                        {
                            result = message;
                            break;
                        }
                        i++;
                    }

                    if (result != null)
                    {
                        _decryptedMessage.RemoveAt(i);
                        _decryptedMessage.Insert(0, result);
                    }
                }
            }
            catch (Exception)
            {
                result = null;
            }
            return result;
        }

        public void PutMessage(ReceivedMessage message)
        {
            try
            {
                if (message != null)
                {
                    lock (_decryptedMessage)
                    {
                        CachedReceivedMessage cachedMessage = new CachedReceivedMessage(message);
                        // Caches only messages whose Properties.Expiry is false and ignores the
                        // rest. There is no check on Id, so putting the same message twice leaves
                        // two entries, and GetMessage returns the one nearer the front.
                        if (cachedMessage.Properties.Expiry == false)
                        {
                            _decryptedMessage.Insert(0, cachedMessage);

                            // With a limit of 2 and three entries, the excess is 1 and the last,
                            // least recently used entry is dropped. With a limit of 0, each
                            // inserted message is removed at once.
                            int messagesToRemove = _decryptedMessage.Count - _maxCacheSize;
                            if (messagesToRemove > 0)
                            {
                                _decryptedMessage.RemoveRange(_decryptedMessage.Count - 1, messagesToRemove);
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Applies when Expiry is true and DetailsExpiry is not a date, returning now plus
        /// DetailsExpiry.Value seconds; for example, 3600 gives one hour from now. Returns null
        /// otherwise.
        /// </summary>
        private DateTime? getExpirationTime(ReceivedMessage message)
        {
            DateTime? time = null;
            if (message.Properties.Expiry == true && !message.Properties.DetailsExpiry.IsDate)
            {
                time = DateTime.Now.AddSeconds(message.Properties.DetailsExpiry.Value);
            }
            return time;
        }
    }
}
