/*
 * Provides fixed id/name lookup lists for the commission target and notification choices. Every
 * call builds a new list, so a caller can change its copy without affecting other callers. Entries
 * keep the order in which they are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{
    public class Enums
    {
        public static List<Lookup<string>> GetCommissionTargetList()
        {
            List<Lookup<string>> targets = new List<Lookup<string>>();
            // The ids are kept verbatim as string keys, and only the name differs between entries.
            // An id matches a field only if its spelling and case are identical.
            targets.Add(new Lookup<string>() { id = "SoldToClassId", name = "Distributor" });
            targets.Add(new Lookup<string>() { id = "ActivatedByClassId", name = "Activator" });
            targets.Add(new Lookup<string>() { id = "DealerClassID", name = "Dealer" });
            return targets;
        }

        public static List<Lookup<string>>  GetCommissionnotificationsList()
        {
            List<Lookup<string>> notifications = new List<Lookup<string>>();
            // Each id is a dotted, schema-qualified string that is passed on unchanged, paired
            // with a readable name.
            notifications.Add(new Lookup<string>() { id = "drms.lp_notification_order_history", name = "OrderHistoryNotification" });
            notifications.Add(new Lookup<string>() { id = "drms.lp_notification_upgrade_history", name = "UpgradeHistoryNotification" });
            notifications.Add(new Lookup<string>() { id = "drms.lp_notification_payment_history", name = "PaymentHistoryNotification" });
            return notifications;
        }
    }
}
