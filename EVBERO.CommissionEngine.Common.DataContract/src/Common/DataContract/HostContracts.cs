namespace EVBERO.CommissionEngine.Common.DataContract
{
    public partial class Enums
    {
        /// <summary>Notification events the admin page offers (the admin HomeController.GetAllNotificationEvents).</summary>
        public enum NotificationEvents
        {
            Tala = 5
        }
    }
}
