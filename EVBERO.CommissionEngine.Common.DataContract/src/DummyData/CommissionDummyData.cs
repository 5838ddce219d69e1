/*
 * Supplies fixed sample data for requesters, requester classes, regions, areas, point balances,
 * redemption requests and instant-commission requests. GetListRequester builds a fresh list of
 * seven requesters on each call, and the lookup and filter methods start from that list. Nothing
 * is shared between calls, so changes to returned objects are not seen by later calls. The
 * point-redemption methods return fixed values and do not read their arguments.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.DummyData
{
    #region Request Dtos
    /// <summary>
    /// Describes a requester with its region, class, segment, distributor link, prepaid and
    /// postpaid targets, prepaid target window, MSISDN and account fields, criteria, parent and
    /// hierarchy details.
    /// </summary>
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
        /// <summary>
        /// Defaults to true when an initializer does not set it; none of the sample entries set it,
        /// so all keep true.
        /// </summary>
        public bool LanguagePreferenceIsEnglish { get; set; } = true;
        public string Address { get; set; }
        /// <summary>
        /// Null unless assigned; none of the sample entries set it.
        /// </summary>
        public List<CommissionCriteria> Criterias { get; set; }
        public RequesterParent Parent { get; set; }
        public bool IsDirect { get; set; }
        public string HierarchyType { get; set; }
        public string HierarchyTypeId { get; set; }
        public string SalespersonRequester { get; set; }
    }
    public class RequesterParent
    {
        /// <summary>
        /// Nullable, so a parent may have no id.
        /// </summary>
        public int? id { get; set; }
        public string ParentType { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsEligibleForCommission { get; set; }
    }
    /// <summary>
    /// One schema assignment for a requester, with an optional date window, an optional target and
    /// cap, a parent percentage and VAT flags.
    /// </summary>
    public class CommissionCriteria
    {
        public int ID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string SchemaName { get; set; }
        public string SchemaCode { get; set; }
        /// <summary>
        /// Null when no target is given.
        /// </summary>
        public int? Target { get; set; }
        public double CommissionParentPercentage { get; set; }
        /// <summary>
        /// Null when no cap is given.
        /// </summary>
        public double? CapLimit { get; set; }
        public bool ApplyVat { get; set; }
        public bool IncludeChildsVat { get; set; }
    }
    #endregion

    public class LookupDummyData
    {
        public long Id { get; set; }
        public string Name { get; set; }

    }

    public class RedeemRequestDummyData
    {
        public int ID { get; set; }
        public string ReferenceID { get; set; }
        public string Product { get; set; }
        public string DealerCode { get; set; }
        public bool? IsApproved { get; set; }
        public string Reason { get; set; }
        public int Quantity { get; set; }
    }
    public class PointsInfoDummyData
    {
        public long PointID { get; set; }
        public string Name { get; set; }
        public int AvailablePoints { get; set; }
        /// <summary>
        /// Typed as object; GetPointsInfo always sets it to null.
        /// </summary>
        public object ExtensionData { get; set; }
        public int RedeemedPoints { get; set; }
        public int ReservedPoints { get; set; }
        public int TotalPoint { get; set; }
        public int TierId { get; set; }
    }

    public class PayInstantCommissionDto
    {
        public InstantCommissionTypeEnum InstantCommissionType { get; set; }
        /// <summary>
        /// Every value is a string, dates and numeric ids included, as GetPayInstantCommission
        /// shows.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
    }
    public static class CommissionDummyData
    {
        /// <summary>
        /// Id and Address are never set, so every entry has Id 0 and a null Address. All seven
        /// entries have RegionID 1, DistributerId 1, ProcessRequesterID 1 and a prepaid target
        /// window from 2021-01-01 to 2022-12-01.
        /// </summary>
        public static List<RequesterDto> GetListRequester()
        {
            List<RequesterDto> dummyData = new List<RequesterDto>();

            // Five entries share the name DEMO_Dealer_1 and differ by code, segment, payout id,
            // prepaid target and monthly flag; for example, IEA is the only one with
            // RequesterPayoutId 2.
            dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Dealer_1",
                Code = "ADE1",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 5,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 15,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = true,
            }); dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Dealer_1",
                Code = "IEA",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 1,
                ProcessRequesterID = 1,
                RequesterPayoutId = 2,
                PostpaidTarget = 1000,
                PrepaidTarget = 50,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = false ,
            }); dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Dealer_1",
                Code = "IGA",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 1,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 50,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = false ,
            });dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Dealer_1",
                Code = "ISG",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 5,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 25,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = false ,
            });   dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Dealer_1",
                Code = "OFL",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 1,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 50,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = true ,
            });
            // Distributor entry with the same values as ADE1 apart from name and code.
            dummyData.Add(new RequesterDto
            {
                Name = "DEMO_Distributor_1",
                Code = "ADI1",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 5,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 15,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = true ,
            });
            // Salesperson entry, again matching ADE1 apart from name and code.
            dummyData.Add(new RequesterDto
            {
                Name = "DEMO_SalesPerson_1",
                Code = "ASP1",
                RegionID = 1,
                RequesterClassId = 1,
                DistributerId = 1,
                SegmentId = 5,
                ProcessRequesterID = 1,
                RequesterPayoutId = 1,
                PostpaidTarget = 1000,
                PrepaidTarget = 15,
                PrepaidTargetStartDate = new DateTime(2021, 1, 1),
                PrepaidTargetEndDate = new DateTime(2022, 12, 1),
                CommissionPrepaidMSISDN="0790000000",
                EReloadAccountNumber = "0790000000",
                RefillMSISDN = "0790000000",
                IsMonthlyCommission = true,
            });
            return dummyData;
        }

        /// <summary>
        /// Keeps requesters whose code is in codeList and whose prepaid window contains date, with
        /// the start inclusive and the end exclusive. Results are sorted by ProcessRequesterID,
        /// highest first. codeList must not be null, because Contains is called on it. Example:
        /// ADE1 at 2022-12-01 is dropped because the end equals the date, while ADE1 at 2022-11-30
        /// is kept.
        /// </summary>
        public static List<RequesterDto> GetRequestersDataByCodesAndDate(List<string> codeList, DateTime date)
        {
            List<RequesterDto> dummyData = GetListRequester();

            // Every sample entry has ProcessRequesterID 1, and OrderByDescending is a stable sort,
            // so ties keep the original list order.
            dummyData = dummyData.Where(r => codeList.Contains(r.Code) &&
                                       r.PrepaidTargetStartDate <= date &&
                                       ((r.PrepaidTargetEndDate > date || r.PrepaidTargetEndDate == null)))
                                       .OrderByDescending(r => r.ProcessRequesterID).ToList();
            return dummyData;
        }

        /// <summary>
        /// Five classes with ids 1 to 5, in a new list on every call.
        /// </summary>
        public static List<LookupDummyData> GetRequesterClasses()
        {
            List<LookupDummyData> result = new List<LookupDummyData>()
            {
                new LookupDummyData{Id=1,Name="ClassID_1"},
                new LookupDummyData{ Id = 2,Name="ClassID_2"},
                new LookupDummyData{ Id = 3,Name="ClassID_3"},
                new LookupDummyData{ Id = 4,Name="ClassID_4"},
                new LookupDummyData{ Id = 5,Name="ClassID_5"}
            };
            return result;
        }

        /// <summary>
        /// Three regions with ids 1 to 3, in a new list on every call.
        /// </summary>
        public static List<LookupDummyData> GetRegions()
        {
            List<LookupDummyData> result = new List<LookupDummyData>()
            {
                new LookupDummyData{Id=1,Name="Region1"},
                new LookupDummyData{ Id = 2,Name="Region2"},
                new LookupDummyData{ Id = 3,Name="Region3"}

            };
            return result;
        }

        /// <summary>
        /// Three areas with ids 1 to 3, in a new list on every call.
        /// </summary>
        public static List<LookupDummyData> GetAreas()
        {
            List<LookupDummyData> result = new List<LookupDummyData>()
            {
                new LookupDummyData{Id=1,Name="Area1"},
                new LookupDummyData{ Id = 2,Name="Area2"},
                new LookupDummyData{ Id = 3,Name="Area3"}

            };
            return result;
        }

        /// <summary>
        /// Returns the same fresh seven-entry list as GetListRequester.
        /// </summary>
        public static List<RequesterDto> GetRequesterDetails()
        {
            return GetListRequester();
        }

        /// <summary>
        /// Three requests with only ID and DealerCode set; the other fields keep their defaults, so
        /// strings and IsApproved are null and Quantity is 0.
        /// </summary>
        public static List<RedeemRequestDummyData> GetRequestedToRedeemPoints()
        {
            List<RedeemRequestDummyData> redeemRequests = new List<RedeemRequestDummyData>()
            {
                new RedeemRequestDummyData
                {
                    ID=1,
                     DealerCode="RQ1"
                },
                 new RedeemRequestDummyData
                {
                    ID=2,
                     DealerCode="RQ2"
                },
                  new RedeemRequestDummyData
                {
                    ID=3,
                     DealerCode="RQ3"
                },
            };
            return redeemRequests;
        }

        /// <summary>
        /// Returns the same values for any dealerCode, which is never read.
        /// </summary>
        public static PointsInfoDummyData GetPointsInfo(string dealerCode)
        {
            return new PointsInfoDummyData
            {
                PointID = 1,

                AvailablePoints = 1,
                ExtensionData = null,
                Name = "PI1",
                RedeemedPoints = 1,
                ReservedPoints = 1,
                TierId = 1,
                TotalPoint = 1
            };
        }

        /// <summary>
        /// Always returns true; neither argument is read.
        /// </summary>
        public static bool RequestPointRedemption(string dealerCode, int amount)
        {
            return true;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public static bool SubmitPointRedemption()
        {
            return true;
        }

        /// <summary>
        /// The filters are OR-ed, so a call where dealer is empty, regionID and segmentID are 0 and
        /// area is "0" or null returns an empty list. Example: dealer ADE1 with regionID 1 returns
        /// all seven entries, because each one has RegionID 1.
        /// </summary>
        public static List<RequesterDto> GetRequesterDetailsWithFilter(string dealer, string distributor, string area, int regionID, int segmentID)
        {
            // 0 stands for no distributor restriction in the filter below.
            int distributorId = 0;

            List<RequesterDto> requesters = GetListRequester();
            // Takes the Id of the first requester whose code contains the trimmed text, ignoring
            // case, or 0 when none matches. The sample entries leave Id at 0, so with this data
            // the result is 0 either way.
            if (!string.IsNullOrEmpty(distributor))
                distributorId = GetRequesterDetails().FirstOrDefault(y => y.Code.ToLower().Contains(distributor.Trim().ToLower()))?.Id ?? 0;

            // An entry is kept when one of the set filters (dealer, region, area, segment) matches it
            // and it belongs to the distributor, if one is given.
            requesters = requesters.Where(x => ((!string.IsNullOrEmpty(dealer) && x.Code == dealer.Trim()) ||
                                        (regionID != 0 && x.RegionID == regionID) ||
                                        (area != "0" && area != null && x.Address != null && x.Address.ToLower().Contains(area.Trim().ToLower())) ||
                                        (segmentID != 0 && x.SegmentId == segmentID)) &&
                                        (distributorId == 0 || distributorId == x.DistributerId)).ToList();

            return requesters;
        }

        /// <summary>
        /// Builds one NormalActivation request whose parameters are all strings. The two date
        /// entries hold today's local date in dd/MM/yyyy form, so parsing them back needs that same
        /// pattern.
        /// </summary>
        public static List<PayInstantCommissionDto> GetPayInstantCommission()
        {
            List<PayInstantCommissionDto> payInstants = new List<PayInstantCommissionDto>();

            PayInstantCommissionDto payInstant = new PayInstantCommissionDto();
            payInstant.InstantCommissionType = InstantCommissionTypeEnum.NormalActivation;
            payInstant.Parameters = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so each parameter name can appear only
            // once.
            payInstant.Parameters.Add("AccountNumber","123");
            // In the custom format, the '/' is replaced by the current culture's date separator,
            // so the text can vary with culture.
            payInstant.Parameters.Add("ActivationDate", DateTime.Now.ToString("dd/MM/yyyy"));
            payInstant.Parameters.Add("OMSApprovalDate", DateTime.Now.ToString("dd/MM/yyyy"));
            payInstant.Parameters.Add("IMSI", "IMSI1");
            payInstant.Parameters.Add("MSISDN", "MSISDN1");
            payInstant.Parameters.Add("BrandId", "1");
            payInstant.Parameters.Add("ActivatedByDealerCode", "ADE1");
            payInstant.Parameters.Add("DistributorCode", "DC");
            payInstant.Parameters.Add("SalesPersonCode", "SC");
            payInstant.Parameters.Add("ActivatedByClassId", "1");
            payInstant.Parameters.Add("DistributorClassId", "1");
            payInstant.Parameters.Add("Product", "Product1");
            payInstant.Parameters.Add("QualityOfActivation", "Q1");
            payInstant.Parameters.Add("ActivationProcessName", "A1");

            payInstants.Add(payInstant);

            return payInstants;
        }
    }
}
