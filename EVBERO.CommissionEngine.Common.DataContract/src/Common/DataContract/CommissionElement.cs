

/*
 * One element of a commission schema: its weight, ordering, visibility, stored rule text and
 * builder data, and notification settings. NotificationMessages pairs a language ID with message
 * text.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionElement : ICommissionElement
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public string ForeignName { get; set; }

        public double Weight { get; set; }

        /// <summary>
        /// Held as a string while Weight is a double, so any comparison between them needs a parse.
        /// </summary>
        public string MaxWeight { get; set; }

        public bool IsEssential { get; set; }

        public bool IsHidden { get; set; }

        public long SchemaID { get; set; }

        public string Rules { get; set; }

        public string RuleBuilderData { get; set; }

        public string RulesQueries { get; set; }

        public int Ordinal { get; set; }

        public bool AllowMultiEvaluation { get; set; }

        public bool EnableNotifications { get; set; }

        public long? NotificationEventId { get; set; }

        public string UpdateReason { get; set; }
    }

    public class NotificationMessages
    {
        public long LanguageId { get; set; }
        public string MessageText { get; set; }
    }

}
