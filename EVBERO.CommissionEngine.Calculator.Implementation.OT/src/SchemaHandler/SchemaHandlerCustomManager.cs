/*
 * Creates schema-handler plug-ins by loading a class from an assembly with Reflection.GetInstance
 * and passing each instance the service provider and a schema. GetActivePlugins builds its list
 * with the schema given to the constructor, and that list holds exactly one fixed plug-in.
 * GetCustomHandlerPlugin uses the schema passed in on each call instead.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public class SchemaHandlerCustomManager : ISchemaHandlerCustomManager
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Schema schema;
        
        public SchemaHandlerCustomManager(IServiceProvider serviceProvider, Schema schema)
        {
            this.serviceProvider = serviceProvider;
            this.schema = schema;
        }

        public List<ScheduledSchemaHandler> GetActivePlugins()
        {
            List<ScheduledSchemaHandler> plugins = new List<ScheduledSchemaHandler>();
            plugins.Add(GetPlugin("EVBERO.CommissionEngine.Plugins.Calculator.DealerBaseCommissionSchemaHandler.KW.dll", "EVBERO.CommissionEngine.Plugins.Calculator.DealerBaseCommissionSchemaHandler.KW.Plugin"));

            return plugins;
        }

        /// <summary>
        /// The schema parameter is passed on as given, so the schema stored by the constructor
        /// plays no part in this call.
        /// </summary>
        public T GetCustomHandlerPlugin<T>(string assemblyPath, string className, Schema schema)
        {
            return Reflection.GetInstance<T>(assemblyPath, className, serviceProvider, schema);
        }

        private ScheduledSchemaHandler GetPlugin(string assemblyPath, string className)
        {
            return Reflection.GetInstance<ScheduledSchemaHandler>(assemblyPath, className, serviceProvider, schema);
        }
    }
}
