/*
 * Pairs a string id with a long value and gives the pair value equality, as used when template
 * selections are compared.
 */
using System;

namespace TaldaDor.Proxy.Dto.Commons
{
    public class KeyValueLong
    {
        public KeyValueLong()
        {

        }

        public KeyValueLong(string id, long value)
        {
            this.id = id;
            this.value = value;
        }

        public string id { get; set; }
        public long value { get; set; }

        /// <summary>
        /// Hash comes from a tuple of both fields, so pairs that Equals treats as equal hash alike,
        /// and a null id is handled.
        /// </summary>
        public override int GetHashCode()
        {
            Tuple<string, long> t = new Tuple<string, long>(this.id, this.value);
            return t.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool equals = false;
            KeyValueLong other = obj as KeyValueLong;
            if (other != null)
            {
                equals = this.id == other.id && this.value == other.value;
            }

            return equals;
        }

    }
}
