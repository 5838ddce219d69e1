/*
 * Defines the CrossSellingMapping record and three marker attributes: ConditionField, ActionField
 * and ComparableWithEvent. Each attribute has no members and may be placed only on properties, at
 * most once per property, so its presence is the only information it gives.
 */
using System;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CrossSellingMapping
    {
        public int Id { get; set; }

        public int RetailerToClass { get; set; }

        public int RetailerToClassId { get; set; }

        public int ActivatorClassIdField { get; set; }

        public int IdField { get; set; }

        public bool IsIncludedField { get; set; }

        public bool IsIncluded { get; set; }

        public string RetailerToClassField { get; set; }

        public int RetailerToClassIdField { get; set; }
    }


    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ConditionFieldAttribute : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ActionFieldAttribute : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ComparableWithEventAttribute : Attribute
    {

    }
}
