/*
 * Data shapes for a rule built in a rule-builder form. A BuilderRule holds a name, two flags and
 * two lists: conditions to test and actions to apply when they pass. Conditions and actions pick
 * fields through CommissionRulesDto entries. Their PropertyValue and ExtraPropertyValue setters
 * drop the "--Please Select--" placeholder, so an unchosen dropdown does not overwrite a stored
 * choice. BuilderAction.PropertyValues joins the chosen field names into one comma-separated
 * string.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class BuilderRule
    {
        public string Name { get; set;}
        public bool IsActive { get; set;}
        public bool IsHaltable { get; set; }
        public List<BuilderRuleCondition>? Conditions { get; set; }
        public List<BuilderAction>? ThenActions { get; set; }
        /// <summary>
        /// A new rule starts named "Rule 1", active and haltable, with empty rather than null
        /// lists, so callers can add conditions and actions straight away.
        /// </summary>
        public BuilderRule()
        {
            Name = "Rule 1";
            IsActive = true;
            IsHaltable = true;
            Conditions = new List<BuilderRuleCondition>();
            ThenActions = new List<BuilderAction>();
        }
    }

    public class BuilderRuleCondition
    {
        [DisplayName("Logic")]
        public string? PrefixLogic { get; set; }
        [DisplayName("Field")]
        public CommissionRulesDto? FirstOperandProperty { get; set; }
        [DisplayName("Operation")]
        public CommissionRulesOperationDtos? Operation { get; set; }
        private CommissionRulesDto? propertyValue;
        [DisplayName("Field")]
        public CommissionRulesDto? PropertyValue
        {
            get { return propertyValue; }
            set
            {
                // A null value passes this test, because null?.RulesDisplayName is null and so
                // differs from the placeholder. Null therefore clears the field, while the
                // placeholder leaves the old value in place.
                if (value?.RulesDisplayName != "--Please Select--")
                {
                    propertyValue = value;
                }
            }
        }
        [DisplayName("Value")]
        public string? ExplicitValue { get; set; }
        [DisplayName("Level")]
        public int PriorityLevel { get; set; }
    }

    public class BuilderAction
    {
        [DisplayName("Field")]
        public CommissionRulesDto? AssignedProperty { get; set; }
        private CommissionRulesDto? propertyValue;
        [DisplayName("Field")]
        public CommissionRulesDto? PropertyValue
        {
            get { return propertyValue; }
            set
            {
                if (value?.RulesDisplayName != "--Please Select--")
                {
                    propertyValue = value;
                }
            }
        }
        private string? extraPropertyValue;
        [DisplayName("Field")]
        public string? ExtraPropertyValue
        {
            get { return extraPropertyValue; }
            set
            {
                if (value != "--Please Select--")
                {
                    extraPropertyValue = value;
                }
            }
        }
        [DisplayName("Value")]
        public string? ExplicitValue { get; set; }
        private string? values;
        public string? PropertyValues {
            get
            {
                // Rebuilt on every read from the current selections; the backing field only keeps
                // the last result. Example: FiledName "Salary" with ExtraPropertyValue "Bonus"
                // gives "Salary,Bonus", and with a blank extra value the result is just "Salary".
                values = PropertyValue?.FiledName;

                if (!string.IsNullOrWhiteSpace(ExtraPropertyValue))
                    values = values + "," + ExtraPropertyValue;
                return values;
            }
        }
    }
}
