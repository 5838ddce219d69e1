/*
 * Exposes the fields of a request given as a JSON object of string keys and string values. The
 * JSON is parsed into a dictionary on first use, and every property reads from that dictionary.
 * DealerCode takes the first of several alternative keys that is present. The nullable typed
 * properties look up a key equal to their own name and convert its text through GetObj. They
 * return null when the key is absent or the conversion reports it invalid.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Common.DataContract.OT;
using EVBERO.Utilities;
using Newtonsoft.Json;

namespace EVBERO.CommissionEngine.ExtentionServices.Services.OT
{
	public class InstantCommissionProcessRequest
	{
		Dictionary<string, string> _RequestDetailDic;
		public InstantCommissionProcessRequest(string RequestDetails)
		{
			this.RequestDetails = RequestDetails;
			
		}



		public string RequestDetails { get; set; }

		public Dictionary<string, string> RequestDetailDic
		{
			get{
				// The JSON is parsed once on first access and cached, so later reads reuse the
				// same dictionary.
				if (_RequestDetailDic == null)
					_RequestDetailDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(this.RequestDetails);
				return _RequestDetailDic;
			}
		}


		public string DealerCode
		{
			get {
				// The keys are checked in this order and the first one present wins. For example,
				// when both UserId and UpgradeBy are present, the value of UserId is returned.
				if (RequestDetailDic.ContainsKey("CreatedBy"))
				{
					return RequestDetailDic["CreatedBy"];
				}
				else if (RequestDetailDic.ContainsKey("UserId"))
				{
					return RequestDetailDic["UserId"];

				}
				else if (RequestDetailDic.ContainsKey("UpgradeBy")) // upgrade
				{
					return RequestDetailDic["UpgradeBy"];

				}
				else if(RequestDetailDic.ContainsKey("UserID"))
					return RequestDetailDic["UserID"];
				else
					return "";
			}
		}


		public bool? IsMonthlyCommission
		{
			get
			{

				bool valid;
				// The object is cast only when valid is true; otherwise the property returns null
				// instead of casting.
				object obj = GetObj(nameof(IsMonthlyCommission), typeof(bool), out valid);
				if (valid)
					return (bool)obj;
				else
					return null;

			}
		}
		public int? DealerPrepaidTarget
		{
			get
			{

				bool valid;
				object obj = GetObj(nameof(DealerPrepaidTarget), typeof(int), out valid);
				if (valid)
					return (int)obj;
				else
					return null;

			}
		}

		public int? DealerSegmentID
		{
			get
			{

				bool valid;
				object obj = GetObj(nameof(DealerSegmentID), typeof(int), out valid);
				if (valid)
					return (int)obj;
				else
					return null;

			}
		}


		private object GetObj(string field, Type type , out bool valid)
		{
			// A missing key sets valid to false without attempting any conversion.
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
