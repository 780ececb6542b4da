/*
 * Acts as a static service locator over a Ninject kernel: each property resolves its service from
 * Kernel on every read instead of holding it. Kernel must be assigned before any property is read.
 * Initialize must run before the config, cache, queue or Atol client is requested, because it adds
 * their bindings. Those four bindings are singletons, so the first resolution builds the object
 * and later reads return the same one. The queue wraps the cache and the client is built from the
 * config, so resolving either pulls in the other.
 */
using AtolPlugin.App.Models;
using AtolPlugin.App.Extensions;
using Awesome.Iiko.Cache;
using System;
using AtolRestClient.Common;
using Newtonsoft.Json;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace AtolPlugin
{
    public static class PluginContext
    {
        /// <summary>
        /// Assigned from outside; any Get call fails while it is null.
        /// </summary>
        public static IKernel Kernel;

        public static ILog IikoLogger => Get<ILog>();

        public static ILogger Logger => Get<ILogger>();

        public static ICredentials Credentials => Get<ICredentials>();

        public static IServiceProvider Services => Get<IServiceProvider>();

        public static ILicensingService Licensing => Get<ILicensingService>();

        public static IOperationService Operations => Get<IOperationService>();

        public static INotificationService Notifications => Get<INotificationService>();

        public static IPluginIntegrationService Integration => Get<IPluginIntegrationService>();

        public static IConfig Config => Get<IConfig>();

        public static ICache<CheckData> CheckDataCache => Get<ICache<CheckData>>();

        public static ICachedQueue<CheckData> CheckDataQueue => Get<ICachedQueue<CheckData>>();

        public static IAtolClient AtolClient => Get<IAtolClient>();

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }

        public static void Initialize()
        {
            Kernel.Bind<IConfig>().ToMethod(context => App.Helpers.ConfigLoader.ConfigLoad()).InSingletonScope();
            // The cache sits under the host's data storage folder, in a region named after the
            // property, with a 14-day clean interval.
            Kernel.Bind<ICache<CheckData>>().ToMethod(context =>
            {
                return new CacheBuilder()
                    .SetFolderPath(Integration.GetDataStorageDirectoryPath())
                    .SetRegionName(nameof(CheckDataCache))
                    .SetLogger(Logger)
                    .SetCleanInterval(TimeSpan.FromDays(14))
                    .GetCache<CheckData>();
            }).InSingletonScope();
            Kernel.Bind<ICachedQueue<CheckData>>().ToMethod(context => new CachedQueue<CheckData>(CheckDataCache)).InSingletonScope();
            // Built on first use from the config's Atol settings and the shared logger, then
            // reused.
            Kernel.Bind<IAtolClient>().ToMethod(context => new AtolRestClient.Common.AtolClient(Config.GetAtolConfig(), Logger)).InSingletonScope();
        }
    }
}
