/*
 * Small extension helpers for bit flags, null and empty checks, text conversion, sequence-based
 * GUIDs, dotted property lookup and array slicing. Conversion runs in layers: a type name maps to
 * a Type, the Type maps to a DataType, and the DataType switch parses the text and sets the valid
 * flag.
 */
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace EVBERO.Utilities
{
	public static class GeneralUtils
	{
		/// <summary>
		/// Check if a given value is flagged with a flag
		/// </summary>
		/// <param name="value"></param>
		/// <param name="flag"></param>
		/// <returns></returns>
		public static bool HasFlag(this int value, int flag)
		{
			// Every bit of flag must be set: 5 with flag 4 is true, 5 with flag 6 gives 4 and is
			// false, and flag 0 is always true.
			return (value & flag) == flag;
		}

		public static int AddFlag(this int value, int flag)
		{
			return value | flag;
		}

		public static T Value<T>(this T? n) where T : struct
		{
			if (n == null) return Activator.CreateInstance<T>();
			return n.Value;
		}

		public static bool IsNullOrEmpty<T>(this IList<T> list)
		{
			// A list holding only nulls, such as [null, null], also counts as empty.
			return list == null || list.Count == 0 || list.All(x => x == null);
		}

		public static bool IsNullOrWhiteSpace(this string value)
		{
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					if (!char.IsWhiteSpace(value[i]))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Short names are matched case-sensitively; anything else, including Int, falls through to
		/// Type.GetType.
		/// </summary>
		private readonly static Dictionary<string, Type> _TypeMap = new Dictionary<string, Type> {
			{"string", typeof(string) },
			{"int", typeof(int)},
			{"bool", typeof(bool)},
			{"decimal", typeof(decimal)},
			{"date", typeof(DateTime)},
			{"datetime", typeof(DateTime)},
			{"time", typeof(TimeSpan)},
			{"timespan", typeof(TimeSpan)},
			{"guid", typeof(Guid)}
		};

		public static object Convert(this string val, string typeName, out bool valid)
		{
			Type type;
			// Type.GetType needs a full name such as System.Int32; an unknown name gives null, and
			// the final overload then returns null with valid false.
			if (!_TypeMap.TryGetValue(typeName, out type))
				type = Type.GetType(typeName);

			return Convert(val, type, out valid);
		}

		public static object Convert(this string val, string typeName)
		{
			Type type;
			if (!_TypeMap.TryGetValue(typeName, out type))
				type = Type.GetType(typeName);

			return Convert(val, type);
		}

		public static object Convert(this string val, Type type)
		{
			bool valid;
			return Convert(val, type, out valid);
		}

		public static object Convert(this string val, Type type, out bool valid)
		{
			valid = false;
			if (type == typeof(string))
			{
				valid = true;
				return val;
			}
			else if (type == typeof(bool))
				return val.Convert(DataType.Bool, out valid);
			else if (type == typeof(DateTime))
				return val.Convert(DataType.DateTime, out valid);
			else if (type == typeof(TimeSpan))
				return val.Convert(DataType.Time, out valid);
			else if (type == typeof(decimal))
				return val.Convert(DataType.Dec, out valid);
			else if (type == typeof(int))
				return val.Convert(DataType.Int, out valid);
			else if (type == typeof(Guid))
				return val.Convert(DataType.GUID, out valid);
			return null;
		}

		public static object Convert(this string val, DataType type)
		{
			bool valid;
			return val.Convert(type, out valid);
		}

		public static object Convert(this string val, DataType type, out bool valid)
		{
			valid = false;
			switch (type)
			{
				case DataType.Bool:
					// Bool is always valid: true or false text parses in any case, null, empty or
					// 0 give false, and any other text, such as yes, gives true.
					valid = true;
					bool b;
					if (bool.TryParse(val, out b)) return b;
					if (string.IsNullOrEmpty(val) || val == "0") return false;
					return true;
				case DataType.DateTime:
				case DataType.Date:
					DateTime d;
					valid = DateTime.TryParseExact(val, DateUtils.DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d);
					if (valid) return d;
					// Unparsed dates return 1900-01-01, the same value as DateUtils.MinDate, with
					// valid false.
					return new DateTime(1900, 1, 1);

				case DataType.Time:
					TimeSpan t;
					valid = TimeSpan.TryParse(val, out t);
					return t;

				case DataType.Dec:
					decimal dec;
					// Parses with the current culture; on failure it returns 0 with valid false.
					valid = decimal.TryParse(val, out dec);
					return dec;

				case DataType.Int:
					decimal dec2;
					valid = decimal.TryParse(val, out dec2) && decimal.Truncate(dec2) >= int.MinValue && decimal.Truncate(dec2) <= int.MaxValue;
					// Int parses as decimal and then truncates, so 12.9 becomes 12 and -3.7
					// becomes -3; values outside the int range give 0 with valid false.
					return valid ? decimal.ToInt32(dec2) : 0;

				case DataType.GUID:
					Guid guid;
					try
					{
						guid = new Guid(val);
						valid = true;
					}
					catch (Exception)
					{
						// Malformed or null text lands here and yields Guid.Empty with valid
						// false.
						guid = Guid.Empty;
					}
					return guid;
			}
			valid = true;
			return val;
		}

		/// <summary>
		/// Bytes 0 to 3 stay zero, bytes 4 to 11 hold the local time read as the number
		/// yyyyMMddHHmmssfff, and bytes 12 to 15 hold seq, each byte-reversed from BitConverter;
		/// the same seq within one millisecond gives the same Guid.
		/// </summary>
		public static Guid CreateGUID(int seq)
		{
			byte[] data = new byte[16];
			Enumerable.Reverse(BitConverter.GetBytes(seq)).ToArray().CopyTo(data, 12);

			string timePart = DateTime.Now.ToString("yyyyMMddHHmmssfff");
			long dateValue = long.Parse(timePart);

			Enumerable.Reverse(BitConverter.GetBytes(dateValue)).ToArray().CopyTo(data, 4);

			Guid guid = new Guid(data);
			return guid;
		}

		public static T GetProp<T>(this object obj, string prop)
		{
			object o = obj.GetProp(prop);
			// A missing path and a value not assignable to T both give default(T).
			if (o == null || !typeof(T).IsAssignableFrom(o.GetType()))
				return default(T);
			return (T)o;
		}

		public static object GetProp(this object obj, string prop)
		{
			object propVal = null;
			if (obj == null) return null;
			if (string.IsNullOrEmpty(prop)) return obj;
			Type objType = obj.GetType();

			// Outer dots and spaces are trimmed first, so .Name with a trailing space reads Name;
			// an empty path returns the object itself.
			prop = prop.Trim(new char[] { '.', ' ' });
			int index = prop.IndexOf('.');
			if (index > 0)
			{
				string topHead = prop.Substring(0, index);
				string topTail = prop.Substring(index + 1, prop.Length - index - 1);
				// The path splits at the first dot: Customer.Address.City reads Customer, then
				// Address.City on it, and a null at any step ends the chain with null.
				propVal = obj.GetProp(topHead);
				propVal = propVal.GetProp(topTail);
			}
			else
			{
				PropertyInfo pInfo = objType.GetProperty(prop);
				if (pInfo == null) return null;
				propVal = pInfo.GetValue(obj, null);
			}
			return propVal;
		}

        public static string[] SplitHeadTail(this string text, string separator, char[] trim)
        {
            string[] strs = new string[2];
            strs[0] = text;
            strs[1] = string.Empty;

			// When there is no split the head keeps the untrimmed text, and a separator at
			// position 0 is not split, so =x gives =x and an empty tail.
			if (string.IsNullOrEmpty(text)) return strs;
			text = text.Trim(trim);
            int index = text.IndexOf(separator);
            if (index > 0)
            {
                strs[0] = text.Substring(0, index);
                strs[1] = text.Substring(index + separator.Length, text.Length - index - separator.Length);
            }
            return strs;
        }

        public static string ToLowerFirstChar(this string text)
        {
            if (text.Length > 1) return char.ToLower(text[0]) + text.Substring(1);
            return text.ToLower();
        }

		public static T[] SubArray<T>(this T[] data, int index, int length)
		{
			T[] result = new T[length];
			// A range past the end of the array throws ArgumentException; the elements are shared,
			// not copied.
			Array.Copy(data, index, result, 0, length);
			return result;
		}

		public static T[] SubArrayDeepClone<T>(this T[] data, int index, int length)
		{
			if (!typeof(T).IsSerializable)
				throw new InvalidOperationException(String.Format("Type {0} is not serializable", typeof(T).FullName));

			T[] result = new T[length];
			Array.Copy(data, index, result, 0, length);
			using (var ms = new System.IO.MemoryStream())
			{
				var serializer = new DataContractSerializer(typeof(T[]));
				serializer.WriteObject(ms, result);
				ms.Position = 0;
				// Writing the slice and reading it back through DataContractSerializer gives new
				// element instances, unlike SubArray.
				return (T[])serializer.ReadObject(ms);
			}
		}

		/// <summary>
		/// Get a property of object that might be null.
		/// Usage: foobar.Maybe(x => x.Foo.Bar.Baz);
		/// </summary>
		public static V Maybe<T, V>(this T t, Func<T, V> selector) where T : class
		{
			return t == null ? default(V) : selector(t);
		}

		public static int GetDecimalPoints(string d)
		{
			if (string.IsNullOrEmpty(d) || d.IndexOf(".") < 0) return 0;
			// Counts the characters after the first dot: 12.345 gives 3, 12. gives 0, and text
			// with no dot gives 0.
			return d.Length - d.IndexOf(".") - 1;
		}

		private static MethodInfo _GetMethod(Type type, string methodName, Type[] parameterTypes)
		{
			if (parameterTypes == null)
				return type.GetMethod(methodName);
			return type.GetMethod(methodName, parameterTypes);
		}
	}
}
