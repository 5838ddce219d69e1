// Stand-in (stubs/): a small replacement for the .NET Framework-only workflow rules library.
// A RuleSet holds rules; each rule has a condition and then/else actions written as C#-like text over
// the fact object ("this.Prop > 5", "this.IsEligible = true", "Halt"). Execution runs the active rules by
// priority (highest first) on the fact object, evaluating the text with DynamicExpresso; no forward chaining.
using System.Collections.Concurrent;
using DynamicExpresso;

namespace System.Workflow.Activities.Rules
{
    public class RuleSyntaxException : Exception
    {
        public RuleSyntaxException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class RuleValidation
    {
        public RuleValidation(Type thisType)
        {
            ThisType = thisType ?? throw new ArgumentNullException(nameof(thisType));
        }

        public Type ThisType { get; }

        // Parses the text against the fact type; an unknown member or a syntax error is a RuleSyntaxException.
        internal Lambda Compile(string text)
        {
            try
            {
                return RuleText.Interpreter.Parse(RuleText.Normalize(text), new Parameter("this", ThisType));
            }
            catch (Exception ex)
            {
                throw new RuleSyntaxException(ex.Message, ex);
            }
        }
    }

    public class RuleExecution
    {
        public RuleExecution(RuleValidation validation, object thisObject)
        {
            if (validation == null) throw new ArgumentNullException(nameof(validation));
            if (thisObject == null) throw new ArgumentNullException(nameof(thisObject));
            if (!validation.ThisType.IsInstanceOfType(thisObject))
                throw new InvalidOperationException($"The fact object is a {thisObject.GetType().FullName}, the rules were validated for {validation.ThisType.FullName}.");
            Validation = validation;
            ThisObject = thisObject;
        }

        public RuleValidation Validation { get; }
        public object ThisObject { get; }
        internal bool Halted { get; set; }
    }

    public class RuleSet
    {
        public RuleSet() { }
        public RuleSet(string name) { Name = name; }

        public string Name { get; set; }
        public ICollection<Rule> Rules { get; } = new List<Rule>();

        public void Execute(RuleExecution ruleExecution)
        {
            if (ruleExecution == null) throw new ArgumentNullException(nameof(ruleExecution));
            foreach (Rule rule in Rules.Where(r => r.Active).OrderByDescending(r => r.Priority).ThenBy(r => r.Name, StringComparer.Ordinal))
            {
                rule.Execute(ruleExecution);
                if (ruleExecution.Halted) break;
            }
        }

        // Checks every rule's text against the fact type; the errors are returned, none is thrown.
        public bool Validate(RuleValidation validation, out List<string> errors)
        {
            // The library's Validate takes only the RuleValidation and collects errors in its
            // Errors collection; this stub returns them as strings through an out list.
            errors = new List<string>();
            foreach (Rule rule in Rules)
            {
                foreach (string text in rule.Texts())
                {
                    try { validation.Compile(text); }
                    catch (RuleSyntaxException ex) { errors.Add($"{rule.Name}: {ex.Message}"); }
                }
            }
            return errors.Count == 0;
        }
    }

    public class Rule
    {
        public Rule() { }
        public Rule(string name) { Name = name; }
        public Rule(string name, RuleCondition condition, IList<RuleAction> thenActions)
        {
            Name = name;
            Condition = condition;
            if (thenActions != null) ThenActions.AddRange(thenActions);
        }
        public Rule(string name, RuleCondition condition, IList<RuleAction> thenActions, IList<RuleAction> elseActions)
            : this(name, condition, thenActions)
        {
            if (elseActions != null) ElseActions.AddRange(elseActions);
        }

        public string Name { get; set; }
        public int Priority { get; set; }
        public bool Active { get; set; } = true;
        public RuleCondition Condition { get; set; }
        public List<RuleAction> ThenActions { get; } = new List<RuleAction>();
        public List<RuleAction> ElseActions { get; } = new List<RuleAction>();

        internal void Execute(RuleExecution execution)
        {
            bool passed = Condition == null || Condition.Evaluate(execution);
            foreach (RuleAction action in passed ? ThenActions : ElseActions)
            {
                action.Execute(execution);
                if (execution.Halted) return;
            }
        }

        internal IEnumerable<string> Texts()
        {
            if (Condition is RuleExpressionCondition c) yield return c.Expression;
            foreach (var a in ThenActions.Concat(ElseActions).OfType<RuleStatementAction>()) yield return a.Statement;
        }
    }

    public abstract class RuleCondition
    {
        public abstract bool Evaluate(RuleExecution execution);
    }

    public class RuleExpressionCondition : RuleCondition
    {
        public RuleExpressionCondition() { }
        /// <summary>
        /// This stub takes the condition as C#-like text, where the library's
        /// RuleExpressionCondition holds a CodeDom CodeExpression.
        /// </summary>
        public RuleExpressionCondition(string expression) { Expression = expression; }

        // The condition as rule text, e.g. "this.Amount > 5 && this.Code.StartsWith(\"A\")".
        public string Expression { get; set; }

        public override bool Evaluate(RuleExecution execution)
        {
            object value = RuleText.Run(Expression, execution);
            if (value is bool b) return b;
            throw new InvalidOperationException($"The condition '{Expression}' does not give a Boolean.");
        }
    }

    public abstract class RuleAction
    {
        public abstract void Execute(RuleExecution context);
    }

    public class RuleStatementAction : RuleAction
    {
        public RuleStatementAction() { }
        /// <summary>
        /// The statement is text here too, where the library's RuleStatementAction holds a CodeDom
        /// CodeStatement.
        /// </summary>
        public RuleStatementAction(string statement) { Statement = statement; }

        // The statement as rule text, e.g. "this.IsEligible = true".
        public string Statement { get; set; }

        public override void Execute(RuleExecution context) => RuleText.Run(Statement, context);
    }

    public class RuleHaltAction : RuleAction
    {
        public override void Execute(RuleExecution context) => context.Halted = true;
    }

    internal static class RuleText
    {
        internal static readonly Interpreter Interpreter = new Interpreter();
        private static readonly ConcurrentDictionary<(Type, string), Lambda> Compiled = new ConcurrentDictionary<(Type, string), Lambda>();

        // A trailing ';' is allowed in rule text, as in a statement list.
        internal static string Normalize(string text) => (text ?? string.Empty).Trim().TrimEnd(';').Trim();

        internal static object Run(string text, RuleExecution execution)
        {
            Lambda lambda = Compiled.GetOrAdd((execution.Validation.ThisType, text), k => execution.Validation.Compile(k.Item2));
            return lambda.Invoke(execution.ThisObject);
        }
    }
}
