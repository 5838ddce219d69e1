/*
 * Wraps a JSON object of string fields and exposes typed views of selected entries. The raw text
 * is parsed into a dictionary on first use, and every property reads from that cached dictionary.
 * DealerCode picks the first of several possible user keys. The nullable properties go through
 * GetObj, which yields null when a key is absent or its text can't be converted to the requested
 * type.
 */
using EVBERO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace EVBERO.CommissionEngine.ExtentionServices.Services
{
    public class InstantCommissionProcessRequest
    {
        public InstantCommissionProcessRequest(string RequestDetails)
        {
            this.RequestDetails = RequestDetails;
        }

        public string RequestDetails { get; set; }
        /// <summary>
        /// Backing cache for RequestDetailDic; it stays null until that property is first read.
        /// </summary>
        Dictionary<string, string> _RequestDetailDic;
        public Dictionary<string, string> RequestDetailDic
        {
            get
            {
                // Parsing happens only on the first read; the dictionary built then is reused even
                // if RequestDetails is reassigned later.
                if (_RequestDetailDic == null)
                    _RequestDetailDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(RequestDetails);

                return _RequestDetailDic;
            }
        }

        public string DealerCode
        {
            get
            {            
                // Keys are checked in a fixed priority, so {"UserId":"D1","UpgradeBy":"D2"} gives
                // "D1", and with none of the three keys present an empty string is returned.
                if (RequestDetailDic.ContainsKey("CreatedBy"))
                {
                    return RequestDetailDic["CreatedBy"];
                }
                else if (RequestDetailDic.ContainsKey("UserId"))
                {
                    return RequestDetailDic["UserId"];
                }
                else if (RequestDetailDic.ContainsKey("UpgradeBy"))
                {
                    return RequestDetailDic["UpgradeBy"];
                }
                else 
                    return "";
            }            
        }
        public bool? IsMonthlyCommission
        {
            get
            {
                bool Valid;
                object obj = GetObj("IsMonthlyCommission", typeof(bool), out Valid);
                // A missing key and an unconvertible value both leave Valid false and give null
                // here, so callers cannot tell the two apart.
                if (Valid)
                    return (bool)obj;
                else
                    return null;
            }
        }

        public int? DealerPrepaidTarget
        {
            get
            {
                bool Valid;
                object obj = GetObj( "DealerPrepaidTarget", typeof(int), out Valid);
                if (Valid)
                    return (int)obj;
                else
                    return null;
            }
        }
        public int? DealerSegmentID
        {
            get
            {
                bool Valid;
                object obj = GetObj("DealerSegmentID", typeof(int),out Valid);
                if (Valid)
                    return (int)obj;
                else
                    return null;
            }
        }

        /// <summary>
        /// Checks for the key first so a missing field reports invalid without calling the
        /// converter; otherwise validity comes from GeneralUtils.Convert.
        /// </summary>
        private object GetObj( string field,Type type,out bool valid)
        {
            // Cheacking for Json 
            if (!RequestDetailDic.ContainsKey(field))
            {
                valid = false;
                return null;
            }
            else
                return GeneralUtils.Convert(RequestDetailDic[field], type,out valid);
        }
    }
}
