/*
 * Collects independent helper and extension methods: splitting delimited strings, paging and
 * de-duplicating IQueryable sources, turning exceptions into text, JSON and XML serialization, and
 * reading a member name or value from a lambda. Small host, date and phone-number conversions
 * round it out. Utilities holds the phone-number and property-type checks, and UtilitiesAPI holds
 * the rest, most as extension methods. No method keeps state between calls, and only the
 * SerializeObject overloads call one another before reaching JsonConvert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace EVBERO.Utilities
{
    public static class Utilities
    {

        /* Method to remove Country code to convert 968XXXXXXXX to XXXXXXXX */
        public static string RemoveCountryCode(string msisdn)
        {
            //convert 968xxxxxxxx to xxxxxxxx
            if (msisdn.Length == 11 && msisdn.StartsWith("968"))
            {
                // Only an 11-character value starting with 968 loses its first three characters,
                // e.g. "96891234567" becomes "91234567"; anything else is returned unchanged.
                msisdn = msisdn.Substring(3, msisdn.Length - 3);
            }
            return msisdn;
        }
        /// <summary>
        /// Utility function to check if a property is Number or not.
        /// </summary>
        /// <param name="p">Property</param>
        /// <param name="sampleValue">Sample value or first value of the property (optional)</param>
        public static bool IsNumberProperty(PropertyInfo p, object sampleValue = null)
        {
            // The CLR type name is compared in lower case, so Int32, Int64, Single and Decimal all
            // match the prefixes below.
            var type = p.PropertyType.Name.ToLower();

            if (sampleValue != null)
            {
                double res;
                // A string property counts as numeric when the sample parses as a double, e.g.
                // "12.5"; without a sample, strings are never numeric.
                if (type.StartsWith("string") && double.TryParse((string)sampleValue, out res))
                {
                    return true;
                }
            }

            return type.StartsWith("int") || type.StartsWith("float") || type.StartsWith("single") || type.StartsWith("double") || type.StartsWith("long") || type.StartsWith("byte") || type.StartsWith("short") || type.StartsWith("decimal");
        }

    }
    public static class UtilitiesAPI
    {
        /// <summary>
        /// Groups by the key and keeps the first element of each group, so which duplicate survives
        /// depends on how the query provider orders group members.
        /// </summary>
        public static IQueryable<TSource> DistinctBy<TSource, TKey>(
            this IQueryable<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            return source
                .GroupBy(keySelector)
                .Select(x => x.FirstOrDefault());
        }

        public static IQueryable<T> ToPageResult<T, TResult>(
    this IQueryable<T> query, int pageNum, int pageSize,
    Expression<Func<T, TResult>> orderByProperty,
    bool isAscendingOrder, out int rowsCount)
        {
            // A page size below 1 falls back to 10, and rowsCount is taken from the whole query
            // before ordering or paging.
            if (pageSize < 1)
                pageSize = 10;

            // calculates the total number of rows
            rowsCount = query.Count();

            // Returns an enumerable with the set of objects located
            // in the page that will be viewed
            if (pageNum < 1)
                pageNum = 1;

            // Page 3 with size 10 skips (3-1)*10 = 20 rows and takes rows 21 to 30 of the ordered
            // result.
            int excludedRows = (pageNum - 1) * pageSize;

            query = isAscendingOrder ?
                query.OrderBy(orderByProperty) :
                query.OrderByDescending(orderByProperty);

            return query.Skip(excludedRows).Take(pageSize);
        }

        /// <summary>
        /// Splits on the separator and converts each piece with Convert.ToInt32, so "1,2,3" gives
        /// [1, 2, 3]; an empty piece, as in "1,,2", or a non-number throws FormatException.
        /// </summary>
        public static int[] ToIntegerArray(this string str, char seperator = ',')
        {
            var lst = new System.Collections.Generic.List<int>();
            foreach (var val in str.Split(seperator))
            {
                lst.Add(Convert.ToInt32(val));
            }
            return lst.ToArray();
        }
        public static List<int> ToIntegerList(this string str, char seperator = ',')
        {
            var lst = new System.Collections.Generic.List<int>();
            foreach (var val in str.Split(seperator))
            {
                lst.Add(Convert.ToInt32(val));
            }
            return lst;
        }
        /// <summary>
        /// Keeps every piece as is, including empty strings and surrounding spaces, so "a, b,"
        /// gives "a", " b" and "".
        /// </summary>
        public static System.Collections.Generic.List<string> ToList(this string str, char seperator = ',')
        {
            var lst = new System.Collections.Generic.List<string>();
            foreach (var val in str.Split(seperator))
            {
                lst.Add(val);
            }
            return lst;
        }

        public static bool IsNullOrEmpty<T>(this System.Collections.Generic.List<T> lstList)
        {
            return lstList == null || lstList.Count == 0;

        }

        /// <summary>
        /// Walks from the outer exception through each InnerException, writing each one's message
        /// and stack trace on separate lines.
        /// </summary>
        public static string FlattenException(System.Exception exception)
        {
            var stringBuilder = new System.Text.StringBuilder();

            while (exception != null)
            {
                stringBuilder.AppendLine(exception.Message);
                stringBuilder.AppendLine(exception.StackTrace);
                exception = exception.InnerException;
            }

            return stringBuilder.ToString();
        }
        /// <summary>
        /// Return Expression Name
        /// </summary>
        public static string GetExpressionName<T>(Expression<Func<T>> memberExpression)
        {
            MemberExpression memberExpressionBody;

            // A direct member access such as () => order.Id arrives as a MemberExpression. A
            // UnaryExpression, such as a conversion around the member, is unwrapped to its
            // operand, and the cast throws InvalidCastException if that operand is not a member.
            var body = memberExpression.Body;
            if (body is MemberExpression)
            {
                memberExpressionBody = (MemberExpression)memberExpression.Body;
            }
            else if (body is UnaryExpression)
            {
                var ue = (UnaryExpression)memberExpression.Body;
                memberExpressionBody = (MemberExpression)ue.Operand;
            }
            else
            {
                throw new Exception("Expression type unknown.");
            }
            return memberExpressionBody.Member.Name;
        }
        /// <summary>
        /// Return Expression value
        /// </summary>
        public static object GetExpressionValue<T>(Expression<Func<T>> memberExpression)
        {
            // The lambda is compiled on every call before it is invoked, so the member is read at
            // that moment.
            return memberExpression.Compile().Invoke();
        }
        /// <summary>
        /// Deserialize Object
        /// </summary>
        public static T DeserializeObject<T>(string content)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(content);
        }

        /// <summary>
        /// Serialize Object
        /// </summary>
        public static string SerializeObject(object request)
        {
            // Passing null picks the JsonSerializerSettings overload, since null cannot convert to
            // the Formatting enum, and that overload then serializes with default settings.
            return SerializeObject(request, null);
        }

        /// <summary>
        /// Serialize Object with a specific format
        /// </summary>
        public static string SerializeObject(object request, Newtonsoft.Json.Formatting format)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(request, format);
        }

        /// <summary>
        /// Serialize Object with a special setting
        /// </summary>
        public static string SerializeObject(object request, Newtonsoft.Json.JsonSerializerSettings settings)
        {
            if (settings == null)
                return Newtonsoft.Json.JsonConvert.SerializeObject(request);
            return Newtonsoft.Json.JsonConvert.SerializeObject(request, settings);
        }

        public static string Serialize<T>(this T value, params System.Type[] extraTypes)
        {

            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                // XmlSerializer is built for the static type T, so a runtime subtype must be
                // listed in extraTypes; a null value and any serialization exception both yield an
                // empty string.
                var xmlserializer = new XmlSerializer(typeof(T), extraTypes);
                var stringWriter = new StringWriter();
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    xmlserializer.Serialize(writer, value);
                    return stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        public static string GetExecutingMethodName(Exception exception)
        {
            // Frame 0 is the method that threw, so the loop returns the innermost frame whose
            // declaring type's full name starts with the prefix checked below, as
            // "Namespace.Type.Method"; with no such frame the result is "Unknown".
            StackTrace stackTrace = new StackTrace(exception);

            if (stackTrace != null)
            {
                for (int i = 0; i < stackTrace.FrameCount; i++)
                {
                    StackFrame frame = stackTrace.GetFrame(i);

                    if (frame != null)
                    {
                        MethodBase method = frame.GetMethod();

                        if (method != null)
                        {
                            if (method.DeclaringType.FullName.StartsWith("EVBERO."))
                            {
                                return method.DeclaringType.FullName + "." + method.Name;
                            }
                        }
                    }
                }
            }
            return "Unknown";
        }


        public static string GetCurrentHostIP()
        {
            string strHostName = Dns.GetHostName();
            // Returns the first IPv4 address resolved for the host name, falling back to the host
            // name itself when none is found.
            IPAddress iPAddress = Dns.GetHostEntry(strHostName).AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            return iPAddress != null ? iPAddress.ToString() : strHostName;

        }

        public static string BuildErrorMessageFromException(Exception exception)
        {

            StringBuilder stringBuilder = new StringBuilder();
            // Layout: the outer message, then each exception's ToString() from outer to inner
            // separated by an inner-exception marker, then a stack-trace marker and the outer
            // exception's stack trace.
            stringBuilder.Append(exception.Message);
            stringBuilder.Append(Environment.NewLine);

            Exception tempException = exception;
            while (tempException != null)
            {
                stringBuilder.Append(tempException.ToString());
                stringBuilder.Append(Environment.NewLine);
                stringBuilder.Append("           ## Inner Exception ##       ");
                tempException = tempException.InnerException;

            }
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append("           ##    StackTrace   ##       ");
            stringBuilder.Append(Environment.NewLine);
            stringBuilder.Append(exception.StackTrace);

            return stringBuilder.ToString();
        }
        public static bool Contains(this string str, List<string> words)
        {
            // Works on a copy so RemoveAt does not change the caller's list; an empty list counts
            // as contained.
            List<string> Words = words.ToList();
            if (Words.Count == 0)
                return (true);
            string pattern = "((" + Regex.Escape(Words.FirstOrDefault()) + "))";

            Words.RemoveAt(0);

            foreach (var varWord in Words)
            {

                // Words are escaped and joined with .*, so ["pay", "ok"] builds ((pay)).*((ok)),
                // which matches only when the words occur in that order; since . skips newlines by
                // default, they must be on one line.
                pattern += ".*((" + Regex.Escape(varWord) + "))";
            }
            Regex oRegex = new Regex(pattern);

            foreach (var varWord in words)
            {
                if (!oRegex.IsMatch(str))
                {
                    return (false);
                }
            }
            return (true);
        }
        public static string GenerateTracerTaskReference()
        {
            // The 8 tick bytes give offsets 0, 4, 2 and 2. The two reads at offset 2 cancel under
            // XOR, leaving the low 32 bits XOR the high 32 bits, printed as unpadded upper-case
            // hex of up to 8 digits.
            byte[] myByteArray = BitConverter.GetBytes(DateTime.Now.Ticks);
            uint d =
                BitConverter.ToUInt32(myByteArray, 0) ^
                BitConverter.ToUInt32(myByteArray, myByteArray.Length / 2) ^
                BitConverter.ToUInt32(myByteArray, myByteArray.Length / 3) ^
                BitConverter.ToUInt32(myByteArray, myByteArray.Length / 4);

            string strDDD = d.ToString("X");

            return strDDD;
        }

        public static DateTime ConvertFromStringDate(string strDate, string format)
        {

            // Null or whitespace input yields DateTime.MinValue as a no-date marker; otherwise the
            // text must match format exactly under the current culture, or FormatException is
            // thrown.
            if (!string.IsNullOrWhiteSpace(strDate))
                return DateTime.ParseExact(strDate, format, null);
            else
                return DateTime.MinValue;




        }

        public static string ConvertToStringDate(DateTime? date, string format)
        {

            // Treats null and DateTime.MinValue alike as no date, the same marker
            // ConvertFromStringDate returns for blank input.
            if (date == null || date == DateTime.MinValue)
                return string.Empty;
            else
                return date.Value.ToString(format);




        }
    }
}
