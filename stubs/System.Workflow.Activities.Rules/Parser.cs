// Stand-in (stubs/): the rule-text parser that the admin RuleBuilder reaches by reflection
// (non-public constructor (RuleValidation, string[]), non-public ParseCondition and ParseStatementList).
// It checks the text against the fact type and throws RuleSyntaxException on a bad rule.
namespace System.Workflow.Activities.Rules
{
    internal class Parser
    {
        private readonly RuleValidation validation;

        internal Parser(RuleValidation validation, string[] namespaces)
        {
            this.validation = validation ?? throw new ArgumentNullException(nameof(validation));
        }

        internal RuleExpressionCondition ParseCondition(string expressionString)
        {
            Check(expressionString);
            return new RuleExpressionCondition(RuleText.Normalize(expressionString));
        }

        // One statement a line; "Halt" stops the rule set.
        internal List<RuleAction> ParseStatementList(string statementString)
        {
            var actions = new List<RuleAction>();
            foreach (string line in (statementString ?? string.Empty).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string statement = RuleText.Normalize(line);
                if (statement.Length == 0) continue;
                if (statement == "Halt")
                {
                    actions.Add(new RuleHaltAction());
                    continue;
                }
                Check(statement);
                actions.Add(new RuleStatementAction(statement));
            }
            return actions;
        }

        private void Check(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) throw new RuleSyntaxException("The rule text is empty.");
            validation.Compile(text);
        }
    }
}
