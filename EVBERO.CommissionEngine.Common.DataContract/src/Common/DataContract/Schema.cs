/*
 * Commission schema definition: queries, cycle, elements, suspensions, merited class, specified
 * dealers, audit fields and an optional applicability window. IsApplicable combines the Active
 * flag with that window, checked at the moment the property is read.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class Schema : ISchema
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public string Query { get; set; }
        public bool Active { get; set; }
        public int CommissionCycleID { get; set; }
        public List<CommissionElement> CommissionElements { get; set; }
        public List<SuspensionList> Suspensions { get; set; }
        public string CommissionMerited { get; set; }
        public int BrandId { get; set; }
        public int CommissionMeritedClassId { get; set; }
        public string BaseQuery { get; set; }
        public string SecondaryQuery { get; set; }
        public long CalculationSpecificationID { get; set; }
        public List<string> SpecifiedDealers { get; set; }
        public DateTime? ApplicableFrom { get; set; }
        public DateTime? ApplicableTo { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        public string LastUpdatedBy { get; set; }
        public string ChangeLog { get; set; }

        public bool IsApplicable
        {
            get
            {
                // Uses local time from DateTime.Now, so ApplicableFrom and ApplicableTo are
                // compared as local times, and the result can change between two reads.
                DateTime currentTime = DateTime.Now;

                // Both bounds are inclusive and a missing bound is open. Example: an active schema
                // with ApplicableFrom set to the start of a month and no ApplicableTo is
                // applicable from that instant on. An inactive schema is never applicable,
                // whatever its dates.
                if (ApplicableFrom.HasValue && ApplicableTo.HasValue)
                {
                    return Active && currentTime >= ApplicableFrom && currentTime <= ApplicableTo;
                }
                else if (ApplicableFrom.HasValue)
                {
                    return Active && currentTime >= ApplicableFrom;
                }
                else if (ApplicableTo.HasValue)
                {
                    return Active && currentTime <= ApplicableTo;
                }
                else
                {
                    return Active;
                }
            }
        }
    }
}
