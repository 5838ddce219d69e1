/*
 * Extension helpers for three jobs: round-tripping objects through XML with a try pattern, turning
 * a delimited string into integers, and narrowing an IQueryable by a keyword match on a property
 * named at run time. Filter builds a lambda that calls one of this class's own static Contains
 * overloads, chosen by the property's type. Each overload turns the value into text and searches
 * it without regard to case. Serialization helpers return false instead of throwing; ToIntList
 * throws on bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace EVBERO.CommissionEngine.UI.Web
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Serializes t with an XmlSerializer for the static type T into an in-memory string. Any
        /// exception gives false rather than propagating.
        /// </summary>
        public static bool TrySerialize<T>(this T t, out string xmlString)
        {
            // The out parameter must be assigned on every path, so callers get an empty string
            // when serialization fails early.
            xmlString = string.Empty;
            try
            {
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                var stringBuilder = new System.Text.StringBuilder();

                using (var stringWriter = System.Xml.XmlWriter.Create(stringBuilder))
                {
                    xmlSerializer.Serialize(stringWriter, t);
                    xmlString = stringBuilder.ToString();
                }
                return true; //No exception occurred in serialize
            }
            catch (Exception)
            {
                return false; //An exception occured in class
            }
        }
        /// <summary>
        /// Parses xmlString into a T; malformed XML, a root that does not match T, or a null string
        /// all give false.
        /// </summary>
        public static bool TryDeserialize<T>(this string xmlString, out T t)
        {
            // t stays default(T) on failure because it is only reassigned after Deserialize and
            // the cast both succeed.
            t = default(T);
            try
            {
                var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                using (System.IO.TextReader stringWriter = new System.IO.StringReader(xmlString))
                {
                    t = (T)xmlSerializer.Deserialize(stringWriter);
                    return true; //No exception occurred in deserialize
                }
            }
            catch (Exception)
            {
                return false; //An exception occured in class
            }
        }
        /// <summary>
        /// Empty pieces are dropped, so "1,,2," gives [1, 2]. int.Parse tolerates surrounding
        /// spaces (" 3" gives 3), but throws on non-numeric text. A null string throws at Split.
        /// </summary>
        public static List<int> ToIntList(this string str, char Saparator = ',')
        {
            var stringList = str.Split(Saparator).ToList().Where(l => !string.IsNullOrEmpty(l));
            return stringList.Select(l => int.Parse(l)).ToList();
        }
        /// <summary>
        /// Produces source.Where(param =&gt; Contains(param.propertyName, keyword)). If no public
        /// property has that name, GetProperty returns null and MakeMemberAccess throws.
        /// </summary>
        public static IQueryable<T> Filter<T>(this IQueryable<T> source, string propertyName, string keyword)
        {
            // T is a compile-time placeholder for the element type of the query.
            Type elementType = typeof(T);

            // Create the Expression tree that represents the generic parameter to the Predicate lambda. 
            ParameterExpression parameterExpression = Expression.Parameter(elementType, "param");
            // Create an expression tree that represents the expression 'param.<propertyName>'
            MemberExpression memberAccess = Expression.MakeMemberAccess(parameterExpression, elementType.GetProperty(propertyName));
            // The overload is matched by comparing type names, e.g. an int? property
            // ("System.Nullable`1[System.Int32]") selects Contains(int?, string). For a property
            // type with no overload here, such as bool, method is null and Expression.Call throws.
            MethodInfo method = typeof(ExtensionMethods).GetMethods().SingleOrDefault(l => l.Name == "Contains" && l.GetParameters().ElementAt(0).ParameterType.ToString() == memberAccess.Type.ToString());
            MethodCallExpression left = Expression.Call(method, memberAccess, Expression.Constant(keyword));
            // Create a Lambda expression with the Predicate delegate type and the test expression defined above. 
            Expression<Func<T, bool>> lambda = Expression.Lambda<Func<T, bool>>(left, parameterExpression);
            // Call the Where method and pass the Lambda expression as an argument. 
            return source.Where(lambda);
        }
        /// <summary>
        /// A null value never matches. An empty keyword makes IndexOf return 0, so it matches every
        /// non-null value.
        /// </summary>
        public static bool Contains(string v1, string v2)
        {
            if (v1 == null)
                return false;
            return v1.IndexOf(v2, StringComparison.OrdinalIgnoreCase) != -1;
        }
        /// <summary>
        /// The number is formatted with the current culture, so 12.50m becomes "12.50" under a
        /// culture with a dot separator and matches the keyword "2.5".
        /// </summary>
        public static bool Contains(decimal v1, string v2)
        {
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
        /// <summary>
        /// Null decimals never match; otherwise the same text search as the non-nullable overload.
        /// </summary>
        public static bool Contains(decimal? v1, string v2)
        {
            if (!v1.HasValue)
                return false;
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
        /// <summary>
        /// E.g. 1203 matches the keyword "20" because "1203" contains it.
        /// </summary>
        public static bool Contains(int v1, string v2)
        {
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
        public static bool Contains(int? v1, string v2)
        {
            if (!v1.HasValue)
                return false;
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
        /// <summary>
        /// The culture's default date and time format is searched, so a keyword can hit either the
        /// date or the time part.
        /// </summary>
        public static bool Contains(DateTime v1, string v2)
        {
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
        /// <summary>
        /// Null dates never match.
        /// </summary>
        public static bool Contains(DateTime? v1, string v2)
        {
            if (!v1.HasValue)
                return false;
            return v1.ToString().IndexOf(v2.ToString(), StringComparison.OrdinalIgnoreCase) != -1;
        }
    };
}
