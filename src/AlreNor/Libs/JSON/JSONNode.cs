/*
 * Wraps Newtonsoft.Json's token reader in a small node tree. Parse reads the text into JTokens,
 * and FromToken turns each one into a JSONObject, JSONArray, JSONNumber, JSONBool, JSONNull or
 * JSONString. JSONNode supplies defaults so callers can index and convert without checks: a
 * missing key or index reads as a fresh JSONNull, and the As properties and implicit conversions
 * fall back to null, 0 or false. Equality treats null and JSONNull as the same, compares value
 * nodes by their JSON text and compares objects and arrays by reference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlreNor.Libs.JSON
{
    /// <summary>
    /// A JSON value. Reading a key or index that is not there gives a JSONNull node, which compares
    /// equal to null, converts to null/0/false and whose AsArray/AsObject are null.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            // Each missing read makes a new JSONNull, and writing a key throws on any node whose
            // type does not override the setter.
            get => new JSONNull();
            set => throw new InvalidOperationException(GetType().Name + " has no keys");
        }

        public virtual JSONNode this[int index] => new JSONNull();

        public virtual int Count => 0;

        /// <summary>The text of a value node (null for null); the JSON text of an object or array.</summary>
        public virtual string Value => ToString();

        public virtual IEnumerable<string> Keys => Enumerable.Empty<string>();

        public virtual IEnumerable<JSONNode> Children => Enumerable.Empty<JSONNode>();

        public virtual void Add(string key, JSONNode item) => throw new InvalidOperationException(GetType().Name + " has no children");

        public virtual void Add(JSONNode item) => Add(null, item);

        public virtual JSONNode Remove(string key) => null;


        public JSONArray AsArray => this as JSONArray;
        public JSONObject AsObject => this as JSONObject;
        public string AsString => Value;
        public virtual double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        /// <summary>
        /// An integer parse is tried first, and otherwise AsDouble is truncated: "42" gives 42,
        /// "3.7" gives 3, and text that is not a number gives 0.
        /// </summary>
        public int AsInt => int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (int)AsDouble;
        public long AsLong => long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l) ? l : (long)AsDouble;
        /// <summary>
        /// Text other than "true" or "false" counts as true when non-empty, so "no" is true and an
        /// empty string is false.
        /// </summary>
        public virtual bool AsBool => bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value);

        /// <summary>Compact JSON text.</summary>
        public abstract override string ToString();

        public static JSONNode Parse(string aJSON)
        {
            // DateParseHandling.None keeps date-like strings as strings instead of turning them
            // into date tokens.
            using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return FromToken(JToken.ReadFrom(reader));
        }

        private static JSONNode FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JSONObject();
                    foreach (var property in ((JObject)token).Properties()) obj.Add(property.Name, FromToken(property.Value));
                    return obj;
                case JTokenType.Array:
                    var array = new JSONArray();
                    foreach (var item in token) array.Add(FromToken(item));
                    return array;
                case JTokenType.Integer:
                // Integers and floats alike become a double, which is exact for whole numbers only
                // up to 2^53.
                case JTokenType.Float: return new JSONNumber((double)token);
                case JTokenType.Boolean: return new JSONBool((bool)token);
                case JTokenType.Null:
                case JTokenType.Undefined: return new JSONNull();
                // Strings, and any other token kind, are read as their text.
                default: return new JSONString((string)token);
            }
        }

        private bool IsNull => this is JSONNull;

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            // A C# null and a JSONNull count as equal, so node["missing"] == null is true; when
            // neither side is null, Equals decides.
            bool aNull = a is null || a.IsNull, bNull = b is null || (b is JSONNode n && n.IsNull);
            return aNull || bNull ? aNull && bNull : a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        /// <summary>Objects and arrays are equal only to themselves; value nodes by value.</summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (this is JSONObject || this is JSONArray) return false;
            if (obj is JSONNode node) return !(node is JSONObject || node is JSONArray) && ToString() == node.ToString();
            // Against a plain string the node's Value is compared, so JSONNumber 5 equals "5",
            // while JSONString "5" and JSONNumber 5 differ because only the string's JSON text has
            // quotes.
            return obj is string s && Value == s;
        }

        /// <summary>
        /// Hashes follow Equals: by reference for objects and arrays, by JSON text for value nodes.
        /// </summary>
        public override int GetHashCode() => this is JSONObject || this is JSONArray ? base.GetHashCode() : ToString().GetHashCode();

        public static implicit operator JSONNode(string s) => s == null ? new JSONNull() : new JSONString(s);
        public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
        public static implicit operator JSONNode(int n) => new JSONNumber(n);
        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator JSONNode(long n) => new JSONNumber(n);
        public static implicit operator JSONNode(double n) => new JSONNumber(n);
        public static implicit operator double(JSONNode d) => d == null ? 0 : d.AsDouble;
        public static implicit operator JSONNode(bool b) => new JSONBool(b);
        /// <summary>
        /// The != here is the overloaded operator, so a JSONNull converts to false.
        /// </summary>
        public static implicit operator bool(JSONNode d) => d != null && d.AsBool;
    }

    public class JSONString : JSONNode
    {
        private readonly string _value;
        public JSONString(string value) => _value = value;
        public override string Value => _value;
        /// <summary>
        /// JsonConvert.ToString quotes and escapes the text.
        /// </summary>
        public override string ToString() => JsonConvert.ToString(_value);
    }

    public class JSONNumber : JSONNode
    {
        private readonly double _value;
        public JSONNumber(double value) => _value = value;
        public override double AsDouble => _value;
        public override bool AsBool => _value != 0;
        /// <summary>
        /// Whole numbers below 1e15 in size print with no decimal part, e.g. 3.0 as "3", and all
        /// other numbers use round-trip format, e.g. 0.1 as "0.1"; Value and AsString give this
        /// same text.
        /// </summary>
        public override string ToString() => Math.Floor(_value) == _value && Math.Abs(_value) < 1e15
            ? ((long)_value).ToString(CultureInfo.InvariantCulture)
            : _value.ToString("R", CultureInfo.InvariantCulture);
    }

    public class JSONBool : JSONNode
    {
        private readonly bool _value;
        public JSONBool(bool value) => _value = value;
        public override bool AsBool => _value;
        public override string ToString() => _value ? "true" : "false";
    }

    /// <summary>A JSON null, and what a missing key or index reads as.</summary>
    public class JSONNull : JSONNode
    {
        /// <summary>
        /// A null Value makes the parses in AsDouble and AsInt fail, so both give 0.
        /// </summary>
        public override string Value => null;
        public override bool AsBool => false;
        public override string ToString() => "null";
    }

    /// <summary>Two names for one parser.</summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
    }
}
