/*
 * Builds live plugin objects from the repository's active plugin records. For each record it works
 * out the assembly path, creates an instance of the named class through the Reflection helper,
 * passing the service provider, stamps the record's Id onto the instance, and collects the
 * instances in repository order.
 */
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.DataContract;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public class PluginManager : IPluginManager
    {
        private readonly IPluginRepository pluginRepository;
        private readonly IServiceProvider serviceProvider;

        public PluginManager(IPluginRepository pluginRepository , IServiceProvider serviceProvider)
        {
            this.pluginRepository = pluginRepository;
            this.serviceProvider = serviceProvider;
        }

        public List<IBasePluginAsync> GetActivePlugins()
        {
            List<IBasePluginAsync> plugins = new List<IBasePluginAsync>();
            pluginRepository.GetActivePlugins().ForEach(p =>
            {
                // BasePath is joined to Path with no separator added, so BasePath "plugins/" and
                // Path "Demo.dll" give "plugins/Demo.dll". A null or empty BasePath leaves Path to
                // be used alone.
                var path = "";
                if (!String.IsNullOrEmpty(p.BasePath))
                {
                    path = p.BasePath + p.Path;
                }
                else
                {
                    path = p.Path;
                }

                var obj = GetPlugin(path, p.ClassName);
                // The Id is set after creation so each instance can be matched back to its
                // database record.
                obj.PluginID = p.Id;

                plugins.Add(obj);
            });

            return plugins;
        }

        private IBasePluginAsync GetPlugin(string assemblyPath, string className)
        {
            return Reflection.GetInstance<IBasePluginAsync>(assemblyPath, className, serviceProvider);
        }
    }
}
