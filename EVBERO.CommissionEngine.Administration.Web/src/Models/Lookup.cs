/*
 * Generic id/name pair whose id type must implement IComparable, for example int or string.
 */
using System;
using System.Linq;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{
    public class Lookup<T> where T: IComparable
    {
        public T id { get; set; }
        public string name { get; set; }
    }
}
