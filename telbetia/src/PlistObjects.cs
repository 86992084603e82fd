/*
 * Models a property-list tree in memory. PlistDocument wraps a root PlistDictionary. Dictionaries
 * keep their keys in insertion order alongside a lookup table, arrays keep items in a list, and
 * PlistValue<T> wraps a single scalar with value equality. PlistData copies a slice of a byte
 * buffer, and PlistUid reuses that storage. PlistObject is the shared base type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace telbetia
{
    abstract class PlistObject
    {
    }
    sealed class PlistDocument
    {
        private PlistDictionary root;

        public PlistDocument(PlistDictionary root)
        {
            this.root = root;
        }
        public PlistDictionary GetRoot()
        {
            return root;
        }
    }
    sealed class PlistDictionary : PlistObject
    {
        /// <summary>
        /// The keys list records insertion order beside the lookup table. Only the indexer setter
        /// changes them, and it updates both together.
        /// </summary>
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, PlistObject> values = new Dictionary<string, PlistObject>();

        public PlistObject this[string key]
        {
            get
            {
                PlistObject value;
                return values.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                // Reassigning an existing key replaces its value but keeps its first position, so
                // the count stays the same.
                if (!values.ContainsKey(key))
                {
                    keys.Add(key);
                }
                values[key] = value;
            }
        }
        public List<string> GetKeys()
        {
            return new List<string>(keys);
        }
        public int GetCount()
        {
            return keys.Count;
        }
    }
    sealed class PlistArray : PlistObject, IEnumerable<PlistObject>
    {
        private readonly List<PlistObject> items = new List<PlistObject>();

        public PlistObject this[int index]
        {
            get
            {
                return items[index];
            }
        }
        public void Add(PlistObject item)
        {
            items.Add(item);
        }
        public int GetCount()
        {
            return items.Count;
        }
        public IEnumerator<PlistObject> GetEnumerator()
        {
            return items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
    sealed class PlistValue<T> : PlistObject
    {
        private T value;

        public PlistValue(T value)
        {
            this.value = value;
        }
        public T GetValue()
        {
            return value;
        }
        public override bool Equals(object obj)
        {
            PlistValue<T> other = obj as PlistValue<T>;
            // Both sides need the same T, so a PlistValue<int> of 1 is not equal to a
            // PlistValue<long> of 1.
            return other != null && EqualityComparer<T>.Default.Equals(value, other.value);
        }
        public override int GetHashCode()
        {
            return EqualityComparer<T>.Default.GetHashCode(value);
        }
        public override string ToString()
        {
            return Convert.ToString(value);
        }
    }
    sealed class PlistNull : PlistObject
    {
    }
    class PlistData : PlistObject
    {
        private byte[] bytes;

        public PlistData(byte[] data, long offset, int count)
        {
            // Copies count bytes starting at offset, so later changes to data don't reach this
            // node. For example, offset 5 and count 32 over a 40-byte buffer keeps bytes 5 to 36.
            // A slice out of range throws from Array.Copy.
            bytes = new byte[count];
            Array.Copy(data, offset, bytes, 0, count);
        }
        public byte[] GetBytes()
        {
            return bytes;
        }
    }
    sealed class PlistUid : PlistData
    {
        public PlistUid(byte[] data, long offset, int count) : base(data, offset, count)
        {
        }
    }
}
