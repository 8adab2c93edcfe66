/*
 * A small JSON tree model with a writer and a recursive-descent parser. JSONNode's defaults return
 * null or nothing for lookups on the wrong kind of node and throw on writes. Each subclass
 * overrides only what it holds: objects and arrays hold children, while strings, numbers, booleans
 * and null hold a value. WriteTo appends compact text with no whitespace, and ToString wraps it.
 * JSON.Parse moves one position index through the text by ref across ParseValue, ParseString and
 * Expect. It throws a BGException with that position when the text is malformed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Minimal JSON tree: objects, arrays, strings, numbers, booleans and null.
    /// A node converts to string implicitly (its value; null for a missing node).
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// Child of an object (null if missing or not an object)
        /// </summary>
        public virtual JSONNode this[string key]
        {
            // Only JSONObject overrides this; on other nodes a read gives null and a write throws.
            get => null;
            set => throw new BGException("JSON node is not an object");
        }

        /// <summary>
        /// Item of an array (null if out of range or not an array)
        /// </summary>
        public virtual JSONNode this[int index]
        {
            // Only JSONArray overrides this, with the same read-null, write-throws default.
            get => null;
            set => throw new BGException("JSON node is not an array");
        }

        public virtual IEnumerable<JSONNode> Children => Array.Empty<JSONNode>();

        public virtual int Count => 0;

        /// <summary>
        /// String value (numbers and booleans in invariant form)
        /// </summary>
        public virtual string Value => null;

        public virtual bool IsNull => false;

        /// <summary>
        /// A missing node and a JSONNull both give null. A number gives its source text, and a
        /// boolean gives "true" or "false".
        /// </summary>
        public static implicit operator string(JSONNode node) => node == null ? null : node.Value;

        /// <summary>
        /// A null string becomes JSONNull, so it is written as null rather than as an empty string.
        /// </summary>
        public static implicit operator JSONNode(string value) => value == null ? (JSONNode) new JSONNull() : new JSONString(value);

        public abstract void WriteTo(StringBuilder builder);

        /// <summary>
        /// Returns JSON text, not the value. JSONString("a").ToString() gives "\"a\"" with quotes;
        /// use Value or the string conversion to get the raw value.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        internal static void WriteString(StringBuilder builder, string value)
        {
            builder.Append('"');
            foreach (var c in value)
                switch (c)
                {
                    case '"':
                        builder.Append("\\\"");
                        break;
                    case '\\':
                        builder.Append("\\\\");
                        break;
                    case '\n':
                        builder.Append("\\n");
                        break;
                    case '\r':
                        builder.Append("\\r");
                        break;
                    case '\t':
                        builder.Append("\\t");
                        break;
                    default:
                        if (c < 0x20) builder.Append("\\u").Append(((int) c).ToString("x4"));
                        else builder.Append(c);
                        break;
                }

            builder.Append('"');
        }
    }

    public class JSONObject : JSONNode
    {
        /// <summary>
        /// A list rather than a dictionary keeps properties in insertion order for writing; lookups
        /// are linear.
        /// </summary>
        private readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string key]
        {
            get
            {
                foreach (var pair in pairs)
                    if (pair.Key == key)
                        return pair.Value;
                return null;
            }
            set
            {
                // An existing key is replaced in place and keeps its position. When parsed text
                // repeats a key, the last value wins at the first key's position.
                for (var i = 0; i < pairs.Count; i++)
                    if (pairs[i].Key == key)
                    {
                        pairs[i] = new KeyValuePair<string, JSONNode>(key, value ?? new JSONNull());
                        return;
                    }

                pairs.Add(new KeyValuePair<string, JSONNode>(key, value ?? new JSONNull()));
            }
        }

        /// <summary>
        /// Exposes the live list in order, duplicates impossible because the setter replaces.
        /// </summary>
        public IEnumerable<KeyValuePair<string, JSONNode>> Pairs => pairs;

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (var pair in pairs) yield return pair.Value;
            }
        }

        public override int Count => pairs.Count;

        public override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            for (var i = 0; i < pairs.Count; i++)
            {
                if (i > 0) builder.Append(',');
                WriteString(builder, pairs[i].Key);
                builder.Append(':');
                pairs[i].Value.WriteTo(builder);
            }

            builder.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            // Reads past the end give null. Writes go to List, which throws
            // ArgumentOutOfRangeException for a bad index.
            get => index >= 0 && index < items.Count ? items[index] : null;
            set => items[index] = value ?? new JSONNull();
        }

        /// <summary>
        /// Null items are stored as JSONNull, so WriteTo never meets a null item.
        /// </summary>
        public void Add(JSONNode node) => items.Add(node ?? new JSONNull());

        public override IEnumerable<JSONNode> Children => items;

        public override int Count => items.Count;

        public override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (var i = 0; i < items.Count; i++)
            {
                if (i > 0) builder.Append(',');
                items[i].WriteTo(builder);
            }

            builder.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string value;

        public JSONString(string value)
        {
            this.value = value;
        }

        public override string Value => value;

        public override void WriteTo(StringBuilder builder) => WriteString(builder, value);
    }

    public class JSONNumber : JSONNode
    {
        /// <summary>
        /// The number is kept as text, so parsed input such as 1.50 is written back unchanged.
        /// </summary>
        private readonly string value;

        public JSONNumber(string value)
        {
            this.value = value;
        }

        public JSONNumber(double value)
        {
            // "R" with the invariant culture gives text that parses back to the same double, for
            // example 1 gives "1" and 0.1 gives "0.1".
            this.value = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public override string Value => value;

        /// <summary>
        /// Parsed again on each access.
        /// </summary>
        public double AsDouble => double.Parse(value, CultureInfo.InvariantCulture);

        public override void WriteTo(StringBuilder builder) => builder.Append(value);
    }

    public class JSONBool : JSONNode
    {
        public readonly bool Bool;

        public JSONBool(bool value)
        {
            Bool = value;
        }

        public override string Value => Bool ? "true" : "false";

        public override void WriteTo(StringBuilder builder) => builder.Append(Value);
    }

    public class JSONNull : JSONNode
    {
        /// <summary>
        /// Only JSONNull reports true; its Value stays null, like a missing node.
        /// </summary>
        public override bool IsNull => true;

        public override void WriteTo(StringBuilder builder) => builder.Append("null");
    }

    /// <summary>
    /// JSON parser
    /// </summary>
    public static class JSON
    {
        /// <summary>
        /// Tree of the JSON text (throws BGException on malformed text)
        /// </summary>
        public static JSONNode Parse(string text)
        {
            if (text == null) throw new BGException("Can not parse JSON: text is null");
            var position = 0;
            var node = ParseValue(text, ref position);
            SkipWhitespace(text, ref position);
            // The text must hold exactly one value. Trailing whitespace is allowed, but "1 2"
            // fails at position 2.
            if (position != text.Length) throw Error(text, position, "unexpected text after the value");
            return node;
        }

        private static BGException Error(string text, int position, string message) => new BGException("Can not parse JSON at position $: $", position, message);

        private static void SkipWhitespace(string text, ref int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
        }

        private static JSONNode ParseValue(string text, ref int position)
        {
            SkipWhitespace(text, ref position);
            if (position >= text.Length) throw Error(text, position, "value expected");
            var c = text[position];
            switch (c)
            {
                case '{':
                {
                    position++;
                    var obj = new JSONObject();
                    SkipWhitespace(text, ref position);
                    // An empty object is handled here so that the loop below can always expect a
                    // property name.
                    if (position < text.Length && text[position] == '}')
                    {
                        position++;
                        return obj;
                    }

                    while (true)
                    {
                        SkipWhitespace(text, ref position);
                        // Property names must be quoted. After a comma this check also rejects a
                        // trailing comma, as in {"a":1,}.
                        if (position >= text.Length || text[position] != '"') throw Error(text, position, "property name expected");
                        var key = ParseString(text, ref position);
                        SkipWhitespace(text, ref position);
                        if (position >= text.Length || text[position] != ':') throw Error(text, position, "':' expected");
                        position++;
                        // Set through the indexer, so a repeated key replaces the earlier value.
                        obj[key] = ParseValue(text, ref position);
                        SkipWhitespace(text, ref position);
                        if (position < text.Length && text[position] == ',')
                        {
                            position++;
                            continue;
                        }

                        if (position < text.Length && text[position] == '}')
                        {
                            position++;
                            return obj;
                        }

                        throw Error(text, position, "',' or '}' expected");
                    }
                }
                case '[':
                {
                    position++;
                    var array = new JSONArray();
                    SkipWhitespace(text, ref position);
                    // An empty array is handled here; a trailing comma as in [1,] reaches
                    // ParseValue at ']' and fails as an unexpected character.
                    if (position < text.Length && text[position] == ']')
                    {
                        position++;
                        return array;
                    }

                    while (true)
                    {
                        array.Add(ParseValue(text, ref position));
                        SkipWhitespace(text, ref position);
                        if (position < text.Length && text[position] == ',')
                        {
                            position++;
                            continue;
                        }

                        if (position < text.Length && text[position] == ']')
                        {
                            position++;
                            return array;
                        }

                        throw Error(text, position, "',' or ']' expected");
                    }
                }
                case '"':
                    return new JSONString(ParseString(text, ref position));
                case 't':
                    // Expect compares the whole word, so "tru" at the end of the text fails here.
                    Expect(text, ref position, "true");
                    return new JSONBool(true);
                case 'f':
                    Expect(text, ref position, "false");
                    return new JSONBool(false);
                case 'n':
                    Expect(text, ref position, "null");
                    return new JSONNull();
                default:
                {
                    var start = position;
                    while (position < text.Length && "+-0123456789.eE".IndexOf(text[position]) >= 0) position++;
                    if (start == position) throw Error(text, position, "unexpected character '" + c + "'");
                    var number = text.Substring(start, position - start);
                    if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) throw Error(text, start, "invalid number " + number);
                    // The source text is kept rather than the parsed double.
                    return new JSONNumber(number);
                }
            }
        }

        private static void Expect(string text, ref int position, string word)
        {
            if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0) throw Error(text, position, word + " expected");
            position += word.Length;
        }

        private static string ParseString(string text, ref int position)
        {
            // Entered at the opening quote, which is skipped; on return position is just past the
            // closing quote.
            position++;
            var builder = new StringBuilder();
            while (position < text.Length)
            {
                var c = text[position++];
                if (c == '"') return builder.ToString();
                if (c != '\\')
                {
                    builder.Append(c);
                    continue;
                }

                // A backslash as the last character falls through to the unterminated-string
                // error.
                if (position >= text.Length) break;
                var escaped = text[position++];
                switch (escaped)
                {
                    case 'n':
                        builder.Append('\n');
                        break;
                    case 'r':
                        builder.Append('\r');
                        break;
                    case 't':
                        builder.Append('\t');
                        break;
                    case 'b':
                        builder.Append('\b');
                        break;
                    case 'f':
                        builder.Append('\f');
                        break;
                    case 'u':
                        if (position + 4 > text.Length) throw Error(text, position, "bad unicode escape");
                        // Four hex digits give one UTF-16 unit. A character outside the basic
                        // plane arrives as two escapes, each appended on its own.
                        builder.Append((char) int.Parse(text.Substring(position, 4), NumberStyles.HexNumber));
                        position += 4;
                        break;
                    // Any other escaped character stands for itself, which covers \", \\ and \/;
                    // an unknown escape such as \q gives q.
                    default:
                        builder.Append(escaped);
                        break;
                }
            }

            // Reached only when the text ends before a closing quote.
            throw Error(text, position, "unterminated string");
        }
    }
}
