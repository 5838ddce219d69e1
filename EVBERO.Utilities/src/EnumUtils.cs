/*
 * Turns text into an enum member by name, either throwing on bad input or returning zero.
 */
namespace EVBERO.Utilities
{
	public static class EnumUtils
	{
		public static object Cast(string value, Type enumType)
		{
			return Cast(value, enumType, false);
		}

		public static object Cast(string value, Type enumType, bool raiseError)
		{
			// IsDefined matches exact, case-sensitive names only, so without raiseError the text
			// 2, or red for Red, yields a boxed int 0.
			if (!raiseError && !Enum.IsDefined(enumType, value))
				return 0;

			return Enum.Parse(enumType, value);
		}

		public static T Cast<T>(string value) where T : struct, IConvertible
		{
			return (T)Cast(value, typeof(T), false);
		}

		public static T Cast<T>(string value, bool raiseError) where T : struct, IConvertible
		{
			return (T)Cast(value, typeof(T), raiseError);
		}
	}
}
