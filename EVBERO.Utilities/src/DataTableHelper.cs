/*
 * Maps every row of a DataTable to a new T, filling each public instance property whose name
 * matches a column regardless of case and skipping null or empty cells.
 */
using System.Data;
using System.Reflection;

namespace EVBERO.Utilities
{
	public static class DataTableHelper
	{
		public static IList<T> ToList<T>(this DataTable instance)
		{
			var columnNames = instance.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToLower()).ToList();
			var objectProperties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
			var list = instance.AsEnumerable().Select(dataRow =>
			{
				T classObj = Activator.CreateInstance<T>();
				foreach (var properties in objectProperties.Where(properties =>
					columnNames.Contains(properties.Name.ToLower()) &&
					dataRow[properties.Name] != DBNull.Value))
				{
					var value = dataRow[properties.Name];
					if (string.IsNullOrEmpty(value.ToString()))
					{
						continue;
					}

					var propType = Nullable.GetUnderlyingType(properties.PropertyType) ?? properties.PropertyType;
					if (propType == typeof(bool))
					{
						// For bool properties the text 1 becomes true and 0 becomes false; any
						// other value passes through unchanged.
						value = value.ToString() == "1" ? true : (value.ToString() == "0" ? false : value);
					}

					if (properties.Name == "StatusID" && value.GetType() == typeof(int))
					{
						propType = typeof(int);
					}

					// Matching types and non-enum targets go through Convert.ChangeType and an enum
					// target of a different type goes to Enum.ToObject, so an int column holding 2
					// lands in an enum property as the member with value 2.
					properties.SetValue(classObj, propType == value.GetType() || !propType.IsEnum ? Convert.ChangeType(value, propType) : Enum.ToObject(propType, value), null);
				}

				return classObj;
			}).ToList();

			return list;
		}
	}
}
