/*
 * Turns rule definitions posted by a rule-builder page into a Windows Workflow Foundation RuleSet
 * serialized as XML, and serves the lookup lists that page needs. Each entry point first resolves
 * the schema's calculation handler name through a REST call and maps it to a business-object type,
 * whose attributed properties supply the selectable fields. GenerateResult groups each rule's
 * conditions by priority level and renders every condition from a template keyed by a numeric
 * operator id. It builds assignment statements for the actions, parses both with a reflectively
 * created rules parser and serializes the result. Operator ids do not repeat across the operator
 * enums, so one integer selects both the operator family and the template.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Common.DataContract.OT;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    /// <summary>
    /// Each request rebuilds what it needs: the handler name, business-object type and field
    /// dictionaries are recomputed per call. Only the service URL is cached on the instance, and
    /// the static maps and label lists are shared tables that nothing here modifies.
    /// </summary>
    public class RuleBuilderController : Controller
    {
        #region Private Properties
        /// <summary>
        /// Token that the earnings templates and the action builder replace with
        /// MonthlyTotalEarningsProperty, so "this.MonthlyTotalEarningsProperty[...]" becomes
        /// "this.SchemasMonthlyTotalEarnings[...]" in the final rule text.
        /// </summary>
        private const string MonthlyTotalEarningsPropertyPlaceHolder = "MonthlyTotalEarningsProperty";
        /// <summary>
        /// Matches any one of *, /, + or - anywhere in the text; a match decides whether an
        /// explicit value is appended to a chosen field as an arithmetic suffix. "*1.5" or "+10"
        /// match and "250" does not; the hyphen at the end of the class is taken literally.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex MathematicalValueRegex = new System.Text.RegularExpressions.Regex(@"[*/+-]");
        /// <summary>
        /// Replaces the EventListProperty token in the event templates. Because it is non-blank,
        /// event operators are also enabled in GetAllOperations, GenerateSingleCondition and
        /// GetEventsDictionaryAsync.
        /// </summary>
        private static readonly string EventListProperty = "AchievedCommissionableEvents";
        /// <summary>
        /// Replaces the BillListProperty token, so bill conditions index this.Bills[n].
        /// </summary>
        private static readonly string BillListProperty = "Bills";
        /// <summary>
        /// Holds the same member name as EventListProperty, so recharge conditions read the same
        /// dictionary as event conditions, keyed by strings such as "2RC".
        /// </summary>
        private static readonly string RechargeListProperty = "AchievedCommissionableEvents";
        private static readonly string MonthlyTotalEarningsProperty = "SchemasMonthlyTotalEarnings";
        /// <summary>
        /// Placeholder text of an unselected dropdown. The PropertyValue setters of the builder
        /// classes discard it, which leaves the previous value in place (null on a freshly bound
        /// object).
        /// </summary>
        public const string NoSelectionText = "--Please Select--";

        private string _administrationAPIs_ServiceHost_URL;
        /// <summary>
        /// Reads the environment variable on first use and keeps it. While the variable is unset or
        /// empty, it is read again on every access and may be null.
        /// </summary>
        private string administrationAPIs_ServiceHost_URL
        {
            get
            {
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    _administrationAPIs_ServiceHost_URL = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL");
                }
                return _administrationAPIs_ServiceHost_URL;
            }
        }

        /// <summary>
        /// Join templates indexed by PrefixLogic; {0} is the next condition or level group,
        /// appended directly after the text already built. None is never formatted: GenerateResult
        /// appends items without a joiner as they are.
        /// </summary>
        private static readonly Dictionary<int, string> LogicalOperatorsMap = new Dictionary<int, string>
        {
            { (int)LogicalOperators.None, string.Empty },
            { (int)LogicalOperators.And, " && {0}" },
            { (int)LogicalOperators.Or, " || {0}" },
            { (int)LogicalOperators.Not, " !({0})" }
        };

        /// <summary>
        /// {0} is the property name and {1} the right-hand side: either the raw explicit text or
        /// "this.Field", possibly with an arithmetic suffix. For example, operation 1 on Amount
        /// with the value 100 yields "this.Amount &gt; 100".
        /// </summary>
        private static readonly Dictionary<int, string> NumberOperatorsMap = new Dictionary<int, string>
        {
            { (int)NumberOperators.Equals, @"this.{0} == {1}" },
            { (int)NumberOperators.GreaterThan, @"this.{0} > {1}" },
            { (int)NumberOperators.LessThan, @"this.{0} < {1}" },
            { (int)NumberOperators.GreaterThanOrEquals, @"this.{0} >= {1}" },
            { (int)NumberOperators.LessThanOrEquals, @"this.{0} <= {1}" },
            { (int)NumberOperators.NotEquals, @"this.{0} != {1}" },
            { (int)NumberOperators.Empty, @"this.{0} == null" },
            { (int)NumberOperators.NotEmpty, @"this.{0} != null" }
        };

        /// <summary>
        /// {1} is placed between double quotes as written, so the right-hand side is always a
        /// string literal. Null checks come before each method call, and Empty and NotEmpty treat a
        /// null string and a zero-length string alike.
        /// </summary>
        private static readonly Dictionary<int, string> StringOperatorsMap = new Dictionary<int, string>
        {
            { (int)StringOperators.Equals, @"this.{0} == ""{1}""" },
            { (int)StringOperators.StartsWith, @"(this.{0} != null && this.{0}.StartsWith(""{1}""))" },
            { (int)StringOperators.EndsWith, @"(this.{0} != null && this.{0}.EndsWith(""{1}""))" },
            { (int)StringOperators.Contains, @"(this.{0} != null && this.{0}.Contains(""{1}""))" },
            { (int)StringOperators.NotContains, @"(this.{0} != null && !this.{0}.Contains(""{1}""))" },
            { (int)StringOperators.NotEquals, @"this.{0} != ""{1}""" },
            { (int)StringOperators.Empty, @"(this.{0} == null || this.{0}.Length == 0)" },
            { (int)StringOperators.NotEmpty, @"(this.{0} != null && this.{0}.Length > 0)" },
        };

        /// <summary>
        /// For the plain comparisons, {1} is a date expression. WithinDays takes a day offset from
        /// now in {1}, and WithinPeriod takes two offsets from now. The From variants take a base
        /// date in {1}, followed by one or two day offsets. Empty accepts either null or
        /// DateTime.MinValue as unset.
        /// </summary>
        private static readonly Dictionary<int, string> DateOperatorsMap = new Dictionary<int, string>
        {
            { (int)DateOperators.Equals, @"this.{0} == {1}" },
            { (int)DateOperators.GreaterThan, @"this.{0} > {1}" },
            { (int)DateOperators.LessThan, @"this.{0} < {1}" },
            { (int)DateOperators.GreaterThanOrEquals, @"this.{0} >= {1}" },
            { (int)DateOperators.LessThanOrEquals, @"this.{0} <= {1}" },
            { (int)DateOperators.NotEquals, @"this.{0} != {1}" },
            { (int)DateOperators.WithinDays, @"this.{0} <= DateTime.Now.AddDays({1})" },
            { (int)DateOperators.WithinDaysFrom, @"({1} != null && this.{0} >= {1} && this.{0} <= {1}.AddDays({2}))" },
            { (int)DateOperators.WithinPeriod, @"this.{0} >= DateTime.Now.AddDays({1}) && this.{0} <= DateTime.Now.AddDays({2})" },
            { (int)DateOperators.WithinPeriodFrom, @"({1} != null && this.{0} >= {1}.AddDays({2}) && this.{0} <= {1}.AddDays({3}))" },
            { (int)DateOperators.Empty, @"(this.{0} == null || this.{0} == DateTime.MinValue)" },
            { (int)DateOperators.NotEmpty, @"(this.{0} != null && this.{0} > DateTime.MinValue)" },
        };

        /// <summary>
        /// False and True need only the property in {0}; the remaining templates compare it with
        /// {1}.
        /// </summary>
        private static readonly Dictionary<int, string> BooleanOperatorsMap = new Dictionary<int, string>
        {
            { (int)BooleanOperators.False, @"this.{0} == false" },
            { (int)BooleanOperators.True, @"this.{0} == true" },
            { (int)BooleanOperators.Equals, @"this.{0} == {1}" },
            { (int)BooleanOperators.NotEquals, @"this.{0} != {1}" },
            { (int)BooleanOperators.Empty, @"this.{0} == null" },
            { (int)BooleanOperators.NotEmpty, @"this.{0} != null" },
        };

        /// <summary>
        /// {0} is the event code used as the dictionary key, and EventListProperty is a token
        /// replaced before formatting. Every timed template requires the list, the key and a
        /// DateTime later than MinValue before it compares. OccurredWithinDaysFromV2 keeps only the
        /// upper bound {1}.AddDays({2}), while OccurredWithinDaysFrom also requires the date to be
        /// on or after {1}.
        /// </summary>
        private static readonly Dictionary<int, string> EventOperatorsMap = new Dictionary<int, string>
        {
            { (int)EventOperators.Occurred, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"")"},
            { (int)EventOperators.NotOccurred, @"this.EventListProperty == null || !this.EventListProperty.ContainsKey(""{0}"")"},
            { (int)EventOperators.OccurredAfter, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue && this.EventListProperty[""{0}""].DateTime >= {1}.AddDays({2})" },
            { (int)EventOperators.OccurredWithinDays, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue && this.EventListProperty[""{0}""].DateTime <= DateTime.Now.AddDays({1})"},
            { (int)EventOperators.OccurredWithinDaysFrom, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue && this.EventListProperty[""{0}""].DateTime >= {1} && this.EventListProperty[""{0}""].DateTime <= {1}.AddDays({2})"},
            { (int)EventOperators.OccurredWithinDaysFromV2, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue "
                +" && this.EventListProperty[\"{0}\"].DateTime <= {1}.AddDays({2})"},
            { (int)EventOperators.OccurredWithinPeriod, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue && this.EventListProperty[""{0}""].DateTime >= DateTime.Now.AddDays({1}) && this.EventListProperty[""{0}""].DateTime <= DateTime.Now.AddDays({2})"},
            { (int)EventOperators.OccurredWithinPeriodFrom, @"this.EventListProperty != null && this.EventListProperty.ContainsKey(""{0}"") && this.EventListProperty[""{0}""].DateTime != null && this.EventListProperty[""{0}""].DateTime > DateTime.MinValue && this.EventListProperty[""{0}""].DateTime >= {1}.AddDays({2}) && this.EventListProperty[""{0}""].DateTime <= {1}.AddDays({3})"},
        };

        /// <summary>
        /// {1} is the zero-based bill index, {2} is the date member taken from the label, and {3}
        /// onward are the base date and day offsets. For example, "2nd BillClosureDate" with
        /// OccurredWithinDays 30 gives "this.Bills != null &amp;&amp; this.Bills[1].BillClosureDate
        /// != null &amp;&amp; this.Bills[1].BillClosureDate &lt;= DateTime.Now.AddDays(30)".
        /// </summary>
        private static readonly Dictionary<int, string> BillDateOperatorsMap = new Dictionary<int, string>
        {
            { (int)BillDateOperators.OccurredAfter, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} >= {3}.AddDays({4})" },
            { (int)BillDateOperators.OccurredWithinDays, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} <= DateTime.Now.AddDays({3})"},
            { (int)BillDateOperators.OccurredWithinDaysFrom, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} >= {3} && this.BillListProperty[{1}].{2} <= {3}.AddDays({4})"},
            { (int)BillDateOperators.OccurredWithinDaysAfter, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} >= {3} && this.BillListProperty[{1}].{2}.AddDays({4}) >={3}"},
            { (int)BillDateOperators.OccurredWithinPeriod, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} >= DateTime.Now.AddDays({3}) && this.BillListProperty[{1}].{2}  <= DateTime.Now.AddDays({4})"},
            { (int)BillDateOperators.OccurredWithinPeriodFrom, @"this.BillListProperty != null && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} >= {3}.AddDays({4}) && this.BillListProperty[{1}].{2} <= {3}.AddDays({5})"},
        };
        /// <summary>
        /// {1} is the zero-based bill index and {2} is the comparison value built in
        /// GenerateSingleCondition; only the BillAmount member is compared.
        /// </summary>
        private static readonly Dictionary<int, string> BillAmountOperatorsMap = new Dictionary<int, string>
        {
            { (int)BillAmountOperators.Equals, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount == {2}" },
            { (int)BillAmountOperators.GreaterThan, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount > {2}" },
            { (int)BillAmountOperators.LessThan, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount < {2}" },
            { (int)BillAmountOperators.GreaterThanOrEquals, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount >= {2}" },
            { (int)BillAmountOperators.LessThanOrEquals, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount <= {2}" },
            { (int)BillAmountOperators.NotEquals, @"this.BillListProperty != null && this.BillListProperty[{1}].BillAmount != {2}" },
        };
        /// <summary>
        /// {0} is the explicit count compared with the array Length.
        /// </summary>
        private static readonly Dictionary<int, string> BillLengthOperatorsMap = new Dictionary<int, string>
        {
            { (int)BillLengthOperators.Equals, @"this.BillListProperty.Length == {0}" },
            { (int)BillLengthOperators.GreaterThan, @"this.BillListProperty.Length > {0}" },
            { (int)BillLengthOperators.LessThan, @"this.BillListProperty.Length < {0}" },
            { (int)BillLengthOperators.GreaterThanOrEquals, @"this.BillListProperty.Length >= {0}" },
            { (int)BillLengthOperators.LessThanOrEquals, @"this.BillListProperty.Length <= {0}" },
            { (int)BillLengthOperators.NotEquals, @"this.BillListProperty.Length != {0}" },
        };

        /// <summary>
        /// {0} is the recharge key, which is the order number followed by "RC" (for example "1RC").
        /// {1} onward are the base date and offsets, as in the event templates.
        /// OccurredWithinDaysAfter has the same text as OccurredWithinDaysFrom.
        /// </summary>
        private static readonly Dictionary<int, string> RechargeDateOperatorsMap = new Dictionary<int, string>
        {
            { (int)RechargeDateOperators.OccurredAfter, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime >= {1}.AddDays({2})" },
            { (int)RechargeDateOperators.OccurredWithinDays, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime <= DateTime.Now.AddDays({1})"},
            { (int)RechargeDateOperators.OccurredWithinDaysFrom, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime >= {1} && this.RechargeListProperty[""{0}""].DateTime <= {1}.AddDays({2})"},
            { (int)RechargeDateOperators.OccurredWithinDaysAfter, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime >= {1} && this.RechargeListProperty[""{0}""].DateTime <= {1}.AddDays({2})"},
            { (int)RechargeDateOperators.OccurredWithinPeriod, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime >= DateTime.Now.AddDays({1}) && this.RechargeListProperty[""{0}""].DateTime <= DateTime.Now.AddDays({2})"},
            { (int)RechargeDateOperators.OccurredWithinPeriodFrom, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && this.RechargeListProperty[""{0}""].DateTime != null && this.RechargeListProperty[""{0}""].DateTime > DateTime.MinValue && this.RechargeListProperty[""{0}""].DateTime >= {1}.AddDays({2}) && this.RechargeListProperty[""{0}""].DateTime <= {1}.AddDays({3})"},
        };
        /// <summary>
        /// {0} is the recharge key and {2} the comparison value. The stored Value text goes through
        /// Decimal.Parse while the rule runs, so a non-numeric value throws at evaluation time. The
        /// continuation pieces are normal strings, so \" produces the quotes there.
        /// </summary>
        private static readonly Dictionary<int, string> RechargeAmountOperatorsMap = new Dictionary<int, string>
        {
            { (int)RechargeAmountOperators.Equals, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"") && Decimal.Parse(this.RechargeListProperty[""{0}""].Value) == {2}" },
            { (int)RechargeAmountOperators.GreaterThan, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"")"
                +"&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) > {2}" },
            { (int)RechargeAmountOperators.LessThan, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"")"
                +"&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) < {2}" },
            { (int)RechargeAmountOperators.GreaterThanOrEquals, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"")"
                +"&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) >= {2}" },
            { (int)RechargeAmountOperators.LessThanOrEquals, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"")"
                +"&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) <= {2}" },
            { (int)RechargeAmountOperators.NotEquals, @"this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(""{0}"")"
                +"&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) != {2}" },
        };

        /// <summary>
        /// {0} is the earnings code used as the key and {1} is the compared value. Empty is true
        /// when the dictionary is null, the code is absent or the amount is 0. NotEmpty needs a
        /// positive amount, so a negative total matches neither of the two.
        /// </summary>
        private static readonly Dictionary<int, string> MonthlyTotalEarningsMap = new Dictionary<int, string>
        {
            { (int)EarningsOperators.Equals, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] == {1}" },
            { (int)EarningsOperators.GreaterThan, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] > {1}" },
            { (int)EarningsOperators.LessThan, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] < {1}" },
            { (int)EarningsOperators.GreaterThanOrEquals, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] >= {1}" },
            { (int)EarningsOperators.LessThanOrEquals, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] <= {1}" },
            { (int)EarningsOperators.NotEquals, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] != {1}" },
            {(int) EarningsOperators.Empty, @"this.MonthlyTotalEarningsProperty == null || !this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") || this.MonthlyTotalEarningsProperty[""{0}""] == 0" },
            {(int)EarningsOperators.NotEmpty, @"this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(""{0}"") && this.MonthlyTotalEarningsProperty[""{0}""] > 0" }
        };

        /// <summary>
        /// Built once when the type loads: 12 bills with 3 labels each, plus "Number of Bills",
        /// gives 37 entries such as "1st BillIssueDate" and "12th BillAmount".
        /// </summary>
        private static readonly List<string> BillFields = GenerateBillFields();
        /// <summary>
        /// 3 recharges with 2 labels each, plus "Number of Recharges", gives 7 entries.
        /// </summary>
        private static readonly List<string> RechargeFields = GenerateRechargeFields();

        /// <summary>
        /// Values of a condition's PrefixLogic. They share the numbers 0 to 3 with NumberOperators
        /// but only ever index LogicalOperatorsMap.
        /// </summary>
        private enum LogicalOperators
        {
            None = 0,
            And = 1,
            Or = 2,
            Not = 3
        }

        /// <summary>
        /// Operator ids across this enum and the later operator enums do not repeat (0 to 80). The
        /// page posts only the integer, and GetOperationType and the maps use it to find both the
        /// family and the template. A new member needs an unused number and a matching map entry,
        /// or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        private enum NumberOperators
        {
            Equals = 0,
            GreaterThan = 1,
            LessThan = 2,
            GreaterThanOrEquals = 3,
            LessThanOrEquals = 4,
            NotEquals = 5,
            Empty = 6,
            NotEmpty = 7,
        }

        private enum BooleanOperators
        {
            False = 8,
            True = 9,
            Equals = 10,
            NotEquals = 11,
            Empty = 12,
            NotEmpty = 13,
        }

        private enum StringOperators
        {
            StartsWith = 14,
            EndsWith = 15,
            Contains = 16,
            NotContains = 17,
            Equals = 18,
            NotEquals = 19,
            Empty = 20,
            NotEmpty = 21,
        }

        private enum DateOperators
        {
            Equals = 22,
            GreaterThan = 23,
            LessThan = 24,
            GreaterThanOrEquals = 25,
            LessThanOrEquals = 26,
            NotEquals = 27,
            WithinDays = 28,
            WithinDaysFrom = 29,
            WithinPeriod = 30,
            WithinPeriodFrom = 31,
            Empty = 32,
            NotEmpty = 33,
        }

        private enum OperatorTypes
        {
            Number = 1,
            Boolean = 2,
            String = 3,
            Date = 4,
            Event = 5,
        }

        /// <summary>
        /// Enum.GetValues returns members sorted by value, so OccurredAfter (48) and
        /// OccurredWithinDaysFromV2 (80) are listed after OccurredWithinPeriodFrom.
        /// </summary>
        private enum EventOperators
        {
            Occurred = 34,
            NotOccurred = 35,
            OccurredWithinDays = 36,
            OccurredWithinDaysFrom = 37,
            OccurredWithinPeriod = 38,
            OccurredWithinPeriodFrom = 39,
            OccurredAfter = 48,
            OccurredWithinDaysFromV2 = 80
        }

        /// <summary>
        /// GetOperationType checks the earnings ids (40 to 47) for every schema whose field lookup
        /// fails, not only for the history handlers.
        /// </summary>
        private enum EarningsOperators
        {
            Equals = 40,
            GreaterThan = 41,
            LessThan = 42,
            GreaterThanOrEquals = 43,
            LessThanOrEquals = 44,
            NotEquals = 45,
            Empty = 46,
            NotEmpty = 47,
        }

        /// <summary>
        /// The bill and recharge operators apply to labels like "1st BillIssueDate", which are not
        /// properties. GetOperationType therefore finds their family by scanning these enums for
        /// the posted id.
        /// </summary>
        private enum BillDateOperators
        {
            OccurredWithinDays = 49,
            OccurredWithinDaysFrom = 50,
            OccurredWithinDaysAfter = 51,
            OccurredWithinPeriod = 52,
            OccurredWithinPeriodFrom = 53,
            OccurredAfter = 54
        }
        private enum BillAmountOperators
        {
            Equals = 55,
            GreaterThan = 56,
            LessThan = 57,
            GreaterThanOrEquals = 58,
            LessThanOrEquals = 59,
            NotEquals = 60,
        }
        private enum BillLengthOperators
        {
            Equals = 61,
            GreaterThan = 62,
            LessThan = 63,
            GreaterThanOrEquals = 64,
            LessThanOrEquals = 65,
            NotEquals = 66,
        }
        private enum RechargeDateOperators
        {
            OccurredWithinDays = 67,
            OccurredWithinDaysFrom = 68,
            OccurredWithinDaysAfter = 69,
            OccurredWithinPeriod = 70,
            OccurredWithinPeriodFrom = 71,
            OccurredAfter = 72
        }

        private enum RechargeAmountOperators
        {
            Equals = 73,
            GreaterThan = 74,
            LessThan = 75,
            GreaterThanOrEquals = 76,
            LessThanOrEquals = 78,
            NotEquals = 79
        }

        /// <summary>
        /// The label shape "&lt;n&gt;&lt;two-letter suffix&gt; &lt;Member&gt;" must stay as it is.
        /// GenerateSingleCondition splits on the space, drops the last two characters of the first
        /// word to get n, and uses the second word as the member name.
        /// </summary>
        private static List<string> GenerateBillFields()
        {
            var fields = new List<string>();
            for (int i = 1; i <= 12; i++)
                fields.AddRange(GetBillCustomFields(i));
            fields.Add("Number of Bills");
            return fields;
        }

        private static List<string> GetBillCustomFields(int index)
        {
            // Only 1, 2 and 3 get st, nd and rd; every other index gets th, so 11 and 12 become
            // "11th" and "12th". Every suffix is two characters long, which the parsing relies on.
            var suffix = index == 1 ? "st" : (index == 2 ? "nd" : (index == 3 ? "rd" : "th"));
            var strIndex = index + suffix;
            var list = new List<string>()
            {
                strIndex+" BillIssueDate",
                strIndex+" BillClosureDate",
                 strIndex+" BillAmount"
            };
            return list;
        }
        /// <summary>
        /// Recharge labels follow the same shape; when conditions are generated, the number becomes
        /// the "nRC" key.
        /// </summary>
        private static List<string> GenerateRechargeFields()
        {
            var fields = new List<string>();
            for (int i = 1; i <= 3; i++)
                fields.AddRange(GetRechargeCustomFields(i));
            fields.Add("Number of Recharges");
            return fields;
        }

        private static List<string> GetRechargeCustomFields(int index)
        {
            var suffix = index == 1 ? "st" : (index == 2 ? "nd" : (index == 3 ? "rd" : "th"));
            var strIndex = index + suffix;
            var list = new List<string>()
            {
                strIndex+" RechargeIssueDate",
                strIndex+" RechargeAmount"
            };
            return list;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the default view with no model.
        /// </summary>
        public ActionResult Test()
        {
            return View();
        }

        /// <summary>
        /// Gathers everything the builder page needs for one schema: the logical operators, all
        /// operator families, the field and action dictionaries (name to type name), the display
        /// labels and handler-specific extras. An unmatched handler makes GetBusinessObjectType
        /// throw before any response is built.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetLookups(Schema schema)
        {
            Type businessObjType = GetBusinessObjectType(schema);
            var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
            var actionsDict = GetBusinessObjectActionFieldsDict(businessObjType);
            // The handler is fetched again here, after GetBusinessObjectType already resolved it,
            // to choose the extras. The four history handlers get events, HbbOrderHistory gets
            // bill labels and the two activation handlers get recharge labels; other handlers get
            // null for these.
            var schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);
            var eventsDic = schemaHandlerType == "HbbOrderHistory"|| schemaHandlerType == "UpgradeHistory"|| schemaHandlerType == "PostpaidHistory"|| schemaHandlerType == "PrepaidHistory" ?
                await GetEventsDictionaryAsync() : null;
            var billList = schemaHandlerType == "HbbOrderHistory" ? BillFields : null;
            var rechargeList = schemaHandlerType == "Activation" || schemaHandlerType == "InstantActivation" ? RechargeFields : null;
            var propLabelsDic = GetBussinessObjectPropertiesLabels(businessObjType);
            // FieldsList and ActionFieldsList repeat the dictionary keys, and ValidationCheck is
            // always false here.
            var oResponse = new
            {
                OperatorList = GetIDNameList(typeof(LogicalOperators)),
                OperationsList = GetAllOperations(),
                FieldsDict = fieldsDict,
                ActionFieldsDict = actionsDict,
                FieldsList = fieldsDict.Keys.ToList(),
                ActionFieldsList = actionsDict.Keys.ToList(),
                EventsDictionary = eventsDic,
                BillFields = billList,
                RechargeFields = rechargeList,
                IsActivation = schemaHandlerType == "Activation" || schemaHandlerType == "InstantActivation" || schemaHandlerType == "InstantProductSelling",
                ValidationCheck = false,
                PropLabelsDic = propLabelsDic
            };
            return Json(oResponse);
        }

        /// <summary>
        /// Returns the operators and candidate comparison fields for one kind of operand, chosen by
        /// the prefix of type. The checks run in order, and anything unmatched, such as "Int32" or
        /// "Decimal?", falls through to the number operators; a null type throws.
        /// </summary>
        [HttpPost]
        public JsonResult GetTypeSpecificLookups(Schema schema, string type, bool isAction = false)
        {
            List<object> operationsList = null;
            List<string> operationsFieldsList = null;

            if (type.StartsWith("String"))
            {
                operationsList = GetIDNameList(typeof(StringOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                // Type names come from GetBusinessObjectFieldsDict, where nullable types end with
                // '?', so a prefix test matches "String" and "DateTime?" alike.
                operationsFieldsList = fieldsDict.Where(p => p.Value.StartsWith("String")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("DateTime"))
            {
                operationsList = GetIDNameList(typeof(DateOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                operationsFieldsList = fieldsDict.Where(p => p.Value.StartsWith("DateTime")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Boolean"))
            {
                operationsList = GetIDNameList(typeof(BooleanOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                operationsFieldsList = fieldsDict.Where(p => p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Event"))
            {
                // Event operators are compared with properties marked ComparableWithEvent rather
                // than with condition fields.
                operationsList = GetIDNameList(typeof(EventOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetComparableWithEventFields(businessObjType);
                operationsFieldsList = fieldsDict.Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Bill"))
            {
                // If the type contains Date, the bill date operators are paired with date fields.
                // Otherwise, Amount selects the amount operators and anything else selects the
                // length operators; both are paired with numeric fields.
                var order = type.Replace("Bill_", "");
                operationsList = type.Contains("Date") ? GetIDNameList(typeof(BillDateOperators)) :
                    (type.Contains("Amount") ? GetIDNameList(typeof(BillAmountOperators)) : GetIDNameList(typeof(BillLengthOperators)));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                if (type.Contains("Date"))
                {
                    operationsFieldsList = fieldsDict.Where(p => p.Value.StartsWith("DateTime")).Select(p => p.Key).ToList();
                }
                else {
                    operationsFieldsList = fieldsDict.Where(p => !p.Value.StartsWith("String") && !p.Value.StartsWith("DateTime") && !p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
                }
            }
            else if (type.StartsWith("Recharge"))
            {
                // For "Recharge_2nd RechargeIssueDate" the order is "2nd". Date types then offer
                // the matching RechargeFields labels that lack Amount ("2nd RechargeIssueDate"),
                // while amount types get no fields at all.
                var order = type.Replace("Recharge_", "").Split(' ')[0];
                operationsList = type.Contains("Date") ? GetIDNameList(typeof(RechargeDateOperators)) : GetIDNameList(typeof(RechargeAmountOperators));
                operationsFieldsList = type.Contains("Date") ? RechargeFields.Where(x => x.Contains(order) && !x.Contains("Amount")).ToList() : null;
            }
            else if (type.StartsWith("Earnings"))
            {
                // Earnings codes are compared with numeric fields, meaning any type name that does
                // not start with String, DateTime or Boolean.
                operationsList = GetIDNameList(typeof(EarningsOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                operationsFieldsList = fieldsDict.Where(p => !p.Value.StartsWith("String") && !p.Value.StartsWith("DateTime") && !p.Value.StartsWith("Boolean"))
                    .Select(p => p.Key).ToList();
            }

            else
            {
                operationsList = GetIDNameList(typeof(NumberOperators));
                var businessObjType = GetBusinessObjectType(schema);
                var fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
                operationsFieldsList = fieldsDict.Where(p => !p.Value.StartsWith("String") && !p.Value.StartsWith("DateTime") && !p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
            }

            return Json(new { Operations = operationsList, OperationFields = operationsFieldsList });
        }

        /// <summary>
        /// Builds one WF Rule per posted BuilderRule against the schema's business type. The
        /// serialized RuleSet is returned only if every rule was built; the first failure stops the
        /// loop, and its message is returned instead.
        /// </summary>
        [HttpPost]
        public JsonResult GenerateResult(List<BuilderRule> Rules, Schema schema)
        {
            // Starts as a generic failure with no message; it becomes Success only when the count
            // check after the loop passes.
            BusinessResponse oResponse = new BusinessResponse(ResponseCode.GeneralFailure);
            // The parser checks the names used in conditions and statements against the properties
            // of this business type.
            ParserProxy parser = new ParserProxy(GetBusinessObjectType(schema));
            RuleSet ruleSet = new RuleSet();
            StringBuilder sbRule;
            StringBuilder sbResult;

            foreach (BuilderRule oRule in Rules)
            {
                // Catches failures while rendering, such as an unknown operator id, a malformed
                // period or an ordinal label that does not parse, and stops at the first one.
                try
                {
                    // A rule with no conditions, or whose rendered condition is blank, adds
                    // nothing to the set. The final count then differs, and the generic failure is
                    // returned.
                    if (oRule.Conditions.Any())
                    {
                        sbResult = new StringBuilder();

                        // 1. Create the condition expression
                        List<int> levels = oRule.Conditions.Select(c => c.PriorityLevel).Distinct()
                            .OrderBy(l => l).ToList();
                        // Each level becomes "prefix;(expression)", where prefix is the
                        // PrefixLogic of that level's first condition and is later used to join
                        // the level to the one before it. Levels are visited in ascending order.
                        List<string> lStrResults = new List<string>();
                        foreach (var level in levels)
                        {
                            List<BuilderRuleCondition> conditions = oRule.Conditions.Where(c => c.PriorityLevel ==
                                level).ToList();
                            sbRule = new StringBuilder("(");
                            for (int i = 0; i < conditions.Count; i++)
                            {
                                // The first condition of a level, or any condition without a
                                // joiner, is appended directly. The first condition's own prefix
                                // is used instead to join the whole level.
                                if (i == 0 || conditions[i].PrefixLogic == (int)LogicalOperators.None)
                                {
                                    sbRule.Append(GenerateSingleCondition(conditions[i], schema));
                                }
                                else
                                {
                                    sbRule.AppendFormat(LogicalOperatorsMap[conditions[i].PrefixLogic], GenerateSingleCondition(conditions[i], schema));
                                }
                            }
                            sbRule.Append(")");
                            lStrResults.Add(string.Format("{0};{1}", (int)conditions[0].PrefixLogic, sbRule.ToString()));
                        }
                        // Example: A and B (And) at level 1 and C (Or) at level 2 give "0;(A &&
                        // B)" and "2;(C)", which join into "(A && B) || (C)". The first level's
                        // prefix is never applied.
                        for (int i = 0; i < lStrResults.Count; i++)
                        {
                            string[] keyValuePair = lStrResults[i].Split(';');
                            if (i == 0 || int.Parse(keyValuePair[0]) == (int)LogicalOperators.None)
                            {
                                sbResult.Append(keyValuePair[1]);
                            }
                            else
                            {
                                sbResult.AppendFormat(LogicalOperatorsMap[int.Parse(keyValuePair[0])], keyValuePair[1]);
                            }
                        }
                        string condition = sbResult.ToString();

                        // 2. Create the action statements
                        string actionResult = GenerateActionsResult(oRule, schema);

                        // 3. Create the Rule from the Condition and Action
                        if (!string.IsNullOrWhiteSpace(condition))
                        {
                            try
                            {
                                // Removes any &&-separated part that equals the part right before
                                // it, character for character including spaces. So "x&&x&&y"
                                // becomes "x&&y", while "x && x" stays because "x " and " x"
                                // differ.
                                var conditionParts = condition.Split(new string[] { "&&" }, StringSplitOptions.None);
                                condition = string.Join("&&", conditionParts.Where((part, index) => index == 0 || part != conditionParts[index - 1]));
                                // ParserProxy calls the parser through reflection, so syntax
                                // errors arrive wrapped in TargetInvocationException and are
                                // unwrapped below.
                                var oCondition = parser.ParseCondition(condition);
                                var oThenActions = parser.ParseStatementList(actionResult);
                                // The rule takes the posted name and active flag; its then-actions
                                // come from GenerateActionsResult and may end with Halt.
                                Rule oRuleLocal = new Rule(oRule.Name, oCondition, oThenActions);
                                oRuleLocal.Active = oRule.IsActive;
                                ruleSet.Rules.Add(oRuleLocal);
                            }
                            catch (TargetInvocationException ex)
                            {
                                if (ex.InnerException != null)
                                {
                                    // The inner exception is matched by type name. A syntax error
                                    // is reported with Failure and any other inner error with
                                    // GeneralFailure; either way, no further rules are processed.
                                    if (ex.InnerException.GetType().Name == "RuleSyntaxException")
                                    {
                                        oResponse = new BusinessResponse(ResponseCode.Failure, "Rule is invalid " +
                                            "because of the following error:\n" + ex.InnerException.Message);
                                        break;
                                    }
                                    oResponse = new BusinessResponse(ResponseCode.GeneralFailure, "Error:\n" +
                                        ex.InnerException.Message);
                                    break;
                                }
                                oResponse = new BusinessResponse(ResponseCode.GeneralFailure, "Error:\n" + ex.Message);
                                break;
                            }
                            catch (Exception ex)
                            {
                                oResponse = new BusinessResponse(ResponseCode.GeneralFailure, "Error:\n" + ex.Message);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    oResponse = new BusinessResponse(ResponseCode.GeneralFailure, "Error:\n" + ex.Message);
                    break;
                }
            }

            // Success needs one Rule per posted rule, so a skipped rule or any break leaves the
            // failure set earlier. A null Rules list throws at the foreach.
            if (ruleSet.Rules.Count == Rules.Count)
            {
                oResponse = new BusinessResponse(ResponseCode.Success);
                oResponse.ResultData = new { RulesString = SerializeRuleSet(ruleSet) };
            }

            var jResult = Json(oResponse);
            return jResult;
        }

        #endregion

        #region Private Methods

        private string GetAuthorization()
        {
            return "";
        }

        /// <summary>
        /// Maps the handler name to the fact type used for fields and parsing; Activation and
        /// InstantActivation share one type. Any other name throws, including the empty name
        /// returned when no specification matches.
        /// </summary>
        private Type GetBusinessObjectType(Schema schema)
        {
            string str = GetSchemaCalculationHandler(schema.CalculationSpecificationID);

            switch (str)
            {
                case "HbbOrderHistory":
                    return typeof(CommissionHbbOrderData);
                case "PostpaidHistory":
                    return typeof(CommissionPostpaidData);
                case "PrepaidHistory":
                    return typeof(CommissionPrepaidData);
                case "UpgradeHistory":
                    return typeof(CommissionUpgradeData);
                case "DirectSalesSchema":
                    return typeof(CommissionDirectSalesData);
                case "Activation":
                case "InstantActivation":
                    return typeof(CommissionElementData);
            }

            throw new Exception("UnHandeled schema type");
        }

        /// <summary>
        /// Map from name to type name for properties marked ConditionField. Nullable&lt;T&gt; is
        /// shown as "T?", so int? becomes "Int32?" while DateTime stays "DateTime".
        /// </summary>
        private Dictionary<string, string> GetBusinessObjectFieldsDict(Type bsinessObjType)
        {
            var dictProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties().Where(p => p.GetCustomAttributes(true).Any(a =>
                a is ConditionFieldAttribute)).ToList().ForEach(p => dictProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + '?' : p.PropertyType.Name));

            return dictProperties;
        }

        /// <summary>
        /// Display label for each property that carries any of the three field attributes: its
        /// DisplayName when present, otherwise the property name.
        /// </summary>
        private Dictionary<string, string> GetBussinessObjectPropertiesLabels(Type bsinessObjType)
        {
            var dictProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties().Where(p => p.GetCustomAttributes(true).Any(a =>
                a is ConditionFieldAttribute || a is ActionFieldAttribute || a is ComparableWithEventAttribute)).ToList().ForEach(p => dictProperties.Add(p.Name, p.GetCustomAttributes(typeof(DisplayNameAttribute)).Any() ? p.GetCustomAttributes<DisplayNameAttribute>().First().DisplayName : p.Name));

            return dictProperties;
        }

        /// <summary>
        /// Same shape as the condition-field map, restricted to properties marked
        /// ComparableWithEvent.
        /// </summary>
        private Dictionary<string, string> GetComparableWithEventFields(Type businessObjType)
        {
            var dictProperties = new Dictionary<string, string>();
            businessObjType.GetProperties().Where(p => p.GetCustomAttributes(true).Any(a =>
                a is ComparableWithEventAttribute)).ToList().ForEach(p => dictProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + '?' : p.PropertyType.Name));
            return dictProperties;
        }

        /// <summary>
        /// Same shape for properties marked ActionField. GenerateActionsResult compares these type
        /// names with the condition-field type names to decide whether to add a cast.
        /// </summary>
        private Dictionary<string, string> GetBusinessObjectActionFieldsDict(Type bsinessObjType)
        {
            var dictActionProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties().Where(p => p.GetCustomAttributes(true).Any(a =>
                a is ActionFieldAttribute)).ToList().ForEach(p => dictActionProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + '?' : p.PropertyType.Name));

            return dictActionProperties;
        }

        /// <summary>
        /// Turns each member of an enum into an object with the boxed member as Id and its name as
        /// Name. The order is that of Enum.GetValues, which is ascending by value.
        /// </summary>
        private List<object> GetIDNameList(Type enumType)
        {
            Array oArray = Enum.GetValues(enumType);
            List<object> list = new List<object>();

            for (int i = 0; i < oArray.Length; i++)
            {
                list.Add(new
                {
                    Id = oArray.GetValue(i),
                    Name = oArray.GetValue(i).ToString()
                });
            }

            return list;
        }

        /// <summary>
        /// Concatenates every operator family in a fixed order. The later families are added only
        /// while their list property names are non-blank, which all four are as declared.
        /// </summary>
        private List<object> GetAllOperations()
        {
            var listResults = GetIDNameList(typeof(NumberOperators));
            listResults.AddRange(GetIDNameList(typeof(BooleanOperators)));
            listResults.AddRange(GetIDNameList(typeof(StringOperators)));
            listResults.AddRange(GetIDNameList(typeof(DateOperators)));
            if (!string.IsNullOrWhiteSpace(EventListProperty))
            {
                listResults.AddRange(GetIDNameList(typeof(EventOperators)));
            }
            if (!string.IsNullOrWhiteSpace(BillListProperty))
            {
                listResults.AddRange(GetIDNameList(typeof(BillDateOperators)));
                listResults.AddRange(GetIDNameList(typeof(BillAmountOperators)));
                listResults.AddRange(GetIDNameList(typeof(BillLengthOperators)));
            }
            if (!string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                listResults.AddRange(GetIDNameList(typeof(RechargeDateOperators)));
                listResults.AddRange(GetIDNameList(typeof(RechargeAmountOperators)));
            }
            if (!string.IsNullOrWhiteSpace(MonthlyTotalEarningsProperty))
            {
                listResults.AddRange(GetIDNameList(typeof(EarningsOperators)));
            }
            return listResults;
        }

        /// <summary>
        /// Renders one condition as rule text. The family comes from the field type or, for names
        /// that are not properties, from the operator id. The right-hand side is the explicit value
        /// when no field is chosen, otherwise "this.Field". Every branch indexes a map with
        /// condition.Operation, so an id outside that branch's family throws.
        /// </summary>
        private string GenerateSingleCondition(BuilderRuleCondition condition, Schema schema)
        {
            Type oOperationType = GetOperationType(condition.FirstOperandProperty, schema, condition.Operation);
            string strPropertyValue = string.IsNullOrWhiteSpace(condition.PropertyValue)
                ? condition.ExplicitValue
                : string.Format(@"this.{0}", condition.PropertyValue);

            // String properties use the string templates whether or not a field was chosen for the
            // right-hand side.
            if (oOperationType == typeof(StringOperators))
            {
                return string.Format(StringOperatorsMap[condition.Operation], condition.FirstOperandProperty,
                    strPropertyValue);
            }
            else if (oOperationType == typeof(DateOperators))
            {
                string[] space;
                int firstValue;
                int secondValue;
                switch (condition.Operation)
                {
                    // WithinDays uses the right-hand value as the day offset: an explicit 7 gives
                    // "this.D <= DateTime.Now.AddDays(7)".
                    case (int)DateOperators.WithinDays:
                        return string.Format(DateOperatorsMap[condition.Operation],
                            condition.FirstOperandProperty, strPropertyValue);
                    // Here the chosen field is the base date and the explicit value is the span.
                    // For example, field Start with 30 gives "(this.Start != null && this.D >=
                    // this.Start && this.D <= this.Start.AddDays(30))".
                    case (int)DateOperators.WithinDaysFrom:
                        return string.Format(DateOperatorsMap[condition.Operation],
                            condition.FirstOperandProperty, strPropertyValue, condition.ExplicitValue);
                    case (int)DateOperators.WithinPeriod:
                        // Periods are written "a-b" and split on '-', so "10-40" gives "this.D >=
                        // DateTime.Now.AddDays(10) && this.D <= DateTime.Now.AddDays(40)". A
                        // leading minus, as in "-10-0", yields an empty first part and int.Parse
                        // throws; a value with no '-' throws on the second index.
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(DateOperatorsMap[condition.Operation],
                            condition.FirstOperandProperty, firstValue, secondValue);
                    case (int)DateOperators.WithinPeriodFrom:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(DateOperatorsMap[condition.Operation],
                            condition.FirstOperandProperty, strPropertyValue, firstValue, secondValue);
                    default:
                        // Only a typed literal is wrapped in DateTime.Parse("...") so the rule
                        // parser sees a date; a field reference is compared directly.
                        if (string.IsNullOrWhiteSpace(condition.PropertyValue))
                            strPropertyValue = string.Format(@"DateTime.Parse(""{0}"")", strPropertyValue);
                        return string.Format(DateOperatorsMap[condition.Operation],
                            condition.FirstOperandProperty, strPropertyValue);
                }
            }
            else if (oOperationType == typeof(BooleanOperators))
            {
                switch (condition.Operation)
                {
                    case (int)BooleanOperators.False:
                    case (int)BooleanOperators.True:
                        return string.Format(BooleanOperatorsMap[condition.Operation], condition.FirstOperandProperty);
                    default:
                        return string.Format(BooleanOperatorsMap[condition.Operation], condition.FirstOperandProperty,
                            strPropertyValue);
                }
            }
            else if (oOperationType == typeof(EventOperators) && !string.IsNullOrWhiteSpace(EventListProperty))
            {
                // The token is swapped for the real member name before formatting, and the event
                // code posted as FirstOperandProperty fills {0}.
                string eventListProperty = EventOperatorsMap[condition.Operation].Replace("EventListProperty", EventListProperty);
                switch (condition.Operation)
                {
                    case (int)EventOperators.OccurredAfter:
                        return string.Format(eventListProperty, condition.FirstOperandProperty, strPropertyValue, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinDays:
                        // OccurredWithinDays ignores any chosen field and uses the explicit value
                        // as the day offset.
                        return string.Format(eventListProperty, condition.FirstOperandProperty, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinDaysFrom:
                        return string.Format(eventListProperty, condition.FirstOperandProperty, strPropertyValue, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinDaysFromV2:
                        return string.Format(eventListProperty, condition.FirstOperandProperty, strPropertyValue, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinPeriod:
                        // Uses the same "a-b" period format and splitting as the date branch.
                        var space = condition.ExplicitValue.Split('-');
                        var firstValue = int.Parse(space[0].Trim());
                        var secondValue = int.Parse(space[1].Trim());
                        return string.Format(eventListProperty, condition.FirstOperandProperty, firstValue, secondValue);
                    case (int)EventOperators.OccurredWithinPeriodFrom:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(eventListProperty, condition.FirstOperandProperty, strPropertyValue, firstValue, secondValue);
                    default:
                        return string.Format(eventListProperty, condition.FirstOperandProperty);
                }
            }
            else if (oOperationType == typeof(BillAmountOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                // The order comes from the label: "3rd BillAmount" splits to "3rd", loses its
                // two-letter suffix and parses to 3, which gives index 2.
                var orderStr = condition.FirstOperandProperty.Split(' ');
                var order = int.Parse(orderStr[0].Remove(orderStr[0].Length - 2, 2));
                var bill = BillAmountOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                // With a field chosen and no explicit value, the field is multiplied by the order.
                // For example, field Target on the 3rd bill gives "this.Target *3", and
                // GreaterThan then renders "this.Bills != null && this.Bills[2].BillAmount >
                // this.Target *3". An explicit value is appended after the field instead, and
                // without a field the explicit value stands alone.
                var explicitValue=string.IsNullOrEmpty(condition.ExplicitValue) ? $"*{order}" : condition.ExplicitValue;
                var value = string.IsNullOrEmpty(condition.PropertyValue) ? condition.ExplicitValue : "this." + condition.PropertyValue + " " + explicitValue;
                return string.Format(bill, order, order - 1, value);
            }
            else if (oOperationType == typeof(BillLengthOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                // The explicit value is used as the count, whatever field may have been chosen.
                var bill = BillLengthOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                return string.Format(bill, condition.ExplicitValue);
            }
            else if (oOperationType == typeof(BillDateOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                // The date member comes from the second word of the label, such as BillIssueDate;
                // the index is the order minus one.
                var orderStr = condition.FirstOperandProperty.Split(' ');
                var order = int.Parse(orderStr[0].Remove(orderStr[0].Length - 2, 2));
                var dateType = orderStr[1];
                var bill = BillDateOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                string[] space;
                int firstValue;
                int secondValue;
                switch (condition.Operation)
                {
                    // Only the part of the right-hand value before its first space is used as the
                    // base date.
                    case (int)BillDateOperators.OccurredAfter:
                        return string.Format(bill, order,
                             order - 1,
                            dateType, strPropertyValue.Split(' ')[0], condition.ExplicitValue);
                    case (int)BillDateOperators.OccurredWithinDays:
                        return string.Format(bill, order,
                             order - 1,
                            dateType, condition.ExplicitValue);
                    case (int)BillDateOperators.OccurredWithinDaysFrom:
                    case (int)BillDateOperators.OccurredWithinDaysAfter:
                        return string.Format(bill, order,
                             order - 1,
                            dateType, strPropertyValue.Split(' ')[0], condition.ExplicitValue);
                    case (int)BillDateOperators.OccurredWithinPeriod:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(bill,  order,
                             order - 1,
                            dateType, firstValue, secondValue);
                    case (int)BillDateOperators.OccurredWithinPeriodFrom:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(bill, order,
                             order - 1,
                            dateType, strPropertyValue.Split(' ')[0], firstValue, secondValue);
                    default:
                        return string.Format(bill, order,
                             order - 1,
                            dateType);
                }
            }
            else if (oOperationType == typeof(BillAmountOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                var orderStr = condition.FirstOperandProperty.Split(' ');
                var order = int.Parse(orderStr[0].Remove(orderStr[0].Length - 2, 2));
                var bill = BillAmountOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                return string.Format(bill, order, order - 1, condition.ExplicitValue);
            }
            else if (oOperationType == typeof(BillLengthOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                var bill = BillLengthOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                return string.Format(bill, condition.ExplicitValue);
            }
            else if (oOperationType == typeof(RechargeDateOperators) && !string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                // Recharge labels are turned into dictionary keys: "2nd RechargeIssueDate" gives
                // order 2 and key "2RC".
                var orderStr = condition.FirstOperandProperty.Split(' ');
                var order = int.Parse(orderStr[0].Remove(orderStr[0].Length - 2, 2));
                var dateType = orderStr[1];
                var recharge = RechargeDateOperatorsMap[condition.Operation].Replace("RechargeListProperty", RechargeListProperty);
                string[] space;
                int firstValue;
                int secondValue;
                switch (condition.Operation)
                {
                    case (int)RechargeDateOperators.OccurredAfter:
                        return string.Format(recharge, order.ToString() + "RC", strPropertyValue, condition.ExplicitValue);
                    case (int)RechargeDateOperators.OccurredWithinDays:
                        return string.Format(recharge, order.ToString() + "RC", condition.ExplicitValue);
                    case (int)RechargeDateOperators.OccurredWithinDaysFrom:
                    case (int)RechargeDateOperators.OccurredWithinDaysAfter:
                        return string.Format(recharge, order.ToString() + "RC", strPropertyValue, condition.ExplicitValue);
                    case (int)RechargeDateOperators.OccurredWithinPeriod:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(recharge, order.ToString() + "RC", firstValue, secondValue);
                    case (int)RechargeDateOperators.OccurredWithinPeriodFrom:
                        space = condition.ExplicitValue.Split('-');
                        firstValue = int.Parse(space[0].Trim());
                        secondValue = int.Parse(space[1].Trim());
                        return string.Format(recharge, order.ToString() + "RC", strPropertyValue, firstValue, secondValue);
                    default:
                        return string.Format(recharge, order.ToString() + "RC");
                }
            }
            else if (oOperationType == typeof(RechargeAmountOperators) && !string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                var orderStr = condition.FirstOperandProperty.Split(' ');
                var order = int.Parse(orderStr[0].Remove(orderStr[0].Length - 2, 2));
                var recharge = RechargeAmountOperatorsMap[condition.Operation].Replace("RechargeListProperty", RechargeListProperty);
                // The key fills {0} and the explicit value fills {2} of the amount template.
                return string.Format(recharge, order.ToString()+"RC", order - 1, condition.ExplicitValue);
            }
            else if (oOperationType == typeof(EarningsOperators) && !string.IsNullOrWhiteSpace(MonthlyTotalEarningsProperty))
            {
                // FirstOperandProperty here is an earnings code used as the dictionary key, and
                // the placeholder member is renamed to SchemasMonthlyTotalEarnings.
                var earning = MonthlyTotalEarningsMap[condition.Operation].Replace(MonthlyTotalEarningsPropertyPlaceHolder, MonthlyTotalEarningsProperty);
                // An explicit value containing an operator is appended to a chosen field: field
                // Target with "*0.9" gives the right-hand side "this.Target*0.9". Without a field,
                // the explicit value alone is used.
                if (!string.IsNullOrWhiteSpace(condition.PropertyValue) && !string.IsNullOrWhiteSpace(condition.ExplicitValue) && MathematicalValueRegex.Match(condition.ExplicitValue).Success) strPropertyValue += condition.ExplicitValue;
                return string.Format(earning, condition.FirstOperandProperty, strPropertyValue);
            }
            else
            {
                // Number fields follow the same suffix rule: Amount >= field Base with "+5" gives
                // "this.Amount >= this.Base+5".
                if (!string.IsNullOrWhiteSpace(condition.PropertyValue) && !string.IsNullOrWhiteSpace(condition.ExplicitValue) && MathematicalValueRegex.Match(condition.ExplicitValue).Success) strPropertyValue += condition.ExplicitValue;
                return string.Format(NumberOperatorsMap[condition.Operation], condition.FirstOperandProperty, strPropertyValue);
            }
        }

        /// <summary>
        /// Produces one line "this.Property = expression" per action, followed by Halt when the
        /// rule is haltable. A rule with no actions yields an empty string and no Halt.
        /// </summary>
        private string GenerateActionsResult(BuilderRule oRule, Schema schema)
        {
            StringBuilder sbRule = new StringBuilder("");

            if (oRule.ThenActions.Any())
            {
                string propValueExpression = string.Empty;
                foreach (BuilderAction ba in oRule.ThenActions)
                {
                    propValueExpression = string.Empty;
                    // The type family of the target decides whether literals are quoted and
                    // whether a source field needs a cast.
                    Type oOperationType = GetOperationType(ba.AssignedProperty, schema);
                    // PropertyValues joins PropertyValue and ExtraPropertyValue with a comma, and
                    // each part is handled below in turn.
                    if (!string.IsNullOrWhiteSpace(ba.PropertyValues)) //we have fields to use in the calculation
                    {
                        //handle multiple fields and an extra value
                        foreach (var v in ba.PropertyValues.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(v))
                            {
                                continue;
                            }

                            // a value that is no field of the business object is a monthly earnings code
                            var operationType = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).ContainsKey(v) || GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema)).ContainsKey(v)
                                ? GetOperationType(v, schema) : typeof(EarningsOperators);
                            // An earnings code replaces the expression built so far with a lookup
                            // such as this.SchemasMonthlyTotalEarnings["CODE"], rather than adding
                            // to it.
                            if (operationType == typeof(EarningsOperators))
                            {
                                propValueExpression = string.Format(@"this.MonthlyTotalEarningsProperty[""{0}""]", v).Replace(MonthlyTotalEarningsPropertyPlaceHolder, MonthlyTotalEarningsProperty);
                            }
                            else
                            {
                                string wrapper = string.Empty;

                                if (oOperationType == typeof(NumberOperators))
                                {
                                    // When the target's type name differs from the source field's
                                    // type name, the source is cast to the target type. For
                                    // example, a Decimal target fed from an Int32 field gives
                                    // "(Decimal)this.Count".
                                    if ( GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema))[ba.AssignedProperty] != (GetBusinessObjectFieldsDict(GetBusinessObjectType(schema))[v]))
                                    {
                                        wrapper = string.Format(@"({0})", GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema))[ba.AssignedProperty]);
                                    }
                                }

                                // Fields after the first one in the list are multiplied in:
                                // "Rate,Count" gives "this.Rate*this.Count".
                                if (ba.PropertyValues.IndexOf(v) > 0) propValueExpression += "*";

                                propValueExpression += string.Format(@"{0}this.{1}", wrapper, v);
                            }
                        }
                        // An explicit value containing an operator is appended at the end, so
                        // "+10" turns the above into "this.Rate*this.Count+10". An explicit value
                        // without an operator is dropped when fields are chosen.
                        if (!string.IsNullOrWhiteSpace(ba.ExplicitValue) && MathematicalValueRegex.Match(ba.ExplicitValue).Success)
                        {
                            propValueExpression += ba.ExplicitValue;
                        }
                    }
                    else //the custom explicit value used
                    {
                        // Without fields, the explicit value is the whole expression, and it is
                        // quoted only for string targets.
                        propValueExpression = oOperationType == typeof(StringOperators) ?
                            string.Format(@"""{0}""", ba.ExplicitValue) : ba.ExplicitValue;
                    }
                    sbRule.AppendLine(string.Format(@"this.{0} = {1}", ba.AssignedProperty, propValueExpression));
                }

                // Halt is the WF rules statement that stops evaluation of the rule set once this
                // rule's actions have run.
                if (oRule.IsHaltable)
                {
                    sbRule.AppendLine("Halt");
                }
            }

            return sbRule.ToString();
        }

        /// <summary>
        /// Finds the operator family for a property name. Condition fields come first, then action
        /// fields. For any other name (event codes, bill or recharge labels, earnings codes), the
        /// handler and the operator id decide. Operand defaults to 0, which for the listed handlers
        /// means event operators.
        /// </summary>
        private Type GetOperationType(string selectedProperty, Schema schema, int Operand = 0)
        {
            string selectedPropType;
            if (!GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).TryGetValue(selectedProperty, out selectedPropType))
            {
                GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema)).TryGetValue(selectedProperty, out selectedPropType);
            }
            if (string.IsNullOrEmpty(selectedPropType))
            {
                var schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);
                if (schemaHandlerType == "HbbOrderHistory" || schemaHandlerType == "Activation" || schemaHandlerType == "InstantActivation" || schemaHandlerType == "InstantProductSelling" || schemaHandlerType == "Dealer" || schemaHandlerType == "PostpaidHistory" || schemaHandlerType == "PrepaidHistory" || schemaHandlerType == "UpgradeHistory")
                {
                    // A non-zero id is matched against the event, bill and recharge enums in turn;
                    // an id found in none of them goes on to the earnings check.
                    if (Operand != 0)
                    {
                        foreach (EventOperators enumVal in Enum.GetValues(typeof(EventOperators))) if ((int)enumVal == Operand) return typeof(EventOperators);
                        foreach (BillDateOperators enumVal in Enum.GetValues(typeof(BillDateOperators))) if ((int)enumVal == Operand) return typeof(BillDateOperators);
                        foreach (BillAmountOperators enumVal in Enum.GetValues(typeof(BillAmountOperators))) if ((int)enumVal == Operand) return typeof(BillAmountOperators);
                        foreach (BillLengthOperators enumVal in Enum.GetValues(typeof(BillLengthOperators))) if ((int)enumVal == Operand) return typeof(BillLengthOperators);
                        foreach (RechargeDateOperators enumVal in Enum.GetValues(typeof(RechargeDateOperators))) if ((int)enumVal == Operand) return typeof(RechargeDateOperators);
                        foreach (RechargeAmountOperators enumVal in Enum.GetValues(typeof(RechargeAmountOperators))) if ((int)enumVal == Operand) return typeof(RechargeAmountOperators);
                    }
                    else
                        return typeof(EventOperators);
                }
                // Earnings ids are recognised for every handler, including those outside the list
                // above.
                foreach (EarningsOperators enumVal in Enum.GetValues(typeof(EarningsOperators))) if ((int)enumVal == Operand) return typeof(EarningsOperators);
            }
            // These are prefix tests on the type name, so nullable names such as "DateTime?" map
            // like their base type. Anything not listed maps to the number operators.
            if (selectedPropType.StartsWith("String"))
            {
                return typeof(StringOperators);
            }
            else if (selectedPropType.StartsWith("DateTime"))
            {
                return typeof(DateOperators);
            }
            else if (selectedPropType.StartsWith("Bill"))
            {
                return typeof(BillDateOperators);
            }
            else if (selectedPropType.StartsWith("Recharge"))
            {
                return typeof(RechargeDateOperators);
            }
            else if (selectedPropType.StartsWith("Boolean"))
            {
                return typeof(BooleanOperators);
            }
            else
            {
                return typeof(NumberOperators);
            }
        }

        /// <summary>
        /// Writes the rule set as workflow markup XML into a StringBuilder and returns the text; a
        /// null set gives null.
        /// </summary>
        private string SerializeRuleSet(RuleSet ruleSet)
        {
            if (ruleSet != null)
            {
                WorkflowMarkupSerializer xom = new WorkflowMarkupSerializer();
                StringBuilder sb = new StringBuilder();
                XmlWriter xw = XmlWriter.Create(sb);
                xom.Serialize(xw, ruleSet);
                return sb.ToString();
            }
            return null;
        }

        private RuleSet DeserializeRuleSet(string ruleSetXmlString)
        {
            if (!string.IsNullOrWhiteSpace(ruleSetXmlString))
            {
                WorkflowMarkupSerializer xom = new WorkflowMarkupSerializer();
                StringReader stringReader = new StringReader(ruleSetXmlString);
                // DTD processing is prohibited and no resolver is set, so the reader does not
                // fetch external definitions while the markup is read back into a RuleSet.
                XmlTextReader xr = new XmlTextReader(stringReader) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                return xom.Deserialize(xr) as RuleSet;
            }
            return null;
        }

        /// <summary>
        /// Fetches the commissionable events and returns a map from code to name, or null when the
        /// call returns null. Duplicate codes make Dictionary.Add throw.
        /// </summary>
        private async Task<Dictionary<string, string>> GetEventsDictionaryAsync()
        {
            Dictionary<string, string> dic = null;

            if (!string.IsNullOrWhiteSpace(EventListProperty))
            {
                var headerParams = GetHeaderParams();
                var commissionableEvents = await RESTAPIWrapper.Call<List<CommissionableEvent>>
                    (administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetCommissionableEventList", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.GET,headerParams:headerParams  );
                if (commissionableEvents != null)
                {
                    dic = new Dictionary<string, string>();
                    commissionableEvents.ForEach(e => dic.Add(e.Code, e.Name));
                }
            }

            return dic;
        }

        /// <summary>
        /// Returns the handler type name for a calculation specification id, or an empty string
        /// when none matches. It waits synchronously for the full specification list, which is
        /// fetched on every call. SingleOrDefault throws if two specifications share the id.
        /// </summary>
        private string GetSchemaCalculationHandler(long CalcSpecID)
        {
            var handlerType = string.Empty;
            var scs = GetSchemaCalculationSpecifications().Result.SingleOrDefault(scs => scs.ID == CalcSpecID);
            if (scs != null)
            {
                handlerType = scs.SchemaHandlerType;
            }
            return handlerType;
        }

        private async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            var calcSpecificationList = new List<SchemaCalculationSpecification>();
            var headerParams = GetHeaderParams();
            calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSchemaCalculationSpecifications", GetAuthorization(), resultRootName: null, onResponse: null, RESTAPIWrapper.RESTType.GET, headerParams: headerParams  );
            return calcSpecificationList;
        }
        /// <summary>
        /// Every service call sends the ApiKey environment variable as the api-key header; an unset
        /// variable gives a null header value.
        /// </summary>
        private Dictionary<string, string> GetHeaderParams()
        {
            var headerParams = new Dictionary<string, string>();
            var apiKey = Environment.GetEnvironmentVariable("ApiKey");
            headerParams.Add("api-key", apiKey);
            return headerParams;
        }

        #endregion

        #region Private Classes
        /// <summary>
        /// Posted rule definition. The constructor supplies defaults for anything the page omits:
        /// the name "Rule 1", active, haltable, and empty condition and action lists.
        /// </summary>
        public class BuilderRule
        {
            public string Name { get; set; }
            public bool IsActive { get; set; }
            public bool IsHaltable { get; set; }
            public List<BuilderRuleCondition> Conditions { get; set; }
            public List<BuilderAction> ThenActions { get; set; }

            public BuilderRule()
            {
                Name = "Rule 1";
                IsActive = true;
                IsHaltable = true;
                Conditions = new List<BuilderRuleCondition>();
                ThenActions = new List<BuilderAction>();
            }
        }

        /// <summary>
        /// One posted condition. PrefixLogic joins it to the previous condition of its level,
        /// Operation is the operator id, PropertyValue is a field for the right-hand side, and
        /// PriorityLevel is the group it belongs to.
        /// </summary>
        public class BuilderRuleCondition
        {
            [DisplayName("Logic")]
            public int PrefixLogic { get; set; }

            [DisplayName("Field")]
            public string FirstOperandProperty { get; set; }

            [DisplayName("Operation")]
            public int Operation { get; set; }

            private string propertyValue;
            [DisplayName("Field")]
            public string PropertyValue
            {
                get { return propertyValue; }
                // Assigning NoSelectionText leaves the stored value untouched.
                set { if (value != NoSelectionText) { propertyValue = value; } }
            }

            [DisplayName("Value")]
            public string ExplicitValue { get; set; }

            [DisplayName("Level")]
            public int PriorityLevel { get; set; }
        }

        /// <summary>
        /// One posted assignment: AssignedProperty receives an expression built from PropertyValue,
        /// ExtraPropertyValue and ExplicitValue.
        /// </summary>
        public class BuilderAction
        {
            [DisplayName("Field")]
            public string AssignedProperty { get; set; }

            private string propertyValue;
            [DisplayName("Field")]
            public string PropertyValue
            {
                get { return propertyValue; }
                set { if (value != NoSelectionText) { propertyValue = value; } }
            }

            private string extraPropertyValue;
            [DisplayName("Field")]
            public string ExtraPropertyValue
            {
                get { return extraPropertyValue; }
                set { if (value != NoSelectionText) { extraPropertyValue = value; } }
            }

            [DisplayName("Value")]
            public string ExplicitValue { get; set; }

            private string values;
            /// <summary>
            /// Computed on each read as PropertyValue, plus a comma and ExtraPropertyValue when
            /// that is non-blank, for example "Rate,Count". The backing field only holds the last
            /// result.
            /// </summary>
            public string PropertyValues
            {
                get {
                    values = PropertyValue;
                    if (!string.IsNullOrWhiteSpace(ExtraPropertyValue)) values = values + "," + ExtraPropertyValue;
                    return values; } }
        }

        /// <summary>
        /// Wraps a rules text parser reached through reflection. The parser type is looked up by
        /// name in the design assembly, built through its non-public constructor with a
        /// RuleValidation for the fact type, and its parse methods are invoked by name. Exceptions
        /// thrown inside those methods surface as TargetInvocationException.
        /// </summary>
        private class ParserProxy
        {
            private object _parser;
            private Type _parserType;

            public ParserProxy(Type factType)
            {
                // The assembly file must sit in the application base directory, because the path
                // is built from it.
                var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.Workflow.Activities.Rules.Design.dll"));
                _parserType = assembly.GetType("System.Workflow.Activities.Rules.Parser");
                Type[] parameterTypes = new Type[] { typeof(RuleValidation), typeof(string[]) };
                // RuleValidation ties parsing to the fact type, so every "this.X" must name a
                // member of that type.
                RuleValidation ruleValidation = new RuleValidation(factType);
                object[] parameters = new object[] { ruleValidation, null };

                ConstructorInfo constructor =
                    _parserType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                        null, parameterTypes, null);

                // The constructor arguments are the validation object and a null string array.
                _parser = constructor.Invoke(parameters);
            }

            /// <summary>
            /// Returns the parsed condition for a text such as "(this.Amount &gt; 100)".
            /// </summary>
            public RuleExpressionCondition ParseCondition(string fragment)
            {
                object[] parameters = new object[] { fragment };
                return (RuleExpressionCondition)_parserType.InvokeMember("ParseCondition",
                    BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
                    null, _parser, parameters);
            }

            /// <summary>
            /// Parses newline-separated statements, like those from GenerateActionsResult, into
            /// rule actions.
            /// </summary>
            public List<RuleAction> ParseStatementList(string statements)
            {
                object[] parameters = new object[] { statements };
                return (List<RuleAction>)_parserType.InvokeMember("ParseStatementList",
                    BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
                    null, _parser, parameters);
            }
        }

        #endregion

    }
}
