/*
 * Declares three empty marker attributes that can be placed only on properties. They carry no
 * data, so only their presence on a property matters.
 */
using System;

namespace EVBERO.CommissionEngine.DataContracts.DataContracts
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConditionFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ActionFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ComparableWithEventAttribute : Attribute
    {
    }
}
