/*
 * Finds conversion operators by reflection to cast an object at run time, and offers a comparer
 * that treats objects as equal only when they are the same reference.
 */
using System.Reflection;

namespace EVBERO.Utilities
{
	public static class TypeUtil
	{
		/// <summary>
		/// Look for a (implicit) method from a type1 to type2
		/// </summary>
		/// <param name="toSearch"></param>
		/// <param name="methodName"></param>
		/// <param name="returnType"></param>
		/// <param name="bindingFlags"></param>
		/// <returns></returns>
		public static MethodInfo GetMethod(Type toSearch, string methodName, Type returnType, BindingFlags bindingFlags)
		{
			// Returns the first method with this name and exact return type; the parameters are
			// not checked.
			return Array.Find(
				toSearch.GetMethods(bindingFlags),
				inf => inf.Name == methodName && inf.ReturnType == returnType);
		}


		public static object DynamicCast(this object o, Type typeTo)
		{
			Type typeFrom = o.GetType();

			// Only operators declared on the source type are searched, implicit before explicit: a
			// decimal cast to int finds the explicit operator declared on decimal.
			MethodInfo implicitMethod = GetMethod(typeFrom, "op_Implicit", typeTo, BindingFlags.Public | BindingFlags.Static);
			if (implicitMethod == null)
			{
				// Try explicit type cast method
				implicitMethod = GetMethod(typeFrom, "op_Explicit", typeTo, BindingFlags.Public | BindingFlags.Static);
			}

			if (implicitMethod == null)
				throw new InvalidCastException("Invalid Cast.");

			return implicitMethod.Invoke(null, new object[] { o });
		}

		public static T DynamicCast<T>(this object o)
		{
			return (T)o.DynamicCast(typeof(T));
		}
	}

	public class ObjectEqualityComparer : IEqualityComparer<object>
	{
		public new bool Equals(object x, object y)
		{
			// The object == operator compares references, so two separately boxed 5 values count
			// as different keys.
			return x == y;
		}

		public int GetHashCode(object obj)
		{
			if (obj == null) return 0;
			return obj.GetHashCode();
		}
	}
}
