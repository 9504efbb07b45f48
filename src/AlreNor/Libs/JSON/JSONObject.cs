/*
 * Holds JSON objects and arrays as trees of JSONNode values and prints them back as JSON text.
 * Reads never give null: a missing key or an out-of-range index gives a fresh JSONNull, so callers
 * can chain lookups such as json["a"]["b"] without checks. A null passed to the object setter, to
 * Add or to the array's Add is stored as a JSONNull. ToString on either type builds the text from
 * the ToString of each child.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace AlreNor.Libs.JSON
{
    /// <summary>A JSON object; keys keep the order they were added in.</summary>
    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly OrderedDictionary<string, JSONNode> _items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get => _items.TryGetValue(key, out JSONNode node) ? node : new JSONNull();
            set => _items[key] = value ?? new JSONNull();
        }

        public override JSONNode this[int index] => index >= 0 && index < _items.Count ? _items.GetAt(index).Value : new JSONNull();

        public override int Count => _items.Count;
        public override IEnumerable<string> Keys => _items.Keys;
        public override IEnumerable<JSONNode> Children => _items.Values;

        /// <summary>Adds the key, or replaces its value when it is already there.</summary>
        public override void Add(string aKey, JSONNode aItem) => this[aKey] = aItem;

        public bool Has(string key) => _items.ContainsKey(key);

        /// <summary>
        /// Unlike the getters, a missing key gives null here, not a JSONNull.
        /// </summary>
        public override JSONNode Remove(string key) => _items.Remove(key, out JSONNode node) ? node : null;

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Keys go through JsonConvert.ToString, which quotes and escapes them, so a key a"b is
        /// written as "a\"b"; an empty object prints {}.
        /// </summary>
        public override string ToString() =>
            "{" + string.Join(",", _items.Select(pair => JsonConvert.ToString(pair.Key) + ":" + pair.Value.ToString())) + "}";
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int aIndex] => aIndex >= 0 && aIndex < _items.Count ? _items[aIndex] : new JSONNull();

        public override int Count => _items.Count;
        public override IEnumerable<JSONNode> Children => _items;

        /// <summary>Appends the item; an array has no keys, so the key is not kept.</summary>
        public override void Add(string aKey, JSONNode aItem) => _items.Add(aItem ?? new JSONNull());

        /// <summary>
        /// Unlike the indexer, an index outside the list throws ArgumentOutOfRangeException from
        /// the List instead of giving a JSONNull.
        /// </summary>
        public JSONNode Remove(int aIndex)
        {
            JSONNode node = _items[aIndex];
            _items.RemoveAt(aIndex);
            return node;
        }

        /// <summary>
        /// Only JSONString items count, so a number item whose Value reads the same as the argument
        /// is not a match.
        /// </summary>
        public bool Contains(string value) => _items.Any(item => item is JSONString && item.Value == value);

        public IEnumerator<JSONNode> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "[" + string.Join(",", _items) + "]";
    }
}
