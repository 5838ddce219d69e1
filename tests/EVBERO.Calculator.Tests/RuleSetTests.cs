/*
 * Checks the rules engine end to end on CommissionElementData facts. Parser builds a non-public
 * parser by reflection, Invoke parses rule text with it, Serialize and Deserialize round-trip a
 * RuleSet through workflow markup, and Run executes the stored set on a fact. Each test parses its
 * rules and round-trips them before running, so the asserts cover what survives storage as well as
 * evaluation.
 */
using System.Reflection;
using System.Text;
using System.Workflow.Activities.Rules;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;
using EVBERO.CommissionEngine.Common.DataContract;
using Xunit;

namespace EVBERO.Calculator.Tests
{
    // The rules replacement as the admin RuleBuilder and the calculator use it: the parser loaded by reflection,
    // the markup serializer both ways, then execution on the fact object.
    public class RuleSetTests
    {
        /// <summary>
        /// Loads the design assembly from the test output folder and calls its non-public
        /// (RuleValidation, string[]) constructor with null for the array; the validation is bound
        /// to factType, so parsed expressions are checked against that type's members.
        /// </summary>
        internal static object Parser(Type factType)
        {
            Assembly asm = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "System.Workflow.Activities.Rules.Design.dll"));
            Type parserType = asm.GetType("System.Workflow.Activities.Rules.Parser");
            ConstructorInfo ci = parserType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(RuleValidation), typeof(string[]) }, null);
            return ci.Invoke(new object[] { new RuleValidation(factType), null });
        }

        /// <summary>
        /// Calls a non-public instance method by name with the text as its one argument and casts
        /// the result to T; anything the method throws reaches the caller wrapped in
        /// TargetInvocationException.
        /// </summary>
        internal static T Invoke<T>(object parser, string method, string text) =>
            (T)parser.GetType().InvokeMember(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, parser, new object[] { text });

        internal static string Serialize(RuleSet ruleSet)
        {
            var xml = new StringBuilder();
            new WorkflowMarkupSerializer().Serialize(XmlWriter.Create(xml), ruleSet);
            return xml.ToString();
        }

        internal static RuleSet Deserialize(string xml) =>
            (RuleSet)new WorkflowMarkupSerializer().Deserialize(new XmlTextReader(xml, XmlNodeType.Document, null));

        private static CommissionElementData Run(RuleSet ruleSet, CommissionElementData fact)
        {
            // The actions change the fact in place, and that same object is returned for the
            // asserts.
            ruleSet.Execute(new RuleExecution(new RuleValidation(typeof(CommissionElementData)), fact));
            return fact;
        }

        [Fact]
        public void RuleWithElseActionRunsThenOrElseAfterARoundTrip()
        {
            object parser = Parser(typeof(CommissionElementData));
            // With cost 12.5 and an MSISDN starting 965, both parts hold and the then-actions set
            // IsEligible and weight 12.5 × 2 = 25; cost 5 fails the first part, so the else-action
            // sets weight 1 and IsEligible keeps its default false.
            var rule = new Rule("Special", Invoke<RuleExpressionCondition>(parser, "ParseCondition", "this.SpecialNumberCost > 10 && this.MSISDN.StartsWith(\"965\")"),
                Invoke<List<RuleAction>>(parser, "ParseStatementList", "this.IsEligible = true\nthis.CustomWeight = (Double)this.SpecialNumberCost * 2\nHalt\n"),
                Invoke<List<RuleAction>>(parser, "ParseStatementList", "this.CustomWeight = 1"));
            var ruleSet = new RuleSet();
            ruleSet.Rules.Add(rule);
            RuleSet stored = Deserialize(Serialize(ruleSet));

            var passed = Run(stored, new CommissionElementData { MSISDN = "96550000", SpecialNumberCost = 12.5m });
            Assert.True(passed.IsEligible);
            Assert.Equal(25, passed.CustomWeight);

            var failed = Run(stored, new CommissionElementData { MSISDN = "96550000", SpecialNumberCost = 5 });
            Assert.False(failed.IsEligible);
            Assert.Equal(1, failed.CustomWeight);
        }

        [Fact]
        public void HigherPriorityRunsFirstAndHaltStopsTheRest()
        {
            object parser = Parser(typeof(CommissionElementData));
            RuleSet ruleSet = new RuleSet();
            // High (priority 5) is evaluated before Low; with MSISDN set it writes 7 and halts, so
            // Low never writes 3. With MSISDN null, High's condition fails and Low's 3 stands.
            // Inactive never runs despite priority 9, so IsEligible stays false.
            ruleSet.Rules.Add(new Rule("Low", Invoke<RuleExpressionCondition>(parser, "ParseCondition", "true"), Invoke<List<RuleAction>>(parser, "ParseStatementList", "this.CustomWeight = 3")) { Priority = 0 });
            ruleSet.Rules.Add(new Rule("High", Invoke<RuleExpressionCondition>(parser, "ParseCondition", "this.MSISDN != null"), Invoke<List<RuleAction>>(parser, "ParseStatementList", "this.CustomWeight = 7\nHalt")) { Priority = 5 });
            ruleSet.Rules.Add(new Rule("Inactive", Invoke<RuleExpressionCondition>(parser, "ParseCondition", "true"), Invoke<List<RuleAction>>(parser, "ParseStatementList", "this.IsEligible = true")) { Priority = 9, Active = false });
            RuleSet stored = Deserialize(Serialize(ruleSet));

            Assert.Equal(7, Run(stored, new CommissionElementData { MSISDN = "1" }).CustomWeight);
            var noMsisdn = Run(stored, new CommissionElementData());
            Assert.Equal(3, noMsisdn.CustomWeight);
            Assert.False(noMsisdn.IsEligible);
        }

        [Theory]
        [InlineData("this.NoSuchField > 1")]
        [InlineData("this.SpecialNumberCost >")]
        public void ConditionThatFailsToParseIsARuleSyntaxError(string condition)
        {
            object parser = Parser(typeof(CommissionElementData));
            // An unknown member and a truncated expression both end as a RuleSyntaxException
            // inside the reflection wrapper, matched by type name.
            var ex = Assert.Throws<TargetInvocationException>(() => Invoke<RuleExpressionCondition>(parser, "ParseCondition", condition));
            Assert.Equal("RuleSyntaxException", ex.InnerException.GetType().Name);
        }
    }
}
