/*
 * Gives callers the active plugin instances by forwarding GetActivePlugins to the injected plugin
 * manager and returning its list as is. The repository and service provider are stored in fields,
 * but the shown code does not read them.
 */
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using System;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public class PluginLoaderManager : IPluginLoaderManager
    {
        private readonly IPluginRepository pluginRepository;
        private readonly IPluginManager pluginManager;
        private readonly IServiceProvider serviceProvider;

        public PluginLoaderManager(IPluginRepository pluginRepository, IPluginManager pluginManager, IServiceProvider serviceProvider)
        {
            this.pluginRepository = pluginRepository;
            this.pluginManager = pluginManager;
            this.serviceProvider = serviceProvider;
        }
        public List<IBasePluginAsync> GetActivePlugins()
        {
            return this.pluginManager.GetActivePlugins(); ;
        }
    }
}
