/*
 * Reads channel members, commission criteria and lookup lists from the Sales Point API and maps
 * them into the engine's DTOs. Every request goes through CallSalespointAPI, which takes the URL,
 * bearer token and API key from environment variables and throws unless the reply is 200. The
 * public methods build a query string, call that helper and deserialize the JSON with
 * Newtonsoft.Json. Channel member replies all pass through ParseChannelMemberData, which also
 * flags parents found in the same reply. Most public methods rewrap errors in an Exception whose
 * message starts with a method-specific prefix.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Response;
using EVBERO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using static EVBERO.Utilities.RESTAPIWrapper;

namespace EVBERO.CommissionEngine.ExternalIntegrations
{
    public class LopkupsIntegration
    {
        /// <summary>
        /// Asks the GetCommissionPayout endpoint for a payout and returns the message field of the
        /// deserialized reply. The three arguments go into the query string unchanged. For example,
        /// code D1, value 500 and schema S give
        /// ?channel_member_code=D1&amp;value=500&amp;process_type=S.
        /// </summary>
        public static async Task<string> CommissionPayout(string code, string value, string schemaName)
        {
            string result = "";
            try
            {
                var par = string.Format("?channel_member_code={0}&value={1}&process_type={2}", code, value, schemaName);

                // CallSalespointAPI throws on a null or non-OK reply, so such failures arrive in
                // the catch. They are reported as Error During Getting Commission Payout : Sales
                // Point API GetCommissionPayout is returning Status ...
                var resultAPI = await CallSalespointAPI("GetCommissionPayout",par);

                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = await resultAPI.Content.ReadAsStringAsync();
                        var apiDataResult = JsonConvert.DeserializeObject<CommissionPayoutReponse>(responseString);

                        result = apiDataResult.message;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error During Getting Commission Payout : " + ex.Message);
            }            
        }

        /// <summary>
        /// Returns every channel member the API reports as commission eligible, already mapped,
        /// with parent eligibility flagged by ParseChannelMemberData.
        /// </summary>
        public static async Task<List<RequesterDto>> GetChannelMembers()
        {
            var result = new List<RequesterDto>();
            try
            {
                var par = $"?commission_eligible=true";

                var resultAPI = await CallSalespointAPI("GetChannelMemberProfile", par);
                result = await ParseChannelMemberData(resultAPI);

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error During Getting Dealers : " + ex.Message);
            }
        }


        /// <summary>
        /// Shared by every call in this class. The URL, bearer token and API key are read on each
        /// call and checked in that order, so the first one missing decides the message. The
        /// request defaults to GET, sends the key as an api-key header and passes the token with
        /// the Bearer scheme. par is passed as the query string and may be null. A null or non-OK
        /// reply throws, so callers only ever receive a 200 response.
        /// </summary>
        private static async Task<HttpResponseMessage> CallSalespointAPI(string apiEndPont, string par, RESTType CallType = RESTType.GET)
        {
            var salesPointApiUrl = Environment.GetEnvironmentVariable("SalesPointApiURL");
            if (string.IsNullOrEmpty(salesPointApiUrl))
            {
                throw new Exception("SalesPointApiURL Env variable is not defined");
            }
            var salesPointApiBearerToken = Environment.GetEnvironmentVariable("SalesPointApiBearerToken");
            if (string.IsNullOrEmpty(salesPointApiBearerToken))
            {
                throw new Exception("salesPointApiBearerToken Env variable is not defined");
            }
            var salesPointApiKey = Environment.GetEnvironmentVariable("SalesPointApiKey");
            if (string.IsNullOrEmpty(salesPointApiKey))
            {
                throw new Exception("SalesPointApiKey Env variable is not defined");
            }
            Dictionary<string, string> headerParam = new Dictionary<string, string>{
                { "api-key", salesPointApiKey}
            };

            var resultAPI = await RESTAPIWrapper.Call
                                                     (salesPointApiUrl, apiEndPont, salesPointApiBearerToken, par, null, CallType,
                                                     headerParam, "Bearer");

            if (resultAPI == null)
            {
                throw new Exception("Sales Point API " + apiEndPont + " is returning NULL as results");
            }
            if (resultAPI.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception($"Sales Point API {apiEndPont} is returning Status {resultAPI.StatusCode}");
            }

            return resultAPI;
        }

        /// <summary>
        /// Turns the channel member JSON array into RequesterDto records. A body that deserializes
        /// to null gives an empty list. DefaultTarget must still be set and numeric, because
        /// int.Parse runs before the loop and throws FormatException on text such as abc, outside
        /// the serializing catch.
        /// </summary>
        private static async Task<List<RequesterDto>> ParseChannelMemberData(HttpResponseMessage resultAPI)
        {
            var result = new List<RequesterDto>();

            var apiDataResult = new List<ChannelMembersReponse>();
            try
            {
                var responseString = await resultAPI.Content.ReadAsStringAsync();

                var responceList = JsonConvert.DeserializeObject<List<ChannelMembersReponse>>(responseString);

                if (responceList != null)
                {
                    apiDataResult.AddRange(responceList);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while serializing Channel member data, " + ex.Message);
            }

            var defaultTarget = Environment.GetEnvironmentVariable("DefaultTarget");
            
            if (string.IsNullOrEmpty(defaultTarget))
                throw new Exception("DefaultTarget Environment variable is not defined");

            int DefaultTarget = int.Parse(defaultTarget);
            foreach (var item in apiDataResult)
            {
                // Members without a code or without any commission criteria are dropped entirely.
                // As a result, ValidateChannelMembersParent can never find them as a parent
                // either.
                if (string.IsNullOrEmpty(item.channel_member_code) || item.Commission_Criteria == null || item.Commission_Criteria.Length == 0)
                {
                    continue;
                }

                var commissionCriteria = new List<CommissionCriteria>();

                foreach (var criteria in item.Commission_Criteria)
                {
                    // Dates are tried against each format in DateUtils.DATE_FORMATS. An empty date
                    // becomes null in the criterion below. A non-empty date that matches no format
                    // is left at DateTime.MinValue by TryParseExact rather than becoming null.
                    DateTime TargetStartDate = DateTime.MinValue;
                    if (!string.IsNullOrEmpty(criteria.commission_start_date))
                    {
                        DateTime.TryParseExact(criteria.commission_start_date, DateUtils.DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out TargetStartDate);
                    }
                    DateTime TargetEndDate = DateTime.MinValue;
                    if (!string.IsNullOrEmpty(criteria.commission_end_date))
                    {
                        DateTime.TryParseExact(criteria.commission_end_date, DateUtils.DATE_FORMATS, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out TargetEndDate);
                    }

                    // A missing parent percentage counts as 0.
                    double ParentPercentage = 0;
                    if (criteria.commission_parent_percentage.HasValue && criteria.commission_parent_percentage.HasValue)
                        ParentPercentage = criteria.commission_parent_percentage.Value;

                    // A null commission_target falls back to DefaultTarget, so with DefaultTarget
                    // set to 100 a criterion without a target gets 100. Null VAT flags become
                    // false, and CapLimit is copied as it comes.
                    CommissionCriteria commissionCriteriaObj = new CommissionCriteria
                    {
                        ID = criteria.id,
                        EndDate = string.IsNullOrEmpty(criteria.commission_end_date) ? null : TargetEndDate,
                        SchemaName = criteria.commission_schema_name,
                        SchemaCode = criteria.commission_schema_code,
                        StartDate = string.IsNullOrEmpty(criteria.commission_start_date) ? null : TargetStartDate,
                        Target = criteria.commission_target==null ?  DefaultTarget : criteria.commission_target,
                        CommissionParentPercentage = ParentPercentage,
                        ApplyVat = criteria.commission_apply_vat ?? false,
                        CapLimit = criteria.commission_cap_limit,
                        IncludeChildsVat =  criteria.commission_include_childs_vat ?? false
                    };
                    commissionCriteria.Add(commissionCriteriaObj);
                }
                // Language preference is English unless preferred_lang_iso_code contains ar in any
                // letter case. So ar and AR give false, while en or an empty code give true. With
                // no parent, the parent type, code and name become empty strings, its id becomes
                // null and DistributerId becomes 0.
                RequesterDto requesterDto = new RequesterDto
                {
                    Criterias = commissionCriteria,
                    Id = item.id,
                    Name = item.name,
                    Code = item.channel_member_code,
                    Address = item.address,
                    LanguagePreferenceIsEnglish = ((string.IsNullOrEmpty(item.preferred_lang_iso_code)) ? 1 : (item.preferred_lang_iso_code.ToLower().Contains("ar") ? 0 : 1)) != 0,
                    Parent = new RequesterParent
                    {
                        ParentType = item.parent != null ? item.parent.lp_hierarchy_type : "",
                        Code = item.parent != null ? item.parent.channel_member_code : "",
                        Name = item.parent != null ? item.parent.name : "",
                        id = item.parent?.id
                    },
                    DistributerId = item.parent?.id ?? 0,
                    IsDirect = item.is_direct,
                    HierarchyType = item.lp_hierarchy_type,
                    HierarchyTypeId = item.lp_hierarchy_type_id
                };
                result.Add(requesterDto);
            }
            // Runs only after the whole list is built, because a parent may appear later in the
            // response than its child.
            ValidateChannelMembersParent(result);
            return result;
        }

        /// <summary>
        /// Sets Parent.IsEligibleForCommission to true for each member whose parent code belongs to
        /// a member in the same list; the flag is never set to false here. A member without a
        /// parent carries an empty parent code, which matches nobody, since members with empty
        /// codes were dropped earlier. Each lookup is a linear Find, so the pass grows with the
        /// square of the list size.
        /// </summary>
        static private void ValidateChannelMembersParent(List<RequesterDto> channels)
        {
            foreach (var channel in channels)
            {
                if (channel.Parent==null || channel.Parent.Code==null) continue;
                var isfound = channels.Find(x => x.Code == channel.Parent.Code);
                if (isfound != null)
                    channel.Parent.IsEligibleForCommission = true;
            }
        }


        /// <summary>
        /// The Code is placed in the query unchanged. Parent eligibility is judged only against the
        /// members in this filtered response, so a parent that the response does not include leaves
        /// the flag unset.
        /// </summary>
        public static async Task<List<RequesterDto>> GetChannelMembersByCode(string Code)
        {
            var result = new List<RequesterDto>();
            try
            {
                var par = $"?commission_eligible=true&code={Code}";

                var resultAPI = await CallSalespointAPI("GetChannelMemberProfile", par);
                result = await ParseChannelMemberData(resultAPI);

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error During Getting Dealer By Code : " + ex.Message);
            }
        }


        /// <summary>
        /// Loads all eligible members and keeps those whose code is in codeList and whose prepaid
        /// target window covers date. The window's start must be on or before date, and its end
        /// must be after it or equal to DateTime.MinValue, which is treated as open-ended. Results
        /// are ordered by ProcessRequesterID, highest first.
        /// </summary>
        public static async Task<List<RequesterDto>> GetDirectChannelMembersByCodesAndDate(List<string> codeList, DateTime date)
        {
            var lstRequester = await GetChannelMembers();
            lstRequester = lstRequester.Where(r => codeList.Contains(r.Code) && (r.PrepaidTargetStartDate <= date)
            && (r.PrepaidTargetEndDate > date || r.PrepaidTargetEndDate == DateTime.MinValue)).OrderByDescending(r => r.ProcessRequesterID).ToList();

            return lstRequester;
        }


        public static async Task<List<RequesterDto>> GetRequesterDetailsWithFilter(string dealer, string distributor, string area, int regionID, int segmentID)
        {
            int distributorId = 0;

            var lstRequester = await GetChannelMembers();
            if (!string.IsNullOrEmpty(distributor))
            {
                // The distributor is the first member whose code contains the trimmed text,
                // ignoring case, so D1 also matches D10. If none matches, the method returns an
                // empty list without applying the other filters.
                var distributorMember = lstRequester.FirstOrDefault(y => y.Code.ToLower().Contains(distributor.Trim().ToLower()));
                if (distributorMember == null)
                    return new List<RequesterDto>();
                distributorId = distributorMember.Id;
            }



            // A member passes if at least one of the dealer, region, area or segment criteria
            // matches and, when a distributor was found, its DistributerId equals that
            // distributor's Id. Dealer is an exact trimmed code match, area is a case-insensitive
            // substring of Address, and the string 0 means no area. With dealer empty, regionID 3,
            // area 0 and segmentID 0, only members in region 3 remain. With every criterion empty
            // or zero, the result is empty.
            lstRequester = lstRequester.Where(x => (
            (!string.IsNullOrEmpty(dealer) && x.Code == dealer.Trim()) ||
            (regionID != 0 && x.RegionID == regionID) ||
            (area != "0" && x.Address.ToLower().Contains(area.Trim().ToLower())) ||
            (segmentID != 0 && x.SegmentId == segmentID)) &&
            (distributorId == 0 || distributorId == x.DistributerId)
            
            ).ToList();

            return lstRequester;
        }

        /// <summary>
        /// Maps each area from GetSystemAreas to an Id and Name pair; no query string is sent.
        /// </summary>
        public static async Task<List<LookupDummyData>> GetSystemAreas()
        {
            var result = new List<LookupDummyData>();
            try
            {

                var resultAPI = await CallSalespointAPI("GetSystemAreas", null);
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = await resultAPI.Content.ReadAsStringAsync();
                        var apiDataResult = JsonConvert.DeserializeObject<List<SystemAreasResponse>>(responseString);

                        foreach (var item in apiDataResult)
                        {
                            result.Add(new LookupDummyData
                            {
                                Id = item.id,
                                Name = item.name
                            }
                            );
                        }
                        return result;
                    }
                    else
                        return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Getting System Areas :  " + ex.Message);
            }
        }

        /// <summary>
        /// Same mapping as GetSystemAreas, applied to the GetSystemRegions endpoint.
        /// </summary>
        public static async Task<List<LookupDummyData>> GetSystemRegion()
        {
            List<LookupDummyData> result = new List<LookupDummyData>();
            try
            {
                var resultAPI = await CallSalespointAPI("GetSystemRegions", null);

                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = await resultAPI.Content.ReadAsStringAsync();
                        var apiDataResult = JsonConvert.DeserializeObject<List<SystemRegionsResponse>>(responseString);

                        foreach (var item in apiDataResult)
                        {
                            result.Add(new LookupDummyData
                            {
                                Id = item.id,
                                Name = item.name
                            }
                            );
                        }
                        return result;
                    }
                    else
                        return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Getting System Regions :  " + ex.Message);
            }
        }

        /// <summary>
        /// Same Id and Name mapping, applied to the channel member classes endpoint.
        /// </summary>
        public static async Task<List<LookupDummyData>> GetChannelMemberClass()
        {
            var result = new List<LookupDummyData>();
            try
            {
                var resultAPI = await CallSalespointAPI("GetChannelMemberClass", null);
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = await resultAPI.Content.ReadAsStringAsync();
                        var apiDataResult = JsonConvert.DeserializeObject<List<ChannelMemberClassResponse>>(responseString);
                        foreach (var item in apiDataResult)
                        {
                            result.Add(new LookupDummyData
                            {
                                Id = item.id,
                                Name = item.name
                            }
                            );
                        }
                        return result;
                    }
                    else
                        return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Getting Channel Member classes :  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns each channel member's id and code from GetSystemChannelMemberCode, stored in ID
        /// and DealerCode.
        /// </summary>
        public static async Task<List<RedeemRequestDummyData>> GetSystemChannelMemberCode()
        {
            var result = new List<RedeemRequestDummyData>();
            try
            {


                var resultAPI = await CallSalespointAPI("GetSystemChannelMemberCode", null);
                if (resultAPI != null)
                {
                    if (resultAPI.StatusCode == HttpStatusCode.OK)
                    {
                        var responseString = await resultAPI.Content.ReadAsStringAsync();
                        var apiDataResult = JsonConvert.DeserializeObject<List<SystemDealerCodesResponse>>(responseString);

                        foreach (var item in apiDataResult)
                        {
                            result.Add(new RedeemRequestDummyData
                            {
                                ID = item.id,
                                DealerCode = item.channel_member_code
                            }
                            );
                        }
                        return result;
                    }
                    else
                        return result;
                }
                else
                    return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Getting Channel Member Codes :  " + ex.Message);
            }
        }

        #region HerarchyType
        public static async Task<List<HierarchyType>> GetAvailableHierarchyTypes(string salesType)
        {
            var result = new List<HierarchyType>();
            try
            {
                // A null or empty salesType sends no query and so requests every hierarchy type.
                // Otherwise parent_type carries the value unchanged.
                string par = string.IsNullOrEmpty(salesType) ? null : $"?parent_type={salesType}";
                var resultAPI = await CallSalespointAPI("GetAvailableHierarchyTypes", par);

                result = await ParseHierarchyData(resultAPI);

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("Error During Getting HierarchyTypes : " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike GetAvailableHierarchyTypes, this keeps each type's parent_id and has no catch.
        /// Helper and JSON errors therefore reach the caller with their own messages. A null
        /// deserialization result gives an empty list.
        /// </summary>
        public static async Task<List<HierarchyTypeWithParent>> GetAllHierarchyTypes()
        {
            var resultAPI = await CallSalespointAPI("GetAvailableHierarchyTypes", null);
            var responseString = await resultAPI.Content.ReadAsStringAsync();
            var responceList = JsonConvert.DeserializeObject<List<HierarchyTypeResponse>>(responseString) ?? new List<HierarchyTypeResponse>();
            return responceList.Select(item => new HierarchyTypeWithParent
            {
                DisplayName = item.display_name,
                Name = item.name,
                ID = item.id,
                ParentId = item.parent_id
            }).ToList();
        }

        /// <summary>
        /// Keeps display name, name and id; parent_id is not carried into HierarchyType. A null
        /// result gives an empty list, and JSON errors are rethrown with a serializing prefix.
        /// </summary>
        private static async Task<List<HierarchyType>> ParseHierarchyData(HttpResponseMessage responce)
        {
            var hierarchyTypes = new List<HierarchyType>();
            var hierarchyTypesResponses = new List<HierarchyTypeResponse>();

            try
            {
                var responseString = await responce.Content.ReadAsStringAsync();

                var responceList = JsonConvert.DeserializeObject<List<HierarchyTypeResponse>>(responseString);

                if (responceList != null)
                {
                    hierarchyTypesResponses.AddRange(responceList);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while serializing Hierarchy Type data, " + ex.Message);
            }

            foreach (var item in hierarchyTypesResponses)
            {
                hierarchyTypes.Add(new HierarchyType
                {
                    DisplayName = item.display_name,
                    Name = item.name,
                    ID = item.id
                });
            }
            return hierarchyTypes;
        }

        #endregion

    }
}
