/*
 * Holds PostgreSQL definitions as string constants: four report functions and one procedure, each
 * a CREATE OR REPLACE statement, so running one again replaces the existing definition. The two
 * payout functions are assembled from shared fragments for the parameter list, the joins and the
 * filter, so both take the same arguments and select the same payout rows. All gathers the five
 * statements so they can be run together.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Core.Persistence.SqlFunctions
{
    /// <summary>
    /// The PostgreSQL report functions and the log procedure that the services and LogRepository call and that
    /// the model does not create. Their columns are the members of the row types the callers fill.
    /// Date arguments come as 'yyyy-MM-dd' text, empty for no bound; empty text or 0 means no filter.
    /// </summary>
    public static class PostgreSqlFunctions
    {
        /// <summary>
        /// Each condition switches itself off when its argument is empty or zero, so with every
        /// argument empty or 0 all joined payouts pass. The date is the cycle transaction's run
        /// time, or the payout's creation date when there is none, and the upper bound adds one
        /// day, so a p_date_to naming day D admits everything before the midnight that ends D. An
        /// active member, cycle or status filter drops rows whose left join found nothing, because
        /// a null column never equals the argument. p_requester_id is off for any value up to 0,
        /// and the region and segment IDs are compared as text with the member codes.
        /// </summary>
        const string PayoutFilter = @"
              (NULLIF(p_date_from, '') IS NULL OR COALESCE(ct.""RunDateTime"", pt.""CreatedDate"") >= p_date_from::date)
          AND (NULLIF(p_date_to, '') IS NULL OR COALESCE(ct.""RunDateTime"", pt.""CreatedDate"") < p_date_to::date + 1)
          AND (COALESCE(p_distributor, '') = '' OR cm.""ParentChannelMemberCode"" = p_distributor)
          AND (p_region_id = 0 OR cm.""RegionCode"" = p_region_id::text)
          AND (p_segment_id = 0 OR cm.""ChannelSegmentCode"" = p_segment_id::text)
          AND (COALESCE(p_dealer, '') = '' OR pt.""DealerCode"" = p_dealer)
          AND (p_requester_id <= 0 OR cm.""LpHierarchyTypeId"" = p_requester_id)
          AND (p_payment_status = 0 OR pt.""PaymentStatusId"" = p_payment_status)
          AND (p_cycle_frequency_id = 0 OR c.""FrequencyId"" = p_cycle_frequency_id)";

        /// <summary>
        /// The left joins keep every payout transaction even when it has no cycle transaction,
        /// cycle or channel member. The cycle comes from the cycle transaction first and from the
        /// payout otherwise, and the member is matched on the payout's dealer code.
        /// </summary>
        const string PayoutFrom = @"
        FROM ""PayoutTransaction"" pt
        LEFT JOIN ""CycleTransaction"" ct ON ct.""ID"" = pt.""CycleTransactionID""
        LEFT JOIN ""Cycle"" c ON c.""ID"" = COALESCE(ct.""CycleID"", pt.""CycleID"")
        LEFT JOIN ""Frequency"" f ON f.""ID"" = c.""FrequencyId""
        LEFT JOIN ""ChannelMember"" cm ON cm.""ChannelMemberCode"" = pt.""DealerCode""
        LEFT JOIN ""PaymentStatus"" ps ON ps.""ID"" = pt.""PaymentStatusId""";

        /// <summary>
        /// Spliced into both payout functions so their argument lists stay identical; callers must
        /// pass arguments in this order.
        /// </summary>
        const string PayoutParameters = @"p_date_from text, p_date_to text, p_distributor text, p_area text, p_region_id integer,
            p_segment_id integer, p_dealer text, p_requester_id integer, p_payment_status integer, p_cycle_frequency_id bigint";

        /// <summary>
        /// Returns one row per group of evaluation results that share the same request or capture,
        /// run time, dealer and payment. Amounts of elements whose name contains "target", in any
        /// case, go to TargetExceeded; all others, including results with no element, go to
        /// Guaranteed, and each is 0 when nothing falls in it. The date filter here uses the
        /// result's own creation date.
        /// </summary>
        public const string GetInstantCommissionPivotReport = @"
CREATE OR REPLACE FUNCTION public.""GetInstantCommissionPivotReport""(p_date_from text, p_date_to text, p_dealer_code text)
RETURNS TABLE(""CycleDate"" timestamp, ""Dealer"" text, ""ActivationDate"" timestamp, ""IMSI"" text, ""PaymentStatus"" text,
              ""Payload"" text, ""Guaranteed"" double precision, ""TargetExceeded"" double precision)
LANGUAGE sql STABLE AS $$
    SELECT ct.""RunDateTime""::timestamp, er.""Dealer"", COALESCE(icr.""CreationDate"", cic.""RecordDate"")::timestamp, COALESCE(icr.""IMSI"", cic.""FDN_MSISDN""), ps.""Name"", pt.""Payload"",
           COALESCE(SUM(er.""Amount"") FILTER (WHERE e.""Name"" IS NULL OR e.""Name"" NOT ILIKE '%target%'), 0),
           COALESCE(SUM(er.""Amount"") FILTER (WHERE e.""Name"" ILIKE '%target%'), 0)
    FROM ""EvaluationResult"" er
    LEFT JOIN ""InstantCommissionRequest"" icr ON icr.""ID"" = er.""InstantCommissionRequestID""
    LEFT JOIN ""CommissionInfoCapture"" cic ON cic.""ID"" = er.""CommissionInfOidRef""
    LEFT JOIN ""CycleTransaction"" ct ON ct.""ID"" = COALESCE(er.""CycleTransactionID"", er.""CycleTransactionsId"")
    LEFT JOIN ""Element"" e ON e.""ID"" = er.""ElementID""
    LEFT JOIN ""PayoutTransaction"" pt ON pt.""ID"" = er.""PayoutTransactionID""
    LEFT JOIN ""PaymentStatus"" ps ON ps.""ID"" = pt.""PaymentStatusId""
    WHERE (NULLIF(p_date_from, '') IS NULL OR er.""CreationDate"" >= p_date_from::date)
      AND (NULLIF(p_date_to, '') IS NULL OR er.""CreationDate"" < p_date_to::date + 1)
      AND (COALESCE(p_dealer_code, '') = '' OR er.""Dealer"" = p_dealer_code)
    GROUP BY icr.""ID"", cic.""ID"", ct.""RunDateTime"", er.""Dealer"", icr.""CreationDate"", icr.""IMSI"", ps.""Name"", pt.""Payload""
    ORDER BY ct.""RunDateTime"", er.""Dealer"", icr.""ID"", cic.""ID"";
$$;";

        /// <summary>
        /// Returns one row per dealer and cycle transaction; the inner join drops results that have
        /// no cycle transaction. The lateral join takes the dealer's DealerCommissionDatum with the
        /// highest ID for that transaction. The postpaid base counts that datum's detail rows whose
        /// activation process name contains "postpaid", and the total base adds that count to
        /// CustomerBase, so 120 with 30 postpaid rows gives 120, 30 and 150. With no datum those
        /// columns are null. PayoutAmount sums the dealer's payouts tied to the transaction, either
        /// directly or through any evaluation result of that transaction.
        /// </summary>
        public const string GetDealerCommissionData = @"
CREATE OR REPLACE FUNCTION public.""GetDealerCommissionData""(p_date_from text, p_date_to text, p_dealer_code text)
RETURNS TABLE(""DealerCode"" text, ""RunDateTime"" timestamp, ""PrepaidCustomerBase"" integer, ""PostpaidCustomerBase"" integer,
              ""TotalCustomerBase"" integer, ""PrepaidTarget"" integer, ""PostpaidTarget"" integer,
              ""CalculatedAmount"" double precision, ""PayoutAmount"" double precision)
LANGUAGE sql STABLE AS $$
    SELECT er.""Dealer"", ct.""RunDateTime""::timestamp,
           d.""CustomerBase"",
           (SELECT COUNT(*) FROM ""DealerCommissionDataDetail"" dd
             WHERE dd.""CommissionDataId"" = d.""ID"" AND dd.""ActivationProcessName"" ILIKE '%postpaid%')::integer,
           d.""CustomerBase"" + (SELECT COUNT(*) FROM ""DealerCommissionDataDetail"" dd
             WHERE dd.""CommissionDataId"" = d.""ID"" AND dd.""ActivationProcessName"" ILIKE '%postpaid%')::integer,
           d.""PrepaidTarget"", d.""PostpaidTarget"",
           SUM(er.""Amount""),
           COALESCE((SELECT SUM(pt.""Amount"") FROM ""PayoutTransaction"" pt
             WHERE pt.""DealerCode"" = er.""Dealer"" AND (pt.""CycleTransactionID"" = ct.""ID"" OR pt.""ID"" IN (SELECT er2.""PayoutTransactionID"" FROM ""EvaluationResult"" er2
               WHERE COALESCE(er2.""CycleTransactionID"", er2.""CycleTransactionsId"") = ct.""ID""))), 0)
    FROM ""EvaluationResult"" er
    JOIN ""CycleTransaction"" ct ON ct.""ID"" = COALESCE(er.""CycleTransactionID"", er.""CycleTransactionsId"")
    LEFT JOIN LATERAL (SELECT dcd.* FROM ""DealerCommissionDatum"" dcd
                        WHERE dcd.""DealerCode"" = er.""Dealer"" AND dcd.""CommissionTransactionId"" = ct.""ID""
                        ORDER BY dcd.""ID"" DESC LIMIT 1) d ON true
    WHERE (NULLIF(p_date_from, '') IS NULL OR ct.""RunDateTime"" >= p_date_from::date)
      AND (NULLIF(p_date_to, '') IS NULL OR ct.""RunDateTime"" < p_date_to::date + 1)
      AND (COALESCE(p_dealer_code, '') = '' OR er.""Dealer"" = p_dealer_code)
    GROUP BY er.""Dealer"", ct.""ID"", d.""ID"", d.""CustomerBase"", d.""PrepaidTarget"", d.""PostpaidTarget""
    ORDER BY ct.""RunDateTime"", er.""Dealer"";
$$;";

        /// <summary>
        /// Returns one row per payout transaction that passes the shared filter, in ID order,
        /// together with the latest datum for its dealer and cycle transaction. SegmentName and
        /// RegionName carry the member's codes, while AreaName and PostpaidCustomerBase are always
        /// null. Both the prepaid and the total base show CustomerBase, CalculatedAmount is the
        /// payout's GrossAmount, and PayoutAmount is its Amount.
        /// </summary>
        public const string GetPayoutCommissionBySegmentandRegion = @"
CREATE OR REPLACE FUNCTION public.""GetPayoutCommissionBySegmentandRegion""(" + PayoutParameters + @")
RETURNS TABLE(""TransactionID"" bigint, ""RunDateTime"" timestamp, ""CycleFrequencyName"" text, ""CycleFrequencyID"" bigint,
              ""DealerID"" bigint, ""DealerCode"" text, ""DealerName"" text, ""SegmentName"" text, ""PrarentID"" bigint,
              ""RegionName"" text, ""AreaName"" text, ""PrepaidCustomerBase"" integer, ""PostpaidCustomerBase"" integer,
              ""TotalCustomerBase"" integer, ""PrepaidTarget"" integer, ""PostpaidTarget"" integer,
              ""CalculatedAmount"" double precision, ""PayoutAmount"" double precision, ""PayoutStatus"" text)
LANGUAGE sql STABLE AS $$
    SELECT pt.""ID"", COALESCE(ct.""RunDateTime"", pt.""CreatedDate"")::timestamp, f.""Name"", f.""ID"",
           cm.""ID"", pt.""DealerCode"", cm.""Name"", cm.""ChannelSegmentCode"", cm.""ParentId"",
           cm.""RegionCode"", NULL::text,
           d.""CustomerBase"", NULL::integer, d.""CustomerBase"", d.""PrepaidTarget"", d.""PostpaidTarget"",
           pt.""GrossAmount"", pt.""Amount"", ps.""Name""
    " + PayoutFrom + @"
    LEFT JOIN LATERAL (SELECT dcd.* FROM ""DealerCommissionDatum"" dcd
                        WHERE dcd.""DealerCode"" = pt.""DealerCode"" AND dcd.""CommissionTransactionId"" = ct.""ID""
                        ORDER BY dcd.""ID"" DESC LIMIT 1) d ON true
    WHERE " + PayoutFilter + @"
    ORDER BY pt.""ID"";
$$;";

        /// <summary>
        /// Returns a row for every payment status, including statuses with no filtered payouts,
        /// whose sums are then 0. TotalDealersCurrentCycle counts distinct dealers across all
        /// filtered payouts, so it is the same on every row: three statuses, with payouts only in
        /// status 2 from dealers A, A and B, give 2 on all three rows.
        /// </summary>
        public const string GetTotalPayoutCommissionsByStatus = @"
CREATE OR REPLACE FUNCTION public.""GetTotalPayoutCommissionsByStatus""(" + PayoutParameters + @")
RETURNS TABLE(""PaymentStatusID"" bigint, ""PaymentStatus"" text, ""CalculatedAmount"" double precision,
              ""PayoutAmount"" double precision, ""TotalDealersCurrentCycle"" integer)
LANGUAGE sql STABLE AS $$
    WITH payouts AS (
        SELECT pt.""PaymentStatusId"", pt.""GrossAmount"", pt.""Amount"", pt.""DealerCode""
        " + PayoutFrom + @"
        WHERE " + PayoutFilter + @")
    SELECT s.""ID"", s.""Name"",
           COALESCE((SELECT SUM(p.""GrossAmount"") FROM payouts p WHERE p.""PaymentStatusId"" = s.""ID""), 0),
           COALESCE((SELECT SUM(p.""Amount"") FROM payouts p WHERE p.""PaymentStatusId"" = s.""ID""), 0),
           (SELECT COUNT(DISTINCT p.""DealerCode"") FROM payouts p)::integer
    FROM ""PaymentStatus"" s
    ORDER BY s.""ID"";
$$;";

        /// <summary>
        /// Copies the Log rows written from startLogID on into InstantCommissionRequestLog under the request and its data.
        /// </summary>
        public const string ReclaimInstantCommissionRequestLogs = @"
CREATE OR REPLACE PROCEDURE ReclaimInstantCommissionRequestLogs(""InstantCommissionRequestID"" bigint, ""commissionDataID"" bigint, ""startLogID"" bigint)
LANGUAGE sql AS $$
    INSERT INTO ""InstantCommissionRequestLog""(""CreatedAt"", ""CreatedBy"", ""InstantCommissionRequestID"", ""MasterDatumID"",
                                              ""CreationDate"", ""Type"", ""Text"", ""Description"")
    SELECT now(), 'System', COALESCE($1, 0), COALESCE($2, 0),
           l.""DateTime"", l.""Type"", l.""Source"", l.""Text""
    FROM ""Log"" l
    WHERE l.""ID"" >= COALESCE($3, 0)
    ORDER BY l.""ID"";
$$;";

        /// <summary>
        /// Builds a new list on each access, in the order the statements are declared, so the
        /// procedure comes last.
        /// </summary>
        public static List<string> All => new List<string>
        {
            GetInstantCommissionPivotReport,
            GetDealerCommissionData,
            GetPayoutCommissionBySegmentandRegion,
            GetTotalPayoutCommissionsByStatus,
            ReclaimInstantCommissionRequestLogs
        };
    }
}
