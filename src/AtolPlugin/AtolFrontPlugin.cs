using System;
using System.Collections.Generic;
using System.IO;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace AtolPlugin
{
    /// <summary>
    /// The class the front end creates: binds the host's services and a log in its data-storage
    /// folder, reads the config and runs the plug-in. Dispose pops and disposes every entry of the
    /// stack, so the worker stops first and the log closes last.
    /// </summary>
    public sealed class AtolFrontPlugin : IFrontPlugin
    {
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        public AtolFrontPlugin(IPluginHost host)
        {
            var logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(host.Integration.GetDataStorageDirectoryPath(), "AtolPlugin.log"))
                .CreateLogger();
            subscriptions.Push(logger);

            try
            {
                PluginContext.Kernel = new StandardKernel();
                PluginContext.Kernel.Bind<IOperationService>().ToConstant(host.Operations);
                PluginContext.Kernel.Bind<INotificationService>().ToConstant(host.Notifications);
                PluginContext.Kernel.Bind<IPluginIntegrationService>().ToConstant(host.Integration);
                PluginContext.Kernel.Bind<ICredentials>().ToConstant(host.Credentials);
                PluginContext.Kernel.Bind<ILogger>().ToConstant(logger);
                PluginContext.Initialize();

                logger.Information("Config {Path} read, enabled: {IsEnabled}", App.Helpers.ConfigPathHelper.GetPath(), PluginContext.Config.IsEnabled);
                Plugin.Run(subscriptions);
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            while (subscriptions.Count > 0)
                subscriptions.Pop().Dispose();
        }
    }
}
