/*
 * Converts between numbers, names and values of enum types, falling back to the target's value
 * numbered zero when a conversion throws an ArgumentException. The two-type overloads chain the
 * single-type helpers: they resolve a value of T, take its number, then name R's value with that
 * number. Description and Message read a DescriptionAttribute from the member's field, while
 * StringEnumNumber and Code return its number as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace EVBERO.Utilities;

public static class EnumExtentions {
    public static string ToEnumString<T>(this int enumInt) {
        T enumString;

        try {
            // Enum.ToObject accepts any number, so an undefined value such as 42 is not an error
            // and yields a value whose name is "42".
            enumString = (T) Enum.ToObject(typeof(T), enumInt);

            return enumString.ToString();
        } catch (ArgumentException ex) {
            enumString = (T) Enum.ToObject(typeof(T), 0);

            return enumString.ToString();
        }
    }

    public static T ToEnum<T>(this int enumInt) {
        try {
            return (T) Enum.ToObject(typeof(T), enumInt);
        } catch (ArgumentException ex) {
            return (T) Enum.ToObject(typeof(T), 0);
        }
    }

    /// <summary>
    /// Widens the byte to int and then follows the same path as the int overload, including its
    /// zero fallback.
    /// </summary>
    public static string ToEnumString<T>(this byte enumByte) {
        int enumInt;
        T enumString;
        try {
            enumInt = Convert.ToInt32(enumByte);
            enumString = (T) Enum.ToObject(typeof(T), enumInt);

            return enumString.ToString();
        } catch (ArgumentException ex) {
            enumString = (T) Enum.ToObject(typeof(T), 0);

            return enumString.ToString();
        }
    }

    public static T ToEnum<T>(this string enumString) {
        try {
            // Matching ignores case and also accepts numeric text, so "input" and "1" both give
            // ParameterType.Input; a null string raises ArgumentNullException, which derives from
            // ArgumentException and so also yields value zero.
            return (T) Enum.Parse(typeof(T), enumString, true);
        } catch (ArgumentException ex) {
            return (T) Enum.ToObject(typeof(T), 0);
        }
    }

    /// <summary>
    /// Maps across types by number: "Output" with T as ParameterType gives 2, and the result is the
    /// name of R's value numbered 2.
    /// </summary>
    public static string ToEnumString<T, R>(this string enumString) {
        try {
            T temp = enumString.ToEnum<T>();
            int enumInt = Convert.ToInt32(temp);

            return enumInt.ToEnumString<R>();
        } catch (ArgumentException ex) {
            return Enum.ToObject(typeof(R), 0).ToString();
        }
    }

    public static T ToEnum<T>(this Enum sourceEnum) {
        try {
            string stringValue = sourceEnum.ToString();

            // Goes by member name, so ParameterType.Input becomes the target's member named Input
            // in any casing, or else value zero.
            return stringValue.ToEnum<T>();
        } catch (ArgumentException ex) {
            return (T) Enum.ToObject(typeof(T), 0);
        }
    }

    public static string ToEnumString<T, R>(this int enumInt) {
        try {
            T temp = enumInt.ToEnum<T>();
            int enumInt2 = Convert.ToInt32(temp);

            return enumInt2.ToEnumString<R>();
        } catch (ArgumentException ex) {
            return Enum.ToObject(typeof(R), 0).ToString();
        }
    }

    public static List<string> ToEnumStringList<T>(this List<int> enumInts) {
        try {
            List<string> stringEnums = new List<string>();

            foreach (int i in enumInts)
                stringEnums.Add(((T) Enum.ToObject(typeof(T), i)).ToString());

            return stringEnums;
        } catch (ArgumentException ex) {
            // On an exception the whole list is discarded and null is returned, not a partial
            // list.
            return null;
        }
    }

    /// <summary>
    /// Haalt de omschrijving op nodig van een <see cref="System.Enum"/>
    /// </summary>
    /// <param name="value"><see cref="System.Enum"/></param>
    /// <returns>Omschrijving van de <see cref="System.Enum"/></returns>
    public static string Description(this Enum value) {
        var attributedType = value.GetType();
        // The field is found by the value's name, so value must be a single named member; without
        // the attribute the name is returned.
        var memInfo = attributedType.GetField(value.ToString());
        var attributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

        return (attributes.Length == 0 ? value.ToString() : ((DescriptionAttribute) attributes[0]).Description);
    }

    /// <summary>
    /// Haalt het nummer op nodig van een <see cref="System.Enum"/>
    /// </summary>
    /// <param name="value"><see cref="System.Enum"/></param>
    /// <returns>Nummer van de <see cref="System.Enum"/></returns>
    public static string StringEnumNumber(this Enum value) {
        // Returns the underlying number as decimal text, for example "6" for ResponseCode.appErr.
        int number = Convert.ToInt32(value);

        return number.ToString();
    }

    /// <summary>
    /// Haalt de code op nodig van een <see cref="System.Enum"/>
    /// </summary>
    /// <param name="value"><see cref="System.Enum"/></param>
    /// <returns>Code van de <see cref="System.Enum"/></returns>
    public static string Code(this Enum value) {
        int code = Convert.ToInt32(value);

        return code.ToString();
    }

    /// <summary>
    /// Haalt het bericht op nodig van een <see cref="System.Enum"/>
    /// </summary>
    /// <param name="value"><see cref="System.Enum"/></param>
    /// <returns>Bericht van de <see cref="System.Enum"/></returns>
    public static string Message(this Enum value) {
        // Same lookup as Description: the attribute text, or else the member name.
        var attributedType = value.GetType();
        var memInfo = attributedType.GetField(value.ToString());
        var attributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

        return (attributes.Length == 0 ? value.ToString() : ((DescriptionAttribute) attributes[0]).Description);
    }
}
