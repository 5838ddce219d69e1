/*
 * Turns a jqGrid request, sent as one JSON string, into paging, sorting and filtering state,
 * filters and sorts a list with it, and shapes rows into the grid's reply. The constructor parses
 * the request and then runs GetDataSorted, which stores the page totals that GetFinalData reads
 * later, so GetFinalData relies on the constructor having run. Filters go through a Filter
 * extension once per rule, and the result is then ordered by a property chosen by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace EVBERO.CommissionEngine.UI.Web.Common
{
    /// <summary>
    /// Carries the grid reply: the page count, the current page, the record count and the row
    /// objects.
    /// </summary>
    public class jqGridResult<T>
    {
        public int total;
        public int page;
        public int records;
        public IEnumerable<object> rows;
    }

    public class jqGrid<T> 
    {
        private string sidx ;
        private string sord;
        private int page;
        private int rows;
        private int nd;
        private bool _search;
        private string searchField;
        private string searchOper;
        private string searchString;
        /// <summary>
        /// Maps each field name to its search value, one entry per rule; Dictionary.Add throws if
        /// two rules name the same field.
        /// </summary>
        private IDictionary<string, string> filterFileds = new Dictionary<string, string>();

        private int totalPages;
        private int totalRecords;
        public IEnumerable<T> SortedData;
        
        public jqGrid(string GridParameter, IEnumerable<T> OrginalList, int totalRowsCount)
        {
            IDictionary<string, object> JsonData = JsonConvert.DeserializeObject<Dictionary<string, object>>(GridParameter);

            sidx = (string)JsonData["sidx"];
            sord = (string)JsonData["sord"];
            // Newtonsoft reads JSON integers as Int64, so going through ToString and Convert
            // accepts both numbers and numeric strings, where a direct unbox to int would fail.
            page = Convert.ToInt32(JsonData["page"].ToString() );
            rows = Convert.ToInt32(JsonData["rows"].ToString());
            _search = (bool)JsonData["_search"];

            if (_search)
            {
                // The filters value is itself a JSON string, so it is deserialized a second time
                // to reach its rules array.
                IDictionary<string, object> Filters = JsonConvert.DeserializeObject<Dictionary<string, object>>((string)JsonData["filters"]);
                var rulesarray = ((JArray)Filters["rules"]).ToObject<Dictionary<string, object>[]>();
                foreach(IDictionary<string, object> rule in rulesarray)
                {
                    filterFileds.Add(rule["field"].ToString(), rule["data"].ToString());
                }
            }
            SortedData = this.GetDataSorted<T>(OrginalList, totalRowsCount);
        }

        public IEnumerable<T0> GetDataSorted<T0>(IEnumerable<T0> OrginalList, int totalRowsCount)
        {
            IQueryable<T0> x1 = OrginalList.AsQueryable();
            IQueryable<T0> x2 = x1;
            IQueryable<T0> x3;
            if (_search)
            {
                foreach (KeyValuePair<string, string> k in filterFileds)
                {
                    // Each rule narrows the previous query in turn, so all rules apply together.
                    x2 = x2.Filter(k.Key, k.Value);
                }
            }
            x3 = this.SortIQueryable(x2, sidx, sord);
            var TotalRecords = totalRowsCount;
            // The page count comes from the caller's totalRowsCount, not from the filtered
            // sequence; for example, 45 records with rows = 10 gives ceiling(4.5) = 5.
            var TotalPages = (int)Math.Ceiling((double)TotalRecords / (double)rows);
            this.totalPages = TotalPages;
            this.totalRecords = TotalRecords;

            // The query is deferred, so filtering and sorting run only when the result is
            // enumerated.
            return x3;
        }

        private object GetPropValue(object src, int index)
        {
            // Each element must be an object array; any other type throws InvalidCastException.
            var objarr = (object[])src;
            return objarr.GetValue(index);
        }
        public jqGridResult<T> GetFinalData(object[] Data)
        {
            // first item in the array has to be Row ID
            var query = Data.Select(s => new { id = GetPropValue(s, 0), cell = s });

            // Each row becomes { id, cell }, with the whole array as cell; only the first rows
            // entries of Data are taken, and no offset by page is applied here.
            var result = new jqGridResult<T>() { total = this.totalPages, page = page, records = totalRecords, rows = query.Take(rows) };
            
            return result;
        }

        private IQueryable<T0> SortIQueryable<T0>(IQueryable<T0> data, string fieldName, string sortOrder)
        {
            if (string.IsNullOrWhiteSpace(fieldName))
                return data;
            if (string.IsNullOrWhiteSpace(sortOrder))
                return data;
            var xParam = Expression.Parameter(typeof(T0), "i");
            // Throws ArgumentException when T0 has no property with that name.
            var xExpr = (Expression)Expression.Property(xParam, fieldName);

            // Boxing to object lets one Func<T0, object> key serve properties of any type.
            var xfilter = (Expression)Expression.Convert(xExpr, typeof(object));
            var xSort = Expression.Lambda<Func<T0, object>>(xfilter, xParam);

            // Any order other than exactly "desc" sorts ascending, while an empty field or order
            // leaves the data unsorted.
            return sortOrder == "desc" ?
                    data.OrderByDescending(xSort) :
                    data.OrderBy(xSort);
        }

    }
}
