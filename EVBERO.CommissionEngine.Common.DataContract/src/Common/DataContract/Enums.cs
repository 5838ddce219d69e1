/*
 * Builds fixed lookup lists of id/name pairs for commission targets and notifications, using the
 * generic Lookup<T> type. Each call builds and returns a new list, so a caller can change its copy
 * without affecting later calls.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public partial class Enums
    {
        public static List<Lookup<string>> GetCommissionTargetList()
        {
            List<Lookup<string>> commissionTarget = new List<Lookup<string>>();
            // Three target entries, each pairing a class-ID field name with a display name;
            // callers receive them in the order they are added here.
            commissionTarget.Add(new Lookup<string>() {id= "SoldToClassId", name="Distributor" });
            commissionTarget.Add(new Lookup<string>() { id = "ActivatedByClassId", name = "Activator" });
            commissionTarget.Add(new Lookup<string>() { id = "DealerClassID", name = "Dealer" });
            return commissionTarget;

        }
        public static List<Lookup<string>> GetCommissionnotificationsList()
        {
            List<Lookup<string>> commissionNotifications = new List<Lookup<string>>();
            commissionNotifications.Add(new Lookup<string>() { id = "drms.lp_notification_order_history", name = "OrderHistoryNotification" });
            commissionNotifications.Add(new Lookup<string>() { id = "drms.lp_notification_upgrade_history", name = "UpgradeHistoryNotification" });
            commissionNotifications.Add(new Lookup<string>() { id = "drms.lp_notification_payment_history", name = "PaymentHistoryNotification" });
            return commissionNotifications;
        }
    }
    /// <summary>
    /// T must implement IComparable; string, used by both lists here, does.
    /// </summary>
    public class Lookup<T>where T : IComparable
    {
        public T id { get; set; }
        public string name { get; set; }
    }
}
