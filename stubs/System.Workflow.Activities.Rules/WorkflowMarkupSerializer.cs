// Stand-in (stubs/): the markup serializer of the workflow rules library, both ways, for the RuleSet of this stand-in.
// Markup: <RuleSet Name=".."><Rule Name=".." Priority="0" Active="True"><Rule.Condition>text</Rule.Condition>
// <Rule.ThenActions><RuleStatementAction>text</RuleStatementAction><RuleHaltAction /></Rule.ThenActions><Rule.ElseActions>..</Rule.ElseActions></Rule></RuleSet>
using System.Globalization;
using System.Workflow.Activities.Rules;
using System.Xml;
using System.Xml.Linq;

namespace System.Workflow.ComponentModel.Serialization
{
    public class WorkflowMarkupSerializer
    {
        /// <summary>
        /// Markup goes out under this namespace, not the workflow XAML namespace the library uses,
        /// and reading matches element names by local name only.
        /// </summary>
        public const string Namespace = "urn:workflow-rules";
        private static readonly XNamespace Ns = Namespace;

        public void Serialize(XmlWriter writer, object obj)
        {
            if (writer == null) throw new ArgumentNullException(nameof(writer));
            // The library's serializer handles any workflow markup object; this stub accepts only
            // a RuleSet and throws ArgumentException otherwise.
            if (obj is not RuleSet ruleSet) throw new ArgumentException("Only a RuleSet can be serialized.", nameof(obj));
            var root = new XElement(Ns + "RuleSet");
            if (ruleSet.Name != null) root.SetAttributeValue("Name", ruleSet.Name);
            foreach (Rule rule in ruleSet.Rules)
            {
                var element = new XElement(Ns + "Rule",
                    new XAttribute("Name", rule.Name ?? string.Empty),
                    new XAttribute("Priority", rule.Priority.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("Active", rule.Active ? "True" : "False"));
                // Conditions and statements are written as plain text, where the library writes
                // CodeDom expression markup.
                if (rule.Condition is RuleExpressionCondition condition)
                    element.Add(new XElement(Ns + "Rule.Condition", condition.Expression));
                if (rule.ThenActions.Count > 0) element.Add(Actions("Rule.ThenActions", rule.ThenActions));
                if (rule.ElseActions.Count > 0) element.Add(Actions("Rule.ElseActions", rule.ElseActions));
                root.Add(element);
            }
            root.WriteTo(writer);
            writer.Flush();
        }

        public object Deserialize(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException(nameof(reader));
            XElement root = XElement.Load(reader);
            if (root.Name.LocalName != "RuleSet") throw new XmlException($"Expected a RuleSet, found {root.Name.LocalName}.");
            var ruleSet = new RuleSet((string)root.Attribute("Name"));
            foreach (XElement element in root.Elements().Where(e => e.Name.LocalName == "Rule"))
            {
                var rule = new Rule((string)element.Attribute("Name"))
                {
                    Priority = int.Parse((string)element.Attribute("Priority") ?? "0", CultureInfo.InvariantCulture),
                    Active = !string.Equals((string)element.Attribute("Active"), "False", StringComparison.OrdinalIgnoreCase)
                };
                XElement condition = Child(element, "Rule.Condition");
                if (condition != null) rule.Condition = new RuleExpressionCondition(condition.Value);
                rule.ThenActions.AddRange(ReadActions(Child(element, "Rule.ThenActions")));
                rule.ElseActions.AddRange(ReadActions(Child(element, "Rule.ElseActions")));
                ruleSet.Rules.Add(rule);
            }
            return ruleSet;
        }

        private static XElement Actions(string name, IEnumerable<RuleAction> actions)
        {
            var list = new XElement(Ns + name);
            foreach (RuleAction action in actions)
            {
                switch (action)
                {
                    case RuleStatementAction statement: list.Add(new XElement(Ns + "RuleStatementAction", statement.Statement)); break;
                    case RuleHaltAction: list.Add(new XElement(Ns + "RuleHaltAction")); break;
                    default: throw new NotSupportedException($"Cannot serialize a {action.GetType().Name}.");
                }
            }
            return list;
        }

        private static IEnumerable<RuleAction> ReadActions(XElement list)
        {
            if (list == null) yield break;
            foreach (XElement action in list.Elements())
            {
                switch (action.Name.LocalName)
                {
                    case "RuleStatementAction": yield return new RuleStatementAction(action.Value); break;
                    case "RuleHaltAction": yield return new RuleHaltAction(); break;
                    default: throw new XmlException($"Unknown rule action {action.Name.LocalName}.");
                }
            }
        }

        private static XElement Child(XElement parent, string localName) => parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
    }
}
