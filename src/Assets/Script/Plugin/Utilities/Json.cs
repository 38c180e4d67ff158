// MiniJSON-style text <-> objects: objects as Dictionary<string, object>, arrays as List<object>, integers as long, other numbers as double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Assets.Script.Plugin.Utilities
{
	public static class Json
	{
		/// <summary>
		/// Reads one value from the start of the text and ignores whatever follows it, so "1 2"
		/// gives 1L; null, empty or all-white text gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			int pos = 0;
			return ParseValue(json, ref pos);
		}

		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			SerializeValue(obj, builder);
			return builder.ToString();
		}

		private static void SkipWhite(string json, ref int pos)
		{
			while (pos < json.Length && char.IsWhiteSpace(json[pos]))
			{
				pos++;
			}
		}

		/// <summary>
		/// Dispatches on the first non-white character: brackets and quotes have their own readers,
		/// and anything else is read as a bare word.
		/// </summary>
		private static object ParseValue(string json, ref int pos)
		{
			SkipWhite(json, ref pos);
			if (pos >= json.Length)
			{
				return null;
			}
			char c = json[pos];
			if (c == '{' || c == '[')
			{
				return ParseContainer(json, ref pos, c == '{');
			}
			if (c == '"')
			{
				return ParseString(json, ref pos);
			}
			int start = pos;
			// A bare word ends at a space, tab, CR, LF, comma, colon or closing bracket, so in
			// "[12]" the word is "12".
			while (pos < json.Length && " \t\r\n,:]}".IndexOf(json[pos]) < 0)
			{
				pos++;
			}
			string word = json.Substring(start, pos - start);
			switch (word)
			{
				case "true":
					return true;
				case "false":
					return false;
				case "null":
					return null;
			}
			long integer;
			// A word with no '.', 'e' or 'E' that fits a long becomes a long: "3" gives 3L, "3.0"
			// gives 3.0 and "1e3" gives 1000.0; an integer too big for long falls through to
			// double.
			if (word.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
			{
				return integer;
			}
			double number;
			if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			pos = json.Length;	// not JSON: stop, the whole text reads as null
			return null;
		}

		// An object (isObject: its "key": value pairs) or an array, from its opening bracket to its closing one; null if the text ends first or a key is wrong.
		private static object ParseContainer(string json, ref int pos, bool isObject)
		{
			Dictionary<string, object> table = isObject ? new Dictionary<string, object>() : null;
			List<object> array = isObject ? null : new List<object>();
			char close = isObject ? '}' : ']';
			// Steps past the opening bracket.
			pos++;
			while (true)
			{
				SkipWhite(json, ref pos);
				if (pos >= json.Length)
				{
					return null;
				}
				// Commas are skipped wherever they stand, so "[1,,2,]" reads as [1, 2].
				if (json[pos] == ',')
				{
					pos++;
					continue;
				}
				if (json[pos] == close)
				{
					pos++;
					return isObject ? (object)table : array;
				}
				if (!isObject)
				{
					array.Add(ParseValue(json, ref pos));
					continue;
				}
				// A key must parse as a string, so {1:2} fails here.
				string key = ParseValue(json, ref pos) as string;
				SkipWhite(json, ref pos);
				if (key == null || pos >= json.Length || json[pos] != ':')
				{
					// Moving to the end makes every enclosing container also reach the end and
					// return null, so one bad key nulls the whole text.
					pos = json.Length;
					return null;
				}
				pos++;
				// A repeated key keeps its last value.
				table[key] = ParseValue(json, ref pos);
			}
		}

		private static string ParseString(string json, ref int pos)
		{
			StringBuilder s = new StringBuilder();
			// Steps past the opening quote.
			pos++;
			while (pos < json.Length)
			{
				char c = json[pos++];
				if (c == '"')
				{
					return s.ToString();
				}
				// A backslash that is the last character is kept as is.
				if (c != '\\' || pos >= json.Length)
				{
					s.Append(c);
					continue;
				}
				c = json[pos++];
				switch (c)
				{
					case 'b':
						s.Append('\b');
						break;
					case 'f':
						s.Append('\f');
						break;
					case 'n':
						s.Append('\n');
						break;
					case 'r':
						s.Append('\r');
						break;
					case 't':
						s.Append('\t');
						break;
					case 'u':
						// Reads exactly four hex digits; fewer than four left, or a character that
						// is not a hex digit, throws.
						s.Append((char)Convert.ToInt32(json.Substring(pos, 4), 16));
						pos += 4;
						break;
					default:
						// Any other escaped character stands for itself, which covers \", \\ and
						// \/.
						s.Append(c);
						break;
				}
			}
			// A string the text ends inside returns what was read so far.
			return s.ToString();
		}

		/// <summary>
		/// Dictionaries are checked before lists, so a type that is both is written as an object.
		/// </summary>
		private static void SerializeValue(object value, StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string || value is char)
			{
				// A char is written as a one-character string.
				SerializeString(value.ToString(), builder);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				bool first = true;
				builder.Append('{');
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					SerializeString(entry.Key.ToString(), builder);
					builder.Append(':');
					SerializeValue(entry.Value, builder);
					first = false;
				}
				builder.Append('}');
			}
			else if (value is IList)
			{
				bool first = true;
				builder.Append('[');
				foreach (object item in (IList)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					SerializeValue(item, builder);
					first = false;
				}
				builder.Append(']');
			}
			else if (value is Enum)
			{
				// An enum is written as its number, not its name.
				builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is float)
			{
				// "R" writes round-trip text: 0.1f gives "0.1", which reads back as the double
				// 0.1, and Convert.ToSingle turns that back into 0.1f.
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				// A decimal is written as its nearest double.
				builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				// Any other object is written as its ToString text, in quotes.
				SerializeString(value.ToString(), builder);
			}
		}

		private static void SerializeString(string str, StringBuilder builder)
		{
			builder.Append('"');
			foreach (char c in str)
			{
				switch (c)
				{
					case '"':
						builder.Append("\\\"");
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\f':
						builder.Append("\\f");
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
						if (c < ' ' || c > '~')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
