/*
 * Defines the payload that the payout data-fetch plugin serializes to JSON. It holds a list of
 * requesters with their targets, payout numbers and monthly-commission flag, and the distinct
 * pairs of cycle run and schema taken from evaluation results not yet marked as payment
 * transferred.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.OT.Dtos
{
    public class PayoutDataFetchDto
    {
        public List<RequesterDto> Requesters { get; set; }
        /// <summary>
        /// Each entry is unique by its run id and schema id together, and either id may be null.
        /// </summary>
        public List<DitinctCycleTrasactionsDto> DitinctCycleTrasactions { get; set; }

    }


    public class RequesterDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public int RegionID { get; set; }
        public int RequesterClassId { get; set; }
        public int DistributerId { get; set; }
        public int SegmentId { get; set; }
        public int ProcessRequesterID { get; set; }
        public int RequesterPayoutId { get; set; }
        public int PostpaidTarget { get; set; }
        public int PrepaidTarget { get; set; }
        public DateTime PrepaidTargetStartDate { get; set; }
        public DateTime PrepaidTargetEndDate { get; set; }
        public string CommissionPrepaidMSISDN { get; set; }
        public string EReloadAccountNumber { get; set; }
        public string RefillMSISDN { get; set; }
        public bool IsMonthlyCommission { get; set; }

    }

}
