/*
 * Pulls new activations from the service and flattens each one into a dictionary with ten fixed
 * string keys, one dictionary per activation in the order received. The activation date is parsed
 * again and written out in a year-first form; every other value is copied as it arrives, and an
 * empty response gives an empty list.
 */
using DataContract.KW;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Integration.KW
{
    public class NewActivationsIntegration
    {
        private static string GetAuthorization() 
        {
            string Authorization = @"";
            return Authorization;
        }
        public static async Task<List<Dictionary<string,string>>> GetNewActivations()
        {
            List<ActivationDto> activations = await RESTAPIWrapper.Call<List<ActivationDto>>(Environment.GetEnvironmentVariable("FakeJsonServerUrl"), "api/getNewActivations", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.GET,null,"Basic");
            List<Dictionary<string, string>> listParameters = new List<Dictionary<string, string>>();
            foreach (ActivationDto activation in activations)
            {
                // ActivationDate is turned into text and parsed strictly as month/day/year with
                // 24-hour time under the invariant culture. The success flag is ignored, so text
                // in any other shape leaves dt as default(DateTime).
                DateTime.TryParseExact(activation.ActivationDate.ToString(),
                                    "MM/dd/yyyy HH:mm:ss",
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    System.Globalization.DateTimeStyles.None,
                                    out var dt);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // A parsed value is written as year-month-day with 24-hour time; an unparsed one
                // appears as DateTime.MinValue in that same form.
                parameters.Add("ActivationDate", dt.ToString("yyyy-MM-dd HH:mm:ss"));
                // The keys are distinct literals, so Add never meets a duplicate; a null field
                // value is stored as a null entry.
                parameters.Add("IMSI", activation.IMSI);
                parameters.Add("MSISDN", activation.MSISDN);
                parameters.Add("ActivatedByDealerCode", activation.ActivatedByDealerCode);
                parameters.Add("DistributorCode", activation.DistributorCode);
                parameters.Add("Email", activation.Email);
                parameters.Add("ActivationGeoLocation", activation.ActivationGeoLocation);
                parameters.Add("ActivationTagName", activation.ActivationTagName);
                parameters.Add("SimType", activation.SimType);
                parameters.Add("ICCID", activation.ICCID);
                listParameters.Add(parameters);
            }
            return listParameters;
        }
    }
}
