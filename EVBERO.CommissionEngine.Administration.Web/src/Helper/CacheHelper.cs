/*
 * Provides process-wide cached lookup lists and HTTP access to the administration API, whose base
 * URL comes from the AdministrationAPIs_ServiceHost_URL environment variable. The lists are
 * static, so every CacheHelper instance and caller shares the same list objects, and a change made
 * by one caller is seen by all. Each list is built lazily under its own lock object using
 * double-checked locking. GetAPIClient and GetSubscriptionPlans both resolve the service URL
 * through the instance property, which reads the environment once per instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.Utilities;
using Newtonsoft.Json;

namespace EVBERO.CommissionEngine.Administration.Web.Helper
{
    public class CacheHelper : ICacheHelper
    {
        /// <summary>
        /// Each static list has a matching locker object, and only that locker guards the first
        /// build of the list.
        /// </summary>
        private static List<Dealer> dealersList = null;
        private static Object dealersListLocker = new Object();
        private static List<CommissionableEvent> eventsList = null;
        private static List<SubscriptionPlan> subscriptionTypesList = null;
        private static Object eventsListLocker = new Object();
        private static Object subscriptionTypesListLocker = new Object();
        private static List<SchemaCalculationSpecification> calcSpecificationList = null;
        private static Object calcSpecificationListLocker = new Object();
        /// <summary>
        /// Per-instance cache of the service URL. It is set only when the environment variable
        /// holds a non-empty value, so an unset variable is looked up again on every access.
        /// </summary>
        private string _administrationAPIs_ServiceHost_URL = null;
        public CacheHelper()
        {
            
            
        }
      
        string administrationAPIs_ServiceHost_URL
        {
            get
            {
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    string _administrationAPIs_ServiceHost_URLEnv = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL");
                                       
                    _administrationAPIs_ServiceHost_URL = _administrationAPIs_ServiceHost_URLEnv;
                }
                return _administrationAPIs_ServiceHost_URL;
            }
        }
        private string GetAuthorization()
        {
            return "";
        }
        public HttpClient GetAPIClient()
        {
            HttpClient httpClient = new HttpClient();
            // If the URL is null or empty, new Uri("") throws UriFormatException. The client is
            // therefore only usable when the environment variable is set to an absolute URI.
            httpClient.BaseAddress = new Uri(administrationAPIs_ServiceHost_URL ?? "");
            // The long three-minute timeout gives slow administration calls time to finish before
            // HttpClient raises TaskCanceledException.
            httpClient.Timeout =new TimeSpan(0,3,0); // 3 mins
            
            return httpClient;
        }
        public static List<Dealer> GetDealersList()
        {
            // The outer null check skips the lock once the list exists. The inner check stops a
            // second thread that was waiting on the lock from building the list again.
            if (dealersList == null)
            {
                lock (dealersListLocker)
                {
                    if (dealersList == null)
                    {
                        
                    }
                }
            }
            return dealersList;
        }
        public async Task<SubscriptionPlan> GetSubscriptionPlans()
        {
            if (subscriptionTypesList == null)
            {
                
                    // Issues a GET to CommissionAdministration/GetSubscriptionPlans on the
                    // configured host, sending GetAuthorization's value under the "Basic" scheme,
                    // and returns the deserialized plan.
                    SubscriptionPlan schemata = await RESTAPIWrapper.Call<SubscriptionPlan>(administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSubscriptionPlans", GetAuthorization(), null, null, RESTAPIWrapper.RESTType.Get, null, "Basic");
                
                return schemata;
            }
            return null;
        }
        public static List<CommissionableEvent> GetCommissionableEventsList()
        {
            if (eventsList == null)
            {
                lock (eventsListLocker)
                {
                    if (eventsList == null)
                    {
                        // The first thread past both checks publishes the single-entry list, and
                        // later callers all receive this same instance.
                        eventsList = new List<CommissionableEvent>()
                        {
                            new CommissionableEvent(){ ID = 1,Name="CE",Code="CE1"}
                        };
                    }
                }
            }
            return eventsList;
        }
        public static List<SchemaCalculationSpecification> GetSchemaCalculationSpecifications()
        {
            if (calcSpecificationList == null)
            {
                lock (calcSpecificationListLocker)
                {
                    if (calcSpecificationList == null)
                    {
                        calcSpecificationList = new List<SchemaCalculationSpecification>()
                        { 
                            new SchemaCalculationSpecification(){ ID = 1,Name="CS1"}
                        };
                    }
                }
            }
            return calcSpecificationList;
        }
    }
}
