// Stand-in for System.Json: the JSON values the module builds and reads. Parsing and text hand
// on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace System.Json
{
    /// <summary>
    /// The kind of a JSON value.
    /// </summary>
    public enum JsonType
    {
        String,
        Number,
        Object,
        Array,
        Boolean
    }

    /// <summary>
    /// A JSON value: an object, an array or a primitive. Enumerating gives its members by key
    /// (an array's by index).
    /// </summary>
    public abstract class JsonValue : IEnumerable<KeyValuePair<string, JsonValue>>
    {
        /// <summary>
        /// The kind of this value.
        /// </summary>
        public abstract JsonType JsonType { get; }

        /// <summary>
        /// The number of members or items; 0 for a primitive.
        /// </summary>
        public virtual int Count
        {
            // Gives 0 here for a primitive, unlike System.Json, whose JsonValue.Count throws
            // InvalidOperationException for a value that is neither an object nor an array.
            get { return 0; }
        }

        /// <summary>
        /// The member of an object by key.
        /// </summary>
        public virtual JsonValue this[string key]
        {
            get { throw new InvalidOperationException("Not a JSON object."); }
            set { throw new InvalidOperationException("Not a JSON object."); }
        }

        /// <summary>
        /// The item of an array by index.
        /// </summary>
        public virtual JsonValue this[int index]
        {
            get { throw new InvalidOperationException("Not a JSON array."); }
            set { throw new InvalidOperationException("Not a JSON array."); }
        }

        /// <summary>
        /// Whether an object has the key.
        /// </summary>
        public virtual bool ContainsKey(string key)
        {
            // Answers false here for an array or a primitive, unlike System.Json, which throws
            // InvalidOperationException when ContainsKey is called on a value that is not an
            // object.
            return false;
        }

        /// <summary>
        /// Parses JSON text.
        /// </summary>
        public static JsonValue Parse(string jsonString)
        {
            using (JsonDocument document = JsonDocument.Parse(jsonString))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JsonValue FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JsonPrimitive(element.GetString());
                case JsonValueKind.Number:
                    // This stub reads every JSON number as a double, unlike System.Json, which
                    // keeps an integer in an integral type. A large integer therefore loses digits
                    // here: 9007199254740993 parses to 9007199254740992.
                    return new JsonPrimitive(element.GetDouble());
                case JsonValueKind.True:
                    return new JsonPrimitive(true);
                case JsonValueKind.False:
                    return new JsonPrimitive(false);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The value as JSON text.
        /// </summary>
        public override string ToString()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    Write(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        internal abstract void Write(Utf8JsonWriter writer);

        internal static void Write(Utf8JsonWriter writer, JsonValue value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else
            {
                value.Write(writer);
            }
        }

        public virtual IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator JsonValue(string value)
        {
            return new JsonPrimitive(value);
        }

        public static implicit operator JsonValue(double value)
        {
            return new JsonPrimitive(value);
        }

        public static implicit operator JsonValue(int value)
        {
            return new JsonPrimitive(value);
        }

        public static implicit operator JsonValue(bool value)
        {
            return new JsonPrimitive(value);
        }

        public static explicit operator string(JsonValue value)
        {
            return value == null ? null : Convert.ToString(((JsonPrimitive)value).Value, CultureInfo.InvariantCulture);
        }

        public static explicit operator double(JsonValue value)
        {
            return Convert.ToDouble(((JsonPrimitive)value).Value, CultureInfo.InvariantCulture);
        }

        public static explicit operator int(JsonValue value)
        {
            return Convert.ToInt32(((JsonPrimitive)value).Value, CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(JsonValue value)
        {
            return Convert.ToBoolean(((JsonPrimitive)value).Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A JSON object: members by key, in the order added.
    /// </summary>
    public class JsonObject : JsonValue
    {
        /// <summary>
        /// This stub keeps members in the order they were added, and Keys, enumeration and ToString
        /// follow that order. System.Json's JsonObject keeps its members sorted by key, so for keys
        /// added as "b" then "a" the real class writes "a" first.
        /// </summary>
        private readonly List<KeyValuePair<string, JsonValue>> _members = new List<KeyValuePair<string, JsonValue>>();

        public JsonObject(params KeyValuePair<string, JsonValue>[] items)
            : this((IEnumerable<KeyValuePair<string, JsonValue>>)items)
        {
        }

        public JsonObject(IEnumerable<KeyValuePair<string, JsonValue>> items)
        {
            if (items != null)
            {
                foreach (KeyValuePair<string, JsonValue> item in items)
                {
                    Add(item.Key, item.Value);
                }
            }
        }

        public override JsonType JsonType
        {
            get { return JsonType.Object; }
        }

        public override int Count
        {
            get { return _members.Count; }
        }

        /// <summary>
        /// The keys, in the order added.
        /// </summary>
        public ICollection<string> Keys
        {
            get { return _members.ConvertAll(m => m.Key); }
        }

        public override JsonValue this[string key]
        {
            get
            {
                int index = IndexOf(key);
                if (index < 0)
                {
                    throw new KeyNotFoundException(key);
                }
                return _members[index].Value;
            }
            set
            {
                int index = IndexOf(key);
                if (index < 0)
                {
                    _members.Add(new KeyValuePair<string, JsonValue>(key, value));
                }
                else
                {
                    _members[index] = new KeyValuePair<string, JsonValue>(key, value);
                }
            }
        }

        /// <summary>
        /// Adds a member; a key already there is refused.
        /// </summary>
        public void Add(string key, JsonValue value)
        {
            if (IndexOf(key) >= 0)
            {
                throw new ArgumentException("The key is already present: " + key);
            }
            _members.Add(new KeyValuePair<string, JsonValue>(key, value));
        }

        public void Add(KeyValuePair<string, JsonValue> pair)
        {
            Add(pair.Key, pair.Value);
        }

        public override bool ContainsKey(string key)
        {
            return IndexOf(key) >= 0;
        }

        public bool Remove(string key)
        {
            int index = IndexOf(key);
            if (index >= 0)
            {
                _members.RemoveAt(index);
            }
            return index >= 0;
        }

        public bool TryGetValue(string key, out JsonValue value)
        {
            int index = IndexOf(key);
            value = index >= 0 ? _members[index].Value : null;
            return index >= 0;
        }

        private int IndexOf(string key)
        {
            return _members.FindIndex(m => m.Key == key);
        }

        public override IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            return _members.GetEnumerator();
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JsonValue> member in _members)
            {
                writer.WritePropertyName(member.Key);
                Write(writer, member.Value);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// A JSON array.
    /// </summary>
    public class JsonArray : JsonValue, IList<JsonValue>
    {
        private readonly List<JsonValue> _items = new List<JsonValue>();

        public JsonArray(params JsonValue[] items)
        {
            if (items != null)
            {
                _items.AddRange(items);
            }
        }

        public JsonArray(IEnumerable<JsonValue> items)
        {
            _items.AddRange(items);
        }

        public override JsonType JsonType
        {
            get { return JsonType.Array; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public override JsonValue this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public void Add(JsonValue item)
        {
            _items.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool Contains(JsonValue item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(JsonValue[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public int IndexOf(JsonValue item)
        {
            return _items.IndexOf(item);
        }

        public void Insert(int index, JsonValue item)
        {
            _items.Insert(index, item);
        }

        public bool Remove(JsonValue item)
        {
            return _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        /// <summary>
        /// The items keyed by their index, as JsonValue enumerates.
        /// </summary>
        public override IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                yield return new KeyValuePair<string, JsonValue>(i.ToString(CultureInfo.InvariantCulture), _items[i]);
            }
        }

        IEnumerator<JsonValue> IEnumerable<JsonValue>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JsonValue item in _items)
            {
                Write(writer, item);
            }
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// A JSON string, number or boolean. ToString gives its JSON text, so a string comes quoted.
    /// </summary>
    public class JsonPrimitive : JsonValue
    {
        private readonly object _value;
        private readonly JsonType _type;

        public JsonPrimitive(string value)
        {
            _value = value;
            _type = JsonType.String;
        }

        public JsonPrimitive(double value)
        {
            _value = value;
            _type = JsonType.Number;
        }

        public JsonPrimitive(int value)
        {
            _value = value;
            _type = JsonType.Number;
        }

        public JsonPrimitive(long value)
        {
            _value = value;
            _type = JsonType.Number;
        }

        public JsonPrimitive(bool value)
        {
            _value = value;
            _type = JsonType.Boolean;
        }

        public JsonPrimitive(char value)
        {
            _value = value.ToString();
            _type = JsonType.String;
        }

        /// <summary>
        /// A value of a type known only at run time, such as a grid column's header: a number or
        /// boolean is kept as such, anything else as its text (null stays null).
        /// </summary>
        public JsonPrimitive(object value)
        {
            if (value is bool)
            {
                _value = value;
                _type = JsonType.Boolean;
            }
            else if (value is double || value is float || value is int || value is long || value is decimal)
            {
                _value = value;
                _type = JsonType.Number;
            }
            else
            {
                _value = value == null ? null : value.ToString();
                _type = JsonType.String;
            }
        }

        /// <summary>
        /// The value held.
        /// </summary>
        public object Value
        {
            get { return _value; }
        }

        public override JsonType JsonType
        {
            get { return _type; }
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            switch (_type)
            {
                case JsonType.String:
                    if (_value == null)
                    {
                        writer.WriteNullValue();
                    }
                    else
                    {
                        writer.WriteStringValue((string)_value);
                    }
                    break;
                case JsonType.Boolean:
                    writer.WriteBooleanValue((bool)_value);
                    break;
                default:
                    // This stub writes every number through a double, whereas System.Json writes
                    // the held int, long or decimal as its own text. A long or decimal that a
                    // double cannot hold exactly comes out rounded here: a long 9007199254740993
                    // is written as 9007199254740992.
                    writer.WriteNumberValue(Convert.ToDouble(_value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }
}
