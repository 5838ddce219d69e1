/*
 * Gives the administration web app an HttpClient for the administration API, plus lookup lists
 * held in static fields so every CacheHelper instance shares them for the life of the process. The
 * API base URL is read lazily from the AdministrationAPIs_ServiceHost_URL environment variable.
 * The commissionable events and calculation specifications are built once under double-checked
 * locking. Subscription plans are fetched through RESTAPIWrapper.Call with the base URL, a
 * relative path and the authorization string.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Administration.Web.Helper
{
    public class CacheHelper : ICacheHelper
    {
        private string _administrationAPIs_ServiceHost_URL;
        private static readonly object dealersListLocker = new object();
        private static List<CommissionableEvent> eventsList = null;
        private static List<SubscriptionPlan> subscriptionTypesList = null;


        private static readonly object eventsListLocker = new object();
        private static readonly object subscriptionTypesListLocker = new object();
        private static List<SchemaCalculationSpecification> calcSpecificationList = null;
        private static readonly object calcSpecificationListLocker = new object();

        public CacheHelper()
        {

        }

        string administrationAPIs_ServiceHost_URL
        {
            get
            {
                // The value is kept once non-empty; while the variable is unset, every access
                // reads the environment again.
                if (string.IsNullOrEmpty(_administrationAPIs_ServiceHost_URL))
                {
                    var URL = Environment.GetEnvironmentVariable("AdministrationAPIs_ServiceHost_URL");
                    _administrationAPIs_ServiceHost_URL = URL;
                }
                return _administrationAPIs_ServiceHost_URL;
            }
        }


        string GetAuthorization()
        {
            return "";
        }

        public HttpClient GetAPIClient()
        {
            // Each call returns a new client with a three-minute timeout; the caller owns it and
            // decides when to dispose it.
            var client = new HttpClient();
            client.BaseAddress = new Uri(administrationAPIs_ServiceHost_URL ?? "");
            client.Timeout = new TimeSpan(0, 3, 0);
            return client;
        }

        

        public async Task<SubscriptionPlan> GetSubscriptionPlans()
        {
            if (subscriptionTypesList == null)
            {
                // Calls the CommissionAdministration/GetSubscriptionPlans endpoint relative to the
                // base URL and returns what the wrapper yields as a SubscriptionPlan.
                var schemata = await EVBERO.Utilities.RESTAPIWrapper.Call<SubscriptionPlan>(
                       administrationAPIs_ServiceHost_URL, "CommissionAdministration/GetSubscriptionPlans", GetAuthorization(), null, null, EVBERO.Utilities.RESTAPIWrapper.RESTType.Get, null, "Basic");
                return schemata;
            }
            return null;
        }

        public static List<CommissionableEvent> GetCommissionableEventsList()
        {
            // The unlocked check skips locking once the list exists; the second check inside the
            // lock stops two threads that both saw null from each building a list, so all callers
            // get the same instance.
            if (eventsList == null)
            {
                lock (eventsListLocker)
                {
                    if (eventsList == null)
                    {
                        eventsList = new List<CommissionableEvent>() 
                        { 
                            new CommissionableEvent()
                            {
                                ID =1,
                                Name ="CE",
                                Code = "CE1"
                            }
                        };
                    }
                }
            }

            return eventsList;
        }

        public static List<SchemaCalculationSpecification> GetSchemaCalculationSpecifications()
        {
            // Same double-checked pattern as the events list, with its own lock object so the two
            // lists never wait on each other.
            if (calcSpecificationList == null)
            {
                lock (calcSpecificationListLocker)
                {
                    if (calcSpecificationList == null)
                    {
                        calcSpecificationList = new List<SchemaCalculationSpecification>()
                        {
                            new SchemaCalculationSpecification()
                            {
                                ID =1,
                                Name ="CS1"
                            }
                        };
                    }
                }
            }

            return calcSpecificationList;
        }

    }
}
