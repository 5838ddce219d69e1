using System;
using System.Collections.Generic;
using DomainSchema = EVBERO.CommissionEngine.Core.Domain.Schema;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.Manager;
using EVBERO.Utilities;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
  public class SchemaHandlerCustomManager : ISchemaHandlerCustomManager
  {
    private readonly IServiceProvider serviceProvider;
    private readonly Domain.Schema schema;

    public SchemaHandlerCustomManager(IServiceProvider serviceProvider, DomainSchema schema)
    {
      this.serviceProvider = serviceProvider;
      this.schema = schema;
    }

    public List<ScheduledSchemaHandler> GetActivePlugins()
    {
      List<ScheduledSchemaHandler> obj = new List<ScheduledSchemaHandler>();
      obj.Add(GetPlugin("EVBERO.CommissionEngine.Plugins.Calculator.DealerBaseCommissionSchemaHandler.KW.dll", "EVBERO.CommissionEngine.Plugins.Calculator.DealerBaseCommissionSchemaHandler.KW.Plugin"));

      return obj;
    }
    /// <summary>
    /// Provides an instance of the customized calculation plugin where the behavior
    /// to calculate might differ from the default. Most of the times we should
    /// be utilizing the base ScheduledSchemaHandler so no custom replacing is really
    /// needed.
    /// </summary>
    /// <param name="assemblyPath">Full path to the plugin assembly</param>
    /// <param name="className">Full name of the plugin class</param>
    /// <returns>An instance of the plugin object</returns>
    public T GetCustomHandlerPlugin<T>(string assemblyPath, string className,DomainSchema schema) {
      return Reflection.GetInstance<T>(assemblyPath, className, serviceProvider, new object[] { schema });
    }
    private ScheduledSchemaHandler GetPlugin(string assemblyPath, string className)
    {
      return Reflection.GetInstance<ScheduledSchemaHandler>(assemblyPath, className, serviceProvider, new object[] { schema });
    }
  }
}
