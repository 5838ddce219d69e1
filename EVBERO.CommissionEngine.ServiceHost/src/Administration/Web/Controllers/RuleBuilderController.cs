/*
 * Turns rules composed on an admin page into a Windows Workflow RuleSet and returns it as XML. The
 * lookup actions give the page its fields, operators and event, bill and recharge choices. These
 * come from reflection on the business object type that the schema's calculation handler selects,
 * and that handler is fetched from the admin API on each use. GenerateResult builds each rule's
 * condition from the template maps and its actions as assignment statements, then parses both with
 * the non-public Workflow parser behind ParserProxy. Operator codes are ints shared by the
 * operator enums and the maps, so one code selects both the family and the template.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Net.Http;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using EVBERO.Utilities;
using EVBERO.CommissionEngine.Common.DataContract;
using Microsoft.AspNetCore.Mvc;
using SchemaCalculationSpecification = EVBERO.CommissionEngine.Core.Domain.SchemaCalculationSpecification;
using ResponseCode = EVBERO.CommissionEngine.Common.DataContract.ResponseCode;
namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    public class RuleBuilderController : Controller
    {
        /// <summary>
        /// Matches when the text holds any of *, /, + or - anywhere; the '-' is literal because it
        /// ends the character class. An explicit value that matches is taken as arithmetic and
        /// appended after a chosen property, so "*0.5" after property Rate gives "this.Rate*0.5".
        /// One that doesn't match is dropped when a property is chosen.
        /// </summary>
        private static readonly Regex MathematicalValueRegex = new Regex("[*/+-]");

        /// <summary>
        /// Text the page sends for an untouched dropdown. The PropertyValue setters below ignore
        /// it, so such a field keeps its earlier value, which is null on a fresh object.
        /// </summary>
        public const string NoSelectionText = "--Please Select--";

        /// <summary>
        /// Token written in MonthlyTotalEarningsMap and in the action lookup string. It is replaced
        /// by MonthlyTotalEarningsProperty before formatting, so the emitted rule reads
        /// this.SchemasMonthlyTotalEarnings[...].
        /// </summary>
        private const string MonthlyTotalEarningsPropertyPlaceHolder = "MonthlyTotalEarningsProperty";
        /// <summary>
        /// Name of the dictionary property on the business object that the event templates read;
        /// the token EventListProperty in EventOperatorsMap is replaced by this value.
        /// GetAllOperations, GenerateSingleCondition and GetEventsDictionaryAsync each check it for
        /// blank before using event features.
        /// </summary>
        private static readonly string EventListProperty = "AchievedCommissionableEvents";
        private static readonly string BillListProperty = "Bills";
        /// <summary>
        /// Holds the same property name as EventListProperty, so recharge keys such as "2RC" are
        /// looked up in the same dictionary as event codes.
        /// </summary>
        private static readonly string RechargeListProperty = "AchievedCommissionableEvents";
        private static readonly string MonthlyTotalEarningsProperty = "SchemasMonthlyTotalEarnings";

        /// <summary>
        /// Maps LogicalOperators codes to the text that joins the next operand onto what is already
        /// built. Not means "and not" and wraps the operand in !( ). None is never used as a
        /// format, because GenerateResult appends None operands directly.
        /// </summary>
        private static readonly Dictionary<int, string> LogicalOperatorsMap = new Dictionary<int, string>()
        {
            { (int)LogicalOperators.None, string.Empty },
            { (int)LogicalOperators.And, " && {0}" },
            { (int)LogicalOperators.Or, " || {0}" },
            { (int)LogicalOperators.Not, " && !({0})" }
        };

        /// <summary>
        /// {0} is the chosen property name and {1} the value text built by GenerateSingleCondition:
        /// a literal, or this.Other possibly followed by arithmetic. Empty and NotEmpty ignore {1},
        /// which string.Format allows.
        /// </summary>
        private static readonly Dictionary<int, string> NumberOperatorsMap = new Dictionary<int, string>()
        {
            { (int)NumberOperators.Equals, "this.{0} == {1}" },
            { (int)NumberOperators.GreaterThan, "this.{0} > {1}" },
            { (int)NumberOperators.LessThan, "this.{0} < {1}" },
            { (int)NumberOperators.GreaterThanOrEquals, "this.{0} >= {1}" },
            { (int)NumberOperators.LessThanOrEquals, "this.{0} <= {1}" },
            { (int)NumberOperators.NotEquals, "this.{0} != {1}" },
            { (int)NumberOperators.Empty, "this.{0} == null" },
            { (int)NumberOperators.NotEmpty, "this.{0} != null" },
        };

        /// <summary>
        /// {1} lands inside a quoted string literal of the rule text, so GenerateSingleCondition
        /// escapes backslashes and quotes before formatting. The method-call templates test for
        /// null first, so a null property yields false rather than a call on null.
        /// </summary>
        private static readonly Dictionary<int, string> StringOperatorsMap = new Dictionary<int, string>()
        {
            { (int)StringOperators.Equals, "this.{0} == \"{1}\"" },
            { (int)StringOperators.StartsWith, "(this.{0} != null && this.{0}.StartsWith(\"{1}\"))" },
            { (int)StringOperators.EndsWith, "(this.{0} != null && this.{0}.EndsWith(\"{1}\"))" },
            { (int)StringOperators.Contains, "(this.{0} != null && this.{0}.Contains(\"{1}\"))" },
            { (int)StringOperators.NotContains, "(this.{0} != null && !this.{0}.Contains(\"{1}\"))" },
            { (int)StringOperators.NotEquals, "this.{0} != \"{1}\"" },
            { (int)StringOperators.Empty, "(this.{0} == null || this.{0}.Length == 0)" },
            { (int)StringOperators.NotEmpty, "(this.{0} != null && this.{0}.Length > 0)" },
        };

        /// <summary>
        /// For the fixed comparisons {1} is either this.Other or DateTime.Parse("...") around the
        /// typed date. WithinDays takes a day offset from now. WithinDaysFrom takes a base date {1}
        /// and a day count {2}. The Period forms take a from and a to offset, relative to now or to
        /// base date {1}. Empty counts DateTime.MinValue as empty.
        /// </summary>
        private static readonly Dictionary<int, string> DateOperatorsMap = new Dictionary<int, string>()
        {
            { (int)DateOperators.Equals, "this.{0} == {1}" },
            { (int)DateOperators.GreaterThan, "this.{0} > {1}" },
            { (int)DateOperators.LessThan, "this.{0} < {1}" },
            { (int)DateOperators.GreaterThanOrEquals, "this.{0} >= {1}" },
            { (int)DateOperators.LessThanOrEquals, "this.{0} <= {1}" },
            { (int)DateOperators.NotEquals, "this.{0} != {1}" },
            { (int)DateOperators.WithinDays, "this.{0} <= DateTime.Now.AddDays({1})" },
            { (int)DateOperators.WithinDaysFrom, "({1} != null && this.{0} >= {1} && this.{0} <= {1}.AddDays({2}))" },
            { (int)DateOperators.WithinPeriod, "this.{0} >= DateTime.Now.AddDays({1}) && this.{0} <= DateTime.Now.AddDays({2})" },
            { (int)DateOperators.WithinPeriodFrom, "({1} != null && this.{0} >= {1}.AddDays({2}) && this.{0} <= {1}.AddDays({3}))" },
            { (int)DateOperators.Empty, "(this.{0} == null || this.{0} == DateTime.MinValue)" },
            { (int)DateOperators.NotEmpty, "(this.{0} != null && this.{0} > DateTime.MinValue)" }
        };

        private static readonly Dictionary<int, string> BooleanOperatorsMap = new Dictionary<int, string>()
        {
            { (int)BooleanOperators.False, "this.{0} == false" },
            { (int)BooleanOperators.True, "this.{0} == true" },
            { (int)BooleanOperators.Equals, "this.{0} == {1}" },
            { (int)BooleanOperators.NotEquals, "this.{0} != {1}" },
            { (int)BooleanOperators.Empty, "this.{0} == null" },
            { (int)BooleanOperators.NotEmpty, "this.{0} != null" },
        };

        /// <summary>
        /// The token EventListProperty is swapped for the real property name before formatting,
        /// which also rewrites the member access this.EventListProperty. Each Occurred form first
        /// checks that the list exists, holds code {0} and has a date above DateTime.MinValue.
        /// OccurredWithinDaysFromV2 keeps only the upper bound {1}.AddDays({2}), while
        /// OccurredWithinDaysFrom also requires a date at or after {1}.
        /// </summary>
        private static readonly Dictionary<int, string> EventOperatorsMap = new Dictionary<int, string>()
        {
            /*{0}: Event code, {1}: Explicit Value, {2}: Pend Days*/
            { (int)EventOperators.Occurred, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\")" },
            { (int)EventOperators.NotOccurred, "this.EventListProperty == null || !this.EventListProperty.ContainsKey(\"{0}\")" },
            { (int)EventOperators.OccurredAfter, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.EventListProperty[\"{0}\"].DateTime >= {1}.AddDays({2})" },
            { (int)EventOperators.OccurredWithinDays, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.EventListProperty[\"{0}\"].DateTime <= DateTime.Now.AddDays({1})" },
            { (int)EventOperators.OccurredWithinDaysFrom, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.EventListProperty[\"{0}\"].DateTime >= {1} && this.EventListProperty[\"{0}\"].DateTime <= {1}.AddDays({2})" },
            { (int)EventOperators.OccurredWithinDaysFromV2, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue  && this.EventListProperty[\"{0}\"].DateTime <= {1}.AddDays({2})" },
            { (int)EventOperators.OccurredWithinPeriod, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.EventListProperty[\"{0}\"].DateTime >= DateTime.Now.AddDays({1}) && this.EventListProperty[\"{0}\"].DateTime <= DateTime.Now.AddDays({2})" },
            { (int)EventOperators.OccurredWithinPeriodFrom, "this.EventListProperty != null && this.EventListProperty.ContainsKey(\"{0}\") && this.EventListProperty[\"{0}\"].DateTime != null && this.EventListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.EventListProperty[\"{0}\"].DateTime >= {1}.AddDays({2}) && this.EventListProperty[\"{0}\"].DateTime <= {1}.AddDays({3})" },
        };

        /// <summary>
        /// Bills are read from an array by zero-based index, one less than the ordinal, and the
        /// Length check makes that index exist: for "3rd BillIssueDate" the templates get Length
        /// &gt;= 3 and index [2]. Where a second field appears, it is read from the same bill index
        /// as the first field.
        /// </summary>
        private static readonly Dictionary<int, string> BillDateOperatorsMap = new Dictionary<int, string>()
        {
            /*{0}: Order Index, {1}: Previous Order Index, {2}: Field Name, {3}: Second Field Name, {4}: Pend Days, {5}: Expected Pend Days, */
            { (int)BillDateOperators.OccurredAfter, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} >= this.BillListProperty[{1}].{3}.AddDays({4})" },
            { (int)BillDateOperators.OccurredWithinDays, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} <= DateTime.Now.AddDays({3})" },
            { (int)BillDateOperators.OccurredWithinDaysFrom, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} >= this.BillListProperty[{1}].{3} && this.BillListProperty[{1}].{2} <= this.BillListProperty[{1}].{3}.AddDays({4})" },
            { (int)BillDateOperators.OccurredWithinDaysAfter, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} >= this.BillListProperty[{1}].{3} && this.BillListProperty[{1}].{2}.AddDays({4}) >= this.BillListProperty[{1}].{3}" },
            { (int)BillDateOperators.OccurredWithinPeriod, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} >= DateTime.Now.AddDays({3}) && this.BillListProperty[{1}].{2} <= DateTime.Now.AddDays({4})" },
            { (int)BillDateOperators.OccurredWithinPeriodFrom, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].{2} != null && this.BillListProperty[{1}].{2} > DateTime.MinValue && this.BillListProperty[{1}].{2} >= this.BillListProperty[{1}].{3}.AddDays({4}) && this.BillListProperty[{1}].{2} <= this.BillListProperty[{1}].{3}.AddDays({5})" },
        };

        /// <summary>
        /// Uses the same index pair as the bill date templates: order 2 gives Length &gt;= 2 and
        /// this.Bills[1].BillAmount compared with the explicit value.
        /// </summary>
        private static readonly Dictionary<int, string> BillAmountOperatorsMap = new Dictionary<int, string>()
        {
            /*{0}: Order Index Length, {1}: Order Index, {2}: Value */
            { (int)BillAmountOperators.Equals, "this.BillListProperty != null && this.BillListProperty.Length >= {0}  && this.BillListProperty[{1}].BillAmount == {2}" },
            { (int)BillAmountOperators.GreaterThan, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].BillAmount > {2}" },
            { (int)BillAmountOperators.LessThan, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].BillAmount < {2}" },
            { (int)BillAmountOperators.GreaterThanOrEquals, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].BillAmount >= {2}" },
            { (int)BillAmountOperators.LessThanOrEquals, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].BillAmount <= {2}" },
            { (int)BillAmountOperators.NotEquals, "this.BillListProperty != null && this.BillListProperty.Length >= {0} && this.BillListProperty[{1}].BillAmount != {2}" },
        };

        /// <summary>
        /// {0} is the explicit count, compared directly with the number of elements in the bill
        /// array.
        /// </summary>
        private static readonly Dictionary<int, string> BillLengthOperatorsMap = new Dictionary<int, string>()
        {
            { (int)BillLengthOperators.Equals, "this.BillListProperty.Length == {0}" },
            { (int)BillLengthOperators.GreaterThan, "this.BillListProperty.Length > {0}" },
            { (int)BillLengthOperators.LessThan, "this.BillListProperty.Length < {0}" },
            { (int)BillLengthOperators.GreaterThanOrEquals, "this.BillListProperty.Length >= {0}" },
            { (int)BillLengthOperators.LessThanOrEquals, "this.BillListProperty.Length <= {0}" },
            { (int)BillLengthOperators.NotEquals, "this.BillListProperty.Length != {0}" },
        };

        /// <summary>
        /// Uses the same checks as EventOperatorsMap but is keyed by the recharge key, e.g. "1RC"
        /// for the 1st recharge.
        /// </summary>
        private static readonly Dictionary<int, string> RechargeDateOperatorsMap = new Dictionary<int, string>()
        {
            /*{0}: Recharge Key (order + "RC"), then the date, days or period the operator takes */
            { (int)RechargeDateOperators.OccurredAfter, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime >= {1}.AddDays({2})" },
            { (int)RechargeDateOperators.OccurredWithinDays, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime <= DateTime.Now.AddDays({1})" },
            { (int)RechargeDateOperators.OccurredWithinDaysFrom, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime >= {1} && this.RechargeListProperty[\"{0}\"].DateTime <= {1}.AddDays({2})" },
            { (int)RechargeDateOperators.OccurredWithinDaysAfter, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime >= {1} && this.RechargeListProperty[\"{0}\"].DateTime <= {1}.AddDays({2})" },
            { (int)RechargeDateOperators.OccurredWithinPeriod, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime >= DateTime.Now.AddDays({1}) && this.RechargeListProperty[\"{0}\"].DateTime <= DateTime.Now.AddDays({2})" },
            { (int)RechargeDateOperators.OccurredWithinPeriodFrom, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && this.RechargeListProperty[\"{0}\"].DateTime != null && this.RechargeListProperty[\"{0}\"].DateTime > DateTime.MinValue && this.RechargeListProperty[\"{0}\"].DateTime >= {1}.AddDays({2}) && this.RechargeListProperty[\"{0}\"].DateTime <= {1}.AddDays({3})" },
        };

        /// <summary>
        /// Each entry's Value text is parsed with Decimal.Parse when the rule runs, so the stored
        /// value must be numeric text. {1} is passed in, but no template here references it.
        /// </summary>
        private static readonly Dictionary<int, string> RechargeAmountOperatorsMap = new Dictionary<int, string>()
        {
            /*{0}: Order Index, {1}: Previous Order Index, {2}: value*/
            { (int)RechargeAmountOperators.Equals, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\") && Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) == {2}" },
            { (int)RechargeAmountOperators.GreaterThan, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\")&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) > {2}" },
            { (int)RechargeAmountOperators.LessThan, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\")&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) < {2}" },
            { (int)RechargeAmountOperators.GreaterThanOrEquals, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\")&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) >= {2}" },
            { (int)RechargeAmountOperators.LessThanOrEquals, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\")&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) <= {2}" },
            { (int)RechargeAmountOperators.NotEquals, "this.RechargeListProperty != null && this.RechargeListProperty.ContainsKey(\"{0}\")&& Decimal.Parse(this.RechargeListProperty[\"{0}\"].Value) != {2}" }
        };

        /// <summary>
        /// {0} is used as the dictionary key and {1} as the compared value text. Empty is true when
        /// the dictionary is missing, lacks the key or holds 0. NotEmpty needs a value above 0.
        /// </summary>
        private static readonly Dictionary<int, string> MonthlyTotalEarningsMap = new Dictionary<int, string>()
        {
            /*{0}: payee code, {1}: payee value*/
            { (int)EarningsOperators.Equals, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] == {1}" },
            { (int)EarningsOperators.GreaterThan, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] > {1}" },
            { (int)EarningsOperators.LessThan, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] < {1}" },
            { (int)EarningsOperators.GreaterThanOrEquals, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] >= {1}" },
            { (int)EarningsOperators.LessThanOrEquals, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] <= {1}" },
            { (int)EarningsOperators.NotEquals, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] != {1}" },
            { (int)EarningsOperators.Empty, "this.MonthlyTotalEarningsProperty == null || !this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") || this.MonthlyTotalEarningsProperty[\"{0}\"] == 0" },
            { (int)EarningsOperators.NotEmpty, "this.MonthlyTotalEarningsProperty != null && this.MonthlyTotalEarningsProperty.ContainsKey(\"{0}\") && this.MonthlyTotalEarningsProperty[\"{0}\"] > 0" }
        };

        /// <summary>
        /// Built once when the type is initialised and shared by all requests. GetLookups hands out
        /// these same list instances, and GetTypeSpecificLookups filters them.
        /// </summary>
        private static readonly List<string> BillFields = GenerateBillFields();
        private static readonly List<string> RechargeFields = GenerateRechargeFields();

        /// <summary>
        /// Cache for the admin API base URL, held per controller instance.
        /// </summary>
        private string _administrationAPIs_ServiceHost_URL;

        private string administrationAPIs_ServiceHost_URL
        {
            get
            {
                // An unset variable leaves the cache empty, so the next read tries the environment
                // again.
                if (string.IsNullOrEmpty(this._administrationAPIs_ServiceHost_URL))
                {
                    this._administrationAPIs_ServiceHost_URL = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL");
                }

                return this._administrationAPIs_ServiceHost_URL;
            }
        }

        /// <summary>
        /// Its result is passed as the authorization argument of both admin API calls, with the
        /// api-key header sent alongside.
        /// </summary>
        private string GetAuthorization()
        {
            return "";
        }

        // The admin API checks the api-key header, as the page's own requests send it.
        private static Dictionary<string, string> GetApiKeyHeader()
        {
            return new Dictionary<string, string> { { "api-key", Environment.GetEnvironmentVariable("ApiKey") } };
        }

        /// <summary>
        /// Yields 37 labels: three per bill for bills 1 to 12, from "1st BillIssueDate", "1st
        /// BillClosureDate", "1st BillAmount" through "12th BillAmount", then "Number of Bills".
        /// GenerateSingleCondition parses the ordinal prefix back into a number, so labels must
        /// keep the form "&lt;n&gt;&lt;two-letter suffix&gt; &lt;FieldName&gt;".
        /// </summary>
        private static List<string> GenerateBillFields()
        {
            List<string> fields = new List<string>();

            for (int index = 1; index <= 12; index++)
            {
                fields.AddRange(GetBillCustomFields(index));
            }

            fields.Add("Number of Bills");
            return fields;
        }

        private static List<string> GetBillCustomFields(int index)
        {
            // Index 2 gives "2nd". The two-letter suffix is what GenerateSingleCondition strips
            // with Remove(Length - 2, 2).
            string order = index.ToString() + GetOrdinalSuffix(index);

            return new List<string>() { order + " BillIssueDate", order + " BillClosureDate", order + " BillAmount" };
        }

        /// <summary>
        /// Yields 7 labels: "1st RechargeIssueDate" and "1st RechargeAmount" through the 3rd, then
        /// "Number of Recharges".
        /// </summary>
        private static List<string> GenerateRechargeFields()
        {
            List<string> fields = new List<string>();

            for (int index = 1; index <= 3; index++)
            {
                fields.AddRange(GetRechargeCustomFields(index));
            }

            fields.Add("Number of Recharges");
            return fields;
        }

        private static List<string> GetRechargeCustomFields(int index)
        {
            string order = index.ToString() + GetOrdinalSuffix(index);

            return new List<string>() { order + " RechargeIssueDate", order + " RechargeAmount" };
        }

        /// <summary>
        /// Only 1, 2 and 3 get their own suffix. The other indexes passed here, 4 to 12, take "th",
        /// so 11 gives "11th" and 12 gives "12th".
        /// </summary>
        private static string GetOrdinalSuffix(int index)
        {
            switch (index)
            {
                case 1:
                    return "st";
                case 2:
                    return "nd";
                case 3:
                    return "rd";
                default:
                    return "th";
            }
        }

        public ActionResult Test()
        {
            return View();
        }

        /// <summary>
        /// Returns the builder page's lookups for one schema: the logic and operator lists, the
        /// condition and action fields with their type names, the labels, and whichever event, bill
        /// and recharge choices apply. The handler type is fetched from the admin API here and
        /// again inside GetBusinessObjectType.
        /// </summary>
        [HttpPost]
        public async Task<JsonResult> GetLookups(Schema schema)
        {
            Type businessObjType = GetBusinessObjectType(schema);
            Dictionary<string, string> fieldsDict = GetBusinessObjectFieldsDict(businessObjType);
            Dictionary<string, string> actionsDict = GetBusinessObjectActionFieldsDict(businessObjType);
            string schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);

            Dictionary<string, string> eventsDic = null;
            // Events are fetched only for the three history handlers. For any other handler,
            // Events is null in the JSON.
            if (schemaHandlerType == "OrderHistory" || schemaHandlerType == "UpgradeHistory" || schemaHandlerType == "PaymentHistory")
            {
                eventsDic = await GetEventsDictionaryAsync();
            }

            // Bills go only to Activation, and recharges to Activation and InstantActivation.
            // IsActivationSchema below also becomes true for InstantProductSelling, which still
            // gets no bill or recharge list.
            bool isActivationSchema = schemaHandlerType == "Activation" || schemaHandlerType == "InstantActivation";
            List<string> billList = schemaHandlerType == "Activation" ? BillFields : null;
            List<string> rechargeList = isActivationSchema ? RechargeFields : null;
            Dictionary<string, string> propLabelsDic = GetBussinessObjectPropertiesLabels(businessObjType);

            var oResponse = new
            {
                Logics = GetIDNameList(typeof(LogicalOperators)),
                Operations = GetAllOperations(),
                Fields = fieldsDict,
                ActionFields = actionsDict,
                FieldNames = fieldsDict.Keys.ToList(),
                ActionFieldNames = actionsDict.Keys.ToList(),
                Events = eventsDic,
                Bills = billList,
                Recharges = rechargeList,
                IsActivationSchema = isActivationSchema || schemaHandlerType == "InstantProductSelling",
                IsReadOnly = false,
                PropertyLabels = propLabelsDic
            };

            return Json(oResponse);
        }

        /// <summary>
        /// Narrows the operators and comparable fields once the page knows the type of the chosen
        /// operand. type is a type name from the field dictionaries such as "String", "DateTime?"
        /// or "Int32", or a tag starting with Event, Bill, Recharge or Earnings. StartsWith lets
        /// nullable names like "DateTime?" match their base type, and anything unmatched falls to
        /// the number operators.
        /// </summary>
        [HttpPost]
        public JsonResult GetTypeSpecificLookups(Schema schema, string type, bool isAction = false)
        {
            List<object> operations = null;
            List<string> fields = null;

            if (type.StartsWith("String"))
            {
                operations = GetIDNameList(typeof(StringOperators));
                fields = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).Where(p => p.Value.StartsWith("String")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("DateTime"))
            {
                operations = GetIDNameList(typeof(DateOperators));
                fields = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).Where(p => p.Value.StartsWith("DateTime")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Boolean"))
            {
                operations = GetIDNameList(typeof(BooleanOperators));
                fields = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).Where(p => p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Event"))
            {
                operations = GetIDNameList(typeof(EventOperators));
                fields = GetComparableWithEventFields(GetBusinessObjectType(schema)).Select(p => p.Key).ToList();
            }
            else if (type.StartsWith("Bill"))
            {
                // For "Bill_2nd BillIssueDate" the order is "2nd", and that bill's date fields are
                // offered as second operands. Amount tags get no field list. A tag with neither
                // Date nor Amount, such as the bill count, gets the length operators and no
                // fields.
                string order = type.Replace("Bill_", "").Split(' ')[0];
                operations = type.Contains("Date") ? GetIDNameList(typeof(BillDateOperators)) : type.Contains("Amount") ? GetIDNameList(typeof(BillAmountOperators)) : GetIDNameList(typeof(BillLengthOperators));
                fields = type.Contains("Date") ? BillFields.Where(x => x.Contains(order) && !x.Contains("Amount")).ToList() : null;
            }
            else if (type.StartsWith("Recharge"))
            {
                // Recharges have only date and amount operators. "Recharge_1st RechargeIssueDate"
                // offers the 1st recharge's date field.
                string order = type.Replace("Recharge_", "").Split(' ')[0];
                operations = type.Contains("Date") ? GetIDNameList(typeof(RechargeDateOperators)) : GetIDNameList(typeof(RechargeAmountOperators));
                fields = type.Contains("Date") ? RechargeFields.Where(x => x.Contains(order) && !x.Contains("Amount")).ToList() : null;
            }
            else if (type.StartsWith("Earnings"))
            {
                operations = GetIDNameList(typeof(EarningsOperators));
                // The Earnings branch and the default branch both offer the fields whose type name
                // starts with none of String, DateTime or Boolean.
                fields = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).Where(p => !p.Value.StartsWith("String") && !p.Value.StartsWith("DateTime") && !p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
            }
            else
            {
                operations = GetIDNameList(typeof(NumberOperators));
                fields = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).Where(p => !p.Value.StartsWith("String") && !p.Value.StartsWith("DateTime") && !p.Value.StartsWith("Boolean")).Select(p => p.Key).ToList();
            }

            return Json(new { Operations = operations, Fields = fields });
        }

        /// <summary>
        /// Turns each posted rule into a Rule and returns the whole RuleSet as XML, or the first
        /// failure. Conditions are grouped by PriorityLevel. Inside a group each condition is
        /// joined by its own PrefixLogic. Each group is wrapped in parentheses and joined to the
        /// text before it by the PrefixLogic of its first condition. For A (level 0), B (level 0,
        /// And) and C (level 1, Or) the text is "(A &amp;&amp; B) || (C)".
        /// </summary>
        [HttpPost]
        public JsonResult GenerateResult(List<BuilderRule> Rules, Schema schema)
        {
            // Starts as a general error with no message. Only the count check at the end turns it
            // into success.
            BusinessResponse response = new BusinessResponse(ResponseCode.GeneralError);
            // One parser serves all rules; it validates member names against the business object
            // type of the schema.
            ParserProxy parser = new ParserProxy(GetBusinessObjectType(schema));
            RuleSet ruleSet = new RuleSet();

            foreach (BuilderRule builderRule in Rules)
            {
                try
                {
                    if (builderRule.Conditions.Any())
                    {
                        StringBuilder conditionBuilder = new StringBuilder();
                        // Levels are taken distinct and ascending, so level numbers need not be
                        // contiguous: levels 0 and 5 still form two groups in that order.
                        List<int> levels = builderRule.Conditions.Select(c => c.PriorityLevel).Distinct().OrderBy(l => l).ToList();
                        List<string> levelConditions = new List<string>();

                        foreach (int level in levels)
                        {
                            // Where keeps the posted order inside a level, and that order fixes
                            // how the level's conditions are joined.
                            List<BuilderRuleCondition> levelGroup = builderRule.Conditions.Where(c => c.PriorityLevel == level).ToList();
                            StringBuilder groupBuilder = new StringBuilder("(");

                            for (int i = 0; i < levelGroup.Count; i++)
                            {
                                // The first condition's PrefixLogic is not applied inside its
                                // group; it is kept to join the whole group in the second pass.
                                if (i == 0 || levelGroup[i].PrefixLogic == (int)LogicalOperators.None)
                                {
                                    groupBuilder.Append(GenerateSingleCondition(levelGroup[i], schema));
                                }
                                else
                                {
                                    groupBuilder.AppendFormat(LogicalOperatorsMap[levelGroup[i].PrefixLogic], GenerateSingleCondition(levelGroup[i], schema));
                                }
                            }

                            groupBuilder.Append(")");
                            // Stores "<prefix>;<group text>" so the second pass can recover the
                            // joining logic. The split below takes at most two parts, so
                            // semicolons inside the condition text survive.
                            levelConditions.Add(string.Format("{0};{1}", levelGroup[0].PrefixLogic, groupBuilder.ToString()));
                        }

                        for (int i = 0; i < levelConditions.Count; i++)
                        {
                            string[] parts = levelConditions[i].Split(new[] { ';' }, 2);

                            // The first group never takes a joiner, so its stored prefix is
                            // ignored.
                            if (i == 0 || int.Parse(parts[0]) == (int)LogicalOperators.None)
                            {
                                conditionBuilder.Append(parts[1]);
                            }
                            else
                            {
                                conditionBuilder.AppendFormat(LogicalOperatorsMap[int.Parse(parts[0])], parts[1]);
                            }
                        }

                        string condition = conditionBuilder.ToString();
                        // Actions are built before the condition is tested for blank, so an
                        // exception while building them goes to the outer catch.
                        string actions = GenerateActionsResult(builderRule, schema);

                        if (!string.IsNullOrWhiteSpace(condition))
                        {
                            try
                            {
                                // The text is reworked only when it has no || and no !(: it is
                                // split on &&, exact repeated fragments (whitespace included) are
                                // dropped keeping the first, and the rest is rejoined. With || or
                                // a negation present, the text is left as is.
                                if (!condition.Contains("||") && !condition.Contains("!("))
                                {
                                    condition = string.Join("&&", condition.Split(new string[] { "&&" }, StringSplitOptions.None).Distinct());
                                }
                                // Parser errors come back wrapped in TargetInvocationException,
                                // because ParserProxy calls the parser through reflection.
                                RuleExpressionCondition ruleCondition = parser.ParseCondition(condition);
                                List<RuleAction> ruleActions = parser.ParseStatementList(actions);
                                Rule rule = new Rule(builderRule.Name, ruleCondition, ruleActions);
                                rule.Active = builderRule.IsActive;
                                ruleSet.Rules.Add(rule);
                            }
                            catch (TargetInvocationException ex)
                            {
                                if (ex.InnerException != null)
                                {
                                    // The syntax exception is matched by its type name and becomes
                                    // a validation error carrying the parser's message. Each catch
                                    // ends the loop, so rules after the failing one are not
                                    // processed.
                                    if (ex.InnerException.GetType().Name == "RuleSyntaxException")
                                    {
                                        response = new BusinessResponse(ResponseCode.ValidationError, "Rule is invalid because of the following error:\n" + ex.InnerException.Message);
                                        break;
                                    }

                                    response = new BusinessResponse(ResponseCode.GeneralError, "Error:\n" + ex.InnerException.Message);
                                    break;
                                }

                                response = new BusinessResponse(ResponseCode.GeneralError, "Error:\n" + ex.Message);
                                break;
                            }
                            catch (Exception ex)
                            {
                                response = new BusinessResponse(ResponseCode.GeneralError, "Error:\n" + ex.Message);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Covers failures while building the text, such as int.Parse on a bad range or
                    // an operation code missing from a template map.
                    response = new BusinessResponse(ResponseCode.GeneralError, "Error:\n" + ex.Message);
                    break;
                }
            }

            // Success needs one Rule per posted rule. A rule with no conditions, or with a blank
            // condition, adds none, so the counts differ and the general error without a message
            // is returned. An empty rule list gives 0 equal to 0 and an empty serialized RuleSet.
            if (ruleSet.Rules.Count == Rules.Count)
            {
                response = new BusinessResponse(ResponseCode.Success);
                response.ResultData = new { RuleSetXml = SerializeRuleSet(ruleSet) };
            }

            return Json(response);
        }

        /// <summary>
        /// Picks the business object type whose properties the builder offers and the parser
        /// validates against. Scheduled handlers share the type of their plain form. Activation,
        /// InstantProductSelling, any other value, and the empty string returned for an unknown
        /// specification ID all fall to CommissionOrderHistoryData.
        /// </summary>
        private Type GetBusinessObjectType(Schema schema)
        {
            switch (GetSchemaCalculationHandler(schema.CalculationSpecificationID))
            {
                case "OrderHistory":
                    return typeof(CommissionOrderHistoryData);
                case "PaymentHistory":
                    return typeof(CommissionPaymentHistoryData);
                case "UpgradeHistory":
                    return typeof(CommissionUpgradeHistoryData);
                case "DealerTargetOfRange":
                    return typeof(CommissionDealerRangeTargetData);
                case "ScheduledUpgradeHistory":
                    return typeof(CommissionUpgradeHistoryData);
                case "ScheduledPaymentHistory":
                    return typeof(CommissionPaymentHistoryData);
                case "ScheduledOrderHistory":
                    return typeof(CommissionOrderHistoryData);
                case "ScheduledBillCollection":
                    return typeof(CommissionBillCollectionData);
                case "InstantActivation":
                    return typeof(CommissionElementData);
                case "Dealer":
                    return typeof(CommissionDealerData);
                default:
                    return typeof(CommissionOrderHistoryData);
            }
        }

        /// <summary>
        /// Maps each property marked with ConditionFieldAttribute to its type name, writing
        /// Nullable&lt;T&gt; as T's name plus "?", so a nullable DateTime becomes "DateTime?".
        /// These names drive the StartsWith checks in GetTypeSpecificLookups and GetOperationType.
        /// </summary>
        private Dictionary<string, string> GetBusinessObjectFieldsDict(Type bsinessObjType)
        {
            Dictionary<string, string> dictProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties()
                .Where(p => p.GetCustomAttributes(true).Any(a => a is ConditionFieldAttribute))
                .ToList()
                .ForEach(p => dictProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + "?" : p.PropertyType.Name));

            return dictProperties;
        }

        /// <summary>
        /// Covers condition, action and event-comparable properties. The label is the first
        /// DisplayNameAttribute's text, or else the property name.
        /// </summary>
        private Dictionary<string, string> GetBussinessObjectPropertiesLabels(Type bsinessObjType)
        {
            Dictionary<string, string> dictProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties()
                .Where(p => p.GetCustomAttributes(true).Any(a => a is ConditionFieldAttribute || a is ActionFieldAttribute || a is ComparableWithEventAttribute))
                .ToList()
                .ForEach(p => dictProperties.Add(p.Name, p.GetCustomAttributes(typeof(DisplayNameAttribute)).Any() ? p.GetCustomAttributes<DisplayNameAttribute>().First().DisplayName : p.Name));

            return dictProperties;
        }

        /// <summary>
        /// Builds the same name-to-type map as for condition fields, but for properties marked
        /// ComparableWithEventAttribute. GetTypeSpecificLookups offers these as the base dates for
        /// event operators.
        /// </summary>
        private Dictionary<string, string> GetComparableWithEventFields(Type businessObjType)
        {
            Dictionary<string, string> dictProperties = new Dictionary<string, string>();

            businessObjType.GetProperties()
                .Where(p => p.GetCustomAttributes(true).Any(a => a is ComparableWithEventAttribute))
                .ToList()
                .ForEach(p => dictProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + "?" : p.PropertyType.Name));

            return dictProperties;
        }

        /// <summary>
        /// Builds the same map for ActionFieldAttribute properties, the ones an action may assign.
        /// GenerateActionsResult compares these type names with the condition field names to decide
        /// on a cast.
        /// </summary>
        private Dictionary<string, string> GetBusinessObjectActionFieldsDict(Type bsinessObjType)
        {
            Dictionary<string, string> dictActionProperties = new Dictionary<string, string>();

            bsinessObjType.GetProperties()
                .Where(p => p.GetCustomAttributes(true).Any(a => a is ActionFieldAttribute))
                .ToList()
                .ForEach(p => dictActionProperties.Add(p.Name, p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>) ? p.PropertyType.GetGenericArguments()[0].Name + "?" : p.PropertyType.Name));

            return dictActionProperties;
        }

        /// <summary>
        /// Each enum value becomes an anonymous { ID, Name } pair for the page's dropdowns: ID is
        /// the boxed enum value and Name its member name.
        /// </summary>
        private List<object> GetIDNameList(Type enumType)
        {
            Array values = Enum.GetValues(enumType);
            List<object> list = new List<object>();

            for (int i = 0; i < values.Length; i++)
            {
                list.Add(new { ID = values.GetValue(i), Name = values.GetValue(i).ToString() });
            }

            return list;
        }

        /// <summary>
        /// Concatenates every operator family the page may need. The four blank checks test static
        /// readonly strings set to non-empty literals, so with these values every family is added.
        /// </summary>
        private List<object> GetAllOperations()
        {
            List<object> operations = GetIDNameList(typeof(NumberOperators));
            operations.AddRange(GetIDNameList(typeof(BooleanOperators)));
            operations.AddRange(GetIDNameList(typeof(StringOperators)));
            operations.AddRange(GetIDNameList(typeof(DateOperators)));

            if (!string.IsNullOrWhiteSpace(EventListProperty))
            {
                operations.AddRange(GetIDNameList(typeof(EventOperators)));
            }

            if (!string.IsNullOrWhiteSpace(BillListProperty))
            {
                operations.AddRange(GetIDNameList(typeof(BillDateOperators)));
                operations.AddRange(GetIDNameList(typeof(BillAmountOperators)));
                operations.AddRange(GetIDNameList(typeof(BillLengthOperators)));
            }

            if (!string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                operations.AddRange(GetIDNameList(typeof(RechargeDateOperators)));
                operations.AddRange(GetIDNameList(typeof(RechargeAmountOperators)));
            }

            if (!string.IsNullOrWhiteSpace(MonthlyTotalEarningsProperty))
            {
                operations.AddRange(GetIDNameList(typeof(EarningsOperators)));
            }

            return operations;
        }

        /// <summary>
        /// Builds the rule text for one condition. GetOperationType chooses the operator family
        /// from the first operand and the operation code, and the first matching branch formats its
        /// template. value is this.&lt;PropertyValue&gt; when a property was chosen; otherwise it
        /// is the raw ExplicitValue, which may be null.
        /// </summary>
        private string GenerateSingleCondition(BuilderRuleCondition condition, Schema schema)
        {
            Type operationType = GetOperationType(condition.FirstOperandProperty, schema, condition.Operation);
            string value = string.IsNullOrWhiteSpace(condition.PropertyValue) ? condition.ExplicitValue : string.Format("this.{0}", condition.PropertyValue);
            string[] range;
            int from, to;

            if (operationType == typeof(StringOperators))
            {
                // Backslashes are doubled before quotes are escaped; in the other order, the
                // backslash added before each quote would be doubled too. Input a"b becomes a\"b.
                return string.Format(StringOperatorsMap[condition.Operation], condition.FirstOperandProperty, value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\""));
            }

            if (operationType == typeof(DateOperators))
            {
                switch (condition.Operation)
                {
                    // With no property chosen, ExplicitValue "30" gives this.X <=
                    // DateTime.Now.AddDays(30).
                    case (int)DateOperators.WithinDays:
                        return string.Format(DateOperatorsMap[condition.Operation], condition.FirstOperandProperty, value);
                    case (int)DateOperators.WithinDaysFrom:
                        // value is the base date, usually this.<PropertyValue>, and ExplicitValue
                        // is the day count. With no property chosen, both slots get the explicit
                        // value.
                        return string.Format(DateOperatorsMap[condition.Operation], condition.FirstOperandProperty, value, condition.ExplicitValue);
                    case (int)DateOperators.WithinPeriod:
                        // The range is written "from-to" and split on '-', so "5-10" gives 5 and
                        // 10. Each part must parse as an int, and neither end can carry a minus
                        // sign, because that splits off an empty part that int.Parse rejects.
                        // GenerateResult's outer catch reports the failure.
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(DateOperatorsMap[condition.Operation], condition.FirstOperandProperty, from, to);
                    case (int)DateOperators.WithinPeriodFrom:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(DateOperatorsMap[condition.Operation], condition.FirstOperandProperty, value, from, to);
                    default:
                        if (string.IsNullOrWhiteSpace(condition.PropertyValue))
                        {
                            // A typed date is wrapped in DateTime.Parse("...") so the rule parses
                            // it when it runs; a chosen property is compared as is. Empty and
                            // NotEmpty ignore the value slot.
                            value = string.Format("DateTime.Parse(\"{0}\")", value);
                        }

                        return string.Format(DateOperatorsMap[condition.Operation], condition.FirstOperandProperty, value);
                }
            }

            if (operationType == typeof(BooleanOperators))
            {
                // True and False take no value; the other boolean operators compare against value.
                if (condition.Operation == (int)BooleanOperators.False || condition.Operation == (int)BooleanOperators.True)
                {
                    return string.Format(BooleanOperatorsMap[condition.Operation], condition.FirstOperandProperty);
                }

                return string.Format(BooleanOperatorsMap[condition.Operation], condition.FirstOperandProperty, value);
            }

            if (operationType == typeof(EventOperators) && !string.IsNullOrWhiteSpace(EventListProperty))
            {
                // For events, FirstOperandProperty holds the event code, used as dictionary key
                // {0}. It reaches this branch because it is no field of the business object.
                string eventTemplate = EventOperatorsMap[condition.Operation].Replace("EventListProperty", EventListProperty);

                switch (condition.Operation)
                {
                    case (int)EventOperators.OccurredWithinDays:
                        return string.Format(eventTemplate, condition.FirstOperandProperty, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinDaysFrom:
                    case (int)EventOperators.OccurredWithinDaysFromV2:
                    case (int)EventOperators.OccurredAfter:
                        // value is the base date and ExplicitValue the day count. With
                        // PropertyValue "StartDate", ExplicitValue "30" and code E1,
                        // OccurredWithinDaysFrom requires the E1 date to lie from this.StartDate
                        // to this.StartDate.AddDays(30).
                        return string.Format(eventTemplate, condition.FirstOperandProperty, value, condition.ExplicitValue);
                    case (int)EventOperators.OccurredWithinPeriod:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(eventTemplate, condition.FirstOperandProperty, from, to);
                    case (int)EventOperators.OccurredWithinPeriodFrom:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(eventTemplate, condition.FirstOperandProperty, value, from, to);
                    default:
                        // Occurred and NotOccurred need only the code.
                        return string.Format(eventTemplate, condition.FirstOperandProperty);
                }
            }

            if (operationType == typeof(BillAmountOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                string[] operandParts = condition.FirstOperandProperty.Split(' ');
                // The ordinal's two-letter suffix is cut off, so "3rd" becomes 3. The templates
                // get 3 as the minimum length and 2 as the array index.
                int order = int.Parse(operandParts[0].Remove(operandParts[0].Length - 2, 2));
                string billTemplate = BillAmountOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                return string.Format(billTemplate, order, order - 1, condition.ExplicitValue);
            }

            if (operationType == typeof(BillLengthOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                string billTemplate = BillLengthOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);
                // ExplicitValue is the bill count compared with the array length.
                return string.Format(billTemplate, condition.ExplicitValue);
            }

            if (operationType == typeof(BillDateOperators) && !string.IsNullOrWhiteSpace(BillListProperty))
            {
                string[] operandParts = condition.FirstOperandProperty.Split(' ');
                int order = int.Parse(operandParts[0].Remove(operandParts[0].Length - 2, 2));
                // From "2nd BillIssueDate" come order 2 and field BillIssueDate, so the label must
                // have exactly this "<ordinal> <field>" form.
                string fieldName = operandParts[1];
                string billTemplate = BillDateOperatorsMap[condition.Operation].Replace("BillListProperty", BillListProperty);

                switch (condition.Operation)
                {
                    case (int)BillDateOperators.OccurredWithinDays:
                        return string.Format(billTemplate, order, order - 1, fieldName, condition.ExplicitValue);
                    case (int)BillDateOperators.OccurredWithinDaysFrom:
                    case (int)BillDateOperators.OccurredWithinDaysAfter:
                        // value is this.<PropertyValue>, e.g. "this.2nd BillClosureDate".
                        // Splitting on the space keeps "BillClosureDate" as the second field, read
                        // from the same bill as the first. The day count goes into the following
                        // slot.
                        return string.Format(billTemplate, order, order - 1, fieldName, value.Split(' ')[1], condition.ExplicitValue);
                    case (int)BillDateOperators.OccurredWithinPeriod:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        // Here the period offsets are relative to now: first the from offset, then
                        // the to offset.
                        return string.Format(billTemplate, order, order - 1, fieldName, from, to);
                    case (int)BillDateOperators.OccurredWithinPeriodFrom:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        // Here the second field comes first, and both offsets are added to that
                        // field's date.
                        return string.Format(billTemplate, order, order - 1, fieldName, value.Split(' ')[1], from, to);
                    case (int)BillDateOperators.OccurredAfter:
                        return string.Format(billTemplate, order, order - 1, fieldName, value.Split(' ')[1], condition.ExplicitValue);
                    default:
                        return string.Format(billTemplate, order, order - 1, fieldName);
                }
            }

            if (operationType == typeof(RechargeDateOperators) && !string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                string[] operandParts = condition.FirstOperandProperty.Split(' ');
                // The recharge key is the ordinal number plus "RC", so "2nd RechargeIssueDate"
                // gives "2RC". Unlike bills, the base date value is not split: it goes in whole,
                // as this.<PropertyValue> or the explicit value.
                int order = int.Parse(operandParts[0].Remove(operandParts[0].Length - 2, 2));
                string fieldName = operandParts[1];
                string rechargeTemplate = RechargeDateOperatorsMap[condition.Operation].Replace("RechargeListProperty", RechargeListProperty);

                switch (condition.Operation)
                {
                    case (int)RechargeDateOperators.OccurredWithinDays:
                        return string.Format(rechargeTemplate, order.ToString() + "RC", condition.ExplicitValue);
                    case (int)RechargeDateOperators.OccurredWithinDaysFrom:
                    case (int)RechargeDateOperators.OccurredWithinDaysAfter:
                        return string.Format(rechargeTemplate, order.ToString() + "RC", value, condition.ExplicitValue);
                    case (int)RechargeDateOperators.OccurredWithinPeriod:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(rechargeTemplate, order.ToString() + "RC", from, to);
                    case (int)RechargeDateOperators.OccurredWithinPeriodFrom:
                        range = condition.ExplicitValue.Split('-');
                        from = int.Parse(range[0].Trim());
                        to = int.Parse(range[1].Trim());
                        return string.Format(rechargeTemplate, order.ToString() + "RC", value, from, to);
                    case (int)RechargeDateOperators.OccurredAfter:
                        return string.Format(rechargeTemplate, order.ToString() + "RC", value, condition.ExplicitValue);
                    default:
                        return string.Format(rechargeTemplate, order.ToString() + "RC");
                }
            }

            if (operationType == typeof(RechargeAmountOperators) && !string.IsNullOrWhiteSpace(RechargeListProperty))
            {
                string[] operandParts = condition.FirstOperandProperty.Split(' ');
                int order = int.Parse(operandParts[0].Remove(operandParts[0].Length - 2, 2));
                string rechargeTemplate = RechargeAmountOperatorsMap[condition.Operation].Replace("RechargeListProperty", RechargeListProperty);
                // order - 1 is passed, but the amount templates read only the key and the value
                // slot.
                return string.Format(rechargeTemplate, order.ToString() + "RC", order - 1, condition.ExplicitValue);
            }

            if (operationType == typeof(EarningsOperators) && !string.IsNullOrWhiteSpace(MonthlyTotalEarningsProperty))
            {
                // Replaces the placeholder with SchemasMonthlyTotalEarnings. FirstOperandProperty
                // becomes the dictionary key, and value the compared amount.
                string earningsTemplate = MonthlyTotalEarningsMap[condition.Operation].Replace(MonthlyTotalEarningsPropertyPlaceHolder, MonthlyTotalEarningsProperty);

                // A chosen property plus an explicit value holding *, /, + or - makes an
                // expression: PropertyValue "Target" and ExplicitValue "*1.1" give
                // this.Target*1.1. An explicit value without such a character is dropped when a
                // property is chosen.
                if (!string.IsNullOrWhiteSpace(condition.PropertyValue) && !string.IsNullOrWhiteSpace(condition.ExplicitValue) && MathematicalValueRegex.Match(condition.ExplicitValue).Success)
                {
                    value += condition.ExplicitValue;
                }

                return string.Format(earningsTemplate, condition.FirstOperandProperty, value);
            }

            // The same arithmetic rule applies to the number operators, which format any condition
            // that no earlier branch returned.
            if (!string.IsNullOrWhiteSpace(condition.PropertyValue) && !string.IsNullOrWhiteSpace(condition.ExplicitValue) && MathematicalValueRegex.Match(condition.ExplicitValue).Success)
            {
                value += condition.ExplicitValue;
            }

            return string.Format(NumberOperatorsMap[condition.Operation], condition.FirstOperandProperty, value);
        }

        /// <summary>
        /// Builds the action block as one "this.&lt;field&gt; = &lt;value&gt;" statement per line,
        /// with "Halt" last when the rule is haltable. An empty ThenActions list gives an empty
        /// string and no Halt. ParseStatementList later turns the block into rule actions.
        /// </summary>
        private string GenerateActionsResult(BuilderRule oRule, Schema schema)
        {
            StringBuilder actions = new StringBuilder("");

            if (oRule.ThenActions.Any())
            {
                string value = string.Empty;

                foreach (BuilderAction action in oRule.ThenActions)
                {
                    value = string.Empty;
                    Type assignedType = GetOperationType(action.AssignedProperty, schema);

                    // PropertyValues joins PropertyValue and ExtraPropertyValue with a comma. Two
                    // properties are multiplied, so Rate and Amount give this.Rate*this.Amount,
                    // and an arithmetic explicit value such as "/100" is appended after them.
                    if (!string.IsNullOrWhiteSpace(action.PropertyValues))
                    {
                        foreach (string property in action.PropertyValues.Split(','))
                        {
                            if (string.IsNullOrWhiteSpace(property))
                            {
                                continue;
                            }

                            // a value that is no field of the business object is a monthly earnings code
                            Type propertyType = GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).ContainsKey(property) || GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema)).ContainsKey(property)
                                ? GetOperationType(property, schema) : typeof(EarningsOperators);

                            // An earnings code becomes a dictionary lookup such as
                            // this.SchemasMonthlyTotalEarnings["P1"]. The assignment replaces
                            // anything built for an earlier property of this action.
                            if (propertyType == typeof(EarningsOperators))
                            {
                                value = string.Format("this.MonthlyTotalEarningsProperty[\"{0}\"]", property).Replace(MonthlyTotalEarningsPropertyPlaceHolder, MonthlyTotalEarningsProperty);
                            }
                            else
                            {
                                string cast = string.Empty;

                                // When a numeric target and its source property have different
                                // type names, the source is cast to the target's type: a Decimal
                                // target fed from an Int32 property Count gets
                                // (Decimal)this.Count.
                                if (assignedType == typeof(NumberOperators))
                                {
                                    if (GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema))[action.AssignedProperty] != GetBusinessObjectFieldsDict(GetBusinessObjectType(schema))[property])
                                    {
                                        cast = string.Format("({0})", GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema))[action.AssignedProperty]);
                                    }
                                }

                                // A property found past the start of the comma-joined text is
                                // preceded by "*"; the first one is not.
                                if (action.PropertyValues.IndexOf(property) > 0)
                                {
                                    value += "*";
                                }

                                value += string.Format("{0}this.{1}", cast, property);
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(action.ExplicitValue) && MathematicalValueRegex.Match(action.ExplicitValue).Success)
                        {
                            value += action.ExplicitValue;
                        }
                    }
                    else
                    {
                        // Without properties, the explicit value is used as is, wrapped in quotes
                        // for string targets: "Paid" gives this.Status = "Paid".
                        value = assignedType == typeof(StringOperators) ? string.Format("\"{0}\"", action.ExplicitValue) : action.ExplicitValue;
                    }

                    actions.AppendLine(string.Format("this.{0} = {1}", action.AssignedProperty, value));
                }

                if (oRule.IsHaltable)
                {
                    actions.AppendLine("Halt");
                }
            }

            return actions.ToString();
        }

        /// <summary>
        /// Chooses the operator family for a property name and an operation code. A known field
        /// decides by its type name, with condition fields checked before action fields. For the
        /// listed handler types, a name found in neither is treated as an event, bill or recharge
        /// operand, and the operation code picks which. Operand 0, the default used for actions,
        /// means events.
        /// </summary>
        private Type GetOperationType(string selectedProperty, Schema schema, int Operand = 0)
        {
            string typeName;

            if (!GetBusinessObjectFieldsDict(GetBusinessObjectType(schema)).TryGetValue(selectedProperty, out typeName))
            {
                GetBusinessObjectActionFieldsDict(GetBusinessObjectType(schema)).TryGetValue(selectedProperty, out typeName);
            }

            if (string.IsNullOrEmpty(typeName))
            {
                string schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);

                if (schemaHandlerType == "Activation" || schemaHandlerType == "InstantActivation" || schemaHandlerType == "InstantProductSelling" || schemaHandlerType == "Dealer"
                    || schemaHandlerType == "OrderHistory" || schemaHandlerType == "UpgradeHistory" || schemaHandlerType == "PaymentHistory")
                {
                    if (Operand == 0)
                    {
                        return typeof(EventOperators);
                    }

                    // The operator enums use distinct codes: numbers 0 to 7, booleans 8 to 13,
                    // strings 14 to 21, dates 22 to 33, events 34 to 39, 48 and 80, earnings 40 to
                    // 47, bills 49 to 66, recharges 67 to 76, 78 and 79. So at most one of these
                    // IsDefined checks succeeds.
                    if (Enum.IsDefined(typeof(EventOperators), Operand))
                    {
                        return typeof(EventOperators);
                    }

                    if (Enum.IsDefined(typeof(BillDateOperators), Operand))
                    {
                        return typeof(BillDateOperators);
                    }

                    if (Enum.IsDefined(typeof(BillAmountOperators), Operand))
                    {
                        return typeof(BillAmountOperators);
                    }

                    if (Enum.IsDefined(typeof(BillLengthOperators), Operand))
                    {
                        return typeof(BillLengthOperators);
                    }

                    if (Enum.IsDefined(typeof(RechargeDateOperators), Operand))
                    {
                        return typeof(RechargeDateOperators);
                    }

                    if (Enum.IsDefined(typeof(RechargeAmountOperators), Operand))
                    {
                        return typeof(RechargeAmountOperators);
                    }
                }
            }

            if (typeName.StartsWith("String"))
            {
                return typeof(StringOperators);
            }
            else if (typeName.StartsWith("DateTime"))
            {
                return typeof(DateOperators);
            }
            else if (typeName.StartsWith("Bill"))
            {
                return typeof(BillDateOperators);
            }
            else if (typeName.StartsWith("Recharge"))
            {
                return typeof(RechargeDateOperators);
            }
            else if (typeName.StartsWith("Boolean"))
            {
                return typeof(BooleanOperators);
            }
            else
            {
                // A numeric field with an earnings code yields EarningsOperators; any other code,
                // including 0, gives NumberOperators.
                if (Enum.IsDefined(typeof(EarningsOperators), Operand))
                {
                    return typeof(EarningsOperators);
                }

                return typeof(NumberOperators);
            }
        }

        /// <summary>
        /// Writes the RuleSet as workflow markup XML into a string. The writer is disposed before
        /// ToString so that all its buffered output has been flushed into the builder.
        /// </summary>
        private string SerializeRuleSet(RuleSet ruleSet)
        {
            if (ruleSet == null)
            {
                return null;
            }

            WorkflowMarkupSerializer serializer = new WorkflowMarkupSerializer();
            StringBuilder ruleSetXml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(ruleSetXml))
            {
                serializer.Serialize(writer, ruleSet);
            }
            return ruleSetXml.ToString();
        }

        private RuleSet DeserializeRuleSet(string ruleSetXmlString)
        {
            if (string.IsNullOrWhiteSpace(ruleSetXmlString))
            {
                return null;
            }

            WorkflowMarkupSerializer serializer = new WorkflowMarkupSerializer();
            StringReader stringReader = new StringReader(ruleSetXmlString);
            XmlTextReader reader = new XmlTextReader(stringReader);
            // DTD processing is prohibited, so markup containing a DTD makes the reader throw
            // XmlException. The result is null for blank input or when the markup is not a
            // RuleSet.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            return serializer.Deserialize(reader) as RuleSet;
        }

        /// <summary>
        /// Fetches the commissionable events from the admin API and maps code to name. Returns null
        /// when the event list property is blank or the call returns null. Dictionary.Add throws if
        /// two events share a code.
        /// </summary>
        private async Task<Dictionary<string, string>> GetEventsDictionaryAsync()
        {
            Dictionary<string, string> dic = null;

            if (!string.IsNullOrWhiteSpace(EventListProperty))
            {
                List<CommissionableEvent> commissionableEvents = await RESTAPIWrapper.Call<List<CommissionableEvent>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetCommissionableEventList", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.GET, GetApiKeyHeader(), "Basic");

                if (commissionableEvents != null)
                {
                    dic = new Dictionary<string, string>();
                    commissionableEvents.ForEach(e => dic.Add(e.Code, e.Name));
                }
            }

            return dic;
        }

        /// <summary>
        /// Looks up the handler type of a calculation specification by ID, blocking on the async
        /// fetch through Result; an unknown ID gives the empty string. Each call fetches the full
        /// list again, and every GetBusinessObjectType call goes through here, so one request can
        /// make many API calls. SingleOrDefault throws if two specifications share the ID.
        /// </summary>
        private string GetSchemaCalculationHandler(long CalcSpecID)
        {
            string schemaHandlerType = string.Empty;
            SchemaCalculationSpecification specification = GetSchemaCalculationSpecifications().Result.SingleOrDefault(scs => scs.ID == CalcSpecID);

            if (specification != null)
            {
                schemaHandlerType = specification.SchemaHandlerType;
            }

            return schemaHandlerType;
        }

        private async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            List<SchemaCalculationSpecification> calcSpecificationList = new List<SchemaCalculationSpecification>();
            calcSpecificationList = await RESTAPIWrapper.Call<List<SchemaCalculationSpecification>>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSchemaCalculationSpecifications", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.GET, GetApiKeyHeader(), "Basic");
            return calcSpecificationList;
        }

        /// <summary>
        /// A rule as posted by the page: its conditions, its assignments and its flags.
        /// </summary>
        public class BuilderRule
        {
            public string Name { get; set; }

            public bool IsActive { get; set; }

            public bool IsHaltable { get; set; }

            public List<BuilderRuleCondition> Conditions { get; set; }

            public List<BuilderAction> ThenActions { get; set; }

            /// <summary>
            /// These defaults apply to fields the posted data omits. A rule is active and haltable
            /// unless the page says otherwise, so "Halt" follows its actions by default. The lists
            /// start empty, so a rule posted without conditions yields no Rule in GenerateResult.
            /// </summary>
            public BuilderRule()
            {
                this.Name = "Rule 1";
                this.IsActive = true;
                this.IsHaltable = true;
                this.Conditions = new List<BuilderRuleCondition>();
                this.ThenActions = new List<BuilderAction>();
            }
        }

        /// <summary>
        /// One condition row. PrefixLogic joins it to the previous row, or, when it opens a
        /// PriorityLevel group, joins the whole group to the previous group. Operation is an
        /// operator code from one of the enums below.
        /// </summary>
        public class BuilderRuleCondition
        {
            private string propertyValue;

            [DisplayName("Logic")]
            public int PrefixLogic { get; set; }

            [DisplayName("Field")]
            public string FirstOperandProperty { get; set; }

            [DisplayName("Operation")]
            public int Operation { get; set; }

            [DisplayName("Field")]
            public string PropertyValue
            {
                get
                {
                    return this.propertyValue;
                }

                set
                {
                    // A dropdown left at the placeholder is ignored, so PropertyValue stays null
                    // on a fresh object and GenerateSingleCondition uses ExplicitValue instead.
                    if (value != NoSelectionText)
                    {
                        this.propertyValue = value;
                    }
                }
            }

            [DisplayName("Value")]
            public string ExplicitValue { get; set; }

            [DisplayName("Level")]
            public int PriorityLevel { get; set; }
        }

        /// <summary>
        /// One assignment: AssignedProperty receives PropertyValue, multiplied by
        /// ExtraPropertyValue when that is set and optionally followed by arithmetic from
        /// ExplicitValue, or else ExplicitValue alone.
        /// </summary>
        public class BuilderAction
        {
            private string propertyValue;
            private string extraPropertyValue;
            private string values;

            [DisplayName("Field")]
            public string AssignedProperty { get; set; }

            [DisplayName("Field")]
            public string PropertyValue
            {
                get
                {
                    return this.propertyValue;
                }

                set
                {
                    if (value != NoSelectionText)
                    {
                        this.propertyValue = value;
                    }
                }
            }

            [DisplayName("Field")]
            public string ExtraPropertyValue
            {
                get
                {
                    return this.extraPropertyValue;
                }

                set
                {
                    if (value != NoSelectionText)
                    {
                        this.extraPropertyValue = value;
                    }
                }
            }

            [DisplayName("Value")]
            public string ExplicitValue { get; set; }

            public string PropertyValues
            {
                get
                {
                    // Recomputed on every read; the field only holds the last result. A null
                    // PropertyValue with an extra value set gives ",Extra", whose empty first part
                    // the action loop skips.
                    this.values = this.PropertyValue;

                    if (!string.IsNullOrWhiteSpace(this.ExtraPropertyValue))
                    {
                        this.values = this.values + ","
                            + this.ExtraPropertyValue;
                    }

                    return this.values;
                }
            }
        }

        /// <summary>
        /// Reaches the Workflow rules text parser, whose constructor and methods are non-public,
        /// through reflection. Each proxy is built for one fact type, and its two methods turn
        /// condition and statement text into rule objects.
        /// </summary>
        private class ParserProxy
        {
            private object _parser;
            private Type _parserType;
            
            public ParserProxy(Type factType)
            {
                // The design assembly is loaded from the application base directory, so it has to
                // sit next to the app; LoadFrom throws if the file is missing.
                Assembly asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"System.Workflow.Activities.Rules.Design.dll"));

                this._parserType = asm.GetType("System.Workflow.Activities.Rules.Parser");

                //Create Parser
                Type[] argTypes = new Type[] { typeof(RuleValidation), typeof(string[]) };
                // Binds "this" in rule text to the business object type, so names like this.Amount
                // are checked against that type's members.
                RuleValidation ruleValidation = new RuleValidation(factType);

                // The second constructor argument, a string array, is passed as null.
                object[] args = new object[] { ruleValidation, null };

                ConstructorInfo ci = this._parserType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, argTypes, null);
                this._parser = ci.Invoke(args);
            }

            public RuleExpressionCondition ParseCondition(string fragment)
            {
                object[] parameters = new object[] { fragment };

                // Exceptions thrown by the parser arrive wrapped in TargetInvocationException,
                // which GenerateResult unwraps.
                return (RuleExpressionCondition)this._parserType.InvokeMember("ParseCondition", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, this._parser, parameters);
            }

            public List<RuleAction> ParseStatementList(string statements)
            {
                object[] parameters = new object[] { statements };

                // Returns one RuleAction per parsed statement, including the Halt line when
                // present.
                return (List<RuleAction>)this._parserType.InvokeMember("ParseStatementList", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, this._parser, parameters);
            }
        }

        private enum OperatorTypes
        {
            Number = 1,
            Boolean = 2,
            String = 3,
            Date = 4,
            Event = 5
        }

        /// <summary>
        /// None is 0, And 1, Or 2 and Not 3. GenerateResult parses these back from the stored
        /// prefix text.
        /// </summary>
        private enum LogicalOperators
        {
            None, And, Or, Not
        }

        private enum StringOperators
        {
            /// <summary>
            /// String codes start at 14, right after the last boolean code, 13.
            /// </summary>
            StartsWith = 14, EndsWith = 15, Contains = 16, NotContains = 17, Equals = 18, NotEquals = 19, Empty = 20, NotEmpty = 21
        }

        private enum NumberOperators
        {
            /// <summary>
            /// Codes 0 to 7. A condition posted without an operation has Operation 0, which is
            /// Equals here.
            /// </summary>
            Equals, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals, NotEquals, Empty, NotEmpty
        }

        private enum BooleanOperators
        {
            False = 8, True, Equals, NotEquals, Empty, NotEmpty
        }

        private enum DateOperators
        {
            Equals = 22, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals, NotEquals, WithinDays, WithinDaysFrom, WithinPeriod, WithinPeriodFrom, Empty, NotEmpty
        }

        private enum EventOperators
        {
            /// <summary>
            /// OccurredAfter and OccurredWithinDaysFromV2 lie outside the 34 to 39 run.
            /// GenerateSingleCondition names both explicitly in its switch.
            /// </summary>
            Occurred = 34, NotOccurred, OccurredWithinDays, OccurredWithinDaysFrom, OccurredWithinPeriod, OccurredWithinPeriodFrom, OccurredAfter = 48, OccurredWithinDaysFromV2 = 80
        }

        private enum EarningsOperators
        {
            Equals = 40, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals, NotEquals, Empty, NotEmpty
        }

        private enum BillDateOperators
        {
            OccurredWithinDays = 49, OccurredWithinDaysFrom, OccurredWithinDaysAfter, OccurredWithinPeriod, OccurredWithinPeriodFrom, OccurredAfter
        }

        private enum BillAmountOperators
        {
            Equals = 55, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals, NotEquals
        }

        private enum BillLengthOperators
        {
            Equals = 61, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals, NotEquals
        }

        private enum RechargeDateOperators
        {
            OccurredWithinDays = 67, OccurredWithinDaysFrom, OccurredWithinDaysAfter, OccurredWithinPeriod, OccurredWithinPeriodFrom, OccurredAfter
        }

        private enum RechargeAmountOperators
        {
            /// <summary>
            /// LessThanOrEquals is set to 78, so 77 belongs to no recharge operator and NotEquals
            /// is 79.
            /// </summary>
            Equals = 73, GreaterThan, LessThan, GreaterThanOrEquals, LessThanOrEquals = 78, NotEquals
        }
    }
}
